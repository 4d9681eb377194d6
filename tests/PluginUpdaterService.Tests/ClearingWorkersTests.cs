/*
 * Tests two cleanup workers by creating and at once disposing them, so their clearing is expected
 * to run then, with no timer tick. The first test expects old log files with known prefixes to be
 * removed from both the service logs folder and the plugin logs folder under the cash server
 * folder. The same test expects a fresh file and an old file with another prefix to stay. The
 * second test expects two legacy folders under common application data to be deleted with their
 * contents.
 */
using System;
using System.IO;
using App.Helpers.IikoFront;
using App.Helpers.Updater;
using PluginUpdaterService.Workers.Plugin;
using Xunit;

namespace PluginUpdaterService.Tests
{
    public class ClearingWorkersTests : TestEnvironment
    {
        [Fact]
        public void OldLogsClearingWorkerDeletesOldDatedLogsOnly()
        {
            var logs = UpdaterPathHelper.ServiceLogsFolderPath;
            var pluginsLogs = Path.Combine(IikoFrontPathHelper.CashServerFolderPath, "Logs", "Plugins");
            Directory.CreateDirectory(logs);
            Directory.CreateDirectory(pluginsLogs);
            var oldLogs = new[] { Path.Combine(logs, "SetUp1.log"), Path.Combine(logs, "PluginUpdaterService1.log"),
                Path.Combine(logs, "UpdaterService1.log"), Path.Combine(pluginsLogs, "UpdaterService1.log") };
            var keptLogs = new[] { Path.Combine(logs, "SetUp2.log"), Path.Combine(logs, "Other1.log") };
            // MakeOld writes each file and moves its times 40 days back.
            Array.ForEach(oldLogs, MakeOld);
            // SetUp2.log is fresh, so it must stay despite a listed prefix; Other1.log is old but
            // must stay because of its prefix.
            File.WriteAllText(keptLogs[0], "");
            MakeOld(keptLogs[1]);

            new OldLogsClearingWorker().Dispose();

            Assert.All(oldLogs, path => Assert.False(File.Exists(path)));
            Assert.All(keptLogs, path => Assert.True(File.Exists(path)));
        }

        [Fact]
        public void OldComponentsClearingWorkerDeletesBothOldFolders()
        {
            var commonFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var folders = new[] { Path.Combine(commonFolder, "IikoPluginUpdater"), Path.Combine(commonFolder, "VeldatixPluginVersionControl") };
            // Each legacy folder gets a subfolder and a file, so the test checks recursive
            // deletion.
            Directory.CreateDirectory(Path.Combine(folders[0], "plugin_updater"));
            File.WriteAllText(Path.Combine(folders[0], "plugin_updater_service_installer.exe"), "");
            Directory.CreateDirectory(Path.Combine(folders[1], "PluginUpdater"));
            File.WriteAllText(Path.Combine(folders[1], "UpdaterService.exe"), "");

            new OldComponentsClearingWorker().Dispose();

            Assert.All(folders, path => Assert.False(Directory.Exists(path)));
        }
    }
}

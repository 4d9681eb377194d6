/*
 * Runs the service's OnStart and OnStop through a subclass. It then checks start-up effects in the
 * single log file: expected messages, the old setup log removed, and both config files in the
 * single file of the server's sentry folder.
 */
using System.IO;
using System.Linq;
using App.Helpers.Plugin;
using App.Helpers.Updater;
using Serilog;
using Xunit;

namespace PluginUpdaterService.Tests
{
    public class ServiceStartTests : TestEnvironment
    {
        /// <summary>
        /// A nested subclass gives the test a public way to call OnStart and OnStop.
        /// </summary>
        private class TestedService : PluginUpdaterService
        {
            public void StartAndStop()
            {
                OnStart(new string[0]);
                OnStop();
            }
        }

        [Fact]
        public void StartLogsStartsWorkersAndSendsConfigs_StopLogs()
        {
            var oldLog = Path.Combine(UpdaterPathHelper.ServiceLogsFolderPath, "SetUp.log");
            Directory.CreateDirectory(UpdaterPathHelper.ServiceLogsFolderPath);
            MakeOld(oldLog);
            // Built under the config folder that TestEnvironment assigns to XDG_CONFIG_HOME.
            var configs = Path.Combine(WorkFolder, "config", "iiko", "CashServer", "PluginConfigs", PluginPathHelper.PluginFolderName);
            Directory.CreateDirectory(configs);
            File.WriteAllText(Path.Combine(configs, "a.xml"), "<first-config/>");
            File.WriteAllText(Path.Combine(configs, "b.xml"), "<second-config/>");

            new TestedService().StartAndStop();
            // Closing the logger flushes the file sink so the log is complete when read.
            Log.CloseAndFlush();

            var log = File.ReadAllText(Directory.GetFiles(UpdaterPathHelper.ServiceLogsFolderPath, "PluginUpdaterService*.log").Single());
            Assert.Contains("Starting...", log);
            Assert.Contains("Plugin installation is not available.", log);
            Assert.Contains("Plugin hot update not available.", log);
            // Nothing was served with ServeFile, so a download is expected to fail with 404 and be
            // logged.
            Assert.Contains("(404)", log);
            Assert.Contains("Stoping...", log);
            Assert.False(File.Exists(oldLog));
            var envelope = File.ReadAllText(Directory.GetFiles(Path.Combine(ServerFolder, "sentry")).Single());
            Assert.Contains("<first-config/>", envelope);
            // Both configs in one envelope shows they went out as a single event.
            Assert.Contains("<second-config/>", envelope);
        }
    }
}

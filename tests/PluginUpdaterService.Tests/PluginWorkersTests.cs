/*
 * Tests the plugin download and install workers. A plugin is built with a chosen file version,
 * zipped and served, and the results are checked by reading file versions back. Each test points
 * PluginsFolderPath into WorkFolder after the base constructor has reset it.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using App.Helpers.Plugin;
using PluginUpdaterService.Workers.Plugin;
using Xunit;
using AppContext = App.AppContext;

namespace PluginUpdaterService.Tests
{
    public class PluginWorkersTests : TestEnvironment
    {
        public PluginWorkersTests()
        {
            // Runs after TestEnvironment's constructor set this to empty, giving each test its own
            // plugins folder.
            AppContext.UpdaterConfig.PluginsFolderPath = Path.Combine(WorkFolder, "Plugins");
            Directory.CreateDirectory(AppContext.UpdaterConfig.PluginsFolderPath);
        }

        private static void BuildPlugin(string folder, string version)
        {
            // Two assemblies per plugin let tests check that the whole folder moves, not only the
            // main DLL.
            Compile(Path.Combine(folder, PluginPathHelper.PluginAssemblyFileName), version, "public class Plugin {}");
            Compile(Path.Combine(folder, "Helper.dll"), version, "public class Helper {}");
        }

        [Fact]
        public void LoadWorkerLoadsAndUnzipsTheServersVersion()
        {
            var package = Path.Combine(WorkFolder, "package", PluginPathHelper.PluginFolderName);
            BuildPlugin(package, "2.0.0");
            // Zip keeps the folder name as the archive root, so entries land in
            // Temp/UniversalCommunicator, which is PluginLoadedFolder.
            ServeFile("plugin/2.0.0.zip", Zip(package));
            // The trailing newline checks that the version is trimmed before plugin/2.0.0.zip is
            // requested.
            ServeFile("plugin/version", Encoding.UTF8.GetBytes("2.0.0\n"));

            new PluginLoadWorker().Dispose();

            Assert.Equal("2.0.0", PluginVersionHelper.GetLoadedVersion());
            Assert.True(File.Exists(Path.Combine(PluginPathHelper.PluginLoadedFolder, "Helper.dll")));
        }

        [Fact]
        public void InstallWorkerWaitsWhileIikoFrontRunsThenReplacesTheInstalledVersion()
        {
            BuildPlugin(PluginPathHelper.PluginFolder, "1.0.0");
            File.WriteAllText(Path.Combine(PluginPathHelper.PluginFolder, "Old.txt"), "");
            BuildPlugin(PluginPathHelper.PluginLoadedFolder, "2.0.0");
            // A copy of sleep with the name IsFrontRun searches for, running 60 seconds, keeps
            // that check true.
            File.Copy("/bin/sleep", Path.Combine(WorkFolder, "iikoFront.Net"));
            using (var front = Process.Start(Path.Combine(WorkFolder, "iikoFront.Net"), "60"))
            using (var worker = new PluginInstallWorker())
            {
                // While that process runs, the installed 1.0.0 must be untouched.
                Assert.Equal("1.0.0", PluginVersionHelper.GetInstalledVersion());
                front.Kill();
                front.WaitForExit();
                // Elapsed is called directly after the process exits, without waiting for a timer
                // tick.
                worker.Elapsed();
            }

            Assert.Equal("2.0.0", PluginVersionHelper.GetInstalledVersion());
            Assert.True(File.Exists(Path.Combine(PluginPathHelper.PluginFolder, "Helper.dll")));
            // Old.txt being gone shows the installed folder is replaced, not copied over.
            Assert.False(File.Exists(Path.Combine(PluginPathHelper.PluginFolder, "Old.txt")));
        }
    }
}

/*
 * Tests the updater self-update worker. Each test starts with a 0.7.25 updater exe compiled as a
 * service at the installed path. The first test serves a 0.7.26 exe and a packages zip. It expects
 * the exe replaced, the package unzipped into the service folder and the started process alive.
 * The second serves nothing and expects no updater exe left.
 */
using System.Diagnostics;
using System.IO;
using App.Helpers.Updater;
using PluginUpdaterService.Workers;
using Xunit;

namespace PluginUpdaterService.Tests
{
    public class UpdateServiceWorkerTests : TestEnvironment
    {
        public UpdateServiceWorkerTests()
        {
            // The base constructor has just wiped the service folder, so the exe is compiled fresh
            // for each test.
            CompileUpdater(UpdaterPathHelper.UpdaterExePath, "0.7.25");
        }

        public override void Dispose()
        {
            // Stops the service the worker may have started, before the base class deletes the
            // service folder.
            Process.Start("sc", "stop UpdaterService").WaitForExit();
            base.Dispose();
        }

        private static string CompileUpdater(string path, string version)
        {
            return Compile(path, version, "public class Updater : System.ServiceProcess.ServiceBase " +
                "{ public static void Main() { Run(new Updater()); } }", "System.dll", "System.ServiceProcess.dll");
        }

        [Fact]
        public void ReplacesUpdaterOfAnotherVersionAndStartsIt()
        {
            Directory.CreateDirectory(Path.Combine(WorkFolder, "package"));
            File.WriteAllText(Path.Combine(WorkFolder, "package", "updater.json"), "{}");
            ServeFile("updater/packages.zip", Zip(Path.Combine(WorkFolder, "package")));
            // Only the file version differs from the installed exe: 0.7.26 versus 0.7.25.
            ServeFile("updater/UpdaterService.exe", File.ReadAllBytes(CompileUpdater(Path.Combine(WorkFolder, "UpdaterService.exe"), "0.7.26")));

            using (var worker = new UpdateServiceWorker())
            {
                worker.Elapsed();
            }

            Assert.True(File.Exists(Path.Combine(UpdaterPathHelper.ServiceFolderPath, "package", "updater.json")));
            Assert.Equal("0.7.26", UpdaterVersionHelper.GetInstallVersionServiceUpdater());
            // Reads a process id from UpdaterService.lock in the sc state folder and expects that
            // process to still be running.
            var pid = int.Parse(File.ReadAllText(Path.Combine(WorkFolder, "sc", "UpdaterService.lock")));
            Assert.False(Process.GetProcessById(pid).HasExited);
        }

        [Fact]
        public void FailedDownloadLeavesNoUpdaterExe()
        {
            using (var worker = new UpdateServiceWorker())
            {
                worker.Elapsed();
            }

            // With nothing served, the download fails, and the installed 0.7.25 exe must not
            // remain either.
            Assert.False(File.Exists(UpdaterPathHelper.UpdaterExePath));
        }
    }
}

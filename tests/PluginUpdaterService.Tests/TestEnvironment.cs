/*
 * Base class for the tests. The static constructor runs once and sets up the process environment.
 * Each instance constructor wipes WorkFolder and the service folder and starts update-server on
 * the port from UpdateServerUrl; Dispose kills it. Helpers write served files, compile small
 * assemblies with a chosen file version, zip folders and back-date files. Parallelization is off
 * for the assembly because all tests share these folders, the port and AppContext's static config.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using App.Helpers.Updater;
using Microsoft.CSharp;
using Xunit;
using AppContext = App.AppContext;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PluginUpdaterService.Tests
{
    /// <summary>
    /// For each test: a clean service folder, the update-server stand-in serving ServerFolder, stubs/ on PATH.
    /// </summary>
    public abstract class TestEnvironment : IDisposable
    {
        protected static readonly string WorkFolder = Path.Combine(Path.GetTempPath(), "PluginUpdaterService.Tests");
        protected static readonly string ServerFolder = Path.Combine(WorkFolder, "server");
        private readonly Process _server;

        static TestEnvironment()
        {
            var stubs = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(stubs, "stubs")))
            {
                // TrimEnd('/') makes GetDirectoryName go up a level: '/a/b/' gives '/a' instead of
                // '/a/b'.
                stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));
            }
            stubs = Path.Combine(stubs, "stubs");
            // Prepending stubs, with ':' as the Unix separator, makes programs started by bare
            // name, such as sc, resolve to the stubs folder first.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(WorkFolder, "config"));
            // UpdateServiceWorkerTests reads a lock file from this sc folder.
            Environment.SetEnvironmentVariable("SC_STATE_DIR", Path.Combine(WorkFolder, "sc"));
        }

        protected TestEnvironment()
        {
            DeleteFolder(WorkFolder);
            DeleteFolder(UpdaterPathHelper.ServiceFolderPath);
            Directory.CreateDirectory(ServerFolder);
            // Reset because UpdaterConfig is shared by all tests; PluginWorkersTests sets its own
            // value afterwards.
            AppContext.UpdaterConfig.PluginsFolderPath = "";
            var url = new Uri(AppContext.UpdaterConfig.UpdateServerUrl);
            _server = Process.Start("update-server", $"{ServerFolder} --port {url.Port}");
            // Polls up to 50 times at 100 ms, about 5 seconds, until the server accepts a TCP
            // connection; if it never does, the constructor still returns.
            for (var i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient(url.Host, url.Port).Dispose();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public virtual void Dispose()
        {
            _server.Kill();
            _server.WaitForExit();
            // WorkFolder stays; the next test's constructor clears it.
            DeleteFolder(UpdaterPathHelper.ServiceFolderPath);
        }

        private static void DeleteFolder(string folder)
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        protected static void ServeFile(string relativePath, byte[] content)
        {
            var path = Path.Combine(ServerFolder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
        }

        protected static string Compile(string path, string version, string source, params string[] references)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // A path ending in .exe produces an executable, any other path a library.
            var parameters = new CompilerParameters(references) { OutputAssembly = path, GenerateExecutable = path.EndsWith(".exe") };
            // The AssemblyFileVersion attribute sets the FileVersion that GetFileVersion reads
            // back, e.g. '2.0.0'.
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                $"[assembly: System.Reflection.AssemblyFileVersion(\"{version}\")] {source}");
            // Fails the test with all compiler errors joined by newlines.
            Assert.False(result.Errors.HasErrors, string.Join("\n", result.Errors.Cast<CompilerError>()));
            return path;
        }

        protected static byte[] Zip(string folder)
        {
            // includeBaseDirectory puts the folder's own name at the archive root; the zip is
            // written next to the folder, and CreateFromDirectory throws if that file already
            // exists.
            ZipFile.CreateFromDirectory(folder, folder + ".zip", CompressionLevel.Fastest, true);
            return File.ReadAllBytes(folder + ".zip");
        }

        protected static void MakeOld(string path)
        {
            File.WriteAllText(path, path);
            // Creation and write times both go 40 days back, so the file is old by either time.
            File.SetCreationTime(path, DateTime.Now.AddDays(-40));
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-40));
        }
    }
}

/*
 * Runs an external program with no window and blocks until it exits; installutil uninstalls and sc
 * service commands go through it.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace App.Helpers
{
    public static class CmdHelper
    {
        public static void RunUninstallService(string exePath)
        {
            // installutil.exe comes from the directory of the running .NET runtime.
            var installUtilPath = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "installutil.exe");
            // /u selects uninstall, and quoting keeps a path with spaces as one argument.
            Run(installUtilPath, $"/u \"{exePath}\"");
        }

        public static void Run(string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(startInfo))
            {
                // Returns only after the program ends, so its effects are complete for the caller.
                process.WaitForExit();
            }
        }
    }
}

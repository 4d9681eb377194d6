/*
 * Kills every process started from a given executable, waits for each to end, then deletes the
 * file. For the updater it first asks the service manager to stop the service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace App.Helpers.Updater
{
    public static class UpdaterProcessHelper
    {
        /// <summary>
        /// Убивает процессы, запущенные из exePath, ждёт их завершения и удаляет файл.
        /// </summary>
        public static void KillAndDeleteProcess(string exePath)
        {
            // A full path compares equal to MainModule.FileName, which is absolute.
            var fullPath = Path.GetFullPath(exePath);
            foreach (var process in Process.GetProcesses().Where(item => IsStartedFrom(item, fullPath)))
            {
                process.Kill();
                process.WaitForExit();
            }
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        public static void KillAndDeleteUpdaterProcess()
        {
            CmdHelper.Run("sc", $"stop {UpdaterInstallHelper.UpdaterServiceName}");
            // sc stop only requests a stop, so any process still running from the exe is killed
            // here before deletion.
            KillAndDeleteProcess(UpdaterPathHelper.UpdaterExePath);
        }

        private static bool IsStartedFrom(Process process, string fullPath)
        {
            try
            {
                return string.Equals(process.MainModule?.FileName, fullPath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Processes whose main module can't be read, for example denied or already exited,
                // count as not matching.
                return false;
            }
        }
    }
}

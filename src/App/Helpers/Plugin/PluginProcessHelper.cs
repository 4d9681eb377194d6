/*
 * Finds plugin processes through WMI by comparing each process's executable path with the
 * installed plugin folder, and can kill them. CheckAccessWin32ProcessInstances checks whether the
 * WMI query works at all.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace App.Helpers.Plugin
{
    public static class PluginProcessHelper
    {
        /// <summary>
        /// Можно ли прочитать экземпляры Win32_Process через WMI.
        /// </summary>
        public static bool CheckAccessWin32ProcessInstances()
        {
            try
            {
                // Count forces the query to run; any failure, such as denied access, becomes
                // false.
                GetWin32Processes().Count();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool PluginRun => GetPluginProcessIds().Any();

        public static void KillPluginProcessAndWaitExit()
        {
            foreach (var processId in GetPluginProcessIds())
            {
                using (var process = Process.GetProcessById(processId))
                {
                    // WaitForExit after Kill means the process is gone when the loop moves on.
                    process.Kill();
                    process.WaitForExit();
                }
            }
        }

        private static IEnumerable<int> GetPluginProcessIds()
        {
            var pluginFolder = PluginPathHelper.PluginFolder;
            return GetWin32Processes()
                .Where(item => (item["ExecutablePath"] as string)?.StartsWith(pluginFolder, StringComparison.OrdinalIgnoreCase) == true)
                .Select(item => Convert.ToInt32(item["ProcessId"]))
                .ToList();
        }

        private static IEnumerable<ManagementBaseObject> GetWin32Processes()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT ProcessId, ExecutablePath FROM Win32_Process"))
            {
                // ToList materializes the rows before the searcher is disposed.
                return searcher.Get().Cast<ManagementBaseObject>().ToList();
            }
        }
    }
}

/*
 * Reads FileVersion from a file's version resource and returns null when the file is missing;
 * GetInstallVersionServiceUpdater applies this to the updater exe.
 */
using System.Diagnostics;
using System.IO;

namespace App.Helpers.Updater
{
    public static class UpdaterVersionHelper
    {
        public static string GetInstallVersionServiceUpdater()
        {
            return GetFileVersion(UpdaterPathHelper.UpdaterExePath);
        }

        /// <summary>
        /// Версия файла или null, если файла нет.
        /// </summary>
        public static string GetFileVersion(string filePath)
        {
            return File.Exists(filePath) ? FileVersionInfo.GetVersionInfo(filePath).FileVersion : null;
        }
    }
}

/*
 * Derives all updater paths from one root, PluginUpdaterService under the machine-wide application
 * data folder. Logs and Temp are its subfolders, the updater zip sits in Temp, and the updater
 * exe, named after the service, sits at the root.
 */
using System;
using System.IO;

namespace App.Helpers.Updater
{
    public static class UpdaterPathHelper
    {
        public static string ServiceFolderPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PluginUpdaterService");

        public static string ServiceLogsFolderPath => Path.Combine(ServiceFolderPath, "Logs");

        public static string TempFolderPath => Path.Combine(ServiceFolderPath, "Temp");

        public static string TempUpdaterPackagesZipPath => Path.Combine(TempFolderPath, "UpdaterPackages.zip");

        public static string UpdaterExePath => Path.Combine(ServiceFolderPath, $"{UpdaterInstallHelper.UpdaterServiceName}.exe");
    }
}

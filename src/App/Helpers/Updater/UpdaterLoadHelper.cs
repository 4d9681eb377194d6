/*
 * Prepares the service folders and downloads updater artifacts from the update server into them.
 */
using System.IO;
using AppContext = App.AppContext;

namespace App.Helpers.Updater
{
    public static class UpdaterLoadHelper
    {
        public static void CreateAllNeedFolders()
        {
            // CreateDirectory does nothing for a folder that exists, so this can run before every
            // download.
            Directory.CreateDirectory(UpdaterPathHelper.ServiceFolderPath);
            Directory.CreateDirectory(UpdaterPathHelper.ServiceLogsFolderPath);
            Directory.CreateDirectory(UpdaterPathHelper.TempFolderPath);
        }

        public static void LoadUpdaterPackagesZip()
        {
            // Needs the temp folder from CreateAllNeedFolders to exist first.
            AppContext.PluginClient.DownloadFile("updater/packages.zip", UpdaterPathHelper.TempUpdaterPackagesZipPath);
        }

        public static void LoadUpdaterExe()
        {
            AppContext.PluginClient.DownloadFile($"updater/{UpdaterInstallHelper.UpdaterServiceName}.exe", UpdaterPathHelper.UpdaterExePath);
        }
    }
}

/*
 * Downloads plugin/{version}.zip to the temp packages path, creating the service folders first so
 * the target directory exists.
 */
using App.Helpers.Updater;
using AppContext = App.AppContext;

namespace App.Helpers.Plugin
{
    public static class PluginLoadHelper
    {
        public static void LoadPackagesZip(string version)
        {
            UpdaterLoadHelper.CreateAllNeedFolders();
            AppContext.PluginClient.DownloadFile($"plugin/{version}.zip", PluginPathHelper.TempPluginPackagesZipPath);
        }
    }
}

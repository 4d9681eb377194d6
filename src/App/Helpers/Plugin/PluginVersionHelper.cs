/*
 * Reads the file version of the plugin assembly in the downloaded temp folder and in the installed
 * folder; each returns null when that assembly is absent.
 */
using System.IO;
using App.Helpers.Updater;

namespace App.Helpers.Plugin
{
    public static class PluginVersionHelper
    {
        public static string GetLoadedVersion()
        {
            return UpdaterVersionHelper.GetFileVersion(Path.Combine(PluginPathHelper.PluginLoadedFolder, PluginPathHelper.PluginAssemblyFileName));
        }

        public static string GetInstalledVersion()
        {
            return UpdaterVersionHelper.GetFileVersion(Path.Combine(PluginPathHelper.PluginFolder, PluginPathHelper.PluginAssemblyFileName));
        }
    }
}

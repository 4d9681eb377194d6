/*
 * Builds the plugin's locations: the installed folder under the configured plugins path, the
 * downloaded copy and archive under the updater temp folder, and the config folder under the cash
 * server folder. Every property recomputes its path on each access, so a config change, like the
 * ones the tests make, applies at once. SendAllConfigsToSentry reads that config folder and sends
 * its files as attachments of one Sentry message.
 */
using System.IO;
using System.Linq;
using App.Helpers.IikoFront;
using App.Helpers.Updater;
using Sentry;
using AppContext = App.AppContext;

namespace App.Helpers.Plugin
{
    public static class PluginPathHelper
    {
        public const string PluginFolderName = "UniversalCommunicator";

        public const string PluginAssemblyFileName = PluginFolderName + ".dll";

        public static string PluginFolder => Path.Combine(AppContext.UpdaterConfig.PluginsFolderPath, PluginFolderName);

        public static string PluginLoadedFolder => Path.Combine(UpdaterPathHelper.TempFolderPath, PluginFolderName);

        public static string TempPluginPackagesZipPath => Path.Combine(UpdaterPathHelper.TempFolderPath, "PluginPackages.zip");

        /// <summary>
        /// Папка конфигов плагина в iikoFront или null, если её нет.
        /// </summary>
        public static string PluginConfigsFolderPath
        {
            get
            {
                var path = Path.Combine(IikoFrontPathHelper.CashServerFolderPath, "PluginConfigs", PluginFolderName);
                // Returns null instead of a missing path, so callers must check for it, as
                // SendAllConfigsToSentry does.
                return Directory.Exists(path) ? path : null;
            }
        }

        /// <summary>
        /// Отправляет все файлы папки конфигов плагина в Sentry одним событием.
        /// </summary>
        public static void SendAllConfigsToSentry()
        {
            var configFolderPath = PluginConfigsFolderPath;
            if (configFolderPath == null)
            {
                return;
            }
            // The SDK lives only for this send; disposing it flushes the queued event before
            // returning.
            using (SentrySdk.Init(AppContext.UpdaterConfig.SentryDsn))
            {
                SentrySdk.CaptureMessage("Plugin configs", scope =>
                {
                    // Sorting fixes the attachment order, e.g. a.xml before b.xml.
                    foreach (var filePath in Directory.GetFiles(configFolderPath).OrderBy(path => path))
                    {
                        scope.AddAttachment(filePath);
                    }
                });
            }
        }
    }
}

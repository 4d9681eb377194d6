/*
 * Builds paths under the current user's ApplicationData folder to the iiko cash server, and
 * returns its plugin logs folder only if that folder exists on disk.
 */
using System;
using System.IO;

namespace App.Helpers.IikoFront
{
    public static class IikoFrontPathHelper
    {
        public static string CashServerFolderPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "iiko", "CashServer");

        /// <summary>
        /// Папка логов плагинов iikoFront или null, если её нет.
        /// </summary>
        public static string SearchIikoPluginsLogsFolder()
        {
            var path = Path.Combine(CashServerFolderPath, "Logs", "Plugins");
            // Callers must handle null, which means the folder is absent.
            return Directory.Exists(path) ? path : null;
        }
    }
}

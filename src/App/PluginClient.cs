/*
 * Calls the update server, building each URL from UpdateServerUrl plus a relative path, with a new
 * WebClient for each call.
 */
using System.Net;

namespace App
{
    /// <summary>
    /// Клиент сервера обновлений.
    /// </summary>
    public class PluginClient
    {
        public string GetVersion()
        {
            using (var client = new WebClient())
            {
                // Trim removes the trailing newline, so '2.0.0\n' becomes '2.0.0'.
                return client.DownloadString(GetUrl("plugin/version")).Trim();
            }
        }

        public void DownloadFile(string relativeUrl, string filePath)
        {
            using (var client = new WebClient())
            {
                client.DownloadFile(GetUrl(relativeUrl), filePath);
            }
        }

        private static string GetUrl(string relativeUrl)
        {
            return $"{AppContext.UpdaterConfig.UpdateServerUrl.TrimEnd('/')}/{relativeUrl}";
        }
    }
}

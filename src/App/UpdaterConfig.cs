/*
 * Shape of UpdaterConfig.json as Json.NET deserializes it: server URL, Sentry DSN, plugins folder,
 * the hot-update flag and worker intervals.
 */
using System;

namespace App
{
    public class UpdaterConfig
    {
        public string UpdateServerUrl { get; set; }
        public string SentryDsn { get; set; }
        public string PluginsFolderPath { get; set; }
        public bool HotUpdatePlugin { get; set; }
        /// <summary>
        /// A nested section is left null when the JSON omits it.
        /// </summary>
        public WorkersConfig WorkersConfig { get; set; }
    }

    public class WorkersConfig
    {
        public UpdatePluginWorkersConfig UpdatePluginWorkers { get; set; }
        public UpdateServiceWorkersConfig UpdateServiceWorkers { get; set; }
    }

    public class UpdatePluginWorkersConfig
    {
        /// <summary>
        /// Json.NET reads TimeSpan from strings such as "00:05:00", five minutes.
        /// </summary>
        public TimeSpan PluginLoadInterval { get; set; }
        public TimeSpan PluginInstallInterval { get; set; }
    }

    public class UpdateServiceWorkersConfig
    {
        public TimeSpan ServiceUpdateInterval { get; set; }
    }
}

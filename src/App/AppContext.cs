/*
 * Holds process-wide singletons. The updater config is read once from UpdaterConfig.json beside
 * the assembly on first use of the class, and one PluginClient is shared. InitializeLogger sends
 * Serilog output to a file in the service logs folder.
 */
using System;
using System.IO;
using App.Helpers.Updater;
using Newtonsoft.Json;
using Serilog;

namespace App
{
    public static class AppContext
    {
        public static UpdaterConfig UpdaterConfig { get; } = JsonConvert.DeserializeObject<UpdaterConfig>(
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdaterConfig.json")));

        public static PluginClient PluginClient { get; } = new PluginClient();

        public static void InitializeLogger()
        {
            // With RollingInterval.Day Serilog adds the date to the file name, which is why
            // ServiceStartTests searches for PluginUpdaterService*.log.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(UpdaterPathHelper.ServiceLogsFolderPath, "PluginUpdaterService.log"),
                    rollingInterval: RollingInterval.Day)
                .CreateLogger();
        }
    }
}

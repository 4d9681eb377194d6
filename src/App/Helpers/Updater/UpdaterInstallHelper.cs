namespace App.Helpers.Updater
{
    public static class UpdaterInstallHelper
    {
        public const string PluginServiceName = "PluginUpdaterService";

        public const string UpdaterServiceName = "UpdaterService";

        /// <summary>
        /// Регистрирует exe сервиса обновления как службу и запускает её.
        /// </summary>
        public static void InstallAndRunUpdater()
        {
            CmdHelper.Run("sc", $"create {UpdaterServiceName} binPath= \"{UpdaterPathHelper.UpdaterExePath}\" start= auto");
            CmdHelper.Run("sc", $"start {UpdaterServiceName}");
        }
    }
}

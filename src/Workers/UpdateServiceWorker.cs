/*
 * Reinstalls the separate updater service whenever its installed version differs from the version
 * string hard-coded in Elapsed. Unlike the other workers, the constructor only calls Start and
 * runs no pass itself. On any failure, the updater process helper is called again before the error
 * is logged.
 */
using System;
using Awesome.Worker.Base;
using App.Helpers;
using App.Helpers.Updater;
using Serilog;
using AppContext = App.AppContext;

namespace PluginUpdaterService.Workers
{
    /// <summary>
    /// Воркер, который обновляет сервис обновления, если он устарел.
    /// </summary>
    internal sealed class UpdateServiceWorker : BaseWorker
    {
        public UpdateServiceWorker() : base(nameof(UpdateServiceWorker), AppContext.UpdaterConfig.WorkersConfig.UpdateServiceWorkers.ServiceUpdateInterval)
        {
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                // Any mismatch, including a missing or older installed version, triggers the full
                // reinstall sequence below.
                var version = "0.7.26";
                var installVersion = UpdaterVersionHelper.GetInstallVersionServiceUpdater();
                if (version != installVersion)
                {
                    // The steps run in order: stop and remove the old process, create folders,
                    // download the zip, unpack it into the service folder, fetch the executable,
                    // then install and start. A failure at any step skips the rest.
                    UpdaterProcessHelper.KillAndDeleteUpdaterProcess();
                    UpdaterLoadHelper.CreateAllNeedFolders();
                    UpdaterLoadHelper.LoadUpdaterPackagesZip();
                    ZipHelper.UnzipPackages(
                        UpdaterPathHelper.TempUpdaterPackagesZipPath,
                        UpdaterPathHelper.ServiceFolderPath);
                    UpdaterLoadHelper.LoadUpdaterExe();
                    UpdaterInstallHelper.InstallAndRunUpdater();
                    Log.Warning("{UpdaterServiceName} version {LastVersion} installed",
                        UpdaterInstallHelper.UpdaterServiceName,
                        version);
                }
            }
            catch (UnauthorizedAccessException e)
            {
                // Both handlers repeat the kill-and-delete call before logging, so no step after
                // the failed one runs.
                UpdaterProcessHelper.KillAndDeleteUpdaterProcess();
                Log.Error(e, e.Message);
            }
            catch (Exception e)
            {
                UpdaterProcessHelper.KillAndDeleteUpdaterProcess();
                Log.Error(e, e.Message);
            }
        }
    }
}

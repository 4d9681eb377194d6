/*
 * Removes leftovers of two earlier updater layouts under the common application data folder, on a
 * one-hour interval. The first pass runs synchronously in the constructor. Each pass calls the
 * process helper and the uninstall helper for two executables per layout, then deletes that
 * layout's folder recursively.
 */
using System;
using System.IO;
using Awesome.Worker.Base;
using App.Helpers;
using App.Helpers.Updater;
using Serilog;

namespace PluginUpdaterService.Workers.Plugin
{
    /// <summary>
    /// Останавливает, удаляет и очищает все старые или созданные неправильно компоненты.
    /// Агрессивен.
    /// </summary>
    internal sealed class OldComponentsClearingWorker : BaseWorker
    {
        public OldComponentsClearingWorker() :
            base(nameof(OldComponentsClearingWorker), TimeSpan.FromHours(1))
        {
            // Runs before Start, so OnStart waits for this cleanup pass to finish.
            Elapsed();
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                // If this first removal throws from one of its helpers, the second removal is
                // skipped until the next pass.
                DeleteBitComponents();
                DeleteVeldatixComponents();
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (Exception ex)
            {
                // DirectoryNotFoundException is caught silently above, so only other failures are
                // logged here.
                Log.Error(ex, ex.Message);
            }
        }

        private void DeleteBitComponents()
        {
            var cm7OldFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IikoPluginUpdater");
            var serviceOldPath = Path.Combine(cm7OldFolder, "plugin_updater\\plugin_updater_service.exe");
            var serviceInstallerOldPath = Path.Combine(cm7OldFolder, "plugin_updater_service_installer.exe");
            // The folder delete comes last, after both helpers have acted on the executables
            // inside it.
            UpdaterProcessHelper.KillAndDeleteProcess(serviceOldPath);
            UpdaterProcessHelper.KillAndDeleteProcess(serviceInstallerOldPath);
            CmdHelper.RunUninstallService(serviceOldPath);
            CmdHelper.RunUninstallService(serviceInstallerOldPath);
            try
            {
                // IOException also covers DirectoryNotFoundException, so both an already-removed
                // folder and a file still in use are ignored here.
                Directory.Delete(cm7OldFolder, true);
            }
            catch (IOException)
            {
            }
        }

        private void DeleteVeldatixComponents()
        {
            var veldatixOldFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VeldatixPluginVersionControl");
            var serviceOldPath = Path.Combine(veldatixOldFolder, "PluginUpdater\\PluginUpdaterService.exe");
            var serviceUpdaterOldPath = Path.Combine(veldatixOldFolder, "UpdaterService.exe");
            // This is the same sequence as the first removal, run against a different folder and
            // different executable names.
            UpdaterProcessHelper.KillAndDeleteProcess(serviceOldPath);
            UpdaterProcessHelper.KillAndDeleteProcess(serviceUpdaterOldPath);
            CmdHelper.RunUninstallService(serviceOldPath);
            CmdHelper.RunUninstallService(serviceUpdaterOldPath);
            try
            {
                Directory.Delete(veldatixOldFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}

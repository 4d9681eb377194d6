/*
 * Downloads and unpacks a plugin package when the version reported by the plugin client differs
 * from the loaded one. This worker also owns the install worker that later moves the package into
 * place. The static IsLoading flag is true for the whole of each pass, and the install worker
 * skips its passes while it is set. The first pass runs synchronously in the constructor, after
 * the install worker has been created.
 */
using System;
using System.IO;
using Awesome.Worker.Base;
using App.Helpers;
using App.Helpers.Plugin;
using App.Helpers.Updater;
using Serilog;
using AppContext = App.AppContext;

namespace PluginUpdaterService.Workers.Plugin
{
    /// <summary>
    /// Агент, который подгружает зип и раскрывает его.
    /// </summary>
    internal sealed class PluginLoadWorker : BaseWorker
    {
        /// <summary>
        /// IsLoading is static so PluginInstallWorker can read it without a reference to this
        /// instance.
        /// </summary>
        public static bool IsLoading { get; private set; }

        private readonly PluginInstallWorker _pluginInstallWorker;

        public PluginLoadWorker() :
            base(nameof(PluginLoadWorker), AppContext.UpdaterConfig.WorkersConfig.UpdatePluginWorkers.PluginLoadInterval)
        {
            // Created before this worker's first pass, so the install worker's own first pass runs
            // before any download here.
            _pluginInstallWorker = new PluginInstallWorker();
            Elapsed();
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                IsLoading = true;
                var loadedVersion = PluginVersionHelper.GetLoadedVersion();
                var actualVersion = AppContext.PluginClient.GetVersion();
                // A blank remote version ends the pass without touching the loaded package, and
                // the finally block still clears IsLoading.
                if (string.IsNullOrWhiteSpace(actualVersion))
                {
                    return;
                }

                // The comparison is plain string inequality, so an empty loaded version or any
                // difference, including an older remote version, triggers a download.
                if (string.IsNullOrWhiteSpace(loadedVersion) || (loadedVersion != actualVersion))
                {
                    PluginLoadHelper.LoadPackagesZip(actualVersion);
                    // The previous loaded folder is removed only after the download call returns,
                    // so a failed download leaves it in place.
                    OldUnzipDelete();
                    ZipHelper.UnzipPackages(
                        PluginPathHelper.TempPluginPackagesZipPath,
                        UpdaterPathHelper.TempFolderPath);

                    Log.Warning("{PluginProjectName} version {ActualVersion} loaded",
                        "iiko-universal-communicator",
                        actualVersion);
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                // Missing folders and IO failures are logged at information level; all other
                // exceptions are logged as errors.
                Log.Information(ex.Message);
            }
            catch (IOException ex)
            {
                Log.Information(ex.Message);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            finally
            {
                // IsLoading is reset in finally, so an exception or early return never leaves the
                // install worker blocked.
                IsLoading = false;
            }
        }

        private void OldUnzipDelete()
        {
            try
            {
                Directory.Delete(PluginPathHelper.PluginLoadedFolder, true);
            }
            catch (DirectoryNotFoundException)
            {
            }
        }

        /// <summary>
        /// The owned install worker is disposed before the base. A throw from that call skips base
        /// disposal and is only logged.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                _pluginInstallWorker.Dispose();
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
    }
}

/*
 * Hosts the plugin updater as a Windows service. OnStart sets up logging and TLS, then creates
 * four background workers, each of which calls Start in its own constructor. It then logs warnings
 * when plugin installation or hot update will not be available. Every step after logger setup is
 * wrapped in a try, so failures are logged and do not fail the service start. OnStop disposes
 * whichever workers were created.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel;
using App.Helpers;
using Serilog;
using App.Helpers.Plugin;
using PluginUpdaterService.Workers;
using PluginUpdaterService.Workers.Plugin;
using App.Helpers.Updater;
using AppContext = App.AppContext;

namespace PluginUpdaterService
{
    public class PluginUpdaterService : ServiceBase
    {
        /// <summary>
        /// These fields stay null if OnStart throws before assigning them, which is why OnStop
        /// disposes them with the null-conditional operator.
        /// </summary>
        private PluginLoadWorker _pluginLoadWorker;
        private UpdateServiceWorker _updateServiceWorker;
        private OldComponentsClearingWorker _oldComponentsClearingWorker;
        private OldLogsClearingWorker _oldLogsClearingWorker;
        private IContainer components;

        public PluginUpdaterService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // This call runs outside the try, so a failure here is not logged by this method and
            // reaches the service controller.
            AppContext.InitializeLogger();
            try
            {
                OldTlsHelper.SetOldTls();
                Log.Information("Starting...");
                // Order matters here. Most of these constructors run a full pass before returning,
                // so OnStart waits for them. An exception in one skips creating the workers after
                // it. The load worker also creates the install worker.
                _pluginLoadWorker = new PluginLoadWorker();
                _updateServiceWorker = new UpdateServiceWorker();
                _oldComponentsClearingWorker = new OldComponentsClearingWorker();
                _oldLogsClearingWorker = new OldLogsClearingWorker();
                try
                {
                    // Each diagnostic call has its own try, so a failure in one still lets the
                    // later checks run.
                    PluginPathHelper.SendAllConfigsToSentry();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
                try
                {
                    // PluginInstallWorker skips every pass under this same condition, so this
                    // warning explains why no installs happen.
                    if (string.IsNullOrWhiteSpace(AppContext.UpdaterConfig?.PluginsFolderPath))
                    {
                        Log.Warning("Actual plugin installation path is different from standard one. Plugin installation is not available.");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
                try
                {
                    // When this returns false, PluginInstallWorker installs only while the front
                    // process is not running.
                    if (!PluginProcessHelper.CheckAccessWin32ProcessInstances())
                    {
                        Log.Warning("Plugin hot update not available.");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        protected override void OnStop()
        {
            Log.Information("Stoping...");
            // Disposing the load worker also disposes the install worker it owns.
            _pluginLoadWorker?.Dispose();
            _updateServiceWorker?.Dispose();
            _oldComponentsClearingWorker?.Dispose();
            _oldLogsClearingWorker?.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceName comes from the same helper property that ProjectInstaller registers, so the
        /// running service and its installed entry share one name.
        /// </summary>
        private void InitializeComponent()
        {
            CanHandlePowerEvent = true;
            CanHandleSessionChangeEvent = true;
            CanShutdown = true;
            ServiceName = UpdaterInstallHelper.PluginServiceName;
        }
    }
}

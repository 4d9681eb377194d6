/*
 * Registers the service at install time. RunInstaller(true) makes the install tool pick up this
 * class, which sets up an automatic-start service running as LocalSystem under the shared service
 * name.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using App.Helpers.Plugin;
using App.Helpers.Updater;

namespace PluginUpdaterService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller.Password = null;
            serviceProcessInstaller.Username = null;
            serviceInstaller.Description = "The service is responsible for installing and updating the plugin";
            serviceInstaller.DisplayName = UpdaterInstallHelper.PluginServiceName;
            serviceInstaller.ServiceName = UpdaterInstallHelper.PluginServiceName;
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            Installers.AddRange(new Installer[] { serviceInstaller, serviceProcessInstaller });
        }
    }
}

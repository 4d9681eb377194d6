/*
 * Entry point that hands one PluginUpdaterService instance to the service control manager through
 * ServiceBase.Run.
 */
using System;
using System.ServiceProcess;

namespace PluginUpdaterService
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            ServiceBase.Run(new ServiceBase[]
            {
                new PluginUpdaterService()
            });
        }
    }
}

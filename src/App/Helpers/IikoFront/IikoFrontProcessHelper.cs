/*
 * Reports whether at least one process with the given name is running.
 */
using System.Diagnostics;

namespace App.Helpers.IikoFront
{
    public static class IikoFrontProcessHelper
    {
        public static bool IsFrontRun => Process.GetProcessesByName("iikoFront.Net").Length > 0;
    }
}

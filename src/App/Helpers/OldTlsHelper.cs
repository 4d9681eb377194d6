using System.Net;

namespace App.Helpers
{
    public static class OldTlsHelper
    {
        /// <summary>
        /// Включает TLS 1.0, 1.1 и 1.2 для старых версий Windows.
        /// </summary>
        public static void SetOldTls()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
    }
}

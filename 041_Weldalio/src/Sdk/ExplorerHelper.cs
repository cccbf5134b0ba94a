using System;
using System.Diagnostics;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Opens web pages outside the program: the address goes to the system's default browser.
    /// </summary>
    public static class ExplorerHelper
    {
        /// <summary>Opens the url in the default browser; a failure is logged, not thrown.</summary>
        public static void OpenHttp(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error("OpenHttp " + url + " failed: " + ex.Message, true);
            }
        }
    }
}

using System.Diagnostics;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Opens an address in the system's default browser.
    /// </summary>
    public static class ExplorerHelper
    {
        public static void OpenHttp(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}

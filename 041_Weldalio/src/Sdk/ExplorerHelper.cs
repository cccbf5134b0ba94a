using System.Diagnostics;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Opens web pages in the system's browser (the Context's IExplorerHelper hands its calls here).
    /// </summary>
    public static class ExplorerHelper
    {
        /// <summary>Opens the url, as given, with the program the system registers for it.</summary>
        public static void OpenHttp(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
        }
    }
}

using System;

namespace Weldalio.Sdk.WebIntegration.CefBrowser
{
    /// <summary>
    /// The title a browser's page now shows, shortened for a window's caption.
    /// </summary>
    public class TitileChangedEventArgs : EventArgs
    {
        public string Title { get; set; }
    }
}

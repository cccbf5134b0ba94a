using System;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// What the window that shows a browser tells its pages about itself (InfoDispatch reports it).
    /// </summary>
    [Flags]
    public enum WebBrowserStatus
    {
        None = 0,
        /// <summary>The browser was opened as a new-info dialog.</summary>
        NewInfoDialog = 1,
    }
}

using CefSharp;

namespace Weldalio.CompositeControl.WebIntegration
{
    public class SessionContent
    {
        public string SessionId { get; set; }
        public IJavascriptCallback Success { get; set; }
        public IJavascriptCallback Error { get; set; }

        /// <summary>
        /// False unless a caller sets it.
        /// </summary>
        public bool IsPersistent { get; set; } = false;

    }
}

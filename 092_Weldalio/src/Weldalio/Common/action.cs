namespace Weldalio.Common
{
    public enum action
    {
        /// <summary>
        /// openUrl is 0, so an unset action equals openUrl, not nothing.
        /// </summary>
        openUrl,
        switchPage,
        nothing,
        // The B2B status bar's ad links open their address (the URL action under that name).
        url = openUrl,
        // Voyager's status bar's own link (a web page) opens its address (the URL action).
        web_page = openUrl
    }
}

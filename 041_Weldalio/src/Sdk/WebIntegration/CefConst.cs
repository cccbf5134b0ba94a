namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// Sizes the browser controls go by: on Windows 7 a browser taller than CefMinHeight takes the
    /// focus once it is initialised.
    /// </summary>
    public static class CefConst
    {
        public const double CefMinHeight = 0;
    }
}

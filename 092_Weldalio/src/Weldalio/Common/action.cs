namespace Weldalio.Common
{
    public enum action
    {
        /// <summary>
        /// openUrl is 0, so an unset action equals openUrl, not nothing.
        /// </summary>
        openUrl,
        switchPage,
        nothing
    }
}

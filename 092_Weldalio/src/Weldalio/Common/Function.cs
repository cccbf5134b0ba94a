namespace Weldalio.Common
{
    public enum Function
    {
        /// <summary>
        /// Values are implicit, so Ad is 0 and Quit is 1.
        /// </summary>
        Ad,
        Quit,
        // Named by AdRequester (the operation slot's click).
        Live,
        // The B2B status bar's ad link.
        WeldalioB2b,
        // Voyager's status bar's ad link.
        status_bar_ads
    }
}

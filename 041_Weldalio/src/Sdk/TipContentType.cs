namespace Weldalio.Sdk
{
    /// <summary>
    /// Chooses what a tip title shows; see SetContent.
    /// </summary>
    public enum TipContentType
    {
        Original = 0,
        Future = 1,
        IESettingsChanged = 2,
    }
}

namespace Weldalio.Sdk
{
    /// <summary>
    /// The side of a level-2 order queue a board shows: the buy side, the sell side, or the
    /// delegated orders (EntrustTypeExtension gives each its label, colour and request type).
    /// </summary>
    public enum EntrustType
    {
        Buy,
        Sell,
        Delegate,
        /// <summary>089's new bid/ask board's name for the sell side.</summary>
        Sale = Sell
    }
}

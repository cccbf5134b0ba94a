namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// The option board's contract-count filter: all contracts, a number of strikes around the
    /// underlying's price, or the five contracts first by volume, open interest, rise, fall or implied
    /// volatility.
    /// </summary>
    public enum OptionFilterType
    {
        All,
        Number,
        VolumeTop5,
        PositionTop5,
        RiseTop5,
        FallTop5,
        VolatilityTop5,
    }
}

namespace Weldalio.Plugins
{
    /// <summary>
    /// How the watch assist shows a volume: in board lots (hands) or as the money amount.
    /// </summary>
    public enum DisplyTypes
    {
        BoardLot,
        Money
    }
}

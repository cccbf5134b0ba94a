namespace Weldalio.Widgets
{
    /// <summary>
    /// Marks the market-movement watch tool widget; no caller reads a member through it.
    /// </summary>
    public interface IWatchToolWidget
    {
    }
}

namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// The data channel of a plug-in. Disable turns its data link off.
    /// </summary>
    public enum ChannelIDs
    {
        None = 0,
        One = 1,
        Disable = -1,
    }
}

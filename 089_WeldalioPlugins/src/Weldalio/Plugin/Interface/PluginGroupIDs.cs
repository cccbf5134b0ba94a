namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// The link group of a plug-in: plug-ins of one enabled group pass securities, blocks and dates
    /// to each other. None (Disable) links to nothing.
    /// </summary>
    public enum PluginGroupIDs
    {
        None = 0,
        Disable = None,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
    }
}

namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// The link group of a plug-in: plug-ins of one enabled group pass securities, blocks and dates
    /// to each other. None (Disable) links to nothing. Group1/Group2 are the B2B and page names of
    /// groups One/Two; General, Widget and HongKongBlock are groups of their own that a product
    /// or page gives its plug-ins.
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
        Group1 = One,
        Group2 = Two,
        General = 10,
        Widget = 11,
        HongKongBlock = 12,
    }
}

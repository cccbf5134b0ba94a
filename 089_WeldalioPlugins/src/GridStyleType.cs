namespace Weldalio.Plugins
{
    /// <summary>
    /// Row style of the block-same grids: the normal rows or the compact ones
    /// (the table's StyleProperties.IsCompact).
    /// </summary>
    public enum GridStyleType
    {
        Normal,
        Compact
    }
}

namespace Weldalio.Widgets
{
    /// <summary>
    /// The way a futures volume pack's third list_check entry is taken; First is 0, the entry that
    /// its sibling volume packs keep there.
    /// </summary>
    public enum ValueWay
    {
        First = 0,
    }
}

namespace Weldalio.Plugins
{
    /// <summary>
    /// The mode of HotBlockMTPlugin (its bar's buttons and tables). Numbers chosen: BlockA, the
    /// plug-in's default branch, first, then the others in the order of their callers.
    /// </summary>
    public enum HotBlockModes
    {
        BlockA,
        normal,
        HKBlock,
        BKTL,
    }

    /// <summary>
    /// The check items of HotBlockMTPlugin's context menu (in the order the menu adds them).
    /// </summary>
    public enum HotBlockMenuItemType
    {
        Category,
        ContituentStock,
    }
}

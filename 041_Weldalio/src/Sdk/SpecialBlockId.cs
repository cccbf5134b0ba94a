namespace Weldalio.Sdk
{
    /// <summary>Block ids with a meaning of their own.</summary>
    public enum SpecialBlockId
    {
        /// <summary>No block: what a lookup by name gives when none matches (016's caller reads 0 as "none").</summary>
        HEVOW_NONE_ID = 0,
    }

    /// <summary>The kinds of block, as the start id from which a new block's id is sought.</summary>
    public enum EnBlockType
    {
        /// <summary>The user's own blocks (the other callers of GetNewBlock start at 0).</summary>
        BT_SELF = 0,
    }
}

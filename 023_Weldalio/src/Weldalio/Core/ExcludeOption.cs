namespace Weldalio.Core
{
    /// <summary>
    /// ByCodesAndBockIds equals ByCodes | ByBlockIds, 1 | 2 = 3, so the value can be tested
    /// bitwise.
    /// </summary>
    public enum ExcludeOption
    {
        None = 0,
        ByCodes = 1,
        ByBlockIds = 2,
        ByCodesAndBockIds = 3,

        // The same options under the names other callers give them.
        none = None,
        NONE = None,
        NoExcluded = None,
        code = ByCodes,
        CODE = ByCodes,
        blockId = ByBlockIds,
        BLOCK_ID = ByBlockIds,
        codeAndBlockId = ByCodesAndBockIds,
        BOTH = ByCodesAndBockIds,
        // The security grid's exclusion of one-stop lists.
        EXCLUDE_ONE_STOP = 4,
        // The hot block page's sort of the futures-linked stocks (076 hot_block_page).
        NoStopPrice = 5,
    }
}

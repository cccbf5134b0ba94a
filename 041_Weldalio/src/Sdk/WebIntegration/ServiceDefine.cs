namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// The block service's constants that the stock-pick pages' dispatcher (Util_cef_dispatch.CustomBlocks) walks.
    /// </summary>
    public static class ServiceDefine
    {
        /// <summary>
        /// The range of default block ids a page's new block may take: from the stock-pick (iwencai) blocks to the
        /// strategy blocks (35 to 323, the range 016's copy of the same dispatcher walks).
        /// </summary>
        public enum BlockManagerType
        {
            BMT_BLOCKBOARD_IWENCAI_CUSTOM = 35,
            BMT_BLOCKSTRATEGY_CUSTOM = 323,
        }
    }
}

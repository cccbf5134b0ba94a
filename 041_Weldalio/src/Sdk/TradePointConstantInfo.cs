namespace Weldalio.Sdk
{
    /// <summary>
    /// The flags of the trade client's trend-points request (TradePointManager.SendNotifyTrendProtocol), as
    /// ShowTrendDateNotify and HistoryTrendBTSpoints send them.
    /// </summary>
    public static class TradePointConstantInfo
    {
        /// <summary>
        /// The points of a past day's trend (063's history trend).
        /// </summary>
        public const string XML_KEY_GET_HISTORY_BST = "get_history_bst";
    }
}

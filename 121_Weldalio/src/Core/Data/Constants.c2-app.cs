namespace Weldalio.Core.Data
{
    /// <summary>
    /// The request keys that 023's QuoteQuery and BookQuery (DataProtocolHandlers) send and no file
    /// gives. No literal copy of that request is held, so each key is the name of the QuoteQuery
    /// field whose value is sent under it (the pid-collection key: the name BookQuery gives that
    /// text); list items are comma-joined as in the V2 requests, and key=value pairs '&amp;'-joined
    /// as 121's JoinKeyValuesV2 joins them.
    /// </summary>
    public static partial class Constants
    {
        public const string KV_DELIEMITER = "&";
        public const string Spliter = ",";
        public const string RequestCallIDDataCenter = "callid";
        public const string RequestSortOrderTypeDataCenter = "sort_type";
        public const string RequestSecurityNumIdDataCenter = "snid";
        public const string RequestFieldsDataCenter = "fidarray";
        public const string RequestSecuritysDataCenter = "snids";
        public const string RequestSortOrderDataCenter = "sort_order";
        public const string RequestNumberInBatchDataCenter = "top_number";
        public const string RequestNumberAfterSortDataCenter = "max_num";
        public const string RequestNumberStartPos = "start_pos";
        public const string RequestSortFieldDataCenter = "sort_field";
        public const string RequestWatchlistSubscriberInstanceDataCenter = "watchsubinst";
        public const string RequestWatchListNameDataCenter = "watchlist";
        public const string RequestWatchListIdDataCenter = "watchlist_id";
        public const string RequestPidCollectionDataCenter = "pidcollect";
    }
}

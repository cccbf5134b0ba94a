/*
 * Collects the settings of one data-center quote query and turns them into an ordered list of
 * key-value strings in BuildParameters. Callers fill fields through the Get/Set pairs and the
 * public BidLevels and AskLevels arrays before calling BuildParameters. The call id, sort type,
 * sort order, both count entries and the level collection are emitted on every call. The rest
 * appear only when their field is non-empty or nonzero, and the start position also depends on the
 * sort type.
 */
using System.Linq;
using System.Collections.Generic;
using App.Text;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace DataProtocolHandlers
{
    internal class QuoteQuery
    {
        public const int NoLimit = 65535;
        public const int Zero = 0;
        public const int SlotCount = 4;

        private ushort callid;
        private long instid;
        private long lastseq;
        private OrderSortType sort_type;
        private uint snid;
        private IEnumerable<QuoteField> fidarray;
        private IEnumerable<Security> snids;
        private SortOrder sort_order = SortOrder.Ascending;
        private int top_number;
        /// <summary>
        /// max_num starts at -1 and is always sent, so a limit that is never set goes out as -1.
        /// </summary>
        private int max_num = -1;
        private int start_pos;
        private string sort_field = StringTable.GetString705();
        private int watchsubinst;
        /// <summary>
        /// Starts at NoLimit. This keeps the watch-list id out of the output and, because the value
        /// is nonzero, still allows the start position through.
        /// </summary>
        private int watchlist_id = NoLimit;
        private string watchlist = string.Empty;

        public Priority[] BidLevels = new Priority[SlotCount];
        public Priority[] AskLevels = new Priority[SlotCount];

        /// <summary>
        /// Each accessor pair reads or writes the field in its own body. For example, SetDepth
        /// stores callid, the first value of the call-id entry, and SetTotal stores snid.
        /// </summary>
        public ushort GetDepth() => callid;
        public void SetDepth(ushort value) => callid = value;

        public long GetStartTime() => instid;
        public void SetStartTime(long value) => instid = value;

        public long GetEndTime() => lastseq;
        public void SetEndTime(long value) => lastseq = value;

        public OrderSortType GetSortType() => sort_type;
        public void SetSortType(OrderSortType value) => sort_type = value;

        public uint GetTotal() => snid;
        public void SetTotal(uint value) => snid = value;

        public IEnumerable<QuoteField> GetQuoteFields() => fidarray;
        public void SetQuoteFields(IEnumerable<QuoteField> value) => fidarray = value;

        public IEnumerable<Security> GetSecurities() => snids;
        /// <summary>
        /// This overload takes securities and fills snids. Overload resolution picks it by argument
        /// type, so passing a QuoteField sequence still reaches fidarray.
        /// </summary>
        public void SetQuoteFields(IEnumerable<Security> value) => snids = value;

        public SortOrder GetOrder() => sort_order;
        public void SetOrder(SortOrder value) => sort_order = value;

        public int GetOffset() => top_number;
        public void SetOffset(int value) => top_number = value;

        public int GetLimit() => max_num;
        public void SetLimit(int value) => max_num = value;

        public int GetMinVolume() => start_pos;
        public void SetMinVolume(int value) => start_pos = value;

        public string GetFilter() => sort_field;
        public void SetFilter(string value) => sort_field = value;

        public int GetMode() => watchsubinst;
        public void SetMode(int value) => watchsubinst = value;

        public int GetHandle() => watchlist_id;
        public void SetHandle(int value) => watchlist_id = value;

        public string GetTag() => watchlist;
        public void SetTag(string value) => watchlist = value;

        public List<string> BuildParameters()
        {
            var res = new List<string>();
            string callid = DataCenterExtension.MakeKeyValue(Constants.RequestCallIDDataCenter, string.Format(StringTable.GetString689(), this.callid, this.instid, this.lastseq));
            res.Add(callid);

            // The sort type is sent on every call as its ToString text, whatever its value.
            string sortType = DataCenterExtension.MakeKeyValue(Constants.RequestSortOrderTypeDataCenter, this.sort_type.ToString() ?? "");
            res.Add(sortType);

            if (snid != 0)
            {
                string securityNumId = DataCenterExtension.MakeKeyValue(Constants.RequestSecurityNumIdDataCenter, string.Format(StringTable.GetString653(), snid));
                res.Add(securityNumId);
            }

            // Null and empty sequences are treated alike and leave the entry out. Elements are
            // joined with Constants.Spliter using each element's string form.
            if (fidarray != null && fidarray.Any())
            {
                string fields = DataCenterExtension.MakeKeyValue(Constants.RequestFieldsDataCenter, string.Join(Constants.Spliter, fidarray) ?? "");
                res.Add(fields);
            }

            if (snids != null && snids.Any())
            {
                string securitys = DataCenterExtension.MakeKeyValue(Constants.RequestSecuritysDataCenter, string.Join(Constants.Spliter, snids) ?? "");
                res.Add(securitys);
            }

            // Any value other than Ascending is written as d.
            string sortOrder = DataCenterExtension.MakeKeyValue(Constants.RequestSortOrderDataCenter, this.sort_order == SortOrder.Ascending ? "a" : "d");
            res.Add(sortOrder);

            string numberInBacth = DataCenterExtension.MakeKeyValue(Constants.RequestNumberInBatchDataCenter, string.Format(StringTable.GetString653(), top_number));
            res.Add(numberInBacth);

            string numberAfterSort = DataCenterExtension.MakeKeyValue(Constants.RequestNumberAfterSortDataCenter, string.Format(StringTable.GetString653(), max_num));
            res.Add(numberAfterSort);

            // All three conditions must hold. Example: sort type Select, watchlist_id left at
            // 65535 and start_pos 20 sends the entry; the same query with start_pos 0, or with a
            // sort type other than Select, does not.
            if (OrderSortType.Select == this.sort_type && this.watchlist_id != 0 && this.start_pos != 0)
            {
                string sstart_pos = DataCenterExtension.MakeKeyValue(Constants.RequestNumberStartPos, start_pos.ToString());
                res.Add(sstart_pos);
            }

            // sort_field starts with a string-table default, so this entry is sent unless the
            // field is set to null or empty.
            if (!string.IsNullOrEmpty(this.sort_field))
            {
                string sortField = DataCenterExtension.MakeKeyValue(Constants.RequestSortFieldDataCenter, this.sort_field);
                res.Add(sortField);
            }

            if (watchsubinst != 0)
            {
                string watchsubinstStr = DataCenterExtension.MakeKeyValue(Constants.RequestWatchlistSubscriberInstanceDataCenter, watchsubinst.ToString());
                res.Add(watchsubinstStr);
            }

            // The watch-list id is nested under the name, so it is ignored when the name is empty
            // and left out while it still equals NoLimit.
            if (!string.IsNullOrEmpty(this.watchlist))
            {
                string watchListName = DataCenterExtension.MakeKeyValue(Constants.RequestWatchListNameDataCenter, this.watchlist);
                res.Add(watchListName);

                if (this.watchlist_id != NoLimit)
                {
                    string watchListId = DataCenterExtension.MakeKeyValue(Constants.RequestWatchListIdDataCenter, string.Format(StringTable.GetString653(), this.watchlist_id));
                    res.Add(watchListId);
                }
            }

            // Builds one bid:ask pair per slot and adds Constants.Spliter only between pairs, so
            // four slots give four pairs and three separators.
            string collectPidType = "";
            for (var i = 0; i < SlotCount; ++i)
            {
                if (!string.IsNullOrEmpty(collectPidType))
                    collectPidType += Constants.Spliter;

                collectPidType += string.Format("{0}:{1}", (int)BidLevels[i], (int)AskLevels[i]);
            }

            string pidCollection = DataCenterExtension.MakeKeyValue(Constants.RequestPidCollectionDataCenter, collectPidType ?? "");
            res.Add(pidCollection);

            return res;
        }
    }
}

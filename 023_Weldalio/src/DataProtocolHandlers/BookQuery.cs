/*
 * Holds the settings of one data-center book query and turns them into an ordered list of
 * key-value strings through BuildParameters. Callers set fields through the Get/Set pairs and the
 * public BidLevels and AskLevels arrays, then call BuildParameters once the query is complete;
 * nothing is sent or checked before that call. Each entry is built with
 * DataCenterExtension.MakeKeyValue. Most entries appear only when their field differs from its
 * default, while the call id, the symbol and the level collection are present on every call.
 */
using System.Collections.Generic;
using App.Text;
using Weldalio.Core;
using Weldalio.Core.Data;

namespace DataProtocolHandlers
{
    public class BookQuery
    {
        /// <summary>
        /// Equals ushort.MaxValue; pageSize starts at this value, and BuildParameters leaves out
        /// the watch-list id entry while pageSize still equals it.
        /// </summary>
        public const int NoLimit = 65535;
        public const int SlotCount = 4;

        private ushort channel;
        private long timestamp;
        private long deadline;
        private int minDepth;
        private int maxDepth;
        /// <summary>
        /// The symbol starts from a string-table default and is sent on every call, so a query that
        /// never sets it still carries that default.
        /// </summary>
        private string symbol = StringTable.Text379();
        private string exchange;
        /// <summary>
        /// lower and upper start at -1 so that the range entries stay out of the output until both
        /// are set above zero.
        /// </summary>
        private int lower = -1;
        private int upper = -1;
        private ushort pageSize = NoLimit;
        private string currency = string.Empty;
        private string account = string.Empty;
        private int offset;
        private bool includeAll;

        /// <summary>
        /// Both arrays must keep at least SlotCount entries, because BuildParameters reads indexes
        /// 0 to 3 of each; slots that are never set hold default(Priority).
        /// </summary>
        public Priority[] BidLevels = new Priority[SlotCount];
        public Priority[] AskLevels = new Priority[SlotCount];

        public ushort GetChannel() => channel;
        public void SetChannel(ushort value) => channel = value;

        public long GetTimestamp() => timestamp;
        public void SetTimestamp(long value) => timestamp = value;

        public long GetDeadline() => deadline;
        public void SetDeadline(long value) => deadline = value;

        public int GetMinDepth() => minDepth;
        public void SetMinDepth(int value) => minDepth = value;

        public int GetMaxDepth() => maxDepth;
        public void SetMaxDepth(int value) => maxDepth = value;

        public string GetSymbol() => symbol;
        public void SetSymbol(string value) => symbol = value;

        public string GetExchange() => exchange;
        public void SetExchange(string value) => exchange = value;

        public int GetLower() => lower;
        public void SetLower(int value) => lower = value;

        public int GetUpper() => upper;
        public void SetUpper(int value) => upper = value;

        public ushort GetPageSize() => pageSize;
        public void SetPageSize(ushort value) => pageSize = value;

        public string GetCurrency() => currency;
        public void SetCurrency(string value) => currency = value;

        public string GetAccount() => account;
        public void SetAccount(string value) => account = value;

        public int GetOffset() => offset;
        public void SetOffset(int value) => offset = value;

        public bool GetIncludeAll() => includeAll;
        public void SetIncludeAll(bool value) => includeAll = value;

        public List<string> BuildParameters()
        {
            var res = new List<string>();

            // The call id combines channel, timestamp and deadline through one format string and
            // is always the first entry.
            string callid = DataCenterExtension.MakeKeyValue(Constants.RequestCallIDDataCenter, string.Format(StringTable.GetString689(), this.channel, this.timestamp, this.deadline));
            res.Add(callid);

            // Min depth is sent only when positive, so zero and negative values are omitted.
            if (this.minDepth > 0)
            {
                string minDepthParam = DataCenterExtension.MakeKeyValue(StringTable.GetString706(), string.Format(StringTable.GetString653(), this.minDepth));
                res.Add(minDepthParam);
            }

            if (this.maxDepth > 0)
            {
                string maxDepthParam = DataCenterExtension.MakeKeyValue(StringTable.GetString707(), string.Format(StringTable.GetString653(), this.maxDepth));
                res.Add(maxDepthParam);
            }

            // Both bounds must be positive. If only one is, neither is sent, so the range goes out
            // whole or not at all.
            if (this.lower > 0 && this.upper > 0)
            {
                string lowerParam = DataCenterExtension.MakeKeyValue(StringTable.GetString708(), string.Format(StringTable.GetString653(), this.lower));
                string upperParam = DataCenterExtension.MakeKeyValue(StringTable.GetString709(), string.Format(StringTable.GetString653(), this.upper));
                res.Add(lowerParam);
                res.Add(upperParam);
            }

            // The page size is nested under currency, so with currency empty pageSize is ignored
            // even if set. Example: currency set and pageSize 50 gives both entries; pageSize left
            // at 65535 gives only the name.
            if (!string.IsNullOrEmpty(this.currency))
            {
                string watchListName = DataCenterExtension.MakeKeyValue(Constants.RequestWatchListNameDataCenter, this.currency);
                res.Add(watchListName);

                if (this.pageSize != NoLimit)
                {
                    string watchListId = DataCenterExtension.MakeKeyValue(Constants.RequestWatchListIdDataCenter, string.Format(StringTable.GetString653(), this.pageSize));
                    res.Add(watchListId);
                }
            }

            // A nonzero offset or a non-empty account sends both entries together. With only
            // offset 10 set, the account goes out as an empty value.
            if (this.offset != 0 || !string.IsNullOrEmpty(this.account))
            {
                string accountParam = DataCenterExtension.MakeKeyValue(StringTable.Text182(), this.account ?? "");
                string offsetParam = DataCenterExtension.MakeKeyValue(StringTable.GetString710(), string.Format(StringTable.GetString653(), this.offset));
                res.Add(accountParam);
                res.Add(offsetParam);
            }

            if (this.includeAll)
            {
                // This is reached only when includeAll is true, so the formatted value is always
                // 1.
                string includeAllParam = DataCenterExtension.MakeKeyValue(StringTable.GetString711(), string.Format(StringTable.GetString653(), this.includeAll ? 1 : 0));
                res.Add(includeAllParam);
            }

            // The symbol is added after all the optional entries above, so it follows them in the
            // list.
            string symbolParam = DataCenterExtension.MakeKeyValue(StringTable.GetString712(), this.symbol);
            res.Add(symbolParam);

            if (!string.IsNullOrEmpty(this.exchange))
            {
                res.Add(DataCenterExtension.MakeKeyValue(StringTable.GetString713(), this.exchange));
            }

            // Builds one bid:ask pair per slot, with each level cast to int, and adds
            // Constants.Spliter only before the second and later pairs. Four slots give four pairs
            // and three separators; a slot with bid 1 and ask 2 yields 1:2.
            string pidcollect2 = "";
            for (var i = 0; i < SlotCount; ++i)
            {
                if (!string.IsNullOrEmpty(pidcollect2))
                    pidcollect2 += Constants.Spliter;
                pidcollect2 += string.Format("{0}:{1}", (int)BidLevels[i], (int)AskLevels[i]);
            }

            // The level collection is always the last entry.
            string pidCollection = DataCenterExtension.MakeKeyValue(Constants.RequestPidCollectionDataCenter, pidcollect2 ?? "");
            res.Add(pidCollection);

            return res;
        }
    }
}

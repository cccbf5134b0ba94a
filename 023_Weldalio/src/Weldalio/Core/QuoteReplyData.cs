/*
 * Turns quote-server responses into reply objects for bid/ask rank lists, rank pushes, level-2
 * orders and trade history. Each class that takes a DataResponseV2 records a start time, fills its
 * public collections from the response rows and then passes the response and that time to
 * AddStatisticInfo; early returns on bad responses skip that call. Rows are kept as dictionaries
 * keyed by Field. Trade history can also be built from tick replies or push data, where each row's
 * time is converted through a shared ConvertTimeArg and written back into the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.V3;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.DataModel;
using Weldalio.Core.Data;
using KeyFigure.DataModel;
using Weldalio.Core.Common;
using Newtonsoft.Json.Linq;
using Weldalio.Serialization;
using Weldalio.DataModel.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Extension;
using App.Text;

namespace Weldalio.Core
{
    /// <summary>
    /// Splits rank rows into a buy list and a sell list, or wraps lists built elsewhere together
    /// with an extra row in data_ex.
    /// </summary>
    public class BidAsk500RankReplyData : ReplyData
    {
        public BidAsk500RankReplyData(DataResponseV2 rsp_v2)
        {
            DateTime start = DateTime.Now;
            var rspValues = rsp_v2.GetDataSetToDictionaryList();
            // The rank mark is read as a bit set. A row goes to buy_data when its BuyRank bit is
            // on and to sell_data when its SellRank bit is on, so a row with both bits is in both
            // lists and a row with neither is dropped. Every row must carry this field, because
            // the dictionary indexer is used.
            QuoteField bidAskRankMarkField = Weldalio.Core.Data.DataModelConstants.GetQuoteField((uint)LvTbDataItem.TBID_LV1_ABR, TradeClass.stock);
            buy_data = rspValues.Where(e => (e[bidAskRankMarkField].ValueAsInt32() & (int)BidASKRankCategory.BuyRank) != 0).ToList();
            sell_data = rspValues.Where(e => (e[bidAskRankMarkField].ValueAsInt32() & (int)BidASKRankCategory.SellRank) != 0).ToList();
            this.AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, start);

        }

        /// <summary>
        /// data_ex is only set here; the response constructor leaves it null.
        /// </summary>
        public BidAsk500RankReplyData(List<Dictionary<Field, FieldValue>> buy, List<Dictionary<Field, FieldValue>> sell,Dictionary<Field, FieldValue> data_ex)
        {
            this.buy_data = buy;
            this.sell_data = sell;
            this.data_ex = data_ex;
        }
        public List<Dictionary<Field, FieldValue>> buy_data { get; private set; }
        public List<Dictionary<Field, FieldValue>> sell_data { get; private set; }
        public Dictionary<Field, FieldValue> data_ex { get; private set; }
    }

    /// <summary>
    /// Holds one rank push: the rows for a security plus an is_full flag raised by a marker row.
    /// </summary>
    public class BidAsk500RankPushData : ReplyData
    {
        public BidAsk500RankPushData(DataResponseV2 rsp_v2)
        {
            DateTime start = DateTime.Now;
            this.FillData(rsp_v2);
            this.AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, start);

        }

        public List<Dictionary<Field, FieldValue>> data { get; private set; }
        public Security code;

        private void FillData(DataResponseV2 rsp_v2)
        {
            // The security comes from the first quote fields when they carry full_code; otherwise
            // code keeps its default.
            var data0 = rsp_v2.GetFirstQuoteFields();
            FieldValue val_security_code;
            if (data0.TryGetValue(Weldalio.Core.QuoteFields.full_code, out val_security_code))
            {
                this.code = Security.FromString(val_security_code.ToString());
            }
            var rspValues = rsp_v2.GetDataSetToDictionaryList();
            var data00 = new List<Dictionary<Field, FieldValue>>();
            foreach (var item in rspValues)
            {
                // Rows lacking any of the three fields are skipped, since latest and
                // transaction_volume are read below.
                if (!item.ContainsKey(QuoteFields.volclass)
                    || !item.ContainsKey(QuoteFields.latest)|| !item.ContainsKey(QuoteFields.transaction_volume))
                {
                    continue;
                }
                var data_item = new Dictionary<Field, FieldValue>();
                var latest = item[QuoteFields.latest].ValueAsDouble();
                var transactionV = item[QuoteFields.transaction_volume].ValueAsDouble();
                // A latest of exactly double.MinValue marks a status row, not a rank entry: it is
                // never copied, and when its transaction_volume exceeds 0.9 (for example 1) the
                // push is flagged as full.
                if (latest == double.MinValue)
                {
                    if (transactionV > 0.9)
                    {
                        this.is_full = true;
                    }
                    continue;
                }
                // Entries go into a new dictionary, so later changes to rows in data do not alter
                // the response's own row dictionaries.
                foreach (var item2 in item)
                {
                    data_item[item2.Key] = item2.Value;
                }
                data00.Add(data_item);
            }
            this.data = data00;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this false is in place before
        /// FillData may set it to true.
        /// </summary>
        public bool is_full = false;
    }

    /// <summary>
    /// Exposes the response rows as GetListDictionary returns them, with raw object values instead
    /// of FieldValue.
    /// </summary>
    public class Level2OrderData : ReplyData
    {
        public Level2OrderData(DataResponseV2 rsp_v2)
        {
            DateTime start = DateTime.Now;
            this.FillData(rsp_v2);
            this.AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, start);

        }
        public List<Dictionary<Field, object>> data { get; private set; }
        private void FillData(DataResponseV2 rsp_v2)
        {
            data = rsp_v2.GetListDictionary();
        }
    }

    /// <summary>
    /// One trade-history row: its converted time next to the row's field values.
    /// </summary>
    public class TradeHistroyDataItem
    {
        public TradeHistroyDataItem()
        {

        }

        public DateTime date_time;
        public Dictionary<Field, FieldValue> values;

    }

    public class TradeHistoryReplyData : ReplyData
    {
        /// <summary>
        /// Wraps rows built elsewhere; Code stays BadSecurity and no statistics are recorded.
        /// </summary>
        public TradeHistoryReplyData(List<TradeHistroyDataItem> data)
        {
            this.data = data;
        }
        public TradeHistoryReplyData(DataResponseV2 rsp_v2)
        {
            DateTime start = DateTime.Now;
            List<TradeHistroyDataItem> repay = new List<TradeHistroyDataItem>();
            // A bad response yields an empty list and returns before AddStatisticInfo, so it is
            // not counted.
            if (rsp_v2.IsBad)
            {
                this.data = repay;
                return;

            }

            #region convert from data table
            DataTable solidFile = rsp_v2.AsMergedSingleDataTable();
            if (solidFile != null)
            {
                // Defaults used when the response carries no first quote fields; otherwise the
                // security's own time zone and daylight flag from PublicDictionary replace them.
                var timeZone = -28800 ;
                var bDayLight = false;
                if (rsp_v2.GetFirstQuoteFields() != null)
                {
                    // full_code must be present here, since the indexer is used.
                    var codeStr = rsp_v2.GetFirstQuoteFields()[Weldalio.Core.QuoteFields.full_code].ValueAsString();
                    Code = Security.FromString(codeStr);
                    timeZone = PublicDictionary.instance.get_time_zone(Code);
                    bDayLight = PublicDictionary.instance.get_time_daylights(Code);
                }
                foreach (DataRow item in solidFile?.Rows)
                {
                    TradeHistroyDataItem item2 = new TradeHistroyDataItem();
                    Dictionary<Field, FieldValue> item3_dict = new Dictionary<Field, FieldValue>();
                    for (int i = 0; i < solidFile.Columns.Count; i++)
                    {
                        // Column names are normalised by a string replacement, columns whose name
                        // contains a marker text are skipped, and the rest must be numeric field
                        // ids: Convert.ToUInt32 throws on any other name, and Add throws if two
                        // columns map to the same field.
                        var headField = solidFile.Columns[i].ColumnName.Replace(StringTable.CachedString939(), StringTable.Text64());
                        if (headField.IndexOf(StringTable.CachedString951()) >= 0)
                        {
                            continue;
                        }
                        var fieldDefine = DataModelConstants.GetQuoteField(Convert.ToUInt32(headField), TradeClass.stock);
                        item3_dict.Add(fieldDefine, new FieldValue(item[i]));
                    }
                    // The date_time cell is read as a 32-bit value, widened to long and converted
                    // with the zone settings chosen above.
                    item2.date_time = WeldalioHelper.ToDateTime((long)item3_dict[Weldalio.Core.QuoteFields.date_time].ValueAsInt32(), timeZone, bDayLight);
                    item2.values = item3_dict;
                    repay.Add(item2);
                }
            }
            this.data = repay;
            #endregion

            this.AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, start);
        }

        /// <summary>
        /// No statistics are recorded for tick replies. A null, bad or security-less reply leaves
        /// Code as BadSecurity and data empty.
        /// </summary>
        public TradeHistoryReplyData(ITickMarketReplyData rsp_v4, ConvertTimeArg timeConvertArgs)
        {
            List<TradeHistroyDataItem> repay = new List<TradeHistroyDataItem>();

            if (rsp_v4 == null || rsp_v4.IsBad || rsp_v4.Security == null)
            {
                data = repay;
                return;
            }

            foreach (var item in rsp_v4.Data)
            {
                TradeHistroyDataItem item2 = new TradeHistroyDataItem();
                Dictionary<Field, FieldValue> dict = new Dictionary<Field, FieldValue>();
                foreach (var fieldVal in item)
                {
                    dict[fieldVal.Key] = new FieldValue(fieldVal.Value);
                }

                // The caller's timeConvertArgs is changed on every row, so after the loop it holds
                // the last row's time. The cast needs date_time to be present and to hold a
                // DateTime.
                timeConvertArgs.Time = (DateTime)dict[Weldalio.Core.QuoteFields.date_time].value;
                item2.date_time = WeldalioHelper.DateTimeToOtherDateTime(timeConvertArgs);
                // The converted time replaces the original in the row, so values and date_time
                // agree.
                dict[Weldalio.Core.QuoteFields.date_time] = new FieldValue(item2.date_time);
                item2.values = dict;
                repay.Add(item2);
            }
            this.Code = rsp_v4.Security;
            this.data = repay;
        }
        /// <summary>
        /// Same conversion as the tick-reply constructor, applied to the rows pushed for one
        /// security; if that security has no push data the result is empty and Code stays
        /// BadSecurity.
        /// </summary>
        public TradeHistoryReplyData(Security security, IQuoteSubscribeData pushData, ConvertTimeArg timeConvertArgs)
        {
            List<TradeHistroyDataItem> repay = new List<TradeHistroyDataItem>();

            if (pushData == null || pushData.IsBad() || !pushData.Data.TryGetValue(security, out QuoteSecuritySubscribeData data0))
            {
                data = repay;
                return;
            }

            foreach (var item in data0)
            {
                TradeHistroyDataItem item2 = new TradeHistroyDataItem();
                Dictionary<Field, FieldValue> dict = new Dictionary<Field, FieldValue>();
                foreach (var fieldVal in item)
                {
                    dict[fieldVal.Key] = new FieldValue(fieldVal.Value);
                }

                timeConvertArgs.Time = (DateTime)dict[Weldalio.Core.QuoteFields.date_time].value;
                item2.date_time = WeldalioHelper.DateTimeToOtherDateTime(timeConvertArgs);
                dict[Weldalio.Core.QuoteFields.date_time] = new FieldValue(item2.date_time);
                item2.values = dict;
                repay.Add(item2);
            }
            this.Code = security;
            this.data = repay;
        }
        /// <summary>
        /// Starts as BadSecurity; only constructors that resolve a security replace it.
        /// </summary>
        private Security code = (Security.BadSecurity);
        public Security Code
        {
            get { return code; }
            set { code = value; }
        }
        public List<TradeHistroyDataItem> data { get; private set; }

    }
}

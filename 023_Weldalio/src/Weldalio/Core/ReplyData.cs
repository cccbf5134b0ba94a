/*
 * Turns server replies into typed result objects that share the ReplyData base and record timing
 * through AddStatisticInfo. Most of the code builds transaction detail data. A DataResponseV2 is
 * merged into one DataTable, each column name is mapped to a QuoteField, and each row becomes a
 * TransactionDetailReplyItem stamped with its trade time. The first quote fields supply the
 * security code, and ErrorCode is set to 1 when they are absent. One constructor instead derives a
 * per-minute difference table, and a tick-reply path converts ready-made dictionaries. The
 * remaining classes wrap a reply as raw text, a price map parsed from JSON, or a per-code table.
 */
using App.Text;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
namespace Weldalio.Core
{
    /// <summary>
    /// Holds one point of trend data: a timestamp, the field values at that time, and whether the
    /// point came from a push rather than a request.
    /// </summary>
    public class TrendReplyDataItem
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private DateTime _date_time;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private Dictionary<QuoteField, FieldValue> _field_values;

        public bool is_push_item = false;
        public TrendReplyDataItem()
        {
        }
        public TrendReplyDataItem(DateTime date_time, Dictionary<QuoteField, FieldValue> field_values, bool is_push = false)
        {
            this.date_time = date_time;
            this.field_values = field_values;
            this.is_push_item = is_push;
        }
        public DateTime date_time { get => _date_time; set => _date_time = value; }
        public Dictionary<QuoteField, FieldValue> field_values { get => _field_values; set => _field_values = value; }
    }
    #region - Transaction Detail History Api Data -
    /// <summary>
    /// Holds one transaction row: its trade time and every field value of that row, keyed by
    /// QuoteField.
    /// </summary>
    public class TransactionDetailReplyItem
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private DateTime _date_time;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private Dictionary<QuoteField, FieldValue> _field_values;
        public TransactionDetailReplyItem()
        {
        }
        /// <summary>
        /// The is_push argument is accepted but not stored, so these items carry no push flag.
        /// </summary>
        public TransactionDetailReplyItem(DateTime date_time, Dictionary<QuoteField, FieldValue> field_values, bool is_push = false)
        {
            this.date_time = date_time;
            this.field_values = field_values;
        }

        public DateTime date_time { get => _date_time; set => _date_time = value; }
        public Dictionary<QuoteField, FieldValue> field_values { get => _field_values; set => _field_values = value; }
    }
    /// <summary>
    /// Collects the transaction rows for one security, built from a DataResponseV2, a tick reply,
    /// or a ready list.
    /// </summary>
    public class TransactionDetailReplyData : ReplyData
    {
        #region - Properties -
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private Security _code = Security.BadSecurity;
        public Security code { get => _code; set => _code = value; }
        /// <summary>
        /// 0 means the reply carried quote fields; 1 means GetFirstQuoteFields returned null.
        /// </summary>
        public int ErrorCode = 0;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private List<TransactionDetailReplyItem> _data;
        public List<TransactionDetailReplyItem> data
        {
            get => _data;
            private set
            {
                _data = value;
            }
        }

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private Dictionary<DateTime, int> _DicTimeToDiff;

        public Dictionary<DateTime, int> DicTimeToDiff { get => _DicTimeToDiff; private set => _DicTimeToDiff = value; }
        #endregion
        public TransactionDetailReplyData()
        {
        }
        /// <summary>
        /// Builds the same result as the DataResponseV2 constructor, but merges the table and
        /// converts the rows on the thread pool. Unlike that constructor, data stays null when the
        /// merged table is null.
        /// </summary>
        public async static Task<TransactionDetailReplyData> TransactionDetailReplyDataAsync(DataResponseV2 rsp_v2)
        {
                var ret = new TransactionDetailReplyData();
                var step_start_time = DateTime.Now;
                // Merging can be costly, so it runs through Task.Run and keeps the caller's thread
                // free.
                var data_table = await System.Threading.Tasks.Task.Run(() =>
                {
                    return rsp_v2.AsMergedSingleDataTable();
                });
                var field_values = rsp_v2.GetFirstQuoteFields();
                if (field_values != null)
                {
                    if (field_values.ContainsKey(QuoteFields.full_code))
                    {
                        var str_code = field_values[QuoteFields.full_code].ValueAsString();
                        ret.code = Security.FromString(str_code);
                    }
                }
                else
                {
                    ret.ErrorCode = 1;
                }

                var list = new List<Task<TransactionDetailReplyItem>>();

                if (data_table != null)
                {
                    var QuoteFieldList = new List<QuoteField>();
                    for (int iColunm = 0; iColunm < data_table.Columns.Count; iColunm++)
                    {
                        // Column names are expected to hold a six-character prefix followed by a
                        // numeric field id. Convert.ToUInt32 throws if the remainder is not a
                        // number, and Substring throws if the name is shorter than six characters.
                        var field_id_text = data_table.Columns[iColunm].ColumnName.Substring(6);
                        var qf = DataModelConstants.GetQuoteField(Convert.ToUInt32(field_id_text), Weldalio.Core.Data.TradeClass.INV);
                        QuoteFieldList.Add(qf);
                    }
                    // Field lookups were resolved once per column above, so the per-row loop only
                    // indexes by column position.
                    ret.data = await System.Threading.Tasks.Task.Run(() =>
                    {
                        var lst = new List<TransactionDetailReplyItem>(data_table?.Rows.Count ?? 10);
                        foreach (System.Data.DataRow row in data_table?.Rows)
                        {
                            var row_data = new TradeHistroyDataItem();
                            var dic_field_values = new Dictionary<QuoteField, FieldValue>();
                            for (int iColunm = 0; iColunm < QuoteFieldList.Count; iColunm++)
                            {
                                // Columns are paired with fields by position. Two columns that map
                                // to the same QuoteField make Add throw.
                                dic_field_values.Add(QuoteFieldList[iColunm], new FieldValue(row[iColunm]));
                            }

                            // A table without a trade_time column throws KeyNotFoundException
                            // here. The value is read as a 32-bit integer before conversion.
                            lst.Add(new TransactionDetailReplyItem(WeldalioHelper.UnixTimeStampToDateTime(dic_field_values[QuoteFields.trade_time].ValueAsInt32()), dic_field_values));
                        }
                        return lst;
                    });
                    // Statistics are recorded only when a table exists; otherwise the call at the
                    // end of the method records them.
                    ret.AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, step_start_time);
                    return ret;
                }
            ret.AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, step_start_time);
            return ret;
        }
        /// <summary>
        /// Synchronous counterpart of the DataResponseV2 async factory. data is always set here, to
        /// an empty list when there is no table.
        /// </summary>
        public TransactionDetailReplyData(DataResponseV2 rsp_v2)
        {
            var job_record_time = DateTime.Now;
            var data_table = rsp_v2.AsMergedSingleDataTable();
            var items = new List<TransactionDetailReplyItem>(data_table?.Rows.Count ?? 10);
            var field_values = rsp_v2.GetFirstQuoteFields();
            if (field_values == null)
            {
                ErrorCode = 1;
            }
            else if (field_values.ContainsKey(QuoteFields.full_code))
            {
                code = Security.FromString(field_values[QuoteFields.full_code].ValueAsString());
            }
            if (data_table != null)
            {
                var quote_fields = new List<QuoteField>();
                foreach (System.Data.DataColumn column in data_table.Columns)
                {
                    // Same six-character prefix rule as the async factory: the rest of the column
                    // name must parse as an unsigned field id.
                    var field_id = Convert.ToUInt32(column.ColumnName.Substring(6));
                    quote_fields.Add(DataModelConstants.GetQuoteField(field_id, Weldalio.Core.Data.TradeClass.INV));
                }
                foreach (System.Data.DataRow row in data_table.Rows)
                {
                    var row_values = new Dictionary<QuoteField, FieldValue>();
                    for (int index = 0; index < quote_fields.Count; index++)
                    {
                        row_values.Add(quote_fields[index], new FieldValue(row[index]));
                    }
                    // Rows lacking trade_time throw, because the dictionary indexer is used rather
                    // than TryGetValue.
                    var trade_time = WeldalioHelper.UnixTimeStampToDateTime(row_values[QuoteFields.trade_time].ValueAsInt32());
                    items.Add(new TransactionDetailReplyItem(trade_time, row_values));
                }
            }
            data = items;
            AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, job_record_time);
        }
        /// <summary>
        /// Wraps an existing list as is. No code, error state or statistics are set, so code stays
        /// BadSecurity.
        /// </summary>
        public TransactionDetailReplyData(List<TransactionDetailReplyItem> data)
        {
            this.data = data;
        }
        /// <summary>
        /// Fills DicTimeToDiff instead of data. For each row it tracks how many distinct QZXCJL
        /// values and how many distinct QZXCCBHL values have been seen so far. Once a minute
        /// repeats, it stores their difference under that minute.
        /// </summary>
        public TransactionDetailReplyData(DataResponseV2 rsp_v2, bool FastDealData)
        {
            var job_record_time = DateTime.Now;
            var data_table = rsp_v2.AsMergedSingleDataTable();
            var lst = new List<KeyValuePair<DateTime, int>>();
            var field_values = rsp_v2.GetFirstQuoteFields();
            if (field_values != null)
            {
                if (field_values.ContainsKey(QuoteFields.full_code))
                {
                    var str_code = field_values[QuoteFields.full_code].ValueAsString();
                    code = Security.FromString(str_code);
                }
            }
            else
            {
                ErrorCode = 1;
            }
            if (data_table != null)
            {
                DicTimeToDiff = new Dictionary<DateTime, int>();
                // Both dictionaries serve only as sets of distinct values; their counts grow
                // across the whole table and are never reset per minute.
                Dictionary<int, int> dicTrud = new Dictionary<int, int>();
                Dictionary<int, int> dicDealSum = new Dictionary<int, int>();
                // Starts as DateTime's default (year 1), which the loop treats as "no minute seen
                // yet".
                DateTime? LastMinute = new DateTime();
                foreach (System.Data.DataRow row in data_table?.Rows)
                {
                    var row_data = new TradeHistroyDataItem();
                    var dic_field_values = new Dictionary<QuoteField, FieldValue>();
                    int TradeVal = 0;
                    int DataSumVal = 0;
                    for (int iColunm = 0; iColunm < data_table.Columns.Count; iColunm++)
                    {
                        // The field id is taken by replacing a fixed substring in the column name,
                        // not by the six-character cut used elsewhere. The remainder must still
                        // parse as an unsigned integer.
                        var field_id_text = data_table.Columns[iColunm].ColumnName.Replace(StringTable.CachedString939(), StringTable.Text64());
                        var qf = DataModelConstants.GetQuoteField(Convert.ToUInt32(field_id_text), Weldalio.Core.Data.TradeClass.INV);
                        dic_field_values.Add(qf, new FieldValue(row[iColunm]));
                        // Matching compares the id text with the field's FieldID as a string, so
                        // the id text must match that string exactly, with no extra padding.
                        if (field_id_text == QuoteFields.QZXCJL.FieldID.ToString())
                        {
                            TradeVal = Convert.ToInt32(row[iColunm]);
                        }
                        else if (field_id_text == QuoteFields.QZXCCBHL.FieldID.ToString())
                        {
                            DataSumVal = Convert.ToInt32(row[iColunm]);
                        }

                    }
                    if (dicTrud.TryGetValue(TradeVal, out int val))
                    {
                    }
                    else
                    {
                        dicTrud[TradeVal] = 1;
                    }
                    if (dicDealSum.TryGetValue(DataSumVal, out int val2))
                    {
                    }
                    else
                    {
                        dicDealSum[DataSumVal] = 1;
                    }
                    // Here trade_time is read as a 64-bit value, unlike the other paths, which
                    // read 32 bits.
                    var time = WeldalioHelper.UnixTimeStampToDateTime(dic_field_values[QuoteFields.trade_time].ValueAsInt64());
                    // Every trade time is shifted forward one minute unless its hour is 15 (0x0f).
                    // For example, 09:30:20 becomes 09:31:20, while 15:00:00 stays 15:00:00.
                    if (time.Hour != 0x0f)
                    {
                        time = time.AddMinutes(1);
                    }
                    // The first row seeds LastMinute, so it also passes the same-minute test below
                    // and records a value.
                    if (LastMinute.Value.Year == 1)
                        LastMinute = time;
                    // Only rows that fall in the same hour and minute as LastMinute write an
                    // entry. The row that starts a new minute just moves LastMinute on. Example:
                    // shifted times 09:31:10 and 09:31:40 both store under 09:31:00, and the later
                    // row overwrites with the newer difference; a following 09:32:05 only updates
                    // LastMinute.
                    if (LastMinute.Value.Hour == time.Hour && LastMinute.Value.Minute == time.Minute)
                    {
                        int b = dicTrud.Count - dicDealSum.Count;
                        DateTime dt = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
                        // The 13:00 minute is never written to DicTimeToDiff.
                        if (dt.Hour == 13 && dt.Minute == 0)
                        { }
                        else
                        {
                            DicTimeToDiff[dt] = b;
                        }
                    }
                    else
                    {
                        LastMinute = time;
                    }
                }
            }
            AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, job_record_time);
        }
        /// <summary>
        /// Reads the security code from DataEx, then converts the tick rows through
        /// ConvertReply2TransactionDetail on the thread pool. When Data is null, the partly filled
        /// ret is returned without data.
        /// </summary>
        public async static Task<TransactionDetailReplyData> TransactionDetailReplyDataAsync(ITickMarketReplyData rsp_v2)
        {
            var ret = new TransactionDetailReplyData();
            var step_start_time = DateTime.Now;

            var field_values = rsp_v2.DataEx;
            if (field_values != null)
            {
                if (field_values.ContainsKey(QuoteFields.full_code))
                {
                    var str_code = field_values[QuoteFields.full_code].ValueAsString();
                    ret.code = Security.FromString(str_code);
                }
            }
            else
            {
                ret.ErrorCode = 1;
            }

            var list = new List<Task<TransactionDetailReplyItem>>();
            if (rsp_v2.Data == null)
                return ret;
            return await Task.Run(() =>
            {
                // The returned object is a new instance built from the code and rows; the
                // ErrorCode set on ret above is copied over and no statistic info is added.
                var result = TransactionDetailReplyData.ConvertReply2TransactionDetail(ret.code, rsp_v2.Data);
                result.ErrorCode = ret.ErrorCode;
                return result;
            });

        }
        /// <summary>
        /// Converts rows that already map QuoteField to raw objects. A row is kept only if its
        /// trade_time entry exists and is a DateTime; other rows are skipped silently. With null
        /// input, data stays null.
        /// </summary>
        public static TransactionDetailReplyData ConvertReply2TransactionDetail(Security security, IEnumerable<IDictionary<QuoteField, object>> data)
        {
            var ret = new TransactionDetailReplyData();
            var step_start_time = DateTime.Now;
            ret.code = security;
            var list = new List<Task<TransactionDetailReplyItem>>();

            if (data != null)
            {

                // Count() may enumerate the sequence once before the foreach enumerates it again.
                var lst = new List<TransactionDetailReplyItem>(data.Count());
                foreach (IDictionary<QuoteField, object> row in data)
                {
                    var row_data = new TradeHistroyDataItem();
                    // Every entry of the row is wrapped as a FieldValue, including trade_time
                    // itself.
                    var dic_field_values = row.ToDictionary(k => k.Key, v => new FieldValue(v.Value));
                    if (!row.TryGetValue(QuoteFields.trade_time, out object obj_trade_time) || !(obj_trade_time is DateTime))
                        continue;
                    DateTime trade_time = (DateTime)obj_trade_time;
                    lst.Add(new TransactionDetailReplyItem(trade_time, dic_field_values));
                }
                ret.data = lst;
            }
            return ret;

        }
        #endregion
    }

    /// <summary>
    /// 操作 信息服务器中返回的方式的返回数据
    /// </summary>
    public class InfoServerFileReplyData : ReplyData
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private readonly string _data;
        public string data { get { return _data; } }

        /// <summary>
        /// Stores the whole response as text via AsString and records timing for that single
        /// response.
        /// </summary>
        public InfoServerFileReplyData(DataResponseV2 data_response)
        {
            var job_record_time = DateTime.Now;
            this._data = data_response.AsString();
            AddStatisticInfo(new List<DataResponseV2>() { data_response }, job_record_time);
        }
        /// <summary>
        /// Wraps text that is already available; no statistics are recorded.
        /// </summary>
        public InfoServerFileReplyData(string data)
        {
            this._data = data;
        }
    }

    /// <summary>
    /// 操作 订单详情
    /// </summary>
    public class OrderDetailReplyData : ReplyData
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private readonly string _data;
        public string data { get { return _data; } }

        /// <summary>
        /// Same text-wrapping pattern as InfoServerFileReplyData, but over a DataResponseV3.
        /// </summary>
        public OrderDetailReplyData(DataResponseV3 data_response)
        {
            var job_record_time = DateTime.Now;
            this._data = data_response.AsString();
            AddStatisticInfo(new List<DataResponseV3>() { data_response }, job_record_time);
        }
        public OrderDetailReplyData(string data)
        {
            this._data = data;
        }
    }

    /// <summary>
    /// Maps each code to a price gathered from several responses; bad responses are skipped.
    /// </summary>
    public class CalcPriceReplyData : ReplyData
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private readonly Dictionary<string, double> _data;
        public Dictionary<string, double> data { get { return _data; } }

        /// <summary>
        /// Each response string is cut after its last NUL character, and the remainder is parsed as
        /// JSON of the CalcPriceJsonData shape. A later entry with the same codelist overwrites an
        /// earlier one. A response with no NUL adds nothing, and any exception while parsing skips
        /// that response only.
        /// </summary>
        public CalcPriceReplyData(DataResponseV3[] data_response)
        {
            this._data = new Dictionary<string, double>();
            foreach (var x in data_response)
            {
                if (x.IsBad)
                    continue;
                var str = x.AsString();
                try
                {
                    int index = str.LastIndexOf('\0');
                    if (index != -1)
                    {
                        string data_str = str.Substring(index + 1);
                        var json_data = JsonHelper.NewDeserializeObjectByString<CalcPriceJsonData>(data_str);
                        if (json_data != null && json_data.Data != null && json_data.Data.Length > 0)
                        {
                            foreach (var item in json_data.Data)
                            {
                                this.data[item.Codelist] = item.Price;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// JSON shape of one price reply: an array under "data".
        /// </summary>
        public class CalcPriceJsonData
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            private CalcPriceJsonItemData[] _data;

            [JsonPropertyName("data")]
            public CalcPriceJsonItemData[] Data { get => _data; set => _data = value; }
        }

        /// <summary>
        /// One price entry, read from the JSON keys "codelist" and "price".
        /// </summary>
        public class CalcPriceJsonItemData
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            private string _codelist;

            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            private double _price;

            [JsonPropertyName("codelist")]
            public string Codelist { get => _codelist; set => _codelist = value; }

            [JsonPropertyName("price")]
            public double Price { get => _price; set => _price = value; }
        }
    }

    /// <summary>
    /// Holds per-code lists of field maps, keyed by field id. The lists are built by
    /// AsSecurityDicForBigTrade with the given limit.
    /// </summary>
    public class SuperCashReplyData : ReplyData
    {
        /// <summary>
        /// Starts empty, so a caller reading it for a rejected response gets an empty map rather
        /// than null.
        /// </summary>
        public Dictionary<string, List<Dictionary<uint, string>>> Dic_Code_To_List_Data = new Dictionary<string, List<Dictionary<uint, string>>>();

        public SuperCashReplyData(DataResponseV3 data_response, int limit = 0) : base()
        {
            var job_record_time = DateTime.Now;

            // Parsing happens only when the response decodes to a packet whose header is longer
            // than 4 bytes; otherwise the map stays empty. Timing is recorded in both cases.
            if (data_response.AsDataPacket() != null && data_response.AsDataPacket().Header.Length > 4)
            {
                Dic_Code_To_List_Data = data_response.AsSecurityDicForBigTrade(limit);
            }
            AddStatisticInfo(new List<DataResponseV3>() { data_response }, job_record_time);
        }
    }
}

/*
 * Turns trend replies into a list of timed rows, each a TrendReplyDataItem holding its time and a
 * field-to-value map, and puts per-reply extras (prev_close, full_code) into data_ex. Raw
 * DataResponseV2 tables go through LoadResponse, which maps "Field_N" columns to quote fields and
 * converts each row's timestamp, optionally through a ConvertTimeArg. Already decoded
 * ITrendReplyData replies are merged directly, without LoadResponse. A bad response leaves the
 * collections null or empty, and IsBad() is how callers detect that.
 */
using System.Collections.Generic;
using Weldalio.Core.Protocols;
using System;
using System.Data;
using System.Linq;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    public class TrendReplyData : ReplyData
    {
        public List<TrendReplyDataItem> data { get; private set; }
        public Dictionary<Field, FieldValue> data_ex { get; set; }
        public bool Donthandle { get; set; }

        /// <summary>
        /// True when either collection is null or empty. data_ex must hold an entry too, so a
        /// LoadResponse result with rows but neither a -1 marker row nor a full_code extra still
        /// counts as bad.
        /// </summary>
        public bool IsBad()
        {
            return (((data == null)
                || (data_ex == null))
                || ((data.Count <= 0)
                || (data_ex.Count <= 0)));
        }

        /// <summary>
        /// A bad response loads nothing and records no statistics, so data and data_ex stay null
        /// and IsBad() returns true.
        /// </summary>
        public TrendReplyData(DataResponseV2 rsp_v2, ConvertTimeArg convertTimeArg = null)
        {
            DateTime handle_start_time = DateTime.Now;

            if (!rsp_v2.IsBad)
            {
                LoadResponse(rsp_v2, convertTimeArg);
                AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, handle_start_time);
            }
        }

        public TrendReplyData() { }
        public TrendReplyData(List<TrendReplyDataItem> data, Dictionary<Field, FieldValue> data_ex)
        {
            this.data = data;
            this.data_ex = data_ex;
        }

        /// <summary>
        /// Merges already decoded replies (the quotes API's trend replies): rows are appended in
        /// order, their times moved by convertTimeArg (kept as they are without one), and later
        /// replies overwrite earlier data_ex keys.
        /// </summary>
        public TrendReplyData(ITrendReplyData[] replyDatas, ConvertTimeArg convertTimeArg = null)
        {
            data = new List<TrendReplyDataItem>();
            data_ex = new Dictionary<Field, FieldValue>();
            foreach (ITrendReplyData replyData in replyDatas)
            {
                if (replyData.IsBad)
                    continue;
                // The same convertTimeArg object is reused for every row, and its Time is
                // overwritten each time.
                foreach (var time in replyData.TimeToDictionary)
                {
                    DateTime time2 = time.Key;
                    if (convertTimeArg != null)
                    {
                        convertTimeArg.Time = time.Key;
                        time2 = WeldalioHelper.DateTimeToOtherDateTime(convertTimeArg);
                    }
                    // The converted time is written into the row's own dictionary before it is
                    // copied, so the row's date_time field matches the item's date_time.
                    time.Value[QuoteFields.date_time] = time2;
                    data.Add(new TrendReplyDataItem(time2, time.Value.ToDictionary(item => item.Key, item => new FieldValue(item.Value))));
                }
                foreach (var dataEx in replyData.DataEx)
                    data_ex[dataEx.Key] = new FieldValue(dataEx.Value);
            }
        }
        /// <summary>
        /// rsp_v2s is walked twice, and again by AddStatisticInfo, so it must be re-enumerable.
        /// Responses with RequestID 207 are loaded first, and because each LoadResponse call
        /// replaces data and data_ex, the last such response wins. Any exception, including a
        /// Request that is not a DataRequestV2, ends construction silently. It keeps whatever was
        /// loaded, or null if nothing was, and IsBad() reports that.
        /// </summary>
        public TrendReplyData(IEnumerable<DataResponseV2> rsp_v2s, ConvertTimeArg convertTimeArg = null)
        {
            try
            {
                DateTime handle_start_time = DateTime.Now;

                // 加载回应RequestType == 207 的数据
                foreach (DataResponseV2 rsp_v2 in rsp_v2s)
                {
                    if (rsp_v2.IsBad)
                        continue;

                    RequestTypeV2 request_type = (rsp_v2.Request as DataRequestV2).RequestType;

                    if (request_type.RequestID.Equals(207))
                    {
                        LoadResponse(rsp_v2, convertTimeArg);
                    }
                }

                // 加载其它回应
                foreach (DataResponseV2 rsp_v2 in rsp_v2s)
                {
                    if (rsp_v2.IsBad)
                        continue;

                    RequestTypeV2 request_type = (rsp_v2.Request as DataRequestV2).RequestType;

                    if (request_type.RequestID.Equals(207))
                        continue;

                    MergeResponse(rsp_v2);
                }

                AddStatisticInfo(rsp_v2s, handle_start_time);
            }
            catch (Exception)
            {
            }
        }

        private void MergeResponse(DataResponseV2 rsp_v2)
        {
            // 暂定，无需工作
            return;
        }

        /// <summary>
        /// Replaces data and data_ex wholesale with this response's rows; nothing is appended to
        /// earlier content.
        /// </summary>
        private void LoadResponse(DataResponseV2 rsp_v2, ConvertTimeArg convertTimeArg)
        {
            DataTable d = rsp_v2.AsMergedSingleDataTable();
            List<TrendReplyDataItem> items = new List<TrendReplyDataItem>();
            Dictionary<Field, FieldValue> fix_dic = new Dictionary<Field, FieldValue>();

            foreach (DataRow r in d.Rows)
            {
                TrendReplyDataItem item = new TrendReplyDataItem();
                Dictionary<QuoteField, FieldValue> dic = new Dictionary<QuoteField, FieldValue>();

                for (int i = 0; i < d.Columns.Count; i++)
                {
                    // Column names are expected as "Field_<number>": "Field_12" gives 12, which is
                    // mapped to a quote field. Columns whose remainder is not a uint are skipped.
                    // If two columns map to the same field, dic.Add throws.
                    string s = d.Columns[i].ColumnName.Replace("Field_", "");
                    uint trash;

                    if (uint.TryParse(s, out trash))
                    {
                        QuoteField qf = DataModelConstants.GetQuoteField(Convert.ToUInt32(s), TradeClass.QUOTE);
                        dic.Add(qf, new FieldValue(r[i]));
                    }
                }

                // A row whose date_time is -1 is not a data point. Its latest value, if present,
                // is kept as prev_close in data_ex, and the row is dropped. A table without a
                // date_time column throws KeyNotFoundException here.
                if (dic[QuoteFields.date_time].ValueAsInt32() == -1)
                {
                    if (dic.ContainsKey(QuoteFields.latest))
                    {
                        fix_dic[QuoteFields.prev_close] = dic[QuoteFields.latest];
                    }
                    continue;
                }

                // With convertTimeArg, the raw timestamp goes through TimeToOtherDateTime, and the
                // argument object is changed on each row; without it, UnixTimeStampToDateTime is
                // used directly.
                if (convertTimeArg != null)
                {
                    convertTimeArg.TimeStamp = dic[QuoteFields.date_time].ValueAsInt32();
                    item.date_time = WeldalioHelper.TimeToOtherDateTime(convertTimeArg);
                }
                else
                {
                    item.date_time = WeldalioHelper.UnixTimeStampToDateTime(dic[QuoteFields.date_time].ValueAsInt32());
                }

                item.field_values = dic;
                item.is_push_item = false;
                items.Add(item);
            }

            // full_code from the response's extra dictionary goes into data_ex alongside any
            // prev_close.
            var extend_dic = rsp_v2.GetExtraDic();
            if (extend_dic != null
                && extend_dic.ContainsKey(QuoteFields.full_code))
            {
                fix_dic[QuoteFields.full_code] = extend_dic[QuoteFields.full_code];
            }

            data_ex = fix_dic;
            data = items;
        }
    }

    /// <summary>
    /// One trend point. is_push_item is false for rows built by LoadResponse and defaults to false
    /// in the full constructor.
    /// </summary>
    public class TrendReplyDataItem
    {
        public bool is_push_item;
        public DateTime date_time { get; set; }
        public Dictionary<QuoteField, FieldValue> field_values { get; set; }
        public TrendReplyDataItem() { }
        public TrendReplyDataItem(DateTime date_time, Dictionary<QuoteField, FieldValue> field_values, bool is_push = false)
        {
            this.date_time = date_time;
            this.field_values = field_values;
            this.is_push_item = is_push;
        }
    }
}

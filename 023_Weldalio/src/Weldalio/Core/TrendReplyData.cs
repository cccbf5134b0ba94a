/*
 * Builds a trend series: a list of timestamped rows of quote field values, plus a map of extra
 * fields such as prev_close and full_code. Rows come from three sources: server responses read
 * through a merged data table, already built ITrendReplyData objects, or lists handed in directly.
 * IsBad reports a missing or empty series, which is also the state left by a bad single response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Serialization;

using App.Text;
using Weldalio.Core.Data;
using Data.SuperDataTable;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Com.Weldalio.GmsClient.Api.Define;
using Com.Weldalio.GmsClient.Api.Define.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;
namespace Weldalio.Core
{
    public class TrendReplyData : ReplyData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool donthandle = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<TrendReplyDataItem> _data;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Field, FieldValue> _data_ex;
        /// <summary>
        /// True when either collection is null or empty, so a series that has rows but no extra
        /// fields still counts as bad.
        /// </summary>
        public bool IsBad()
        {
            return data == null || data_ex == null || data.Count <= 0 || data_ex.Count <= 0;
        }
        public bool Donthandle { get => donthandle; set => donthandle = value; }
        public TrendReplyData(DataResponseV2 rsp_v2, ConvertTimeArg convertTimeArg = null)
        {
            // Taken before handling, so the start time given to AddStatisticInfo comes before the
            // handling work.
            var now = System.DateTime.Now;
            // A bad response leaves data and data_ex null, so IsBad() returns true and no
            // statistics are added.
            if (rsp_v2.IsBad)
                return;
            Handle(rsp_v2, convertTimeArg);
            AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, now);
        }
        public TrendReplyData() { }
        public TrendReplyData(IEnumerable<DataResponseV2> rsp_v2s, ConvertTimeArg convertTimeArg = null)
        {
            // Any exception ends processing and is swallowed. Whatever data and data_ex held by
            // then is kept, and AddStatisticInfo is skipped.
            try
            {
                var now = System.DateTime.Now;
                foreach (var rsp in rsp_v2s)
                {
                    // First pass: only good responses with request ID 207 are parsed with time
                    // conversion. Each call replaces data and data_ex, so when there are several
                    // such responses the last one wins.
                    if (!rsp.IsBad && (rsp.Request as DataRequestV2).RequestType.RequestID.Equals(207u))
                    {
                        Handle(rsp, convertTimeArg);
                    }
                }
                // Second pass: the other good responses go to Handle(rsp), whose body is empty, so
                // they change nothing here.
                foreach (var rsp in rsp_v2s)
                {
                    if (!rsp.IsBad && !(rsp.Request as DataRequestV2).RequestType.RequestID.Equals(207u))
                    {
                        Handle(rsp);
                    }
                }
                AddStatisticInfo(rsp_v2s, now);
            }
            catch (Exception)
            {
            }
        }



        public TrendReplyData(ITrendReplyData[] replyDatas,ConvertTimeArg convertTimeArg=null) 
        {
            // Fresh collections are created first, so IsBad() here depends only on whether some
            // non-bad input added rows and extra fields.
            this.data = new List<TrendReplyDataItem>();
            this.data_ex = new Dictionary<Field, FieldValue>();
            foreach (ITrendReplyData replyData in replyDatas)
            {
                if (replyData.IsBad)
                {
                    continue;
                }
                foreach (var time in replyData.TimeToDictionary)
                {
                    // Without convertTimeArg the row time is kept as it is.
                    DateTime time2 = time.Key;
                    // The same convertTimeArg instance is reused, with its Time overwritten for
                    // every row.
                    if (convertTimeArg != null)
                    {
                        convertTimeArg.Time = time.Key;
                        time2 = WeldalioHelper.DateTimeToOtherDateTime(convertTimeArg);
                    }
                    // The row's date_time entry is set to the converted time before the values are
                    // copied, so the stored values agree with the item's time.
                    time.Value[QuoteFields.date_time] = time2;
                    this.data.Add(new TrendReplyDataItem(time2, time.Value.ToDictionary((KeyValuePair<QuoteField, object> item) => item.Key, (KeyValuePair<QuoteField, object> item) => new FieldValue(item.Value)), isPushItem:false));
                }

                foreach (var dataEx in replyData.DataEx)
                {
                    // A later reply overwrites an earlier one for the same extra field.
                    data_ex[dataEx.Key] = new FieldValue(dataEx.Value);
                }
            }
        }

 






        private void Handle(DataResponseV2 rsp)
        {

        }

        private void Handle(DataResponseV2 rsp, ConvertTimeArg convertTimeArg)
        {
            var table = rsp.AsMergedSingleDataTable();
            var datas_list = new List<TrendReplyDataItem>();
            var datas_ex = new Dictionary<Field, FieldValue>();
            foreach (DataRow row in table.Rows)
            {
                var data = new TrendReplyDataItem();
                var fields = new Dictionary<QuoteField, FieldValue>();
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    // One substring is replaced in each column name before parsing, and columns
                    // whose result is not an unsigned integer are skipped.
                    var field_id = table.Columns[i].ColumnName.Replace(StringTable.CachedString939(), StringTable.Text64());
                    if (!uint.TryParse(field_id, out _))
                    {
                        continue;
                    }
                    // Field IDs are mapped with TradeClass.Intraday.
                    var quote_field = DataModelConstants.GetQuoteField(Convert.ToUInt32(field_id), TradeClass.Intraday);
                    // Add throws if two columns map to the same quote field.
                    fields.Add(quote_field, new FieldValue(row[i]));
                }

                // A date_time of -1 marks a row that is not a point in the series. Its latest
                // value, if there is one, becomes prev_close in the extra fields, and the row is
                // dropped. A table with no date_time column throws KeyNotFoundException here.
                if (fields[QuoteFields.date_time].ValueAsInt32() == -1)
                {
                    if (fields.ContainsKey(QuoteFields.latest))
                    {
                        datas_ex[QuoteFields.prev_close] = fields[QuoteFields.latest];
                    }
                    continue;
                }
                // With convertTimeArg, the integer timestamp goes through it and its TimeStamp is
                // overwritten. Without it, the value is read as a Unix timestamp.
                if (convertTimeArg != null)
                {
                    convertTimeArg.TimeStamp = fields[QuoteFields.date_time].ValueAsInt32();
                    data.date_time = WeldalioHelper.TimeToOtherDateTime(convertTimeArg);
                }
                else
                {
                    data.date_time = WeldalioHelper.UnixTimeStampToDateTime(fields[QuoteFields.date_time].ValueAsInt32());
                }

                data.field_values = fields;
                data.is_push_item = false;
                datas_list.Add(data);
            }


      
            // full_code is taken from the response's first quote fields, not from the table rows,
            // and is copied only when present.
            var dataExMap =  rsp.GetFirstQuoteFields();
            if (dataExMap != null && dataExMap.ContainsKey(QuoteFields.full_code))
            {
                datas_ex[QuoteFields.full_code] = dataExMap[QuoteFields.full_code];
            }
            // Both collections are replaced, not merged, so each call discards what earlier calls
            // stored.
            data_ex = datas_ex;
            data = datas_list;
        }

        /// <summary>
        /// Stores the given list and map by reference, so later changes made by the caller show
        /// through.
        /// </summary>
        public TrendReplyData(List<TrendReplyDataItem> data, Dictionary<Field, FieldValue> data_ex)
        {
            this.data = data;
            this.data_ex = data_ex;
        }

        /// <summary>
        /// data can only be set inside the class, while data_ex has a public setter.
        /// </summary>
        public List<TrendReplyDataItem> data { get => _data; private set => _data = value; }
        public Dictionary<Field, FieldValue> data_ex { get => _data_ex; set => _data_ex = value; }
    }
}

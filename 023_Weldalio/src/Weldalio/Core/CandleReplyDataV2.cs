/*
 * Builds candle (K-line) reply data in the V2 protocol from either a set of raw protocol responses
 * or an API-level candle reply. Each time point becomes one field-to-value dictionary, kept both
 * in order in data and indexed by its time key in TimeToDictionary. With raw responses, the
 * non-bad response with the smallest request ID supplies the time points, and the other responses
 * only fill fields into times that already exist. The time key is numeric for minute and second
 * periods and a formatted date string otherwise, so the chosen period decides how rows are
 * matched.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using App.Text;
using Weldalio.Core.Protocols;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Common;

namespace Weldalio.Core
{
    /// <summary>
    /// K线返回数据 V2协议。
    /// </summary>
    public class CandleReplyDataV2 : ReplyData
    {
        /// <summary>
        /// 数据主体。每一项对应一个时刻的数据。
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Dictionary<Field, FieldValue>> m_data;

        /// <summary>
        /// 扩展附加数据。
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Field, FieldValue> m_data_ex;

 
        /// <summary>
        /// 周期
        /// </summary>
        public Period period;

        /// <summary>
        /// Backing field for RequestSecurity; it is set only when the base response carries a
        /// security that is not null or bad.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Security m_requestSecurity;

        /// <summary>
        /// 按时刻索引的数据。
        /// </summary>
        public Dictionary<FieldValue, Dictionary<Field, FieldValue>> TimeToDictionary = new Dictionary<FieldValue, Dictionary<Field, FieldValue>>();

        /// <summary>
        /// 构造一个CandleReplyData，作为原始返回值的包装。<br/>
        /// 以请求编号最小的返回为基准，其余返回的数据合并到已有的时刻上。
        /// </summary>
        /// <param name="data_response_v2"></param>
        /// <param name="pe"></param>
        /// <param name="convertTimeArg"></param>
        public CandleReplyDataV2(IEnumerable<DataResponseV2> data_response_v2, Period pe, ConvertTimeArg convertTimeArg = null)
        {
            // The start time is taken before any merging and passed to AddStatisticInfo with all
            // the responses.
            var tn = DateTime.Now;
            data = new List<Dictionary<Field, FieldValue>>();
            data_ex = new Dictionary<Field, FieldValue>();
            this.period = pe;

            {
                // Picks the base response: for request IDs 5, 3 and 7 the one with ID 3 is used.
                // Bad responses are ignored, and each non-bad Request must be a DataRequestV2 for
                // the cast to yield a request type.
                uint minRequestID = uint.MaxValue;
                DataResponseV2 minDataResponse = null;
                foreach (DataResponseV2 dataResponse in data_response_v2)
                {
                    if (dataResponse.IsBad)
                    { }
                    else
                    {
                        var requestId = (dataResponse.Request as DataRequestV2).RequestType.RequestID;
                        if (requestId < minRequestID)
                        {
                            minDataResponse = dataResponse;
                            minRequestID = requestId;
                        }
                    }
                }

                // When there are no responses, or all are bad, data and data_ex stay empty and no
                // statistics are added.
                if (minDataResponse == null)
                { }
                else
                {
                    minDataResponse.IsCandleData = true;
                    // The base response goes first with isFirstAdd true, so its rows set the list
                    // of time points that later responses merge into.
                    this.AddData(minDataResponse, true, convertTimeArg);
                    foreach (DataResponseV2 candleDataResponse in data_response_v2)
                    {
                        if (candleDataResponse.IsBad)
                        { }
                        else
                        {
                        candleDataResponse.IsCandleData = true;
                        var requestId = (candleDataResponse.Request as DataRequestV2).RequestType.RequestID;
                        // Responses whose ID equals the minimum are skipped here, so a second
                        // response with the same smallest ID is never merged.
                        if (requestId != minRequestID)
                        {
                            AddData(candleDataResponse, false, convertTimeArg);
                        }
                        }
                    }
                    if (!Security.IsNullOrBad(minDataResponse.requestSecurity))
                        RequestSecurity = minDataResponse.requestSecurity;

                    AddStatisticInfo(data_response_v2, tn);
                }
            }
        }

        /// <summary>
        /// 构造一个空的CandleReplyDataV2。
        /// </summary>
        public CandleReplyDataV2()
        {
            // Collections are created empty; period is left unset.
            data = new List<Dictionary<Field, FieldValue>>();
            data_ex = new Dictionary<Field, FieldValue>();

        }

        /// <summary>
        /// Turns one response into rows keyed by time. Only the first add appends dictionaries to
        /// data. Later adds write into the same dictionary objects found through TimeToDictionary,
        /// and the changes show in data because the dictionaries are shared.
        /// </summary>
        private void AddData(DataResponseV2 candleDataResponse, bool isFirstAdd, ConvertTimeArg convertTimeArg)
        {
            System.Data.DataTable dataTable = candleDataResponse.AsMergedSingleDataTable();

            // If nothing has been collected yet, each row starts a new dictionary with date_time
            // preset, and a repeated time replaces the earlier index entry.
            bool command_showAllCandleField = (this.data.Count == 0);

            int columnIndex_TIME = dataTable.Columns.IndexOf(StringTable.CachedString937());
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
               
                Dictionary<Field, FieldValue> dict;

                long timestampObj = System.Convert.ToInt64(row[columnIndex_TIME]);

                FieldValue dict_key;


                // Minute periods use the numeric timestamp as key. If convertTimeArg is given,
                // that shared object gets this row's timestamp and the converted value replaces
                // both the key and the later date_time value. Second periods keep the raw number.
                // Longer periods use a date string, so keys of different kinds never match.
                if (period.IsMinute)
                {
                    dict_key = new FieldValue(timestampObj);
                    if (convertTimeArg != null)
                    {
                        //当订阅为分钟级别时，返回时刻标记为utc时间戳
                        convertTimeArg.TimeStamp = timestampObj;
                        var server_dt = WeldalioHelper.TimeToOtherDateTime(convertTimeArg);
                        timestampObj = WeldalioHelper.DateTimeToUnixTimeStamp(server_dt);
                        dict_key = new FieldValue(timestampObj);
                    }
                }
                else if (period.IsSecond)
                    dict_key = new FieldValue(timestampObj);
                else
                    dict_key = new FieldValue(WeldalioHelper.UnixTimeStampToDateTime(timestampObj).ToString(StringTable.Text114()));

     
                if (command_showAllCandleField)
                {
                    dict = new Dictionary<Field, FieldValue>();
                    dict[Weldalio.Core.QuoteFields.date_time] = dict_key;
                    TimeToDictionary[dict_key] = dict;
                }
                else
                {
                    // A later response's row whose time is not in the base set is dropped. A base
                    // row with a new time gets a fresh dictionary.
                    if (!TimeToDictionary.TryGetValue(dict_key, out dict))
                    {
                        if (!isFirstAdd)
                            continue;
                        else
                        {
                            dict = new Dictionary<Field, FieldValue>();
                            TimeToDictionary[dict_key] = dict;
                        }
                    }
                }

                foreach (System.Data.DataColumn candleDataColumn in dataTable.Columns)
                {
                    // Columns whose name contains the marker string are skipped. Every other
                    // column name must carry a numeric field ID after its first six characters.
                    if (candleDataColumn.ColumnName.Contains(StringTable.CachedString938()))
                        continue;
                    uint fieldID = System.Convert.ToUInt32(candleDataColumn.ColumnName.Substring(6));

                    // Field IDs are resolved against the stock candle field table.
                    QuoteField quoteField = DataModelConstants.GetQuoteField(fieldID, TradeClass.Stock_Candle);
                    // The date_time field is rebuilt from the row timestamp in the same form as
                    // the key, instead of copying the column value.
                    if (quoteField == Weldalio.Core.QuoteFields.date_time)
                    {
                        FieldValue dt;
                        if (period.IsMinute)
                            dt = new FieldValue(timestampObj);
                        else if (period.IsSecond)
                            dt = new FieldValue(timestampObj);
                        else
                            dt = new FieldValue(WeldalioHelper.UnixTimeStampToDateTime(timestampObj).ToString(StringTable.Text114()));

                        dict[quoteField] = dt;
                    }
                    else
                    {
                        FieldValue fieldValue = new FieldValue(row[candleDataColumn]);
                        dict[quoteField] = fieldValue;
                    }
                }
                

                              // Later responses have already written into the existing
                              // dictionaries, so only base rows are added to the ordered list.
                              if (isFirstAdd)
                    data.Add(dict);
            }
        }

        /// <summary>
        /// 构造一个CandleReplyData。包装基于API的数据<br/>
        /// 将candleReplyData映射成回报
        /// </summary>
        /// <param name="candleReplyData"></param>
        public CandleReplyDataV2(Weldalio.Core.Interfaces.Interface.Reponse.ICandleReplyData candleReplyData, Period pe, ConvertTimeArg convertTimeArg = null)
        {
            // Null or bad input leaves the object without created collections.
            if (candleReplyData==null||candleReplyData.IsBad) return;
            data = new List<Dictionary<Field, FieldValue>>();
            data_ex = new Dictionary<Field, FieldValue>();
            period = pe;
            if (candleReplyData.TimeToDictionary != null)
            {
                foreach (KeyValuePair<DateTime, IDictionary<QuoteField, object>> itemReply in candleReplyData.TimeToDictionary)
                {
                    DateTime itemReplyDateTime = itemReply.Key;
                    Dictionary<Field, FieldValue> itemDic = new Dictionary<Field, FieldValue>();
                    FieldValue itemFieldValueDateTime;
                    // Minute and second periods turn the UTC DateTime into a Unix timestamp key.
                    // Other periods format it as text, matching the keys built from raw responses.
                    if (pe.IsMinute || pe.IsSecond)
                    {
                        itemFieldValueDateTime = new FieldValue(WeldalioHelper.UtcDateTimeToUnixTimeStamp(itemReplyDateTime));
                    }
                    else
                    {
                        itemFieldValueDateTime = new FieldValue(itemReplyDateTime.ToString(StringTable.Text114()));
                    }
                    foreach (var fieldDictionary in itemReply.Value)
                    {
                        QuoteField fieldQuote = fieldDictionary.Key;
                        FieldValue fieldFieldValue = new FieldValue(fieldDictionary.Value);
                        itemDic[fieldQuote] = fieldFieldValue;
                    }
                    // date_time is written after the copied fields, so it replaces any date_time
                    // value taken from the source.
                    itemDic[Weldalio.Core.QuoteFields.date_time] = itemFieldValueDateTime;
                    // If two source times map to the same key, the index keeps the last one but
                    // data keeps both dictionaries.
                    TimeToDictionary[itemFieldValueDateTime] = itemDic;
                    data.Add(itemDic);
                }
            }
            // Extra data is copied field by field, and each value is wrapped in a FieldValue.
            if (candleReplyData.DataEx != null)
            {
                foreach (var fieldDictionary in candleReplyData.DataEx)
                {
                    QuoteField fieldQuote = fieldDictionary.Key;
                    FieldValue fieldFieldValue = new FieldValue(fieldDictionary.Value);
                    data_ex[fieldQuote] = fieldFieldValue;
                }
            }
           
        }

        /// <summary>
        /// Only the constructors replace the list; callers can change its contents but cannot
        /// assign a new list.
        /// </summary>
        public List<Dictionary<Field, FieldValue>> data { get => m_data; private set => m_data = value; }

        /// <summary>
        /// 扩展附加数据。<br/>
        /// </summary>
        public Dictionary<Field, FieldValue> data_ex { get => m_data_ex; set => m_data_ex = value; }

        /// <summary>
        /// Security of the base request, left unset when the base response's security is null or
        /// bad.
        /// </summary>
        public Security RequestSecurity { get => m_requestSecurity; set => m_requestSecurity = value; }
    }
}

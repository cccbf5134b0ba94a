/*
 * Builds reply objects from DataResponseV2 results: candle rows merged by time from several
 * responses, a code list parsed from pipe-separated lines, contribution rows, and plain shapes for
 * custom block version JSON. CandleReplyDataV2 chooses one main response and builds rows from it.
 * It then fills further fields into those rows from the other responses through a shared
 * time-keyed index. The response-based constructors record DateTime.Now first and report it to
 * AddStatisticInfo at the end; they return early without statistics when nothing usable arrived.
 */
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Weldalio.Core
{
    public class CandleReplyDataV2 : ReplyData
    {
        public Period period;
        public List<Dictionary<Field, FieldValue>>data { get; private set;}
        public Dictionary<Field, FieldValue> data_ex { get; set; }
        public Security RequestSecurity { get; set; }
        /// <summary>
        /// The non-bad response with the lowest RequestID is the main series and is loaded first.
        /// The others can only add fields to rows whose time the main series already has. For
        /// example, main times t1,t2 and a secondary with t2,t3 give two rows, with t2 enriched and
        /// t3 dropped. If every response is bad, data stays empty.
        /// </summary>
        public CandleReplyDataV2(IEnumerable<DataResponseV2> data_response_v2, Period pe, ConvertTimeArg convertTimeArg = null)
        {
            DateTime requestTime = DateTime.Now;
            data = new List<Dictionary<Field, FieldValue>>();
            data_ex = new Dictionary<Field, FieldValue>();
            period = pe;
            uint min_requstid = uint.MaxValue;
            DataResponseV2 min_resautyid_response = null;
            foreach(var rsp in data_response_v2)
            {
                if (rsp.IsBad) continue;
                var tmp_id = (rsp.Request as DataRequestV2).RequestType.RequestID;
                if(tmp_id< min_requstid)
                {
                    min_resautyid_response = rsp;
                    min_requstid = tmp_id;
                }
            }
            if (min_resautyid_response == null) return;
            min_resautyid_response.IsCandleData = true;
            LoadResponseV2(min_resautyid_response, true, convertTimeArg);
            foreach (var rsp in data_response_v2)
            {
                if (rsp.IsBad) continue;
                rsp.IsCandleData = true;
                // Every response carrying the minimum ID is skipped here, so a second response
                // sharing that ID is never loaded.
                if ((rsp.Request as DataRequestV2).RequestType.RequestID == min_requstid)
                {  continue; }
                LoadResponseV2(rsp,false, convertTimeArg);
            }
            // Set only when the main response names a security that is neither null nor bad.
            if(!Security.IsNullOrBad(min_resautyid_response.requestSecurity))
            {
                this.RequestSecurity = min_resautyid_response.requestSecurity;
            }
            AddStatisticInfo(data_response_v2, requestTime);
        }

        /// <summary>
        /// Gives empty collections for callers that fill the object themselves.
        /// </summary>
        public CandleReplyDataV2()
        {
            data = new List<Dictionary<Field, FieldValue>>();
            data_ex = new Dictionary<Field, FieldValue>();
        }

        /// <summary>
        /// Maps each converted time value to its row dictionary. It persists across LoadResponseV2
        /// calls, which is how secondary responses find the main rows.
        /// </summary>
        public Dictionary<FieldValue, Dictionary<Field, FieldValue>> TimeToDictionary = new Dictionary<FieldValue, Dictionary<Field, FieldValue>>();
        private void LoadResponseV2(DataResponseV2 data_response_v2, bool isMain,ConvertTimeArg convertTimeArg)
        {
            var data = data_response_v2.AsMergedSingleDataTable();
            if (data == null) return;
            // True only when no rows exist yet. In that case every row gets a new dictionary keyed
            // by its time.
            bool isfirst = this.data.Count == 0 ? true : false;


            // Columns are named "Field_<id>". The time column is "Field_1", and Substring(6) below
            // strips the "Field_" prefix, so "Field_1" gives id 1.
            var type_str = "Field_1";
            var time_field_index = data.Columns.IndexOf(type_str);
            foreach (DataRow row in data.Rows)
            {
                var col1_value = Convert.ToInt64(row[time_field_index]);
                FieldValue col1_fvalue;
                // Daily and longer periods turn the Unix timestamp into a "yyyyMMdd" string, and
                // second periods keep the raw number. Minute periods keep the raw number, or with
                // convertTimeArg convert it through TimeToOtherDateTime and back to a Unix
                // timestamp.
                if (!period.IsMinute)
                {
                    if(period.IsSecond)
                    {
                        col1_fvalue = new FieldValue(col1_value);
                    }
                    else
                    {
                        var datetime = Protocols.WeldalioHelper.UnixTimeStampToDateTime(col1_value);
                        col1_fvalue = new FieldValue(datetime.ToString("yyyyMMdd"));
                    }
                }
                else
                {
                    col1_fvalue = new FieldValue(col1_value);
                    if(convertTimeArg!= null)
                    {
                        convertTimeArg.TimeStamp = col1_value;
                        // col1_value itself is overwritten, so the date_time value written below
                        // matches this converted key.
                        col1_value = Protocols.WeldalioHelper.DateTimeToUnixTimeStamp(Protocols.WeldalioHelper.TimeToOtherDateTime(convertTimeArg));
                        col1_fvalue = new FieldValue(col1_value);
                    }
                }

                Dictionary<Field, FieldValue> dic;
                if (isfirst)
                {
                    dic = new Dictionary<Field, FieldValue>();
                    dic[QuoteFields.date_time] = col1_fvalue;
                    // If the main series repeats a time, both rows stay in data, but only the last
                    // one can be reached through this index.
                    TimeToDictionary[col1_fvalue] = dic;
                }
                else
                {
                    //只添加和主序列的结果集中有时间命中的结果集
                    if (!TimeToDictionary.TryGetValue(col1_fvalue, out dic))
                    {
                        // A main-series row with an unseen time still gets a new row. A secondary
                        // row with an unseen time is discarded.
                        if (!isMain)
                            continue;
                        else
                        {
                            dic = new Dictionary<Field, FieldValue>();
                            TimeToDictionary[col1_fvalue] = dic;
                        }
                    }
                }

                foreach (DataColumn col in data.Columns)
                {
                    // Columns whose name contains "_copy" are ignored, so they never overwrite a
                    // field.
                    if (!col.ColumnName.Contains("_copy"))
                    {
                        var qfield = DataModelConstants.GetQuoteField(Convert.ToUInt32(col.ColumnName.Substring(6)), TradeClass.Shanghai);
                        // The date_time field is rewritten in the same form as the key, so for
                        // each period type the stored time equals the lookup key.
                        if (qfield == QuoteFields.date_time)
                        {
                            FieldValue fv;
                            if (!period.IsMinute)
                            {
                                if (period.IsSecond)
                                {
                                    fv = new FieldValue(col1_value);
                                }
                                else
                                {
                                    var datetime = Protocols.WeldalioHelper.UnixTimeStampToDateTime(col1_value);
                                    fv = new FieldValue(datetime.ToString("yyyyMMdd"));
                                }
                            }
                            else
                            {
                                fv = new FieldValue(col1_value);
                            }
                            dic[qfield] = fv;
                        }
                        else
                        {
                            var value = row[col];
                            FieldValue fv = new FieldValue(value);
                            dic[qfield] = fv;
                        }

                    }
                }
                // Only the main series appends rows. Secondary loads change the dictionaries
                // already in data through their shared references.
                if (isMain)
                {
                    this.data.Add(dic);
                }
            }
        }
    }
    public class CodeListReplyData : ReplyData
    {
        public List<CodeListItem> data { get; private set; }
        /// <summary>
        /// Lines are split on '\n' and fields on '|' in the order code, market, name, new code.
        /// Fields after the fourth are ignored, and missing trailing fields stay empty. An empty
        /// new code falls back to the code, so "A|M|N" gives new code A. A bad response leaves the
        /// list empty and records no statistics.
        /// </summary>
        public CodeListReplyData(DataResponseV2 data_response)
        {
            DateTime requestTime = DateTime.Now;
            data = new List<CodeListItem>();
            var str = data_response.AsString();
            if (data_response.IsBad)  return;
            foreach (var s in str.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (s.Length == 0) continue;
                // Empty segments keep their position, so A||B gives code A, an empty market and name B.
                var info = s.Split(new[] { '|' }, StringSplitOptions.None);
                string code = string.Empty;
                string market = string.Empty;
                string name = string.Empty;
                string new_code = string.Empty;
                for (int i = 0; i < info.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            code = info[0];
                            break;
                        case 1:
                            market = info[1];
                            break;
                        case 2:
                            name = info[2];
                            break;
                        case 3:
                            new_code = info[3];
                            break;
                        default:
                            break;
                    }
                }
                if (new_code.Length == 0)
                    new_code = code;
                var item = new CodeListItem(name, code, market, new_code);
                data.Add(item);
            }
            AddStatisticInfo(new List<DataResponseV2> { data_response}, requestTime);
        }

        /// <summary>
        /// Keeps the given list as passed and records no statistics.
        /// </summary>
        public CodeListReplyData(List<CodeListItem> data)
        {
            this.data = data;
        }
    }

    public class ContributionReplyData : ReplyData
    {
        public List<Dictionary<Field, FieldValue>> data { get; }

        /// <summary>
        /// Rows pass through from the response without filtering.
        /// </summary>
        public ContributionReplyData(DataResponseV2 data_response)
        {
            DateTime requestTime = DateTime.Now;
            var temp_data = data_response.GetDataSetToDictionaryList();
            this.data = temp_data;
            AddStatisticInfo(new List<DataResponseV2> { data_response }, requestTime);
        }

        public ContributionReplyData(List<Dictionary<Field, FieldValue>> data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// Maps a version-list body with "retcode" and "hisList"; each item carries "time" as a string,
    /// "version" and "blockNum".
    /// </summary>
    public class CustomBlockVersion
    {
        [System.Text.Json.Serialization.JsonPropertyName("retcode")]
        public int StatusCode { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("hisList")]
        public List<CustomBlockVersionItemData> Values { get; set; }
    }

    public class CustomBlockVersionItemData
    {
        [System.Text.Json.Serialization.JsonPropertyName("time")]
        public string DeadlineTimestamp { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("version")]
        public int Version { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("blockNum")]
        public int Num { get; set; }
    }

    /// <summary>
    /// Maps an error body carrying "status_code" and "status_msg".
    /// </summary>
    public class CustomBlockVersionRevertErrorHttpResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
    }

    public class CustomItemsListData
    {
        public string TimeStamp;
        public long VersionID;
        public long Count;
        public DateTime DeadTime;
    }
}

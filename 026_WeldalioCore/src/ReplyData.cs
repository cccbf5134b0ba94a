/*
 * Turns protocol responses into reply objects: per-security field maps for realtime and
 * sensitive-parameter quotes, time-ordered rows for auction and trend pushes, and candle rows
 * merged from several responses by time. Most constructors skip responses whose IsBad is set.
 * Where securities and fields are supplied, they first seed placeholder entries, so the result
 * lists every requested pair even when no data came back. Realtime replies then run Calculate, so
 * calculated fields replace loaded or placeholder values. The candle and sensitive-parameter
 * loaders read a merged DataTable whose column names carry a field id after a six-character
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class RealtimeReplyData : ReplyData
    {
        /// <summary>
        /// Maps each security to its field values. Values are plain objects from DataPool or
        /// CalculatorCenter, and the loaders store the Security key itself under full_code.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> data { get; } = new Dictionary<Security, Dictionary<Field, object>>();

        public List<Field> notReplyedFields = new List<Field>();

        /// <summary>
        /// Builds the map only from securities found in the good responses; it adds no placeholders
        /// and no calculated fields.
        /// </summary>
        public RealtimeReplyData(IEnumerable<DataResponseV2> data_response_v2)
        {
            foreach (var single_response in data_response_v2)
            {
                if (!single_response.IsBad)
                {
                    LoadResponseV2(single_response);
                }
            }
        }

        /// <summary>
        /// Seeds the one requested security with null for every requested field except full_code,
        /// then loads a good response and runs Calculate. A field the server did not return
        /// therefore stays null unless it is a calculated one.
        /// </summary>
        public RealtimeReplyData(DataResponseV2 data_response_v2, Security security, ICollection<QuoteField> fields)
        {
            var fieldValues = new Dictionary<Field, object>();
            fieldValues[QuoteFields.full_code] = security;
            data[security] = fieldValues;
            foreach (var field in fields)
            {
                if (!field.Equals(QuoteFields.full_code))
                {
                    fieldValues[field] = null;
                }
            }
            if (!data_response_v2.IsBad)
            {
                LoadResponseV2(data_response_v2);
            }
            Calculate(fields);
        }

        /// <summary>
        /// Uses the same seeding as the single-security constructor, but for every requested
        /// security. Responses may also add unrequested securities, which get only their loaded
        /// fields plus any calculated ones, because Calculate walks all of data.
        /// </summary>
        public RealtimeReplyData(IEnumerable<DataResponseV2> data_response_v2, IEnumerable<Security> securities, ICollection<QuoteField> fields)
        {
            foreach (var sec in securities)
            {
                var fieldValues = new Dictionary<Field, object>();
                fieldValues[QuoteFields.full_code] = sec;
                data[sec] = fieldValues;
                foreach (var field in fields)
                {
                    if (!field.Equals(QuoteFields.full_code))
                    {
                        fieldValues[field] = null;
                    }
                }
            }
            // Loading after seeding lets returned values replace the null placeholders while
            // keeping entries for securities with no reply.
            foreach (var single_response in data_response_v2)
            {
                if (!single_response.IsBad)
                {
                    LoadResponseV2(single_response);
                }
            }
            Calculate(fields);
        }

        /// <summary>
        /// Loads and calculates first, then back-fills null for any requested field that is still
        /// missing. ContainsKey guards the back-fill, so loaded and calculated values are never
        /// overwritten. The back-fill runs only for a non-empty field list.
        /// </summary>
        public RealtimeReplyData(IEnumerable<DataResponseV2> data_response_v2, ICollection<QuoteField> fields)
        {
            foreach (var single_response in data_response_v2)
            {
                if (!single_response.IsBad)
                {
                    LoadResponseV2(single_response);
                }
            }
            Calculate(fields);
            if (fields != null && fields.Count > 0)
            {
                foreach (var item in data)
                {
                    Security sec = item.Key;
                    var fieldValue = item.Value;
                    foreach (var field in fields)
                    {
                        if (!fieldValue.ContainsKey(field))
                        {
                            fieldValue[field] = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For every security already in data, sets each requested field that CalculatorCenter
        /// recognises to CalculatorCenter.Calc(field, security). Constructors call it after
        /// loading, so the calculated value wins over anything the response carried for that field.
        /// </summary>
        public void Calculate(ICollection<QuoteField> fields)
        {
            foreach (var item in data)
            {
                foreach (var field in fields)
                {
                    if (CalculatorCenter.IsCalclatorId(field))
                    {
                        var value = CalculatorCenter.Calc(field, item.Key);
                        item.Value[field] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Merges a response's changed values into data: an existing security's map is updated in
        /// place, otherwise a new map is created. full_code is written after DataPool fills the
        /// map, so it ends as the Security key whatever the response held.
        /// </summary>
        private void LoadResponseV2(DataResponseV2 data_response_v2)
        {
            foreach (var item in data_response_v2.AsPushChanged())
            {
                Dictionary<Field, object> fieldValues = null;
                if (!data.TryGetValue(item.Key, out fieldValues))
                {
                    fieldValues = new Dictionary<Field, object>();
                    data[item.Key] = fieldValues;
                }
                DataPool.GetFieldObjects(item.Key, item.Value, fieldValues);
                fieldValues[QuoteFields.full_code] = item.Key;
            }
        }

        /// <summary>
        /// Loads without checking IsBad and runs no calculation.
        /// </summary>
        public RealtimeReplyData(DataResponseV2 data_response_v2)
        {
            LoadResponseV2(data_response_v2);
        }

        /// <summary>
        /// Adopts the caller's dictionary by reference instead of the initializer's empty one, so
        /// later changes through either reference are shared.
        /// </summary>
        public RealtimeReplyData(Dictionary<Security, Dictionary<Field, object>> data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// One time point of an auction push: its converted time and the value of each field in that
    /// row.
    /// </summary>
    public class AuctionPushDataItemV2
    {
        public AuctionPushDataItemV2(DateTime date_time, Dictionary<QuoteField, FieldValue> field_values)
        {
            this.date_time = date_time;
            this.field_values = field_values;
        }

        public DateTime date_time { get; private set; }
        public Dictionary<QuoteField, FieldValue> field_values { get; set; }
    }

    /// <summary>
    /// Holds the security named in the response extras, the merged table, and one item per row that
    /// has a date_time. When built from a response with no rows, data stays null.
    /// </summary>
    public class AuctionPushDataV2
    {
        public Security FullCode;
        public System.Data.DataTable table = null;

        public List<AuctionPushDataItemV2> data { get; private set; }

        public AuctionPushDataV2(List<AuctionPushDataItemV2> data)
        {
            this.data = data;
        }

        /// <summary>
        /// Counts timestamp seconds from the Unix epoch, subtracts timezone seconds, and adds 3600
        /// when isdaylight is set. With timezone -28800 the shift is +28800 s, so timestamp 0
        /// becomes 1970-01-01 08:00. The Kind stays Utc even though the wall time is shifted.
        /// </summary>
        public DateTime to_datetime(long timestamp, int timezone, bool isdaylight)
        {
            DateTime startIime = DateTime.SpecifyKind(new DateTime(1970, 1, 1, 0, 0, 0), DateTimeKind.Utc);
            DateTime currentTime = startIime.AddSeconds(timestamp);
            int shift = ((-timezone) + (isdaylight ? 3600 : 0));
            currentTime = currentTime.AddSeconds(shift);
            return currentTime;
        }

        public AuctionPushDataV2(Weldalio.Core.Protocols.DataResponseV2 rsp_v2)
        {
            var lst = rsp_v2.GetDataSetToDictionaryList();
            // The merged table is stored before the empty check, so it is kept even when there are
            // no rows.
            table = rsp_v2.AsMergedSingleDataTable();
            if (lst.Count == 0)
            {
                return;
            }
            var dfield_dic = rsp_v2.GetExtraDic();
            if (dfield_dic.ContainsKey(QuoteFields.full_code))
            {
                FullCode = new Security(dfield_dic[QuoteFields.full_code].ValueAsString());
            }

            // Auction times use a fixed -28800 offset without daylight saving; TrendPushDataV2
            // instead looks the zone up per security.
            var isdaylight = false;
            data = new List<AuctionPushDataItemV2>();
            foreach (var row in lst)
            {
                // Rows without date_time are dropped.
                if (row.ContainsKey(QuoteFields.date_time))
                {
                    var date_time = to_datetime((int)row[QuoteFields.date_time].value, -28800, isdaylight);
                    var fieldValues = new Dictionary<QuoteField, FieldValue>();
                    // Each key first gets bad_value. The second pass writes the real value under
                    // the field that Constants.GetQuoteField returns for the key's id, so a key
                    // whose id maps to a different field entry keeps bad_value.
                    foreach (var field in row.Keys)
                    {
                        fieldValues[field as QuoteField] = FieldValue.bad_value;
                    }
                    foreach (var item in row)
                    {
                        fieldValues[Weldalio.Core.Data.Constants.GetQuoteField(item.Key.FieldID)] = new FieldValue(item.Value.value);
                    }
                    data.Add(new AuctionPushDataItemV2(date_time, fieldValues));
                }
            }
        }
    }

    public class TrendPushDataItemV2
    {
        public TrendPushDataItemV2(DateTime date_time, Dictionary<QuoteField, FieldValue> field_values)
        {
            this.date_time = date_time;
            this.field_values = field_values;
        }

        public DateTime date_time { get; private set; }
        public Dictionary<QuoteField, FieldValue> field_values { get; set; }
    }

    /// <summary>
    /// Trend push rows: the security from the extras and one item per row with a date_time,
    /// converted with that security's time zone. data stays null when there are no rows.
    /// </summary>
    public class TrendPushDataV2
    {
        public Security FullCode;

        public List<TrendPushDataItemV2> data { get; private set; }

        public TrendPushDataV2(Weldalio.Core.Protocols.DataResponseV2 rsp_v2)
        {
            var lst = rsp_v2.GetDataSetToDictionaryList();
            var dfield_dic = rsp_v2.GetExtraDic();
            if (lst.Count == 0)
            {
                return;
            }
            // Defaults of -28800 seconds and no daylight saving apply when the extras carry no
            // full_code. Otherwise PublicDictionary supplies the zone and daylight flag for that
            // security.
            var timezone = -28800;
            var isdaylight = false;
            if (dfield_dic.ContainsKey(QuoteFields.full_code))
            {
                FullCode = new Security(dfield_dic[QuoteFields.full_code].ValueAsString());
                timezone = PublicDictionary.instance.get_time_zone(FullCode);
                isdaylight = PublicDictionary.instance.get_time_daylights(FullCode);
            }
            data = new List<TrendPushDataItemV2>();
            foreach (var row in lst)
            {
                if (row.ContainsKey(QuoteFields.date_time))
                {
                    var date_time = Weldalio.Core.Protocols.WeldalioHelper.ToDateTime((int)row[QuoteFields.date_time].value, timezone, isdaylight);

                    var fieldValues = new Dictionary<QuoteField, FieldValue>();
                    foreach (var field in row.Keys)
                    {
                        fieldValues[field as QuoteField] = FieldValue.bad_value;
                    }
                    foreach (var item in row)
                    {
                        fieldValues[Weldalio.Core.Data.Constants.GetQuoteField(item.Key.FieldID)] = new FieldValue(item.Value.value);
                    }
                    data.Add(new TrendPushDataItemV2(date_time, fieldValues));
                }
            }
        }

        /// <summary>
        /// Scans rows in order and returns the first whose full_code field, as text, equals the
        /// security's market text followed by its code; for example, market text M and code 600000
        /// match "M600000". It returns null when nothing matches or when any exception occurs,
        /// including when data is null after a reply with no rows.
        /// </summary>
        public Dictionary<QuoteField, FieldValue> find_data_by_security(Security security)
        {
            try
            {
                foreach (var data_item in data)
                {
                    foreach (var item in data_item.field_values)
                    {
                        if (item.Key.FieldID == QuoteFields.full_code.FieldID)
                        {
                            if (item.Value.ValueAsString().Equals(security.Market.ToString() + security.Code.ToString()))
                            {
                                return data_item.field_values;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    /// <summary>
    /// Builds candle rows from one main response and merges columns from the other responses into
    /// main rows that share the same time key.
    /// </summary>
    public class CandleReplyDataV2 : ReplyData
    {
        public Period period;
        /// <summary>
        /// Time key to row dictionary, shared across loads so that secondary responses find the
        /// rows the main load created.
        /// </summary>
        private Dictionary<FieldValue, Dictionary<Field, FieldValue>> TimeToDictionary = new Dictionary<FieldValue, Dictionary<Field, FieldValue>>();

        public CandleReplyDataV2(IEnumerable<DataResponseV2> data_response_v2, Period pe)
        {
            data = new List<Dictionary<Field, FieldValue>>();
            data_ex = new Dictionary<Field, FieldValue>();
            period = pe;

            // The good response with the smallest RequestID is the main one; its rows decide which
            // times appear in data and in what order. If every response is bad, data stays empty.
            uint minID = uint.MaxValue;
            DataResponseV2 mainResponse = null;
            foreach (var response in data_response_v2)
            {
                if (response.IsBad)
                    continue;
                // RequestType comes from the request cast to DataRequestV2.
                uint requestID = (response.Request as DataRequestV2).RequestType.RequestID;
                if (requestID < minID)
                {
                    mainResponse = response;
                    minID = requestID;
                }
            }
            if (mainResponse == null)
                return;
            LoadResponseV2(mainResponse, true);

            // Every other good response is merged afterwards, so main rows always exist before
            // anything is merged into them.
            foreach (var response in data_response_v2)
            {
                if (response.IsBad || (response.Request as DataRequestV2).RequestType.RequestID == minID)
                    continue;

                LoadResponseV2(response, false);
            }
        }

        private void LoadResponseV2(DataResponseV2 data_response_v2, bool isMain)
        {
            var data_table = data_response_v2.AsMergedSingleDataTable();
            // True only while data is still empty, so the main load starts the index; later loads
            // see false once the main load has added rows.
            bool newTable = data.Count == 0;
            // The column named Field_1 supplies the time that keys each row.
            int timeColumnIndex = data_table.Columns.IndexOf("Field_1");

            foreach (DataRow row in data_table.Rows)
            {
                Dictionary<Field, FieldValue> values;
                FieldValue time_value;
                Int32 timestamp = Convert.ToInt32(row[timeColumnIndex]);

                // Minute periods key rows by the raw Unix timestamp. Other periods key by the
                // yyyyMMdd date, so every timestamp falling on one day maps to the same row.
                if (period.IsMinute)
                {
                    time_value = new FieldValue(timestamp);
                }
                else
                {
                    DateTime time = WeldalioHelper.UnixTimeStampToDateTime(timestamp);
                    time_value = new FieldValue(time.ToString("yyyyMMdd"));
                }
                if (newTable)
                {
                    values = new Dictionary<Field, FieldValue>();
                    values[QuoteFields.date_time] = time_value;
                    TimeToDictionary[time_value] = values;
                }
                else if (!TimeToDictionary.TryGetValue(time_value, out values))
                {
                    if (!isMain)
                        continue;
                    values = new Dictionary<Field, FieldValue>();
                    TimeToDictionary[time_value] = values;
                }
                foreach (DataColumn column in data_table.Columns)
                {
                    // Columns containing _copy are skipped. Other names carry the field id after
                    // six characters; for example, Field_7 gives id 7.
                    if (column.ColumnName.Contains("_copy"))
                        continue;
                    var fieldID = Data.Constants.GetQuoteField(Convert.ToUInt32(column.ColumnName.Substring(6)));

                    // date_time is stored with the same minute-or-date encoding as the row key.
                    if (fieldID == QuoteFields.date_time)
                    {
                        timestamp = Convert.ToInt32(row[column]);

                        FieldValue value;
                        if (period.IsMinute)
                        {
                            value = new FieldValue(timestamp);
                        }
                        else
                        {
                            DateTime time = WeldalioHelper.UnixTimeStampToDateTime(timestamp);
                            value = new FieldValue(time.ToString("yyyyMMdd"));
                        }
                        values[fieldID] = value;

                    }
                    else
                    {
                        // Other cells are wrapped as they are, and a secondary response overwrites
                        // a field of the same id already in the main row.
                        FieldValue val = new FieldValue(row[column]);
                        values[fieldID] = val;
                    }
                }
                // Only main rows are appended, in table order; secondary rows just change
                // dictionaries reached through TimeToDictionary.
                if (isMain)
                {
                    data.Add(values);
                }
            }
        }

        public List<Dictionary<Field, FieldValue>> data { get; private set; }
        /// <summary>
        /// Created empty by the constructor and not filled by the loaders.
        /// </summary>
        public Dictionary<Field, FieldValue> data_ex { get; set; }
    }

    /// <summary>
    /// Fills requested securities and fields from response tables, leaving "--" for any value not
    /// returned.
    /// </summary>
    public class SensitiveParameterReplyData : ReplyData
    {
        public Dictionary<Security, Dictionary<Field, object>> data { get; } = new Dictionary<Security, Dictionary<Field, object>>();

        public SensitiveParameterReplyData(IEnumerable<DataResponseV2> dataResponseV2, IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
        {
            // A null securities list leaves data empty and ignores the responses.
            if (securities == null)
                return;
            foreach (var sec in securities)
            {
                var fieldValues = new Dictionary<Field, object>();
                fieldValues[QuoteFields.full_code] = sec;
                data[sec] = fieldValues;
                foreach (var field in fields)
                {
                    if (!field.Equals(QuoteFields.full_code))
                    {
                        fieldValues[field] = "--";
                    }
                }
            }
            // Responses are merged in order, so a later response's value for the same security and
            // field replaces an earlier one.
            foreach (var single_response in dataResponseV2)
            {
                if (!single_response.IsBad)
                {
                    LoadResponseV2(single_response, securities);
                }
            }
        }

        /// <summary>
        /// Each row is matched to a requested security by comparing the full_code cell's text with
        /// Security.ToString. Rows with no match are dropped. A matched row's cells replace that
        /// security's placeholders, with full_code stored as the Security object.
        /// </summary>
        private void LoadResponseV2(DataResponseV2 dataResponseV2, IEnumerable<Security> securities)
        {
            var reply_table = dataResponseV2.AsMergedSingleDataTable();

            int i = 0;
            foreach (System.Data.DataRow row in reply_table.Rows)
            {
                var fieldValues = new Dictionary<Field, object>();
                Security security = Security.BadSecurity;
                foreach (System.Data.DataColumn column in reply_table.Columns)
                {
                    if (column.ColumnName.Contains("_copy"))
                        continue;
                    var fieldid = Data.Constants.GetQuoteField(Convert.ToUInt32(column.ColumnName.Substring(6)));
                    fieldValues[fieldid] = row[column];

                    if (fieldid == QuoteFields.full_code)
                    {
                        // The match is only against the requested list, so a code the caller did
                        // not ask for resolves to BadSecurity.
                        security = securities.FirstOrDefault(x => x.ToString().Equals(row[column].ToString())) ?? Security.BadSecurity;
                        fieldValues[fieldid] = security;
                    }
                }
                // Indexing data[security] works because only requested securities, all seeded by
                // the constructor, can match.
                if (!security.IsBad)
                    foreach (var kv in fieldValues)
                        data[security][kv.Key] = kv.Value;
                i++;
            }
        }
    }
}

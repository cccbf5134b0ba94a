/*
 * Builds a map from each security to its field values out of realtime V2 responses. A constructor
 * may first seed the map, either by adopting a caller's dictionary or by pre-filling each
 * requested field with null. It then merges every response whose IsBad is false through
 * LoadResponseV2, and some constructors then run Calculate for derived fields. Each parsing
 * constructor ends with AddStatisticInfo, which stamps parse times on the responses.
 * RealtimeReplyDataWithCache passes its own map as initData, so the loading done here fills that
 * object directly.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Protocols;
using static Weldalio.Core.Data.DataModelConstants;

namespace Weldalio.Core
{
    public class RealtimeReplyData : ReplyData
    {
        /// <summary>
        /// The inner map holds field-to-value pairs, and its full_code entry holds the Security
        /// object itself rather than a code string.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> data { get; } = new Dictionary<Security, Dictionary<Field, object>>();
        public List<Field> notReplyedFields = new();
        /// <summary>
        /// This overload neither runs Calculate nor adds null placeholders, so only fields present
        /// in the responses appear.
        /// </summary>
        public RealtimeReplyData(IEnumerable<Core.Protocols.DataResponseV2> data_response_v2, Dictionary<Security, Dictionary<Field, object>>? initData = null)
        {
            DateTime startTime = DateTime.Now;
            if(initData != null)
            {
                // The caller's dictionary is adopted rather than copied, so every write below also
                // lands in initData.
                data = initData;
            }
            foreach (var response in data_response_v2)
            {
                if(response.IsBad== false)
                    LoadResponseV2(response);
            }

            // Bad responses are skipped for loading but still passed here, so their trace times
            // are recorded too.
            AddStatisticInfo(data_response_v2, startTime);
        }

        /// <summary>
        /// Wraps an existing map with no parsing, calculation or timing.
        /// </summary>
        public RealtimeReplyData(Dictionary<Security, Dictionary<Field, object>> data)
        {
            this.data = data;
        }

        /// <summary>
        /// Pre-fills every requested field with null for the one security, so each requested field
        /// is present even when the reply lacks it.
        /// </summary>
        public RealtimeReplyData(Core.Protocols.DataResponseV2 data_response_v2, Security security, ICollection<QuoteField> fields)
        {
            DateTime startTime = DateTime.Now;
            Dictionary<Field, object> d = new Dictionary<Field, object>();
            d[QuoteFields.full_code] = security;
            data[security] = d;
            foreach (var f in fields)
            {
                // full_code is skipped so the Security object stored above is not overwritten with
                // null.
                if (!f.Equals(QuoteFields.full_code))
                {
                    d[f] = null;
                }
            }
            if (data_response_v2.IsBad == false)
            {
                LoadResponseV2(data_response_v2);
            }
            // Runs even when the response is bad, so derived fields still get values.
            Calculate(fields);

            AddStatisticInfo(new List<DataResponseV2> { data_response_v2 }, startTime);
        }

        public RealtimeReplyData(Core.Protocols.DataResponseV2 data_response_v2)
        {
            DateTime startTime = DateTime.Now;
            // Unlike the other overloads, this one loads the response without checking IsBad.
            LoadResponseV2(data_response_v2);

            AddStatisticInfo(new List<DataResponseV2> { data_response_v2 }, startTime);
        }

        public RealtimeReplyData(IEnumerable<Core.Protocols.DataResponseV2> data_response_v2, IEnumerable<Security> securities, ICollection<QuoteField> fields, Dictionary<Security, Dictionary<Field, object>>? initData = null)
        {
            DateTime startTime = DateTime.Now;
            if (initData != null)
            {
                data = initData;
            }
            foreach (var security in securities)
            {
                // Each listed security gets a fresh inner map, which replaces any entry initData
                // already had for it.
                Dictionary<Field, object> d = new Dictionary<Field, object>();
                d[QuoteFields.full_code] = security;
                data[security] = d;
                foreach (var f in fields)
                {
                    if (!f.Equals(QuoteFields.full_code))
                    {
                        d[f] = null;
                    }
                }
            }
            foreach (var response in data_response_v2)
            {
                if (response.IsBad == false)
                {
                    LoadResponseV2(response);
                }
            }
            Calculate(fields);

            AddStatisticInfo(data_response_v2, startTime);
        }

        public RealtimeReplyData(IEnumerable<Core.Protocols.DataResponseV2> data_response_v2, ICollection<QuoteField> fields, Dictionary<Security, Dictionary<Field, object>>? initData = null)
        {
            DateTime startTime = DateTime.Now;
            if (initData != null)
            {
                data = initData;
            }
            foreach (var response in data_response_v2)
            {
                if (response.IsBad == false)
                {
                    LoadResponseV2(response);
                }
            }
            // Calculate runs before the null fill, so the fill only adds keys that neither the
            // responses nor the calculator supplied. The fill covers only securities already in
            // the map, meaning those from the responses or from initData.
            Calculate(fields);
            if (fields != null)
            {
                if (fields.Count > 0)
                {
                    foreach (var m in data)
                    {
                        Security s = m.Key;
                        Dictionary<Field, object> field_value = m.Value;
                        foreach (var f in fields)
                        {
                            if (!field_value.ContainsKey(f))
                            {
                                field_value[f] = null;
                            }
                        }
                    }
                }
            }
            AddStatisticInfo(data_response_v2, startTime);
        }

        /// <summary>
        /// For each security and each field that CalculatorCenter reports as a calculator id, the
        /// computed value is stored and replaces any loaded value.
        /// </summary>
        public void Calculate(ICollection<QuoteField> fields)
        {
            foreach (var v in data)
            {
                foreach (var f in fields)
                {
                    if (CalculatorCenter.IsCalclatorId(f))
                    {
                        var value = CalculatorCenter.Calc(f, v.Key);
                        v.Value[f] = value;
                    }
                }
            }
        }

        /// <summary>
        /// For each security in AsPushChanged, gets or creates its inner map and lets
        /// DataPool.GetFieldObjects write into it. This merges into existing values rather than
        /// replacing the map.
        /// </summary>
        private void LoadResponseV2(Core.Protocols.DataResponseV2 data_response_v2)
        {
            foreach (var de in data_response_v2.AsPushChanged())
            {
                Dictionary<Field, object>? o_dict = null;
                if (!data.TryGetValue(de.Key, out o_dict))
                {
                    o_dict = new Dictionary<Field, object>();
                    data[de.Key] = o_dict;
                }
                Core.Protocols.DataPool.GetFieldObjects(de.Key, de.Value, o_dict);
                // Written after GetFieldObjects, so the Security key always wins over whatever the
                // pool put under full_code.
                o_dict[QuoteFields.full_code] = de.Key;
            }
        }
    }
}

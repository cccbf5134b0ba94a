/*
 * Turns a push response into a list of rows, one dictionary per changed security. Each row maps
 * fields to values fetched from DataPool and stores the Security itself under
 * QuoteFields.full_code. Lookups find a row by scanning the list for a full_code entry equal to
 * the given security. The first time a row is found, prev_close is added from DataPool, plus
 * pre_settlement for future or spot markets. Calculate relies on that lookup to write
 * calculator-field results into the matching rows. ExtraData is taken from the response alongside
 * the rows.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.IO.Compression;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    public class GenericSubscribePushData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Dictionary<Field, object>> dataList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<QuoteField, FieldValue> extraData;

        public List<Dictionary<Field, object>> data
        {
            get
            {
                return this.dataList;
            }
            private set
            {
                this.dataList = value;
            }
        }

        public Dictionary<QuoteField, FieldValue> ExtraData
        {
            get
            {
                return this.extraData;
            }
            private set
            {
                this.extraData = value;
            }
        }

        /// <summary>
        /// Builds one row per entry of AsPushChanged, asking DataPool only for the fields that
        /// entry lists as changed. No calculator fields are computed here.
        /// </summary>
        public GenericSubscribePushData(DataResponseV2 rsp_v2)
        {
            Dictionary<Security, List<QuoteField>> dictionary = rsp_v2.AsPushChanged();
            data = new List<Dictionary<Field, object>>();
            ExtraData = rsp_v2.GetExtraData();
            using (Dictionary<Security, List<QuoteField>>.Enumerator enumerator = dictionary.GetEnumerator())
            {
                checked
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<Security, List<QuoteField>> pushKeyvalue = enumerator.Current;
                        Dictionary<Field, object> fieldObjects = DataPool.GetFieldObjects(pushKeyvalue.Key, pushKeyvalue.Value, null);
                        // Tagging the row with its Security is what lets find_data_by_security and
                        // GetSecurities locate it later.
                        fieldObjects[QuoteFields.full_code] = pushKeyvalue.Key;
                        data.Add(fieldObjects);
                    }
                }
            }
        }

        /// <summary>
        /// Same as the other response constructor, except that rows DataPool returns as null are
        /// skipped. Calculator fields from fields are computed once all rows are built.
        /// </summary>
        public GenericSubscribePushData(DataResponseV2 rsp_v2, ICollection<QuoteField> fields)
        {
            Dictionary<Security, List<QuoteField>> dictionary = rsp_v2.AsPushChanged();
            data = new List<Dictionary<Field, object>>();
            ExtraData = rsp_v2.GetExtraData();
            checked
            {
                using (Dictionary<Security, List<QuoteField>>.Enumerator enumerator = dictionary.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<Security, List<QuoteField>> pushKeyvalue = enumerator.Current;
                        Dictionary<Field, object> fieldObjects = DataPool.GetFieldObjects(pushKeyvalue.Key, pushKeyvalue.Value, null);
                        if (fieldObjects == null)
                        {
                            continue;
                        }
                        fieldObjects[QuoteFields.full_code] = pushKeyvalue.Key;
                        data.Add(fieldObjects);
                    }
                }
                // Must run after the loop, because Calculate finds each security through the rows
                // just added.
                Calculate(fields);
            }
        }

        /// <summary>
        /// For each field that CalculatorCenter recognises as a calculator id, computes a value for
        /// every security in the rows and stores it in that row under the field. Other fields are
        /// left untouched. Securities are gathered once up front, so the cost is one row scan per
        /// calculator field and security.
        /// </summary>
        public void Calculate(ICollection<QuoteField> fields)
        {
            List<Security> securities = GetSecurities();
            foreach (QuoteField quoteField in fields)
            {
                checked
                {
                    if (CalculatorCenter.IsCalclatorId(quoteField))
                    {
                        foreach (Security current in securities)
                        {
                            Dictionary<Field, object> dictionary = find_data_by_security(current);
                            dictionary[quoteField] = CalculatorCenter.Calc(quoteField, current);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps rows supplied by the caller, keeping the same list instance.
        /// </summary>
        public GenericSubscribePushData(List<Dictionary<Field, object>> data)
        {
            this.data = data;
            this.ExtraData = this.ExtraData;
        }

        /// <summary>
        /// Scans rows in list order and returns the first one whose full_code entry equals
        /// security; the key is matched by FieldID, not by Field equality. With no match, or if the
        /// scan throws, it returns null. A match adds any missing prev_close, and pre_settlement
        /// for future or spot markets, to the stored row, so a second lookup finds them already
        /// present.
        /// </summary>
        public Dictionary<Field, object> find_data_by_security(Security security)
        {
            checked
            {
                Dictionary<Field, object> result;
                try
                {
                    using (List<Dictionary<Field, object>>.Enumerator enumerator = data.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            Dictionary<Field, object> current = enumerator.Current;
                            using (Dictionary<Field, object>.Enumerator enumerator2 = current.GetEnumerator())
                            {
                                while (enumerator2.MoveNext())
                                {
                                    KeyValuePair<Field, object> current2 = enumerator2.Current;
                                    if (current2.Key.FieldID == QuoteFields.full_code.FieldID)
                                    {
                                        // The cast assumes the full_code value is a Security. Any
                                        // other type throws, and the catch turns the lookup into
                                        // null.
                                        if (((Security)current2.Value).Equals(security))
                                        {
                                            if (!current.ContainsKey(QuoteFields.prev_close))
                                            {
                                                object value = DataPool.GetValue(security, QuoteFields.prev_close);
                                                current[QuoteFields.prev_close] = value;
                                            }
                                            if (security.Market.IsFutureOrSpot() && !current.ContainsKey(QuoteFields.pre_settlement))
                                            {
                                                object value2 = DataPool.GetValue(security, QuoteFields.pre_settlement);
                                                current[QuoteFields.pre_settlement] = value2;
                                            }
                                            result = current;
                                            return result;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                result = null;
                return result;
            }
        }

        /// <summary>
        /// Prefers the value stored in the row and falls back to DataPool for fields the row lacks.
        /// When the security has no row, the null dictionary throws, and the catch returns null
        /// instead of a DataPool value.
        /// </summary>
        public object find_data_by_security_and_field(Security security, QuoteField field)
        {
            checked
            {
                try
                {
                    Dictionary<Field, object> dictionary = find_data_by_security(security);
                    if (dictionary.ContainsKey(field))
                    {
                        return dictionary[field];
                    }
                    object value = DataPool.GetValue(security, field);
                    return value;
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// True exactly when find_data_by_security finds a row. As a side effect it fills
        /// prev_close and pre_settlement into that row.
        /// </summary>
        public bool contains_security(Security security)
        {
            checked
            {
                bool result = find_data_by_security(security) != null;
                return result;
            }
        }

        /// <summary>
        /// Collects the Security of every row in list order. If the scan fails partway, the
        /// securities gathered so far are returned.
        /// </summary>
        public List<Security> GetSecurities()
        {
            List<Security> list = new List<Security>();
            checked
            {
                try
                {
                    using (List<Dictionary<Field, object>>.Enumerator enumerator = data.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            Dictionary<Field, object> current = enumerator.Current;
                            using (Dictionary<Field, object>.Enumerator enumerator2 = current.GetEnumerator())
                            {
                                while (enumerator2.MoveNext())
                                {
                                    KeyValuePair<Field, object> current2 = enumerator2.Current;
                                    if (current2.Key.FieldID == QuoteFields.full_code.FieldID)
                                    {
                                        list.Add((Security)current2.Value);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                return list;
            }
        }
    }
}

/*
 * Caches quote field values per security, grouped by market. Each Market maps to a ResultStore,
 * whose sections are keyed by security code and map field ids to raw values. MergeDataTable writes
 * rows, and the Get methods read them back. MarketChanged drops the stores of markets that match a
 * main market name. The methods here hold lockObj around each pool access.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System.Collections.Concurrent;
using Weldalio.Api.Quotes.Protocols.GMS;
using App.Text;
using DataProtocolHandlers;

namespace Weldalio.Api.Quotes.Protocols.Infrastructure
{
    public partial class DataPoolImpl
    {
        private object lockObj = new object();

        private Dictionary<Market, ResultStore> _dataPool = new Dictionary<Market, ResultStore>();

        /// <summary>
        /// Fills the given dictionary (or a new one when null) with a FieldValue for each requested
        /// field found in the security's section. Uncached fields are left out, and existing
        /// entries stay. A bad security, unknown market or missing section returns the dictionary
        /// unchanged.
        /// </summary>
        public Dictionary<Field, FieldValue> GetFieldValues(Security security, List<QuoteField> fields,
            Dictionary<Field, FieldValue> dic = null)
        {
            lock (lockObj)
            {
                if (dic == null)
                {
                    dic = new Dictionary<Field, FieldValue>();
                }

                if (Security.IsNullOrBad(security))
                {
                    return dic;
                }

                ResultStore fvs;
                if (_dataPool.TryGetValue(security.Market, out fvs))
                {
                    var map = fvs.GetSection($"{security.Code}");
                    if (map == null)
                    {
                        return dic;
                    }

                    foreach (var field in fields)
                    {
                        if (map.ContainsKey(field.FieldID))
                        {
                            dic[field] = new FieldValue(map[field.FieldID]);
                        }
                    }

                    return dic;
                }

                return dic;
            }
        }


        public Dictionary<Field, object> GetFieldObjects(Security security, List<QuoteField> fields,
            Dictionary<Field, object> dic = null)
        {
            return GetFieldObjects<Field>(security, fields, dic);
        }

        /// <summary>
        /// The return value separates three cases. Null means a bad security, unknown market or
        /// missing section. DBNull.Value means the section exists without the field. Otherwise the
        /// stored object is returned.
        /// </summary>
        public Object GetValue(Security security, QuoteField field)
        {
            lock (lockObj)
            {
                if (Security.IsNullOrBad(security))
                {
                    return null;
                }

                ResultStore fvs;
                if (_dataPool.TryGetValue(security.Market, out fvs))
                {
                    var map = fvs.GetSection($"{security.Code}");
                    if (map == null)
                    {
                        return null;
                    }

                    if (!map.ContainsKey(field.FieldID))
                    {
                        return DBNull.Value;
                    }

                    return map[field.FieldID];
                }

                return null;
            }
        }

        public double GetDoubleValue(Security security, QuoteField field)
        {
            var o = GetValue(security, field);
            // Anything not stored as a boxed double gives NaN. For example, a stored int 5 gives
            // NaN, not 5.0.
            return o != null && o is double ? (double) o : double.NaN;
        }

        /// <summary>
        /// Parses the first row's StringTable.Text79 column with Security.FromString. A missing
        /// column or a parse exception leaves Security.BadSecurity. An empty table still throws
        /// from Rows[0], which sits outside the try.
        /// </summary>
        private Security SecurityFromTable(DataTable pTable)
        {
            var idx = pTable.Columns.IndexOf(StringTable.Text79());
            var row = pTable.Rows[0];
            var result = Security.BadSecurity;

            try
            {
                if (idx >= 0)
                {
                    result = Security.FromString(row[idx] as string);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        private void MarketChangedImpl(string preMain)
        {
            // Only a two-character name removes anything. Keys are copied with ToArray first, so
            // the dictionary isn't modified while it is enumerated.
            if (preMain.Length == 2)
            {
                var markets = _dataPool.Keys.Where(m => m.IsMatchMainMarketName(preMain)).ToArray();
                foreach (var m in markets)
                {
                    _dataPool.Remove(m);
                }
            }
        }

        public void MarketChanged(String mainMarketName)
        {
            lock (lockObj)
            {
                MarketChangedImpl(mainMarketName);
            }
        }

        /// <summary>
        /// Creates the market's store and the code's section on first write, then writes each pair
        /// by FieldID, overwriting older values. With isPush, doubles or strings flagged by
        /// IsPushNoUpdate are skipped, so the cached value stays. full_code always stores the
        /// security's code, not the incoming value.
        /// </summary>
        public void MergeDataTable<T>(Security security, IDictionary<T, object> data, bool isPush = false) where T : Field
        {
            lock (lockObj)
            {
                ResultStore tb;
                if (!_dataPool.TryGetValue(security.Market, out tb))
                {
                    tb = new ResultStore();
                    _dataPool[security.Market] = tb;
                }

                var row = tb.GetSection($"{security.Code}");
                if (row == null)
                {
                    row = tb.AddSection($"{security.Code}");
                }

                foreach (var pair in data)
                {
                    if (isPush)
                    {
                        if (pair.Value is Double && ((double) pair.Value).IsPushNoUpdate(pair.Key))
                        {
                            continue;
                        }
                        else if (pair.Value is String && ((string) pair.Value).IsPushNoUpdate())
                        {
                            continue;
                        }
                    }

                    if (pair.Key.FieldID == QuoteFields.full_code.FieldID)
                    {
                        row[QuoteFields.full_code.FieldID] = $"{security.Code}";
                    }
                    else
                    {
                        row[pair.Key.FieldID] = pair.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the full_code value as a Security, or parses its text, and merges the whole
        /// dictionary under it. A missing key or a null or bad security returns
        /// Security.BadSecurity and writes nothing.
        /// </summary>
        public Security MergeDataTable(Dictionary<QuoteField, Object> data, bool isPush)
        {
            var key = data.Keys.FirstOrDefault(g => g.FieldID == QuoteFields.full_code.FieldID);
            if (key == null)
            {
                return Security.BadSecurity;
            }

            Security security = data[key] as Security;
            if (security == null)
            {
                var str = data[key].ToString();
                security = Security.FromString(str);
            }

            if (Security.IsNullOrBad(security))
            {
                return Security.BadSecurity;
            }
            else
            {
                MergeDataTable(security, data, isPush);
                return security;
            }
        }
    }
}

/*
 * Turns a push response into one field dictionary per security and answers lookups against them.
 * Each entry from AsPushChanged goes through DataPool.GetFieldObjects, is tagged with its security
 * under full_code, and is appended to data. Lookups scan that list for the dictionary whose
 * full_code equals the security. On a hit they also write prev_close into the stored dictionary if
 * it is missing, and pre_settlement as well for future or spot markets, so lookups change the data
 * they read. The constructor that takes a field list also runs Calculate, which writes
 * CalculatorCenter results into each security's dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes;
using Weldalio.Gms.Wrapper;

namespace Weldalio.Api.Quotes
{
    public class GenericSubscribePushData
    {
        private List<Dictionary<Field, object>> _data;
        private Dictionary<QuoteField, FieldValue> _extraData;

        private IDictionary<string, FieldValue> _extraDictionary;

        public List<Dictionary<Field, object>> data
        {
            get { return _data; }
            private set { _data = value; }
        }

        public Dictionary<QuoteField, FieldValue> ExtraData
        {
            get { return _extraData; }
            private set { _extraData = value; }
        }

        public IDictionary<string, FieldValue> ExtraDictionary
        {
            get { return _extraDictionary; }
            private set { _extraDictionary = value; }
        }

        public GenericSubscribePushData(IDataResponse rsp)
        {
            var rspSecData = rsp.AsPushChanged();
            data = new List<Dictionary<Field, object>>();
            // ExtraData is set only for DataResponseV2 responses and stays null for any other
            // response type.
            if (rsp is DataResponseV2 datav2)
            {
                ExtraData = datav2.GetExtraDic();
            }
            foreach (var p in rspSecData)
            {
                var t = DataPool.GetFieldObjects(p.Key, p.Value);
                // The security stored under full_code is the key that find_data_by_security and
                // GetSecurities later match on.
                t[QuoteFields.full_code] = p.Key;
                data.Add(t);
            }
        }

        public GenericSubscribePushData(IDataResponse rsp, ICollection<QuoteField> fields)
        {
            var rspSecData = rsp.AsPushChanged();
            data = new List<Dictionary<Field, object>>();
            if (rsp is DataResponseV2 datav2)
            {
                ExtraData = datav2.GetExtraDic();
            }
            foreach (var p in rspSecData)
            {
                var t = DataPool.GetFieldObjects(p.Key, p.Value);
                // Entries with no field dictionary are dropped, so data can hold fewer entries
                // than the response.
                if (t == null) continue;
                t[QuoteFields.full_code] = p.Key;
                data.Add(t);
            }

            this.Calculate(fields);
        }

        /// <summary>
        /// 计算需要计算的数据
        /// </summary>
        public void Calculate(ICollection<QuoteField> fields)
        {
            // Securities are collected once. Then, for each field that CalculatorCenter
            // recognises, every security's dictionary gets the computed value, overwriting any
            // pushed value for that field.
            var securities = GetSecurities();
            foreach (var field in fields)
            {
                if (CalculatorCenter.IsCalclatorId(field))
                {
                    foreach (var sec in securities)
                    {
                        var dic = this.find_data_by_security(sec);
                        dic[(Field)field] = CalculatorCenter.Calc(field, sec);
                    }
                }
            }
        }

        /// <summary>
        /// The list reference is stored as given, not copied, so later changes to it are visible
        /// here.
        /// </summary>
        public GenericSubscribePushData(List<Dictionary<Field, object>> data)
        {
            this.data = data;
            this.ExtraData = ExtraData;
        }

        /// <summary>find_data_by_security under the name its newer callers use.</summary>
        public Dictionary<Field, object> FindDataBySecurity(Security security) => find_data_by_security(security);

        /// <summary>
        /// Linear scan in list order; the first dictionary whose full_code value equals the
        /// security wins. The writes below happen just before the return, so the enumeration over
        /// dic never advances after the dictionary changes. Any exception during the scan, such as
        /// a full_code value that is not a Security, is swallowed and gives null, the same result
        /// as a miss.
        /// </summary>
        public Dictionary<Field, object> find_data_by_security(Security security)
        {
            try
            {
                foreach (var dic in data)
                {
                    foreach (var tt in dic)
                    {
                        if (tt.Key.FieldID == QuoteFields.full_code.FieldID)
                        {
                            if (((Security)tt.Value).Equals(security))
                            {
                                // A missing prev_close is fetched from DataPool and kept, so later
                                // lookups reuse the stored value.
                                if (!dic.ContainsKey(QuoteFields.prev_close))
                                {
                                    var tmpV = DataPool.GetValue(security, QuoteFields.prev_close);
                                    dic[QuoteFields.prev_close] = tmpV;
                                }

                                // pre_settlement is filled the same way, but only for markets
                                // where IsFutureOrSpot holds.
                                if (security.Market.IsFutureOrSpot()&&
                                    !dic.ContainsKey(QuoteFields.pre_settlement))
                                {
                                    var tmpV = DataPool.GetValue(security, QuoteFields.pre_settlement);
                                    dic[QuoteFields.pre_settlement] = tmpV;
                                }
                                return dic;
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

        /// <summary>
        /// Returns the pushed value when there is one; otherwise it falls back to DataPool,
        /// including for securities that are not in this push.
        /// </summary>
        public object find_data_by_security_and_field(Security security, QuoteField field)
        {
            var dic = find_data_by_security(security);
            if (dic != null)
            {
                if (dic.TryGetValue(field, out var v))
                {
                    return v;
                }
            }

            var tmpV = DataPool.GetValue(security, field);
            return tmpV;
        }

        /// <summary>
        /// Goes through find_data_by_security, so a true result also fills prev_close and
        /// pre_settlement in that security's dictionary.
        /// </summary>
        public bool contains_security(Security security)
        {
            return find_data_by_security(security) != null;
        }

        /// <summary>
        /// Collects securities in list order; an exception, such as a non-Security full_code value,
        /// ends the scan and returns what was found so far.
        /// </summary>
        public List<Security> GetSecurities()
        {
            List<Security> secs = new List<Security>();
            try
            {
                foreach (var dic in data)
                {
                    foreach (var tt in dic)
                    {
                        if (tt.Key.FieldID == QuoteFields.full_code.FieldID)
                        {
                            secs.Add((Security)tt.Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return secs;
        }
    }
}

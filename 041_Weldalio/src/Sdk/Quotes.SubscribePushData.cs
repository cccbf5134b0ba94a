/*
 * Wraps pushed quote updates as a list of per-security field dictionaries, each tagged with its
 * Security under the full_code field. Two constructors build that list from a DataResponseV2
 * through AsPushChanged and DataPool.GetFieldObjects; one of them also adds calculator-derived
 * fields through Calculate. Every lookup scans the list linearly for the dictionary whose
 * full_code equals the security. A successful lookup writes missing prev_close, and pre_settlement
 * for future or spot markets, from DataPool into that dictionary. Lookup exceptions are swallowed
 * and turned into null or a partial result.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    namespace Quotes
    {
        public class GenericSubscribePushData
        {
            /// <summary>
            /// One dictionary per security; the list-taking constructor stores the caller's list
            /// reference itself, so later changes through either side are seen by both.
            /// </summary>
            public List<Dictionary<Field, object>> data { get; private set; }
            public GenericSubscribePushData(DataResponseV2 rsp_v2)
            {
                Dictionary<Security, List<QuoteField>> dic = rsp_v2.AsPushChanged();
                data = new List<Dictionary<Field, object>>();
                foreach (KeyValuePair<Security, List<QuoteField>> item in dic)
                {
                    Dictionary<Field, object> value = DataPool.GetFieldObjects(item.Key, item.Value);
                    // This tag is the only field that find_data_by_security and GetSecurities
                    // search on.
                    value[QuoteFields.full_code] = item.Key;
                    data.Add(value);
                }
            }
            public GenericSubscribePushData(DataResponseV2 rsp_v2, ICollection<QuoteField> fields)
            {
                Dictionary<Security, List<QuoteField>> dic = rsp_v2.AsPushChanged();
                data = new List<Dictionary<Field, object>>();
                foreach (KeyValuePair<Security, List<QuoteField>> item in dic)
                {
                    var value = DataPool.GetFieldObjects(item.Key, item.Value);
                    // Securities with no field dictionary are dropped, so data can hold fewer
                    // entries than the push had.
                    if (value != null)
                    {
                        value[QuoteFields.full_code] = item.Key;
                        data.Add(value);
                    }
                }
              
                // Runs only after data is filled, because Calculate finds each security's
                // dictionary inside it.
                Calculate(fields);
            }

            /// <summary>
            /// For each field that CalculatorCenter reports as a calculator id, stores
            /// CalculatorCenter.Calc for every security in data. Example: two such fields and three
            /// securities make six Calc calls and six writes. Each lookup also back-fills
            /// prev_close.
            /// </summary>
            public void Calculate(ICollection<QuoteField> fields)
            {
                var sec_list = GetSecurities();
                foreach (var fd in fields)
                {
                    if (CalculatorCenter.IsCalclatorId(fd))
                    {
                        foreach (var sec in sec_list)
                        {
                            find_data_by_security(sec)[fd] = CalculatorCenter.Calc(fd, sec);
                        }
                    }
                }
            }
            public GenericSubscribePushData(List<Dictionary<Field, object>> data)
            {
                this.data = data;
            }

            /// <summary>
            /// Returns the first dictionary whose full_code equals the security, after adding any
            /// missing previous-close values. Any exception in the scan, such as a full_code value
            /// that is not a Security, is caught and yields null.
            /// </summary>
            public Dictionary<Field, object> find_data_by_security(Security security)
            {
                try
                {
                    foreach (var item in data)
                    {
                        foreach (var fv in item)
                        {
                            if (fv.Key.FieldID == QuoteFields.full_code.FieldID)
                            {
                                if (((Security)fv.Value).Equals(security))
                                { 
                                    if (item.ContainsKey(QuoteFields.prev_close) == false)
                                    {
                                        var tpc = DataPool.GetValue(security , QuoteFields.prev_close);
                                        item[QuoteFields.prev_close] = tpc;
                                    }
                                   // pre_settlement is fetched only for markets flagged as future
                                   // or spot; other markets get prev_close alone.
                                   if(security.Market.IsFutureOrSpot )
                                    {
                                        if (item.ContainsKey(QuoteFields.pre_settlement) == false)
                                        {
                                            var st = DataPool.GetValue(security, QuoteFields.pre_settlement);
                                            item[QuoteFields.pre_settlement] = st;
                                        }
                                    }
                                    
                                    return item;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                return null;
            }

            /// <summary>
            /// Prefers the pushed value and falls back to DataPool's value for fields the push
            /// lacked. An unknown security makes data null; the ContainsKey call then throws, and
            /// the catch returns null.
            /// </summary>
            public object find_data_by_security_and_field(Security security, QuoteField field)
            {
                var data = find_data_by_security(security);
                try
                {
                    if (data.ContainsKey(field) == true)
                    {
                        return data[field];
                    }
                    return DataPool.GetValue(security, field);
                }
                catch (System.Exception)
                {
                }
                return null;
            }
            /// <summary>
            /// Goes through find_data_by_security, so a true result also back-fills previous-close
            /// fields as a side effect.
            /// </summary>
            public bool contains_security(Security security)
            {
                if (find_data_by_security(security) != null)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Returns securities in list order, one per full_code entry; if a cast fails, the
            /// securities collected before it are returned.
            /// </summary>
            public List<Security> GetSecurities()
            {
                List<Security> secs = new List<Security>();
                try
                {
                    foreach (var item in data)
                    {
                        foreach (var fv in item)
                        {
                            if (fv.Key.FieldID == QuoteFields.full_code.FieldID)
                            {
                                secs.Add((Security)fv.Value);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                return secs;
            }
        }



    }

      
}

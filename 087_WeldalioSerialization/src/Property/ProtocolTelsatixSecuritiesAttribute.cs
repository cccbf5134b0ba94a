/*
 * Writes a sequence of Security values as a JSON array under NodeName, grouped by market so that
 * each element holds one market id and the list of codes in that market. The entry is left out
 * when the property value is not an IEnumerable<Security>, and null counts as not one.
 */
using Weldalio.Core;
using Weldalio.Serialization.Base;
using Weldalio.Serialization.Helper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolTelsatixSecuritiesAttribute : Attribute, IProtocolPropertyAttribute
    {
        public ProtocolTelsatixSecuritiesAttribute(string nodeName, string parentNodeName, bool isIgnoreNull)
        {
            this.NodeName = nodeName;
            this._isIgnoreNullOrDefault = isIgnoreNull;
            this.ParentNodeName = parentNodeName;
        }
        public ProtocolTelsatixSecuritiesAttribute(string nodeName, string parentNodeName)
        {
            this.NodeName = nodeName;
            this.ParentNodeName = parentNodeName;
        }
        public string ParentNodeName { get; set; }
        public ProtocolTelsatixSecuritiesAttribute(string nodeName)
        {
            this.NodeName = nodeName;
        }
        public string NodeName { get; set; }
        private bool _isIgnoreNullOrDefault;
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            if (!(info.GetValue(obj) is IEnumerable<Security>))
            {
                return true;
            }
            return false;
        }
        public string ToKeyValueString()
        {
            throw new NotImplementedException();
        }
        public JProperty ToJsonElement(ISerializer obj, PropertyInfo info)
        {
            var countArray = new JArray();
            var countProperty = new JProperty(NodeName, countArray);
            var subs = info.GetValue(obj) as IEnumerable<Security>;
            // Even so, the value is checked here for null before grouping.
            if (subs != null)
            {
                // GroupBy keeps groups in order of first appearance and items in input order. For
                // example, securities (M1, A), (M2, B), (M1, C) give [{market: M1, codes: [A, C]},
                // {market: M2, codes: [B]}].
                foreach (var sub in subs.GroupBy(se => se.Market))
                {
                    // The market is written as the text of OldIdOrNewMarket rather than the Market
                    // object itself, and codes are likewise written as strings.
                    var market = new JProperty("market", sub.Key.OldIdOrNewMarket.ToString());
                    var codeArray = new JArray();
                    foreach (var se in sub)
                    {
                        codeArray.Add(se.Code.ToString());
                    }
                    var codes = new JProperty("codes", codeArray);
                    var jsonObj = new JObject(market, codes);

                    countArray.Add(jsonObj);
                }

            }
            return countProperty;
        }
    }
}

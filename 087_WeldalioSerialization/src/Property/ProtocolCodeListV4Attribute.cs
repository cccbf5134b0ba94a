/*
 * Property attribute that serializes a collection of securities into a JSON array grouped by
 * market. ToJsonElement reads the property through reflection and creates one object per distinct
 * market, in the order the markets are first met. It then appends each security's code to that
 * object's codes array. The market label is the market's OldID when that is positive, otherwise
 * its string form. IsIgnoreNullOrDefault lets the caller skip a null collection when the flag is
 * on, and ToKeyValueString is unsupported.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Weldalio.Core;
using Newtonsoft.Json.Linq;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolCodeListV4Attribute : Attribute, Weldalio.Serialization.Base.IProtocolPropertyAttribute
    {
        /// <summary>
        /// Set only by the three-argument constructor; the other constructors leave it false, so
        /// null values are then never skipped.
        /// </summary>
        private bool _isIgnoreNullOrDefault;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="nodeName">子节点csv_data字符</param>
        /// <param name="parentNodeName">父节点对应数据类型</param>
        /// <param name="isIgnoreNull">是否忽略为空</param>
        public ProtocolCodeListV4Attribute(string nodeName, string parentNodeName, bool isIgnoreNull)
        {
            NodeName = nodeName;
            ParentNodeName = parentNodeName;
            _isIgnoreNullOrDefault = isIgnoreNull;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="parentNodeName"></param>
        public ProtocolCodeListV4Attribute(string nodeName, string parentNodeName)
        {
            NodeName = nodeName;
            ParentNodeName = parentNodeName;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="nodeName"></param>
        public ProtocolCodeListV4Attribute(string nodeName)
        {
            NodeName = nodeName;
            // Defaults the parent node to req when only a node name is given.
            ParentNodeName = "req";
        }
        /// <summary>
        /// 父节点名
        /// </summary>
        public string ParentNodeName { get; set; }
        /// <summary>
        /// 子节点名
        /// </summary>
        public string NodeName { get; set; }

        /// <summary>
        /// Returns true when the ignore flag passed to the constructor is set and the value is null.
        /// </summary>
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            return _isIgnoreNullOrDefault && info.GetValue(obj) == null;
        }
        public JProperty ToJsonElement(ISerializer obj, PropertyInfo info)
        {
            JArray array = new JArray();
            JProperty root = new JProperty(NodeName, array);
            // A null value, or one that is not an IEnumerable<Security>, becomes null here, and
            // the foreach below then throws NullReferenceException.
            var securities = info.GetValue(obj) as IEnumerable<Security>;
            // Maps each market to its output object, so later securities of the same market join
            // the existing codes array instead of creating a new entry.
            var dic = new Dictionary<Market, JObject>();
            foreach (var item in securities)
            {
                if (!dic.TryGetValue(item.Market, out JObject jObject))
                {
                    // Markets with a positive OldID are written by that number, others by
                    // ToString().
                    short oldId = item.Market.Info.OldID;
                    string market = oldId > 0 ? oldId.ToString() : item.Market.ToString();
                    jObject = new JObject();
                    jObject.Add(new JProperty("market", market));
                    jObject.Add(new JProperty("codes", new JArray()));
                    array.Add(jObject);
                    dic[item.Market] = jObject;
                }
                (jObject.Property("codes").Value as JArray).Add(item.Code.ToString());
            }
            return root;
        }
        public string ToKeyValueString()
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Writes a list of CalcFieldsClass items as a JSON array under NodeName. Each item becomes one
 * object holding its data_field and, when it has any, an input_params object built from its
 * key/value pairs. The ignore check skips the entry only when isIgnoreNull was passed as true and
 * the list is null.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    /// <summary>
    /// 计算字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolCalcFieldsAttribute : Attribute, IProtocolPropertyAttribute
    {
        public ProtocolCalcFieldsAttribute(string nodeName, string parentNodeName, bool isIgnoreNull)
        {
            this.NodeName = nodeName;
            this._isIgnoreNullOrDefault = isIgnoreNull;
            this.ParentNodeName = parentNodeName;
        }
        public ProtocolCalcFieldsAttribute(string nodeName, string parentNodeName)
        {
            this.NodeName = nodeName;
            this.ParentNodeName = parentNodeName;
        }
        public string ParentNodeName { get; set; }
        public ProtocolCalcFieldsAttribute(string nodeName)
        {
            this.NodeName = nodeName;
        }
        public string NodeName { get; set; }
        private bool _isIgnoreNullOrDefault;
        /// <summary>
        /// Leaves the entry out when the ignore-null flag is set and the list is null.
        /// </summary>
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            return _isIgnoreNullOrDefault && info.GetValue(obj) == null;
        }
        public string ToKeyValueString()
        {
            throw new NotImplementedException();
        }
        public JProperty ToJsonElement(ISerializer objSerializer, PropertyInfo info)
        {
            // A property of any type other than List<CalcFieldsClass> makes this as-cast yield
            // null.
            var datas = info.GetValue(objSerializer) as List<Core.Interfaces.Model.CalcFieldsClass>;

            var jary = new JArray();

            foreach (var item in datas)
            {

                var jobj = new JObject();
                jobj.Add("data_field", item.DataField);

                // An item with no InputParams gets no input_params key at all, not an empty
                // object. For example, DataField "f" with parameters {a:1} becomes
                // {"data_field":"f","input_params":{"a":1}}, and with no parameters it becomes
                // {"data_field":"f"}.
                if (item.InputParams.Count > 0)
                {
                    var jobjInputParms = new JObject();
                    foreach (var inputparms in item.InputParams)
                    {
                        // JObject.Add throws if the same key is added twice, so parameter keys
                        // must be distinct.
                        jobjInputParms.Add(inputparms.Key, inputparms.Value);
                    }
                    jobj.Add("input_params", jobjInputParms);
                }

                jary.Add(jobj);
            }


            return new JProperty(NodeName, jary);
        }
    }
}

/*
 * Writes QuoteField values under NodeName as the text of their FieldID. A sequence of QuoteFields
 * becomes a JSON array of strings, and a single QuoteField becomes one string. The one-argument
 * constructor places the entry under "req", so that form needs a root, such as the GMS request
 * root, that supplies that object.
 */
using Weldalio.Core;
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    /// <summary>
    /// 字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolFieldsV4Attribute : Attribute, IProtocolPropertyAttribute
    {
        public ProtocolFieldsV4Attribute(string nodeName, string parentNodeName, bool isIgnoreNull)
        {
            this.NodeName = nodeName;
            this._isIgnoreNullOrDefault = isIgnoreNull;
            this.ParentNodeName = parentNodeName;
        }
        public ProtocolFieldsV4Attribute(string nodeName, string parentNodeName)
        {
            this.NodeName = nodeName;
            this.ParentNodeName = parentNodeName;
        }
        public string ParentNodeName { get; set; }
        /// <summary>
        /// Unlike the other constructors, this one sets ParentNodeName to "req" instead of leaving
        /// it empty, which would have put the entry at the top level.
        /// </summary>
        public ProtocolFieldsV4Attribute(string nodeName)
        {
            this.NodeName = nodeName;
            this.ParentNodeName = "req";
        }
        public string NodeName { get; set; }
        private bool _isIgnoreNullOrDefault;
        /// <summary>
        /// Leaves the entry out when isIgnoreNull was set and the value is null; otherwise a null
        /// or unsupported value reaches the throw below.
        /// </summary>
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            return _isIgnoreNullOrDefault && info.GetValue(obj) == null;
        }
        public string ToKeyValueString()
        {
            throw new NotImplementedException();
        }
        public JProperty ToJsonElement(ISerializer obj, PropertyInfo info)
        {
            var value = info.GetValue(obj);
            // The sequence test runs before the single-value test. For fields with FieldID values
            // 3 and 7 the output is ["3","7"], and an empty sequence gives an empty array.
            var collectValue = value as IEnumerable<Core.QuoteField>;
            if (collectValue != null)
            {
                var jary = new JArray();
                var jpro = new JProperty(NodeName, jary);

                foreach (var item in collectValue)
                {
                    jary.Add(item.FieldID.ToString());
                }

                return jpro;
            }
            else if (value is QuoteField quoteFieldValue)
            {
                return new JProperty(NodeName, quoteFieldValue.FieldID.ToString());
            }

            throw new NotImplementedException();
        }
    }
}

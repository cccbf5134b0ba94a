/*
 * Property attribute that copies a string sequence, in order, into a JSON array under NodeName.
 * The property is never skipped, and key-value output is unsupported.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolStringArrayAttribute : Attribute, Weldalio.Serialization.Base.IProtocolPropertyAttribute
    {
        private bool _isIgnoreNullOrDefault;
        public ProtocolStringArrayAttribute(string nodeName, string parentNodeName, bool isIgnoreNull)
        {
            NodeName = nodeName;
            _isIgnoreNullOrDefault = isIgnoreNull;
            ParentNodeName = parentNodeName;
        }
        public ProtocolStringArrayAttribute(string nodeName, string parentNodeName)
        {
            NodeName = nodeName;
            ParentNodeName = parentNodeName;
        }
        /// <summary>
        /// 父节点名
        /// </summary>
        public string ParentNodeName { get; set; }
        /// <summary>
        /// Unlike the sibling attributes, this overload leaves ParentNodeName null instead of req.
        /// </summary>
        public ProtocolStringArrayAttribute(string nodeName)
        {
            NodeName = nodeName;
        }
        /// <summary>
        /// 子节点名
        /// </summary>
        public string NodeName { get; set; }

        /// <summary>
        /// Always false, so a null value still reaches ToJsonElement.
        /// </summary>
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            return false;
        }
        public string ToKeyValueString()
        {
            throw new NotSupportedException();
        }
        public JProperty ToJsonElement(ISerializer obj, PropertyInfo info)
        {
            // A null value, or one that is not a string sequence, becomes null, and the foreach
            // below then throws NullReferenceException.
            var value = info.GetValue(obj) as IEnumerable<string>;
            JArray array = new JArray();
            JProperty root = new JProperty(NodeName, array);
            // Example: the value ["a", "b"] with NodeName x gives the property x: ["a", "b"].
            foreach (var item in value)
            {
                array.Add(item);
            }
            return root;
        }
    }
}

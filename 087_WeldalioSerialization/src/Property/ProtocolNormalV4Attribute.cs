/*
 * Writes any property value as its ToString() text under NodeName, and leaves the entry out
 * whenever the value is null.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolNormalV4Attribute : Attribute, IProtocolPropertyAttribute
    {
        public ProtocolNormalV4Attribute(string nodeName, bool isIgnoreNull)
        {
            this.NodeName = nodeName;
            this._isIgnoreNullOrDefault = isIgnoreNull;
        }
        public ProtocolNormalV4Attribute(string nodeName, string parentNodeName, bool isIgnoreNull)
        {
            this.NodeName = nodeName;
            this.ParentNodeName = parentNodeName;
            this._isIgnoreNullOrDefault = isIgnoreNull;
        }
        public ProtocolNormalV4Attribute(string nodeName)
        {
            this.NodeName = nodeName;

        }
        public ProtocolNormalV4Attribute(string nodeName, string parentNodeName)
        {
            this.NodeName = nodeName;
            this.ParentNodeName = parentNodeName;
        }
        public string ParentNodeName { get; set; }
        public string NodeName { get; set; }
        private bool _isIgnoreNullOrDefault;
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            // Only null is checked, so a value such as 0, false or an empty string is still
            // written.
            var value = info.GetValue(obj);
            if (value == null)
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
            // Because of ToString(), numbers and booleans become JSON strings: an int 5 is written
            // as "5" and a bool true as "True". ParseAddProperties runs the ignore check first, so
            // the value here is never null.
            return new JProperty(NodeName, info.GetValue(obj).ToString());
        }
    }
}

/*
 * Writes a RightStatus property as a lowercase string entry under NodeName. Actual, Forward and
 * Backward become "actual", "forward" and "backward", and any other enum value falls back to
 * "actual". The entry is dropped only when isIgnoreNull was passed as true and the value is
 * Actual.
 */
using Weldalio.Core;
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocoAdjustTtypeV4Attribute : Attribute, IProtocolPropertyAttribute
    {
        public ProtocoAdjustTtypeV4Attribute(string nodeName, bool isIgnoreNull)
        {
            this.NodeName = nodeName;
            this._isIgnoreNullOrDefault = isIgnoreNull;
        }
        public ProtocoAdjustTtypeV4Attribute(string nodeName, string parentNodeName, bool isIgnoreNull)
        {
            NodeName = nodeName;
            ParentNodeName = parentNodeName;
            this._isIgnoreNullOrDefault = isIgnoreNull;
        }
        public ProtocoAdjustTtypeV4Attribute(string nodeName)
        {
            this.NodeName = nodeName;
        }
        public ProtocoAdjustTtypeV4Attribute(string nodeName, string parentNodeName)
        {
            NodeName = nodeName;
            ParentNodeName = parentNodeName;
        }
        public string ParentNodeName { get; set; }
        public string NodeName { get; set; }

        private bool _isIgnoreNullOrDefault;
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            // Constructors without isIgnoreNull leave this flag false, so the entry is written
            // whatever the value.
            if (this._isIgnoreNullOrDefault == false)
            {
                return false;
            }
            // The unboxing cast requires the property to be of type RightStatus; a property of any
            // other type throws InvalidCastException here.
            var value = (RightStatus)info.GetValue(obj);
            if (value == RightStatus.Actual)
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
            var adjustType = (RightStatus)info.GetValue(obj);
            string str = "actual";
            // For example, RightStatus.Backward yields the entry NodeName: "backward", and an
            // undefined number cast to RightStatus takes the default branch and yields "actual".
            switch (adjustType)
            {
                case RightStatus.Actual:
                    str = "actual";
                    break;
                case RightStatus.Forward:
                    str = "forward";
                    break;
                case RightStatus.Backward:
                    str = "backward";
                    break;
                default:
                    str = "actual";
                    break;
            }
            return new JProperty(NodeName, str);
        }
    }
}

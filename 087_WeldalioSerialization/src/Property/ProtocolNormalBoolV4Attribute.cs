/*
 * Writes a bool property as a JSON boolean under NodeName, and omits it when it equals the default
 * value given to the constructor.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolNormalBoolV4Attribute : Attribute, IProtocolPropertyAttribute
    {
        /// <param name="defaultValue">当值等于此值时候，协议中不添加此属性</param>
        public ProtocolNormalBoolV4Attribute(string nodeName, bool defaultValue)
        {
            this.NodeName = nodeName;
            this._isIgnoreNullOrDefault = true;
            this._defautValue = defaultValue;
        }
        /// <param name="defaultValue">当值等于此值时候，协议中不添加此属性</param>
        public ProtocolNormalBoolV4Attribute(string nodeName, string parentName, bool defaultValue)
        {
            this.NodeName = nodeName;
            this.ParentNodeName = parentName;
            this._isIgnoreNullOrDefault = true;
            this._defautValue = defaultValue;
        }
        /// <summary>
        /// With this constructor the ignore flag stays false, so the value is always written,
        /// whether true or false.
        /// </summary>
        public ProtocolNormalBoolV4Attribute(string nodeName)
        {
            this.NodeName = nodeName;

        }


        public string ParentNodeName { get; set; }
        public string NodeName { get; set; }
        private bool _isIgnoreNullOrDefault;
        private bool _defautValue;
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {

            if (this._isIgnoreNullOrDefault == true)
            {
                // The unboxing cast needs a bool property; a bool? holding null throws
                // NullReferenceException here.
                var value = (bool)info.GetValue(obj);
                // For example, with defaultValue false, a property value of false skips the entry
                // and true writes NodeName: true.
                if (value == this._defautValue)
                {
                    return true;
                }

            }

            return false;
        }
        public string ToKeyValueString()
        {
            throw new NotImplementedException();
        }

        public JProperty ToJsonElement(ISerializer obj, PropertyInfo info)
        {
            var value = (bool)info.GetValue(obj);
            // The value stays a JSON boolean rather than the string "True".
            return new JProperty(NodeName, value);
        }
    }
}

/*
 * Writes an integer property under NodeName, and omits it when the (name, defaultValue)
 * constructor was used and the value equals that default.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolNormalNumberV4Attribute : Attribute, IProtocolPropertyAttribute
    {
        /// <param name="defaultValue">当值等于此值时候，协议中不添加此属性</param>
        public ProtocolNormalNumberV4Attribute(string nodeName, int defaultValue)
        {
            this.NodeName = nodeName;
            this._isIgnoreNullOrDefault = true;
            this._defautValue = defaultValue;
        }

        public ProtocolNormalNumberV4Attribute(string nodeName)
        {
            this.NodeName = nodeName;

        }
        /// <summary>
        /// Like the one-argument form, this constructor leaves the ignore flag false, so the number
        /// is always written.
        /// </summary>
        public ProtocolNormalNumberV4Attribute(string nodeName, string parentNodeName)
        {
            this.NodeName = nodeName;
            this.ParentNodeName = parentNodeName;
        }

        public string ParentNodeName { get; set; }
        public string NodeName { get; set; }
        private bool _isIgnoreNullOrDefault;
        private int _defautValue;
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {

            if (this._isIgnoreNullOrDefault == true)
            {
                // The unboxing cast needs an int property; a long or any other numeric type throws
                // InvalidCastException.
                var value = (int)info.GetValue(obj);
                // For example, with defaultValue 0, a value of 0 is skipped and 5 is written as
                // NodeName: 5.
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
            var value = info.GetValue(obj);

            // The boxed value is passed to JProperty unchanged, so it stays a JSON number.
            return new JProperty(NodeName, value);
        }
    }
}

/*
 * Writes a Block property as its id in hexadecimal text under NodeName, and leaves the entry out
 * when the property is null.
 */
using Weldalio.Core;
using Weldalio.Serialization.Base;
using Weldalio.Serialization.Helper;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    /// <summary>
    /// 板块
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolBlockV4Attribute : Attribute, IProtocolPropertyAttribute
    {
        public ProtocolBlockV4Attribute(string nodeName)
        {
            this.NodeName = nodeName;
        }
        public ProtocolBlockV4Attribute(string nodeName, string parentNodeName)
        {
            NodeName = nodeName;
            ParentNodeName = parentNodeName;
        }
        public string ParentNodeName { get; set; }
        public string NodeName { get; set; }
        /// <summary>
        /// Only null is skipped here; the type of the value is checked later, in ToJsonElement.
        /// </summary>
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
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
            // A non-null value that is not a Block gives null rather than an entry.
            if (info.GetValue(obj) is Block block)
            {
                // The "X" format gives uppercase hexadecimal for integer ids, so an id of 255 is
                // written as "FF" and 4096 as "1000".
                return new JProperty(NodeName, block.id.ToString("X"));
            }
            return null;
        }
    }
}

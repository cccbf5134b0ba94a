/*
 * Writes a property that holds a sequence of nested ISerializer models as a JSON array under
 * NodeName, building each element with WeldalioSerialization.GetJObject. The entry is left out
 * when the property is null.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolSubSerilizersAttribute : Attribute, IProtocolPropertyAttribute
    {
        public ProtocolSubSerilizersAttribute(string nodeName)
        {
            this.NodeName = nodeName;
        }
        /// <summary>
        /// With a parent name, the root must already contain an object of that name, or placing the
        /// entry fails.
        /// </summary>
        public ProtocolSubSerilizersAttribute(string nodeName, string parentNodeName)
        {
            NodeName = nodeName;
            ParentNodeName = parentNodeName;
        }
        public string ParentNodeName { get; set; }
        public string NodeName { get; set; }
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
            var list = new JArray();
            JProperty pro = new JProperty(NodeName, list);
            // The property must hold a sequence of ISerializer items; any other type makes the cast
            // yield null.
            var items = info.GetValue(obj) as IEnumerable<ISerializer>;
            // Each element is serialized recursively, so every item's type needs its own root
            // attribute or GetJObject throws InvalidOperationException. An empty sequence gives an
            // empty array.
            foreach (var it in items)
            {
                // Array order follows the enumeration order of the sequence.
                list.Add(WeldalioSerialization.GetJObject(it));
            }
            return pro;
        }
    }
}

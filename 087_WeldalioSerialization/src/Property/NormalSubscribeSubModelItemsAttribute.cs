using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NormalSubscribeSubModelItemsAttribute : Attribute, IProtocolPropertyAttribute
    {
        public NormalSubscribeSubModelItemsAttribute(string nodeName)
        {
            NodeName = nodeName;
        }

        /// <summary>
        /// ParentNodeName is set only through this overload and stays null otherwise.
        /// </summary>
        public NormalSubscribeSubModelItemsAttribute(string nodeName, string parentNodeName)
        {
            NodeName = nodeName;
            ParentNodeName = parentNodeName;
        }
        public string ParentNodeName { get; set; }

        public string NodeName { get; set; }

        /// <summary>
        /// Only a null value is skipped, so an empty list still produces an empty array under
        /// NodeName.
        /// </summary>
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            object value = info.GetValue(obj);
            if (value == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A list of nested objects has no key=value form, as with the other list attributes.
        /// </summary>
        public string ToKeyValueString()
        {
            throw new NotSupportedException();
        }

        public JProperty ToJsonElement(ISerializer obj, PropertyInfo info)
        {
            JArray jarr = new JArray();
            JProperty jpty = new JProperty(NodeName, jarr);
            // The property must hold a sequence of ISerializer items; any other type makes the cast
            // yield null.
            var valueList = info.GetValue(obj) as System.Collections.Generic.IEnumerable<ISerializer>;
            foreach (var item in valueList)
            {
                // Each child is converted separately, in list order, so the array keeps the list's
                // order.
                jarr.Add(WeldalioSerialization.GetJObject(item));
            }

            return jpty;
        }
    }
}

/*
 * Serializes a property that holds a nested ISerializer model. The nested object is rendered
 * through WeldalioSerialization.GetJObject and placed under NodeName, and any value that is not an
 * ISerializer, null included, is left out.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NormalSubscribeSubModelItemAttribute : Attribute, IProtocolPropertyAttribute
    {
        public NormalSubscribeSubModelItemAttribute(string nodeName)
        {
            this.NodeName = nodeName;
        }
        public string ParentNodeName { get; set; }
        public string NodeName { get; set; }

        /// <summary>
        /// Returning true means skip, and it does so for null and for any non-ISerializer value, so
        /// ToJsonElement only ever receives a nested model.
        /// </summary>
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            var value = info.GetValue(obj);
            if (value is ISerializer)
            {
                return false;
            }
            return true;
        }

        public string ToKeyValueString()
        {
            throw new NotImplementedException();
        }
        public JProperty ToJsonElement(ISerializer obj, PropertyInfo info)
        {
            var job = WeldalioSerialization.GetJObject(info.GetValue(obj) as ISerializer);
            return new JProperty(NodeName, job);
        }
    }
}

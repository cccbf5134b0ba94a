/*
 * Class-level root attribute whose tree starts empty, with no parent objects, so entries without a
 * ParentNodeName go at the top level.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ProtocolJsonGmsPersonalSubscribeAttribute : Attribute, IProtocolJsonRootAttribute
    {
        public ProtocolJsonGmsPersonalSubscribeAttribute()
        {
        }

        public JObject GetJsonObject()
        {
            return new JObject();
        }
    }
}

/*
 * Root attribute that starts the JSON tree as an empty object, so only top-level entries have a
 * place to go.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;

namespace Weldalio.Serialization.Property
{
    public class ProtocolJsonGMSSubAttribute : Attribute, IProtocolJsonRootAttribute
    {
        public ProtocolJsonGMSSubAttribute()
        {
        }

        public JObject GetJsonObject()
        {
            var jobject = new JObject();
            return jobject;
        }
    }
}

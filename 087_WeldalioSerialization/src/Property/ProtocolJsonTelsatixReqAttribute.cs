using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;

namespace Weldalio.Serialization.Property
{
    /// <summary>
    /// Root for Telsatix requests; it starts as an empty object with no fixed entries.
    /// </summary>
    public class ProtocolJsonTelsatixReqAttribute : Attribute, IProtocolJsonRootAttribute
    {
        public ProtocolJsonTelsatixReqAttribute()
        {
        }

        public JObject GetJsonObject()
        {
            var jobject = new JObject();
            return jobject;
        }
    }
}

/*
 * Root attribute for GMS requests. Every build starts from {"api": Api, "req": {}}, and the empty
 * req object receives the entries whose ParentNodeName is "req".
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;

namespace Weldalio.Serialization.Property
{
    public class ProtocolJsonGMSReqAttribute : Attribute, IProtocolJsonRootAttribute
    {
        public string Api { get; set; }
        public ProtocolJsonGMSReqAttribute(string api)
        {
            this.Api = api;
        }

        public JObject GetJsonObject()
        {
            var jobject = new JObject();
            jobject.Add(new JProperty("api", Api));
            jobject.Add(new JProperty("req", new JObject()));
            return jobject;
        }
    }
}

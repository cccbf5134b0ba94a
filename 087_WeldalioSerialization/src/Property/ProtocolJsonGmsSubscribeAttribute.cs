/*
 * Root attribute for subscriptions. Each build starts from an object with sub_type set to the
 * constructor argument, accept_formats set to ["json"], and lang read from
 * WeldalioSerialization.Language at that moment.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ProtocolJsonGmsSubscribeAttribute : Attribute, IProtocolJsonRootAttribute
    {
        /// <summary>
        /// SubscribeSubType
        /// </summary>
        private string SubType { get; set; }
        public ProtocolJsonGmsSubscribeAttribute(string subTtype)
        {
            this.SubType = subTtype;
        }

        public JObject GetJsonObject()
        {
            var jobject = new JObject();
            jobject.Add(new JProperty("sub_type", SubType));
            var jarray = new JArray();
            jarray.Add(new JValue("json"));
            jobject.Add(new JProperty("accept_formats", jarray));
            // Language is static and shared, so changing it affects every subscription built
            // afterwards in the process.
            jobject.Add(new JProperty("lang", WeldalioSerialization.Language));
            return jobject;
        }

    }

}

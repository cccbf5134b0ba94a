/*
 * Data-contract types for a configuration response: ConfigResponseData carries a success message,
 * a success code and a list of OperationConfig entries, and each entry holds an id, a url, a
 * display name, a type and an integer availability flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Weldalio.Sdk
{
    [DataContract]
    [KnownType(typeof(OperationConfig))]
    class ConfigResponseData
    {
        [DataMember]
        public string SUCCESSMSG { get; set; }

        [DataMember]
        public string SUCCESSCODE { get; set; }

        [DataMember]
        public List<OperationConfig> ListItem { get; set; }

    }
    [DataContract]
    public class OperationConfig
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Url { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public int IsAvailable { get; set; }

    }
}

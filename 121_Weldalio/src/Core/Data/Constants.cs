/*
 * Builds lookup tables of request-type metadata from XML resources embedded in the assembly, with
 * one entry per child element of each resource's root. The V2 table is built when the class is
 * first initialized. The V3 table is built on the first read of RequestTypeV3Dictionary and is
 * then kept in a public static field. Quote-field lookups are passed through to
 * DataModelConstants.KnownQuoteFields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Weldalio.Core.DataModel;
using Weldalio.Core.Internals;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Data
{
    public static partial class Constants
    {
        public static Dictionary<RequestTypeV3, RequestTypeV3Info> RequestTypeV3Dictionary
        {
            get
            {
                // Only the first read loads the resource; later reads return the cached table.
                // Setting _RequestTypeV3Dictionary back to null makes the next read parse the XML
                // again.
                if (_RequestTypeV3Dictionary == null)
                {
                    _RequestTypeV3Dictionary = LoadRequestTypesV3();
                }
                return _RequestTypeV3Dictionary;
            }
        }
        /// <summary>
        /// The ref argument is handed on as an out argument, so a miss overwrites the caller's
        /// quote_field with the default value instead of leaving it unchanged.
        /// </summary>
        public static bool TryGetQuoteField(uint id, ref QuoteField quote_field)
        {
            return DataModelConstants.KnownQuoteFields.TryGetValue(id, out quote_field);
        }
        private static Dictionary<RequestTypeV2, RequestTypeV2Info> LoadRequestTypesV2()
        {
            var result = new Dictionary<RequestTypeV2, RequestTypeV2Info>();
            // Each element must carry every attribute read without "?.", or .Value throws
            // NullReferenceException. Two elements with the same id make Add throw
            // ArgumentException, and either failure surfaces during type initialization.
            foreach (XElement element in ResourceHelper.LoadResourceToXElement("Data.RequestTypeV2Data.xml").Elements())
            {
                var request_type = new RequestTypeV2(Convert.ToUInt32(element.Attribute("id").Value));
                string server_tag = element.Attribute("server_tag").Value;
                string key = element.Attribute("key").Value;
                string remarks = element.Attribute("remarks").Value;
                string detail_format = element.Attribute("detail_format").Value;
                // Only the exact lowercase text "true" gives true, so "True" or "1" give false.
                bool is_subscription = element.Attribute("is_subscription").Value == "true";
                bool is_shared_push = element.Attribute("is_shared_push").Value == "true";
                // The split does not trim, so "a, b" yields "a" and " b", and an empty attribute
                // yields one empty string rather than an empty array.
                string[] count_param_keys = element.Attribute("count_param_keys").Value.Split(',');
                string shared_param_key = element.Attribute("shared_param_key").Value;
                result.Add(request_type, new RequestTypeV2Info()
                {
                    SharedParamName = shared_param_key,
                    CountParamKeys = count_param_keys,
                    IsSharedPush = is_shared_push,
                    IsSubscription = is_subscription,
                    Remarks = remarks,
                    Key = key,
                    DetailFormat = detail_format,
                    ServerTag = server_tag
                });
            }
            return result;
        }
        private static Dictionary<RequestTypeV3, RequestTypeV3Info> LoadRequestTypesV3()
        {
            var result = new Dictionary<RequestTypeV3, RequestTypeV3Info>();
            foreach (XElement element in ResourceHelper.LoadResourceToXElement("Data.RequestTypeV3Data.xml").Elements())
            {
                // V3 entries are keyed by the element's method text rather than by a numeric id as
                // in V2.
                var request_type = new RequestTypeV3(element.Attribute("method").Value);
                string server_tag = element.Attribute("server_tag").Value;
                string key = element.Attribute("key").Value;
                string remarks = element.Attribute("remarks").Value;
                // associatioin and paramKey are optional and become null when absent. The other
                // attributes are required as in the V2 loader.
                string associatioin = element.Attribute("associatioin")?.Value;
                string detail_format = element.Attribute("detail_format").Value;
                string is_subscription = element.Attribute("is_subscription").Value;
                string param_key = element.Attribute("paramKey")?.Value;
                result.Add(request_type, new RequestTypeV3Info()
                {
                    Associatioin = associatioin,
                    ParamKey = param_key,
                    Remarks = remarks,
                    Key = key,
                    ServerTag = server_tag,
                    DetailFormat = detail_format,
                    IsSubscription = is_subscription == "true"
                });
            }
            return result;
        }
        public static Dictionary<RequestTypeV3, RequestTypeV3Info> _RequestTypeV3Dictionary = null;
        public static Dictionary<Security, string> SecurityNames { get; } = null;
        /// <summary>
        /// Assigned by a static initializer, so a missing or malformed V2 resource makes the first
        /// use of Constants fail with TypeInitializationException.
        /// </summary>
        public static Dictionary<RequestTypeV2, RequestTypeV2Info> RequestTypeV2Dictionary { get; } = LoadRequestTypesV2();
    }
}

/*
 * Provides lookup tables for quote fields and request types, read from embedded XML resources. The
 * V2 table is built by the static initializer, while the V3 table is loaded on the first read of
 * RequestTypeV3Dictionary and cached in a static field. Each child element of a resource becomes
 * one entry, keyed by its id or value attribute. SecurityNames is left null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using App.Text;
using Weldalio.Core.Internals;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Data
{
    /// <summary>
    /// 通用常量定义，只有常量。包括字段id常量、名称字典等
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Although quote_field is passed by ref, TryGetValue overwrites it. On a miss the caller's
        /// value becomes default.
        /// </summary>
        public static bool TryGetQuoteField(uint id, ref QuoteField quote_field)
        {
            return DataModelConstants.KnownQuoteFields.TryGetValue(id, out quote_field);
        }

        /// <summary>
        /// Nothing assigns this property, so reading it always yields null.
        /// </summary>
        public static Dictionary<Core.Security, string> SecurityNames { get; } = null;


        /// <summary>
        /// This runs during static initialization. A missing attribute or a bad id therefore
        /// surfaces as a TypeInitializationException on first use of Constants, and the failure
        /// repeats on every later use.
        /// </summary>
        public static Dictionary<RequestTypeV2, RequestTypeV2Info> RequestTypeV2Dictionary { get; } = LoadRequestTypeV2Dictionary();

        static Dictionary<RequestTypeV2, RequestTypeV2Info> LoadRequestTypeV2Dictionary()
        {
            var dictionary = new Dictionary<RequestTypeV2, RequestTypeV2Info>();

            var requestelements_v2 = ResourceHelper.LoadResourceToXElement(StringTable.GetString556());

            foreach (XElement element in requestelements_v2.Elements())
            {
                // Every attribute read with .Value here is required: a missing one throws
                // NullReferenceException. Convert.ToUInt32 throws FormatException when the id is
                // not numeric.
                var idStr = element.Attribute(StringTable.Text276()).Value;
                var id = new RequestTypeV2(Convert.ToUInt32(idStr));
                var serverTag = element.Attribute(StringTable.GetString557()).Value;
                var key = element.Attribute(StringTable.Text277()).Value;
                var remarks = element.Attribute(StringTable.GetString558()).Value;
                var detail_format = element.Attribute(StringTable.GetString559()).Value;
                // A flag is true only when the attribute equals Text327 exactly, compared
                // ordinally and case-sensitively.
                var is_subscription = element.Attribute(StringTable.GetString560()).Value == StringTable.Text327();
                var is_shared_push = element.Attribute(StringTable.GetString561()).Value == StringTable.Text327();
                // The value is split on commas, so "a,b" becomes ["a","b"]. An empty attribute
                // yields one empty-string element, not an empty array.
                var count_param_keys = element.Attribute(StringTable.GetString562()).Value.Split(',');
                var shared_param_name = element.Attribute(StringTable.GetString563()).Value;

                // Add throws ArgumentException on a duplicate id, so ids in the resource must be
                // unique.
                dictionary.Add(id, new RequestTypeV2Info
                {
                    SharedParamName = shared_param_name,
                    CountParamKeys = count_param_keys,
                    IsSharedPush = is_shared_push,
                    IsSubscription = is_subscription,
                    Remarks = remarks,
                    Key = key,
                    DetailFormat = detail_format,
                    ServerTag = serverTag,
                });
            }
            return dictionary;
        }


        public static Dictionary<RequestTypeV3, RequestTypeV3Info> RequestTypeV3Dictionary
        {
            get
            {
                // Because _RequestTypeV3Dictionary is public, setting it to null makes the next
                // read reload the resource, and assigning a dictionary replaces the table.
                if (_RequestTypeV3Dictionary == null)
                    _RequestTypeV3Dictionary = LoadRequestTypeV3Dictionary();

                return _RequestTypeV3Dictionary;
            }
        }
        public static Dictionary<RequestTypeV3, RequestTypeV3Info> _RequestTypeV3Dictionary = null;

        static Dictionary<RequestTypeV3, RequestTypeV3Info> LoadRequestTypeV3Dictionary()
        {
            var dictionary = new Dictionary<RequestTypeV3, RequestTypeV3Info>();

            var requestelements_v3 = ResourceHelper.LoadResourceToXElement(StringTable.GetString564());

            foreach (XElement element in requestelements_v3.Elements())
            {
                var valueStr = element.Attribute(StringTable.GetString565()).Value;
                var value = new RequestTypeV3(valueStr);
                var serverTag = element.Attribute(StringTable.GetString557()).Value;
                var key = element.Attribute(StringTable.Text277()).Value;
                var remarks = element.Attribute(StringTable.GetString558()).Value;
                // Association and param are optional attributes that become null when absent. All
                // the other attributes here are required.
                var association = element.Attribute(StringTable.GetString566()) == null ? null : element.Attribute(StringTable.GetString566()).Value;
                var detail_format = element.Attribute(StringTable.GetString559()).Value;
                var is_subscription = element.Attribute(StringTable.GetString560()).Value;
                var param = element.Attribute(StringTable.GetString567()) == null ? null : element.Attribute(StringTable.GetString567()).Value;
                // A duplicate request value makes Add throw, and the lazy load then fails again on
                // each later access.
                dictionary.Add(value, new RequestTypeV3Info
                {
                    Associatioin = association,
                    ParamKey = param,
                    Remarks = remarks,
                    Key = key,
                    ServerTag = serverTag,
                    DetailFormat = detail_format,
                    IsSubscription = is_subscription == StringTable.Text327(),
                });
            }
            return dictionary;

        }
    }
}

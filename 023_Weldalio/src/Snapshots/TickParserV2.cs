/*
 * Converts a version-2 tick reply into a TickTableReplyData, like the V1 parser. Here the fallback
 * security code comes from the reply's extra dictionary, not from the rows, and the FieldValue
 * wrappers are unwrapped.
 */
namespace Snapshots
{
    using System.Linq;
    using Api.Quotes.OrdersLevel;
    using Weldalio.Core;
    using Weldalio.Core.Extension;
    using Weldalio.Core.Interfaces.Interface.Reponse;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Core.Interfaces.Parser;
    using Weldalio.Core.Interfaces.Response;
    using Weldalio.Core.Protocols;
    using Weldalio.DataModel.Business;

    class TickParserV2 : ITickParser
    {
        public ITickMarketReplyData CreateReplyData(Security security, int count)
        {
            return new TickTableReplyData(security, count);
        }

        /// <summary>
        /// Only a SecurityResponse is handled. For any other response, data is left unchanged.
        /// </summary>
        public void Parse(ITickQuoteParameter parameter, IResponse response, ref ITickMarketReplyData data)
        {
            if (response is SecurityResponse request)
            {
                DataResponseV2 v2 = request.GetInnerResponse() as DataResponseV2;
                Security security = request.GetSecurity();
                var ex = v2.GetExtraDic();
                // The request's security is replaced only when it is null or bad, the reply is not
                // bad, and the extra dictionary holds full_code. That value is cast to string.
                if (Security.IsNullOrBad(security) && !v2.IsBad && ex.TryGetValue(QuoteFields.full_code, out FieldValue value))
                {
                    security = new Security((string)value.value);
                }

                var results = v2.AsListDictionary();

                data = CreateReplyData(security, results.Count);

                foreach (var rsu in results)
                {
                    // Keys are cast to QuoteField and values are unwrapped from FieldValue.value.
                    // A row without date_time makes the next indexer throw.
                    var unit = rsu.ToDictionary(k => (QuoteField)k.Key, v => v.Value.value);
                    long count = GarvitiaMinuteTime.GarvitiaToUnixTimestamp(unit[QuoteFields.date_time].ValueAsInt32());
                    unit[QuoteFields.date_time] = WeldalioHelper.ToDateTime(count, 0, false);
                    data.Data.Add(unit);
                }

                data.DataEx[QuoteFields.full_code] = security;
            }
        }
    }
}

/*
 * Converts a version-1 tick reply into a TickTableReplyData. Rows are copied into new
 * dictionaries, their date_time value is converted into a DateTime, and the resolved security is
 * stored under full_code in DataEx.
 */
namespace Snapshots
{
    using System.Collections.Generic;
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

    class TickParserV1 : ITickParser
    {
        public ITickMarketReplyData CreateReplyData(Security security, int count)
        {
            return new TickTableReplyData(security, count);
        }

        /// <summary>
        /// Only a SecurityResponse is handled. For any other response, data is left as passed in.
        /// </summary>
        public void Parse(ITickQuoteParameter parameter, IResponse response, ref ITickMarketReplyData data)
        {
            if (response is SecurityResponse request)
            {
                DataResponseV1 v1 = request.GetInnerResponse() as DataResponseV1;
                Security security = request.GetSecurity();
                List<Dictionary<QuoteField, object>> results = v1.AsListDictionary();
                // The first row that carries full_code supplies the fallback security code.
                Dictionary<QuoteField, object> dictionary =
                    results.FirstOrDefault(item => item.ContainsKey(QuoteFields.full_code));

                // The request's security is replaced only when it is null or bad and the reply is
                // not bad.
                if (Security.IsNullOrBad(security) && !v1.IsBad && dictionary != null &&
                    dictionary.TryGetValue(QuoteFields.full_code, out object value))
                {
                    security = Security.FromString(value.ToString());
                }

                data = CreateReplyData(security, results.Count);

                foreach (Dictionary<QuoteField, object> rsu in results)
                {
                    // Each row is copied so that replacing date_time does not change the reply's
                    // own dictionaries. Every row must contain date_time, or the dictionary
                    // indexer throws.
                    Dictionary<QuoteField, object> unit = rsu.ToDictionary(k => k.Key, v => v.Value);
                    long count = GarvitiaMinuteTime.GarvitiaToUnixTimestamp(unit[QuoteFields.date_time].ValueAsInt32());
                    unit[QuoteFields.date_time] = WeldalioHelper.ToDateTime(count, 0, false);
                    data.Data.Add(unit);
                }

                data.DataEx[QuoteFields.full_code] = security;
            }
        }
    }
}

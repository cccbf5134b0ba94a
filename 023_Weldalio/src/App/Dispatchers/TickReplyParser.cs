/*
 * Turns one security-scoped response into a tick reply table: it unwraps the inner data response
 * into rows, fills in the security from the first row's full code when the request carried none,
 * converts each row's trade time from a Unix timestamp, and records the security in the reply's
 * extra data. Each call that gets a SecurityResponse builds a new reply and assigns it to the
 * caller's ref argument.
 */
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
using JetBrains.Annotations;
using Snapshots;

namespace App.Dispatchers
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal class TickReplyParser : ITickParser
    {
        public ITickMarketReplyData CreateReplyData(Security security, int count)
        {
            return new TickTableReplyData(security, count);
        }

        public void Parse(ITickQuoteParameter parameter, IResponse response, ref ITickMarketReplyData data)
        {
            // Any other response type leaves the caller's data exactly as it was.
            if (!(response is SecurityResponse args)) return;
            var dataResponse = args.GetInnerResponse() as DataResponseV1;
            var security = args.GetSecurity();
            var result = dataResponse.AsListDictionary();

            // Only the first row that carries a full_code key is used to recover the security.
            var firstDictionary = result.FirstOrDefault(dict => dict.ContainsKey(QuoteFields.full_code));
            // 为该请求带回填了默认股票
            if (Security.IsNullOrBad(security) && dataResponse.IsBad == false && firstDictionary != null &&
                firstDictionary.TryGetValue(QuoteFields.full_code, out var fullCode))
            {
                security = Security.FromString(fullCode.ToString());
            }

            // The reply is sized from the row count, e.g. 3 rows gives CreateReplyData(security,
            // 3).
            data = CreateReplyData(security, result.Count);
            foreach (var item in result)
            {
                // ToDictionary makes a new dictionary, so replacing trade_time below does not
                // change the source row.
                var itemDictionary = item.ToDictionary(it => it.Key, it => it.Value);
                // 解属性-time  utc 是北京时间
                itemDictionary[QuoteFields.trade_time] =
                    WeldalioHelper.UnixTimeStampToDateTime(itemDictionary[QuoteFields.trade_time].ValueAsInt32());
                data.Data.Add(itemDictionary);
            }

            // Stores the request's security, or the one recovered from full_code, so readers of
            // the reply know which security the rows belong to.
            data.DataEx[QuoteFields.full_code] = security;
        }
    }
}

/*
 * Copies the per-security field values of a version-3 response into a fresh map keyed by
 * QuoteField and merges it into the reply data. Any other response type still triggers a merge, of
 * an empty map.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Hq
{
    internal class RealtimeStatsCalcOperation : IRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            Dictionary<Security, IDictionary<QuoteField, object>> value = new Dictionary<Security, IDictionary<QuoteField, object>>();
            var weldalioResponse = response as DataResponseV3;
            if (weldalioResponse != null)
            {
                foreach (var ops in weldalioResponse.AsSecurityDic())
                {
                    // Keys are converted with as, so a key that is not a QuoteField becomes null.
                    value[ops.Key] = ops.Value.ToDictionary(it => it.Key as QuoteField, it => it.Value);
                }
            }
            data.Merge(value);
        }
    }
}

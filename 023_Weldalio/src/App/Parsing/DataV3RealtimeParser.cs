/*
 * Does the same conversion as the V2 realtime parser, but for DataResponseV3 replies. The
 * per-security field map becomes QuoteField-keyed quotes that are merged into the reply. Any other
 * response merges an empty dictionary.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Linq;

namespace App.Parsing
{
    /// <summary>
    /// 截图流升级(QuoteSnap C54) 多代码实时报价解析器
    /// </summary>
    internal class DataV3RealtimeParser : IRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            var realtimeQuotes = new Dictionary<Security, IDictionary<QuoteField, object>>();
            if (response is DataResponseV3 dataResponse)
            {
                var dic = dataResponse.AsSecurityDic();
                foreach (var security in dic)
                {
                    // Keys are re-typed to QuoteField with an as-cast while each security's fields
                    // are copied.
                    realtimeQuotes[security.Key] = security.Value.ToDictionary(kv => kv.Key as QuoteField, kv => kv.Value)!;
                }
            }

            // Merge always runs, even when the response type did not match and nothing was
            // collected.
            data.Merge(realtimeQuotes);
        }
    }
}

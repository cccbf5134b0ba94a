/*
 * Converts a DataResponseV2 into quotes keyed by security and then by QuoteField, and merges them
 * into the reply. A response of any other type merges an empty dictionary.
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
    /// 多代码实时报价解析器
    /// </summary>
    internal class DataV2RealtimeParser : IRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            var realtimeQuotes = new Dictionary<Security, IDictionary<QuoteField, object>>();
            if (response is DataResponseV2 dataResponse)
            {
                var dic = dataResponse.AsSecurityDic();
                foreach (var security in dic)
                {
                    // Each security's fields are copied into a new dictionary whose keys are
                    // re-typed with an as-cast to QuoteField.
                    realtimeQuotes[security.Key] = security.Value.ToDictionary(kv => kv.Key as QuoteField, kv => kv.Value)!;
                }
            }

            // Merge is reached on every path, including with an empty dictionary when the response
            // is not a DataResponseV2.
            data.Merge(realtimeQuotes);
        }
    }
}

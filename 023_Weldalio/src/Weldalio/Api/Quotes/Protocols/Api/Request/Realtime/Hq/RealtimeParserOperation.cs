/*
 * Parsers that fill realtime quote reply data. A cache response carries quotes already held per
 * security and is merged directly, while any other response goes to the V2 realtime parser. The
 * industry and statistics parsers turn the security dictionaries of V2 and V3 responses into
 * QuoteField maps and merge them into the reply.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Hq
{
    internal class QuoteCacheResponse : Weldalio.Core.Interfaces.Response.IResponse
    {
        public int InstanceID { get; set; }
        /// <summary>
        /// Always reports bad, so a parser that skips bad responses would skip it;
        /// CacheParserOperation therefore tests the type instead of IsBad.
        /// </summary>
        public bool IsBad => true;
        internal IDictionary<Security, IDictionary<QuoteField, object>> CacheData { get; set; } = new Dictionary<Security, IDictionary<QuoteField, object>>(); 
    }


    internal class CacheParserOperation : IRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeReplyData result)
        {
            if (response is QuoteCacheResponse cacheResponse)
                result.Merge(cacheResponse.CacheData);
            else
                realtimeParser.Parse(response, result);
        }

        private IRealtimeParser realtimeParser = new Dto.Realtime.Intraday.RealtimeV2ParserOperation();
    }

    /// <summary>
    /// 行情行业计算结果
    /// </summary>
    internal class RealtimeIndustryOperation : IRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            var cd = new Dictionary<Security, IDictionary<QuoteField, object>>();
            // A response of any other type still triggers a merge, with an empty dictionary.
            if (response is DataResponseV2 rsp)
            {
                var sd = rsp.AsSecurityDic();
                foreach (var sdi in sd)
                {
                    // Each security's fields are copied into a new map keyed by QuoteField; if the
                    // same security appears again, the later entry replaces the earlier one.
                    cd[sdi.Key] = sdi.Value.ToDictionary(it => it.Key as QuoteField, it => it.Value);
                }
            }
            data.Merge(cd);
        }
    }

    /// <summary>
    /// 行情统计计算结果
    /// </summary>
    internal class RealtimeStatsCalcOperation : IRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            var cd = new Dictionary<Security, IDictionary<QuoteField, object>>();
            if (response is DataResponseV3 rsp)
            {
                var sd = rsp.AsSecurityDic();
                foreach (var sdi in sd)
                {
                    cd[sdi.Key] = sdi.Value.ToDictionary(it => it.Key as QuoteField, it => it.Value);
                }
            }
            data.Merge(cd);
        }
    }
}

/*
 * Routes realtime quote responses. A RealtimeQuoteResponse already holds parsed quotes, which
 * GetQuotes returns and which are merged straight into the reply. Any other response goes to a
 * RealtimeV1Parser.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using CodeStatus;

namespace App.Parsing
{
    /// <summary>
    /// 实时报价解析器
    /// </summary>
    internal class RealtimeDelegatingParser : IRealtimeParser
    {
        /// <summary>
        /// One fallback parser is created per instance and reused for every response that is not a
        /// RealtimeQuoteResponse.
        /// </summary>
        private IRealtimeParser _parserV2 = new RealtimeV1Parser();
        public void Parse(IResponse response, IRealtimeReplyData result)
        {
            if (response is RealtimeQuoteResponse data)
            {
                result.Merge(data.GetQuotes());
            }
            else
            {
                // The fallback parser receives the same reply object, so it fills the same result.
                _parserV2.Parse(response, result);
            }
        }
    }
}

/*
 * Parse returns nothing, so its results go into the reply data object passed in.
 */
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Interfaces.Reponse;

namespace Weldalio.Core.Interfaces.Parser
{
    public interface IMarketRealtimeParser
    {
        void Parse(IResponse response, IRealtimeMarketReplyData data);
    }
}

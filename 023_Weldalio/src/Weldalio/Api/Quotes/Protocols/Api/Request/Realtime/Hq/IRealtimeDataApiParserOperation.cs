using Weldalio.Core.Interfaces.Parser;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Hq
{
    /// <summary>
    /// Parser of realtime replies of the data API.
    /// </summary>
    public interface IRealtimeDataApiParserOperation : IRealtimeParser
    {
    }
}

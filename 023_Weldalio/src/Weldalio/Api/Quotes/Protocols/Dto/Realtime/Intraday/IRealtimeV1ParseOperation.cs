using Weldalio.Core.Interfaces.Parser;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday
{
    /// <summary>
    /// Parser of V1 realtime replies.
    /// </summary>
    public interface IRealtimeV1ParseOperation : IRealtimeParser
    {
    }
}

using Weldalio.Core.Interfaces.Parser;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday
{
    /// <summary>
    /// Parser of V2 realtime replies.
    /// </summary>
    public interface IRealtimeV2ParseOperation : IRealtimeParser
    {
    }
}

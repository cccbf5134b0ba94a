using Weldalio.Core.Interfaces.Parser;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// Parser of V4 realtime replies.
    /// </summary>
    public interface IRealtimeV4ParserOperation : IRealtimeParser
    {
    }
}

using Weldalio.Core.Interfaces.Parser;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// Parser of realtime indicator replies.
    /// </summary>
    public interface IIndicatorParserOperation : IRealtimeParser
    {
    }
}

using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime
{
    /// <summary>
    /// Adds the locally calculated fields to a realtime reply.
    /// </summary>
    public interface IRealtimeCalculator : ICalculatorHandler<IRealtimeQuoteParameters, IRealtimeReplyData>
    {
    }
}

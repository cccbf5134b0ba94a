using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V2.Realtime
{
    /// <summary>
    /// V2 calculated-field subscription of securities and fields.
    /// </summary>
    public interface IRealtimeCalcSubscribeParametersV2 : IRealtimeQuoteParameters, ISubscribeV2
    {
    }
}

using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    /// <summary>
    /// V4 calculated-field subscription of securities and fields on one server tag.
    /// </summary>
    public interface IRealtimeCalcSubscribeParametersV4 : IRealtimeQuoteParameters, ISubscribeV4
    {
        new string ServerTag { get; set; }
    }
}

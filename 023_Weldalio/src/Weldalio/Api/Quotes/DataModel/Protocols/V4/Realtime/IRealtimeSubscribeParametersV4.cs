using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    /// <summary>
    /// V4 realtime subscription of securities and fields on one server tag.
    /// </summary>
    public interface IRealtimeSubscribeParametersV4 : IRealtimeQuoteParameters, ISubscribeV4, ITradeClassHolder
    {
        new string ServerTag { get; set; }
    }
}

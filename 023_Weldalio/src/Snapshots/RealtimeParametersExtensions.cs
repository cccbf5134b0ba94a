/*
 * Copies the securities and fields of any realtime quote parameters into a new
 * RealtimeSubscribeParameters; the same collection references are assigned and the shared key is
 * left null.
 */
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
namespace Snapshots
{
    static class RealtimeParametersExtensions
    {
        public static RealtimeSubscribeParameters ToRealtimeParameters(this IRealtimeQuoteParameters parameters)
        {
            return new RealtimeSubscribeParameters
            {
                Securities = parameters.Securities,
                Fields = parameters.Fields,
            };
        }
    }
}

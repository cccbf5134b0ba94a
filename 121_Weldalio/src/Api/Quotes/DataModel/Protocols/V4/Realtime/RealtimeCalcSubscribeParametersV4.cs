/*
 * Subscription parameters for realtime calc fields, wrapping a caller-supplied operation that is
 * exposed unchanged as SubscribeOperation. Securities and fields are set after construction. The
 * server tag defaults to the base quote tag.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{ 
    internal class RealtimeCalcSubscribeParametersV4(IRealtimeCalcFieldsSubscribeV4Operation operation) : IRealtimeCalcSubscribeParametersV4, ISubscribeV4
    {
        public IReadOnlyCollection<Security> Securities { get; set; }
        public IReadOnlyCollection<QuoteField> Fields { get; set; }
        /// <summary>
        /// Falls back to an empty string when DataClassDefinition.Calc is null, so SharedKey itself
        /// is never null.
        /// </summary>
        public string SharedKey => DataClassDefinition.Calc??"";

        /// <inheritdoc/>
        public int ServiceType => 10;
        public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqBase;

        public ISubscribeOperation SubscribeOperation { get; } = operation;
    }
}

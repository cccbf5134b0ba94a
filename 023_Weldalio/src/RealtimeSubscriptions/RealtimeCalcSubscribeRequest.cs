/*
 * Carries the parameters of a realtime calculated-fields subscription: the securities and fields
 * to subscribe, a server tag that defaults to ProtocolV2TagsDefines.MainHq, a shared key, a fixed
 * service type and the operation passed to the constructor.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Gms.Protocolton.Channel;
using App.Parsing;
using App.Text;
using A = Weldalio.Serialization;

namespace RealtimeSubscriptions
{
    class RealtimeCalcSubscribeRequest : Weldalio.Api.Quotes.DataModel.Protocols.V2.Realtime.IRealtimeCalcSubscribeParametersV2
    {
        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        string _serverTag = ProtocolV2TagsDefines.MainHq;

        /// <summary>
        /// Evaluated on every read: it is ResponseLookupKeys.KeyTwo when that is not null,
        /// otherwise the table text, so a later change to KeyTwo shows up here.
        /// </summary>
        public string SharedKey => ResponseLookupKeys.KeyTwo ?? StringTable.Text64();

        public string ServerTag { get => _serverTag; set => _serverTag = value; }

        public int ServiceType => 10; //固定值10
        public ISubscribeOperation SubscribeOperation => _subscribeOperation;

        readonly ISubscribeOperation _subscribeOperation;

        /// <summary>
        /// The operation is kept as the base ISubscribeOperation and stays fixed for the object's
        /// lifetime.
        /// </summary>
        public RealtimeCalcSubscribeRequest(IRealtimeCalcFieldsSubscribeV2Operation subscribeOperation)
        {
            _subscribeOperation = subscribeOperation;
        }
    }
}

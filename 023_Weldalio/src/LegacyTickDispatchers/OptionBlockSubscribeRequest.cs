/*
 * V4 subscribe request for option-block data. It carries the securities to subscribe plus fixed
 * routing values: service type 310, a server tag from StringTable.GetString766(), and a share key.
 * The share key is ResponseLookupKeys.KeyThirteen, or StringTable.Text64() when that is null. Each
 * instance creates its own OptionSubscribeOperation and exposes it through SubscribeOperation.
 */
using App.Parsing;
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Diagnostics;

namespace LegacyTickDispatchers
{
    internal class OptionBlockSubscribeRequest : IOptionBlockParameters, ISerializer, ISecuritiesHolder, ISubscribeV4, ISubscribe
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IReadOnlyCollection<Security> securities;

        /// <summary>
        /// 欲订阅的证券列表
        /// </summary>
        public IReadOnlyCollection<Security> Securities { get => securities; set => securities = value; }

        /// <summary>
        /// The only routing value with a setter, so a caller can override the default tag for a
        /// single request.
        /// </summary>
        public string ServerTag { get => serverTag; set => serverTag = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string serverTag = StringTable.GetString766();

        /// <summary>
        /// 服务类型
        /// </summary>
        public int ServiceType => 310;

        /// <summary>
        /// share key
        /// </summary>
        public string SharedKey => ResponseLookupKeys.KeyThirteen ?? StringTable.Text64();

        /// <summary>
        /// The operation is created with the instance and cannot be replaced.
        /// </summary>
        public ISubscribeOperation SubscribeOperation { get => subscribeOperation; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly ISubscribeOperation subscribeOperation = new OptionSubscribeOperation();

    }
}

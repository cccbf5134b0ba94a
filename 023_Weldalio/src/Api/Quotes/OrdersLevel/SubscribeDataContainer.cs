/*
 * Keeps quote subscription data per Security together with an IsFull flag, and serves the rank,
 * quote and base subscription-data interfaces from one object.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Api.Quotes.OrdersLevel
{
    internal class SubscribeDataContainer : IRankSubscribeData, IQuoteSubscribeData, ISubscribeDataBase
    {
        /// <summary>
        /// The Data setter swaps the whole dictionary, so anyone still holding the old reference
        /// keeps reading the old map.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IDictionary<Security, QuoteSecuritySubscribeData> data = new Dictionary<Security, QuoteSecuritySubscribeData>();
        public IDictionary<Security, QuoteSecuritySubscribeData> Data { get => data; set => data = value; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isFull;

        public bool IsFull { get => isFull; set => isFull = value; }

    }
}

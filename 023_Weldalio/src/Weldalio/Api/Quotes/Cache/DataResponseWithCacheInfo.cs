/*
 * Pairs the realtime responses of one request with the values that were served from cache for it.
 * One class holds DataResponseV2 items and the other holds DataResponse items; both have the same
 * cache shape. Neither class creates its collections, so both properties are null until they are
 * set.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Diagnostics;

namespace Weldalio.Api.Quotes.Cache
{
    public class DataResponseV2WithCacheInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEnumerable<Core.Protocols.DataResponseV2> realTimeResponse;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Security, Dictionary<Field, object>> cacheResponse;

        public IEnumerable<Core.Protocols.DataResponseV2> RealTimeResponse
        {
            get => this.realTimeResponse;
            set
            {
                this.realTimeResponse=value;
            }
        }

        /// <summary>
        /// Outer key is the security, inner map goes from field to value, which is the same shape
        /// as CacheInfos built by DistributeCacheService.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> CacheResponse
        {
            get => cacheResponse;
            set => cacheResponse=value;
        }
    }

    public class DataResponseWithCacheInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEnumerable<DataResponse> realTimeResponse;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Security, Dictionary<Field, object>> cacheResponse;

        public IEnumerable<DataResponse> RealTimeResponse
        {
            get => this.realTimeResponse;
            set
            {
                this.realTimeResponse=value;
            }
        }

        public Dictionary<Security, Dictionary<Field, object>> CacheResponse
        {
            get => cacheResponse;
            set => cacheResponse=value;
        }
    }
}

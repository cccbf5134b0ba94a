/*
 * Holds the parameters of a trend subscription: the securities, quote fields and time range to
 * request, plus the shared key, so one object serves as both trend parameters and a subscription.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace Dispatching
{
    /// <summary>
    /// 走势订阅参数.
    /// </summary>
    class TrendParams : ITrendQuotePamameters, ISubscribe
    {
        /// <summary>
        /// 设置单个证券.
        /// </summary>
        /// <param name="security"></param>
        public void AddSecurity(Security security)
        {
            // Replaces the whole collection with a one-element list, so any securities set before
            // are dropped.
            Securities = new List<Security> { security };
        }

        /// <summary>
        /// 证券标识.
        /// </summary>
        public IReadOnlyCollection<Security> Securities { get; set; }

        /// <summary>
        /// 数据域.
        /// </summary>
        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        /// <summary>
        /// 时间点/区间.
        /// </summary>
        public IBaseTimeRange TimeRange { get; set; }

        /// <inheritdoc />
        public string SharedKey { get; set; }

        /// <inheritdoc />
        public ISubscribeOperation SubscribeOperation { get; }
    }
}

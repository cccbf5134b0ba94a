using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using JetBrains.Annotations;

using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;

namespace Subscriptions
{
    /// <summary>
    /// Class SubscribeQuoteParameter
    /// 2020/9/12 分笔实时行情参数
    /// </summary>
    /// <seealso cref="Weldalio.Core.Interfaces.Model.ITickQuoteParameter" />
    internal class SubscribeQuoteParameter : ITickQuoteParameter, ISubscribe
    {
        /// <summary>Sets the security.</summary>
        /// <param name="security">The security.</param>
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public void SetSecurity(Security security)
        {
            // Each call replaces the whole collection with a list of one security.
            Securities = new List<Security> { security };
        }

        /// <summary>Gets or sets the securities.</summary>
        /// <value>The securities.</value>
        public IReadOnlyCollection<Security> Securities { get; set; }

        /// <summary>Gets or sets the fields.</summary>
        /// <value>The fields.</value>
        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        /// <summary>Gets or sets the time range.</summary>
        /// <value>The time range.</value>
        public IBaseTimeRange TimeRange { get; set; }

        /// <summary>
        /// 增加订阅标识，可以重复订阅，比如每20秒请求一次
        /// </summary>
        /// <value>The shared key.</value>
        public string SharedKey { get; set; } = default;

        /// <summary>Gets the subscribe operation.</summary>
        /// <value>The subscribe operation.</value>
        public ISubscribeOperation SubscribeOperation { get; }
    }
}

/*
 * Request handed to a data service's SubscribeRealtime, naming the securities and quote fields to
 * subscribe to.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Center.Manage
{
    public class SubScribeDto
    {
        /// <summary>
        /// 订阅代码
        /// </summary>
        public IEnumerable<Security> Securities { get; set; }
        /// <summary>
        /// 订阅字段
        /// </summary>
        public IEnumerable<QuoteField> Fields { get; set; }

    }
}

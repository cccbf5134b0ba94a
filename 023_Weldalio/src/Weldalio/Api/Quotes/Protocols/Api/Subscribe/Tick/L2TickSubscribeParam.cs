/*
 * Parameter table that pairs the L2 tick-quote parameters to subscribe with those to cancel. Both
 * lists start empty and can be replaced through their setters.
 */
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    public class L2TickSubscribeParam : IParamsTable<ITickQuoteParameter>
    {
        IList<ITickQuoteParameter> _requstModels = new List<ITickQuoteParameter>();

        /// <summary>
        /// 请求的列表
        /// </summary>
        public IList<ITickQuoteParameter> RequstModels { get => _requstModels; set => _requstModels = value; }
        /// <summary>
        /// Setting either list to null leaves it null, and nothing here restores the empty default.
        /// </summary>
        IList<ITickQuoteParameter> _unRequstModels = new List<ITickQuoteParameter>();

        /// <summary>
        /// 取消订阅的证券列表
        /// </summary>
        public IList<ITickQuoteParameter> UnRequstModels { get => _unRequstModels; set => _unRequstModels = value; }
    }
}

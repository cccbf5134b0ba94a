/*
 * Parameter table that pairs the order-quote parameters to subscribe with those to cancel. Both
 * lists start empty and can be replaced through their setters.
 */
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    public class OrderSubscribeParam : IParamsTable<IOrderQuoteParameter>
    {
        IList<IOrderQuoteParameter> _requstModels = new List<IOrderQuoteParameter>();

        /// <summary>
        /// 请求的列表
        /// </summary>
        public IList<IOrderQuoteParameter> RequstModels { get => _requstModels; set => _requstModels = value; }
        /// <summary>
        /// Setting either list to null leaves it null, and nothing here restores the empty default.
        /// </summary>
        IList<IOrderQuoteParameter> _unRequstModels = new List<IOrderQuoteParameter>();

        /// <summary>
        /// 取消订阅的证券列表
        /// </summary>
        public IList<IOrderQuoteParameter> UnRequstModels { get => _unRequstModels; set => _unRequstModels = value; }
    }
}

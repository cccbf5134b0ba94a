using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    /// <summary>
    /// 实时订阅参数类
    /// </summary>
    public class TickSubscribeParam : IParamsTable<ITickQuoteParameter>
    {
        /// <summary>
        /// 请求的订阅对象集合
        /// </summary>
        public IList<ITickQuoteParameter> RequstModels { get; set; } = new List<ITickQuoteParameter>();

        /// <summary>
        /// 不请求的订阅对象集合
        /// </summary>
        public IList<ITickQuoteParameter> UnRequstModels { get; set; } = new List<ITickQuoteParameter>();
    }
}

/*
 * Subscribe model for stock pool watching. It carries only the markets to watch, kept as whatever
 * sequence the caller assigns.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch
{
    /// <summary>
    /// 股票池监听
    /// </summary>
    public class StockWatchSubscribeModel : IStockWatchMarketSubscribeModel
    {
        public IEnumerable<Market> Markets { get; set; }
    }
}

/*
 * Plain data holder that pairs a code and a market byte with an HxStockOrderRank2 record and a
 * list of integer volumes, which starts empty.
 */
using Weldalio.Core.Protocols;

using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// 股票对应档位数据
    /// </summary>
    public class StockOrderData
    {
        public HxStockOrderRank2 info;

        public string code;

        public byte Market;

        public List<int> volumes = new List<int>();
    }
}

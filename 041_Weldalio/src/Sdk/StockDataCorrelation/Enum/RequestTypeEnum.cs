using System;

namespace Weldalio.Sdk.StockDataCorrelation.Enum
{
    /// <summary>
    /// Selects how a block request is keyed; values 0 to 2 are explicit, so keep them fixed if sent
    /// or stored.
    /// </summary>
    public enum RequestTypeEnum
    {
        /// <summary>
        /// 按板块id请求
        /// </summary>
        ByBlockId = 0,
        /// <summary>
        /// 按板块名请求
        /// </summary>
        ByBlockName = 1,
        /// <summary>
        /// 按市场请求
        /// </summary>
        ByMarket = 2
    }
}

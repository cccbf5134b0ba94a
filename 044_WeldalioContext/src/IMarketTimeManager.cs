using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    /// <summary>
    /// 市场时间控制器，提供交易日时间查询服务
    /// </summary>
    public interface IMarketTimeManager: IWeldalioInterface
    {
        /// <summary>
        /// 判断给定时间点是否在交易时段(除去中午休市时段)
        /// </summary>
        /// <param name="date">时间点</param>
        /// <param name="security">证券</param>
        Task<bool> IsInTradeTime(DateTime date, Core.Security security);


        /// <summary>
        /// 判断给定日期时间是否在集合竞价时段(一般为毫秒级别，具体实际时间参照各平台规定)
        /// </summary>
        /// <param name="date">时间点</param>
        /// <param name="security">证券</param>
        Task<bool> IsInAutionTime(DateTime date, Core.Security security);

        /// <summary>
        /// 获取指定日期之前的交易日列表
        /// </summary>
        /// <param name="date">指定日期</param>
        /// <param name="security">指定证券</param>
        /// <param name="count">交易日个数</param>
        Task<List<DateTime>> GetLastTradeDate(DateTime date, Core.Security security, int count);
    }
}

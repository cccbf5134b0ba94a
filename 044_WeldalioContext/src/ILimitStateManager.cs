using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    /// <summary>
    /// Gives the price-limit state now and the dates on which a given state occurred.
    /// </summary>
    public interface ILimitStateManager : IWeldalioInterface
    {
        /// <summary>
        /// 获取股票的涨跌停信息
        /// </summary>
        /// <param name="security">请求股票</param>
        Task<LimitState> GetRealtimeLimitState(Core.Security security);
	    
        /// <summary>
        /// 获取特定日期特定股票的涨跌停信息
        /// </summary>
        /// <param name="security">指定股票</param>
        /// <param name="limitState">涨跌停状态.可能值：普通、涨停、跌停</param>
        /// <param name="startYear">开始年份</param>
        /// <param name="endYear">结束年份</param>
        Task<IReadOnlyList<System.DateTime>> GetDateByLimitStateAsync(Core.Security security, LimitState limitState, int startYear, int endYear);
    }
}

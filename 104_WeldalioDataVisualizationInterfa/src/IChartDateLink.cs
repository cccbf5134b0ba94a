/*
 * Lets a caller register a callback that receives date-linkage events as DateLinkEventArgs.
 */
using System;

namespace Weldalio.DataVisualization.Interface
{
    public interface IChartDateLink
    {
        /// <summary>
        /// 注册联动日期的函数
        /// </summary>
        void RegisterDateLinkage(Action<DateLinkEventArgs> action);
    }
}

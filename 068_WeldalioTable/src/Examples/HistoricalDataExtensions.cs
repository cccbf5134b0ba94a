using System;

namespace Weldalio.Table.Examples
{
    /// <summary>
    /// 历史数据功能扩展方法
    /// </summary>
    public static class HistoricalDataExtensions
    {
        /// <summary>
        /// 设置历史数据模式
        /// 需要先在创建 TableViewModel 时传入 HistoricalDataProvider
        /// </summary>
        /// <param name="viewModel">表格 ViewModel</param>
        /// <param name="enabled">是否启用历史数据模式</param>
        /// <param name="date">要查看的历史日期（仅在 enabled=true 时有效）</param>
        public static void SetHistoricalMode(this QuotationTableViewModel viewModel, bool enabled, DateTime? date = null)
        {
            var provider = viewModel.DataProperties.HistoricalDataProvider;
            // Without a provider this call does nothing; the mode cannot be switched on later
            // through this method.
            if (provider != null)
            {
                provider.IsEnabled = enabled;
                // A null date leaves the previously selected date in place, so turning the mode
                // off keeps the last date for when it is turned back on.
                if (date.HasValue)
                {
                    provider.SelectedDate = date;
                }
            }
        }

        /// <summary>
        /// 获取当前历史数据模式状态
        /// </summary>
        /// <param name="viewModel">表格 ViewModel</param>
        /// <returns>包含是否启用和当前日期的元组</returns>
        public static (bool IsEnabled, DateTime? Date) GetHistoricalStatus(this QuotationTableViewModel viewModel)
        {
            var provider = viewModel.DataProperties.HistoricalDataProvider;
            // A table built without a provider always reports the mode as off with no date.
            return provider != null
                ? (provider.IsEnabled, provider.SelectedDate)
                : (false, null);
        }
    }
}

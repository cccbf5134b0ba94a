/*
 * Display rows for historic and current trade lists. Both share the price, count, status, security
 * name and result properties. The two subclasses differ only in the header text bound to Time.
 */
using System.Windows;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Trade
{
    /// <summary>
    /// Time is abstract, so each subclass attaches its own binding at position 0. SecurityName and
    /// Result use the two-number binding form with a leading 1, unlike the header-named columns.
    /// ValueForeground has no binding.
    /// </summary>
    public abstract class TrendHistoryTradeDataBase : IBTSData
    {
        public abstract string Time { get; set; }

        [DataSourceBinding("成交均价", 1, HorizontalAlignment.Right)]
        public string Price { get; set; }

        [DataSourceBinding("成交数量", 2, HorizontalAlignment.Right)]
        public string Count { get; set; }

        [DataSourceBinding("状态", 3, HorizontalAlignment.Right)]
        public string Status { get; set; }

        [DataSourceBinding(1, 0, HorizontalAlignment.Left)]
        public string SecurityName { get; set; }

        [DataSourceBinding(1, 3, HorizontalAlignment.Right, "Brush.Gray8")]
        public string Result { get; set; }


        #region no DataSource property

        /// <summary>
        /// 值颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush ValueForeground { get; init; }

        #endregion
    }
    /// <summary>
    /// Binds Time under the order-time header, for current-day lists.
    /// </summary>
    public class TrendCurrentHistoryTradeData : TrendHistoryTradeDataBase
    {
        [DataSourceBinding("委托时间", 0, HorizontalAlignment.Left)]
        public override string Time { get; set; }
    }

    /// <summary>
    /// Binds Time under the deal-time header, for history lists.
    /// </summary>
    public class TrendHistoryTradeData : TrendHistoryTradeDataBase
    {

        [DataSourceBinding("成交时间", 0, HorizontalAlignment.Left)]
        public override string Time { get; set; }
    }
}

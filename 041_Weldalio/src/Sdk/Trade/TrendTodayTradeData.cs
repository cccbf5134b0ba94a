/*
 * A display row for today's orders. Time, entrust price, entrust count and status are bound by
 * header text. Security name, deal price, deal count and result use the two-number binding form
 * with a leading 1.
 */
using System.Windows;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Trade
{
    public class TrendTodayTradeData : IBTSData
    {
        [DataSourceBinding("委托时间", 0, HorizontalAlignment.Left)]
        public string Time { get; init; }

        /// <summary>
        /// EntrustPrice, EntrustCount, DealPrice, DealCount and Result have setters while the other
        /// properties are init-only, so only these five can change after construction.
        /// </summary>
        [DataSourceBinding("委托/均价", 1, HorizontalAlignment.Right)]
        public string EntrustPrice { get; set; }

        [DataSourceBinding("委托/成交", 2, HorizontalAlignment.Right)]
        public string EntrustCount { get; set; }

        [DataSourceBinding("状态", 3, HorizontalAlignment.Right)]
        public string Status { get; init; }

        [DataSourceBinding(1, 0, HorizontalAlignment.Left)]
        public string SecurityName { get; init; }

        [DataSourceBinding(1, 1, HorizontalAlignment.Right)]
        public string DealPrice { get; set; }

        [DataSourceBinding(1, 2, HorizontalAlignment.Right)]
        public string DealCount { get; set; }

        [DataSourceBinding(1, 3, HorizontalAlignment.Right, "Brush.Gray8")]
        public string Result { get; set; }

        #region no DataSource property

        /// <summary>
        /// 值颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush ValueForeground { get; init; }

        #endregion
    }
}

/*
 * Holds one display row of candle trade detail as preformatted strings. Five bound properties
 * carry DataSourceBinding indices 0 to 4, with DateTime left-aligned under a gray brush key and
 * the rest right-aligned. ValueForeground has no binding and holds the row's quantity colour.
 */
using System.Windows;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Trade
{
    public class CandleTradeData : IBTSData
    {
        [DataSourceBinding(0, HorizontalAlignment.Left, "Brush.Gray8")]
        public string DateTime { get; init; }

        [DataSourceBinding(1, HorizontalAlignment.Right)]
        public string Operation { get; init; }

        [DataSourceBinding(2, HorizontalAlignment.Right)]
        public string Price { get; init; }

        [DataSourceBinding(3, HorizontalAlignment.Right)]
        public string Count { get; init; }
        
        [DataSourceBinding(4, HorizontalAlignment.Right)]
        public string SummaryPrice { get; init; }

        #region no DataSource property

        /// <summary>
        /// 数量颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush ValueForeground { get; init; }

        #endregion
    }
}

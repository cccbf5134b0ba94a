using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using System.Windows.Media.Effects;


namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 涨停事件转换成颜色
    /// </summary>
    public class EventColorConvert : IValueConverter
    {
        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>System.Object.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>System.Object.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ChartItemDataValue item = value as ChartItemDataValue;
            if (item == null)
            {
                return Brushes.Transparent;
            }
            return Theme.Brushes[item.BrushKey];
        }
    }
}

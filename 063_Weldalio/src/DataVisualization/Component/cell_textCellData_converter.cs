/*
 * Turns a CellData into the theme brush named by its foreground_key for binding. Any other value,
 * including null, gives a transparent brush, and ConvertBack returns the value unchanged.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    internal class cell_textCellData_converter : System.Windows.Data.IValueConverter
    {
        /* 将CellData.fore_ground属性值转化为控价中需要的值 */
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var v = value as CellData;
            if (v == null)
                return Brushes.Transparent;
            return Theme.Brushes[v.foreground_key];
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}

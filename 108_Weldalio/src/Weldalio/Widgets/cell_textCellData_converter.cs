using System;
using System.Globalization;
using System.Windows.Controls;
using Weldalio.UI;
using System.Windows.Data;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.Widgets {
    /// <summary>
    /// Passes CellData through, substituting an empty transparent cell for other values
    /// </summary>
    public class cell_textCellData_converter : IValueConverter {
        /// <summary>
        /// Null and non-CellData values both give an empty cell with a transparent brush, so
        /// bindings always receive a CellData.
        /// </summary>
        public object Convert(object value , Type targetType , object parameter , CultureInfo culture) {
            var cd = value as CellData;
            if (cd == null) {
                return new CellData("" , BrushKeys.Transparent);
            } else {
                return cd;
            }
        }

        /// <summary>
        /// One Way converter, returns the value unchanged
        /// </summary>
        public object ConvertBack(object value , Type targetType , object parameter , CultureInfo culture) {
            return value;
        }
    }
}

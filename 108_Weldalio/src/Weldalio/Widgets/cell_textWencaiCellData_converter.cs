/*
 * Value converter for formula cells. CellData passes through unchanged, and any other value, null
 * included, becomes an empty CellData with the transparent brush key. ConvertBack returns its
 * input unchanged, so the binding is effectively one-way.
 */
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
    /// 问财公式内容Converter
    /// </summary>

    public class cell_textWencaiCellData_converter : IValueConverter {
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
            var cd = value as CellData;
            if( cd == null ) {
                return new CellData( "", BrushKeys.Transparent );
            } else {
               
                return cd;
            }
        }

        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
            return value;
        }
    }
}

/*
 * WPF value converter that picks a brush for a ratio_value_data item, with type_id choosing
 * between the item's own brush and a highlight rule.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Weldalio.UI;

namespace Weldalio.Widgets.FuturePro {
    public class color_Convert:IValueConverter {
        public int type_id;
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) {
            // One-way only: the value is passed back unchanged.
            return value;
        }

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) {
            ratio_value_data item = value as ratio_value_data;
            if (item == null) {
                // Null or non-item input falls back to the DataMacro brush.
                return QuickBrushes.DataMacro;
            }
            if (type_id == 0) {                
                return item.m_brush;
            }
            else {
                // Only an exact total of 1 gets the highlight; any other total yields null.
                if (item.m_total_transaction == 1)
                {
                    return Theme.ResourceBrush(BrushKeys.HighLight);
                }
                return null;
            }
        }
    }
}

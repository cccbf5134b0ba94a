using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class TradeHistoryItemDataValue
    {
        public string m_value;
        public string foreground_key;
        /// <summary>
        /// brushkey must be a key present in Theme.Brushes, or the colour converter fails on
        /// lookup.
        /// </summary>
        public TradeHistoryItemDataValue(string value,string brushkey = null)
        {
            this.m_value = value;
            foreground_key = brushkey;
        }
        public override string ToString()
        {
            // Throws if the value passed to the constructor was null.
            return this.m_value.ToString();
        }
    }

    public class transaction_color_convert : IValueConverter
    {
        public int type_id = 0;
        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a TradeHistoryItemDataValue, null included, gets a transparent
            // brush instead of a theme lookup.
            TradeHistoryItemDataValue itemValue = value as TradeHistoryItemDataValue;
            if(itemValue != null)
                return Theme.Brushes[itemValue.foreground_key];
            return System.Windows.Media.Brushes.Transparent;
        }

    }

    public class TradeHistoryRowValue
    {
        public string m_value;
        public string ArrowResourceKey;
        public string ArrowBrushKey;
        public Thickness thickness;
        public string time;
        public WidgetMode mode;
        /// <summary>
        /// markkey and brushkey must be keys present in Theme.Drawings and Theme.Brushes for the
        /// arrow bindings to resolve.
        /// </summary>
        public TradeHistoryRowValue(string value, string _time, string markkey, System.Windows.Thickness ness, string brushkey = null)
        {
            m_value = value;
            time = _time;
            this.ArrowResourceKey = markkey;
            thickness = ness;
            this.ArrowBrushKey = brushkey;
        }

        public override string ToString()
        {
            // The row shows as its time, not its value, when displayed as text; a null time throws
            // here.
            return time.ToString();
        }
    }

    public class Count_Convert : IValueConverter
    {
        public long _id = 0;
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TradeHistoryRowValue rowValue = value as TradeHistoryRowValue;
            // A missing row binds as an empty string, whatever the _id.
            if (rowValue == null)
                return "";
            // _id selects what the binding returns: 1 the value text, 2 the arrow drawing, 3 the
            // arrow brush, 4 the time, 5 or any other number the thickness.
            if (_id == 1)
                return rowValue.m_value;
            else if (_id == 2)
                return Weldalio.UI.Theme.Drawings[rowValue.ArrowResourceKey];
            else if (_id == 3)
            {
                // rowValue is already known to be non-null here, so this branch always returns the
                // arrow brush.
                if (rowValue == null)
                    return System.Windows.Media.Brushes.Transparent;
                else
                    return Theme.Brushes[rowValue.ArrowBrushKey];
            }
            else if (_id == 4)
                return rowValue.time;
            else if (_id == 5)
                return rowValue.thickness;
            // Any _id outside 1 to 5, including the default 0, falls through to the thickness.
            return rowValue.thickness;
        }
    }

    public class row_item_data
    {
        public string time { get; set; }
        public double latest { get; set; }
        public double volclass { get; set; }
        public double latest_transaction_volume { get; set; }
        public double position_increase { get; set; }
        public double transaction_count { get; set; }
        public double QZXCCBHL { get; set; }
        public double QZXCJL { get; set; }
        public bool IsBad { get; set; }
    }

    public class column_config
    {
        public string name { get; set; }
        public int width { get; set; }
    }

}

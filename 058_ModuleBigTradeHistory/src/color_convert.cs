/*
 * A WPF value converter that turns an item_data_value into the brush named by its foreground_key,
 * using SourceHelper.Current.
 */
using Weldalio.Sdk;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Module.BigTradeHistory {
	public class color_convert : IValueConverter {
		public int type_id;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			item_data_value key = value as item_data_value;
			// A null value or a value of another type gives a transparent brush.
			if (key == null)
			{
				return System.Windows.Media.Brushes.Transparent;
			}

			Brush brush = SourceHelper.Current.InquireBrush (key.foreground_key);
			return brush;
		}
	}
}

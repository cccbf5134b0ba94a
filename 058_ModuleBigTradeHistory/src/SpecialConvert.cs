/*
 * A WPF value converter that picks one field of a RowValue according to the number in _id.
 */
using Weldalio.Sdk;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Module.BigTradeHistory {
	public class SpecialConvert : IValueConverter {
		/// <summary>
		/// The values mean: 1 is the text, 2 is the image for mark_key, 3 is the brush for
		/// foreground_key, 4 is the time and 5 is the font number. Any other value, including the
		/// default 0, gives the thickness.
		/// </summary>
		public long  _id;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			RowValue key = value as RowValue;
			// A null value or a value that is not a RowValue gives an empty string, whatever _id
			// holds.
			if (key == null)
			{
				return "";
			}

			if (_id == 1) {
				return key.m_value;
			}

			if (_id == 2) {
				return SourceHelper.Current.GetDrawingImage (key.mark_key);
			}
			if (_id == 3) {
				return SourceHelper.Current.InquireBrush (key.foreground_key);
			}

			if (_id == 4) {
				return key.time;
			}

			if (_id == 5) {
				return key.fontkey;
			}
			return key.thickness;
		}
	}
}

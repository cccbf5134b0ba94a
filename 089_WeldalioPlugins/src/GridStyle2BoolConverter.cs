/*
 * Binds an enum-valued GridStyleType setting to radio buttons: true when the value equals the
 * parameter, and only a checked button maps back.
 */
using System;
using System.Windows.Data;

namespace Weldalio.Plugins
{
	public class GridStyle2BoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is GridStyleType type1 && parameter is GridStyleType type2)
			{
				return type1 == type2;
			}
			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is bool isChecked && isChecked && parameter is GridStyleType type)
			{
				return type;
			}
			// An unchecked or mismatched input falls back to Normal.
			return GridStyleType.Normal;
		}
	}
}

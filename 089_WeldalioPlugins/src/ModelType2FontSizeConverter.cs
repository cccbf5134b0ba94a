/*
 * Binds a FontSizeModelType setting to radio buttons by comparing the value with the parameter.
 * Converting back yields the parameter only for a checked button.
 */
using System;
using System.Windows.Data;

namespace Weldalio.Plugins
{
	public class ModelType2FontSizeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is FontSizeModelType type1 && parameter is FontSizeModelType type2)
			{
				return type1 == type2;
			}
			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is bool isChecked && isChecked && parameter is FontSizeModelType type)
			{
				return type;
			}
			// An unchecked button or a wrong parameter type returns Normal.
			return FontSizeModelType.Normal;
		}
	}
}

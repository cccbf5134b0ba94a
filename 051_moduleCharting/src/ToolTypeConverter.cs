/*
 * Converts a ToolType into a bool for toggle buttons by comparing the value's enum name with a
 * string passed as the converter parameter.
 */
using System;
using System.Windows.Data;

namespace Module.Charting
{
    /// <summary>
    /// A ToolTypeConverter class that converts the togglebutton selection.
    /// </summary>
    [ValueConversion(typeof(ToolType), typeof(bool))]
    public class ToolTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, the parameter "Pointer" with the value ToolType.Pointer yields true,
            // and any other tool yields false.
            return (string)parameter == Enum.GetName(typeof(ToolType), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotSupportedException(this.GetType().Name);
        }
    }
}

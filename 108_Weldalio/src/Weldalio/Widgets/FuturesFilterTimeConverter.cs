/*
 * Binding converter that formats a bound date-time value as hours, minutes and seconds on a
 * 24-hour clock. Converting back returns the value unchanged.
 */
#region 

using System;
using System.Globalization;
using System.Windows.Data;

#endregion


namespace Weldalio.Widgets
{
    class FuturesFilterTimeConverter: IValueConverter
    {
        #region    Public Methods
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime dt;
            // A value that cannot be parsed leaves dt at DateTime.MinValue, so it shows as
            // 00:00:00.
            DateTime.TryParse(value.ToString(), out dt);
            return dt.ToString("HH:mm:ss");
        }
        #endregion
    }
}

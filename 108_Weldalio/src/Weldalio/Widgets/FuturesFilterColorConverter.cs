/*
 * Binding converter that uses a bound value's string form as the key into Theme.Brushes and
 * returns that brush. Converting back returns the value unchanged.
 */
#region 

using System;
using System.Globalization;
using System.Windows.Data;
using Weldalio.UI;

#endregion

namespace Weldalio.Widgets
{
    class FuturesFilterColorConverter : IValueConverter
    {
        #region    Public Methods
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = value.ToString();

            return Theme.Brushes[color];
        }
        #endregion
    }
}

/*
 * Binding converter that shows a whole-number change with an explicit sign. Converting back
 * returns the value unchanged.
 */
#region 

using System;
using System.Globalization;
using System.Windows.Data;

#endregion

namespace Weldalio.Widgets
{
    class FuturesFilterRiseConverter : IValueConverter
    {
        #region    Public Methods
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int upRise = 0;
            // When parsing fails, upRise is 0 and shows as "+0". For example, "5" gives "+5", "-3"
            // gives "-3", and zero also gets a plus sign.
            int.TryParse(value.ToString(), out upRise);
            return (upRise >= 0 ? $"+{upRise}" : $"{upRise}");
        }
        #endregion
    }
}

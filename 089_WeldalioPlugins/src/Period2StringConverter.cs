/*
 * A one-way WPF converter that turns a List<Period> into a new list holding each period's ToString
 * text, for display.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Weldalio.Plugins
{
    public class Period2StringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is List<Period> periodList)
            {
                return periodList.Select(it => it.ToString()).ToList();
            }

            // Any other input, including null or a different collection type, yields an empty
            // string rather than a list.
            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
     CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

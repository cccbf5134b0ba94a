/*
 * Joins a security's code and a name string into one space-separated display label for a
 * multi-binding; the conversion works one way only.
 */
using Weldalio.Core;
using System;
using System.Windows.Data;

namespace Weldalio.Plugins {
    class Security2NameConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Fewer than two bound values gives an empty string.
            if (values.Length < 2) return string.Empty;
            Security sec = values[0] as Security;
            string name = values[1] as string;
            // string.Format prints null as empty, so a missing Security and name "ABC" give "
            // ABC".
            return string.Format("{0} {1}", sec?.Code, name);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}

/*
 * Decides a button's visibility from two bound values. It shows only when the first equals
 * Blocks.HoldStock and the second, read as a nullable bool, is false or null. Fewer than two
 * values give Hidden, and ConvertBack is unsupported.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.Widgets
{
    internal class MyPositionButtonVisbleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
                return Visibility.Hidden;
            var block = values[0] as Block;
            var binded = values[1] as bool?;
            if (binded.GetValueOrDefault() || !block.Equals(Blocks.HoldStock))
                return Visibility.Hidden;

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Applies the same rule as the self-block converter but matches Blocks.my_favourite. The result is
 * Visible only when the block is not bad, equals my_favourite, has a count of at most 3 and has a
 * true third value.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.Widgets
{
    internal class WatchListLessEqualThen3ToVisibleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var block = values[0] as Block;
            // A missing or non-int count becomes 0 and passes, but a missing flag becomes false,
            // so with only two bound values the result is always Hidden.
            int securityAmount = values.Length > 1 && values[1] is int s ? s : 0;
            bool shouldShowSecurity = values.Length > 2 && values[2] is bool b ? b : false;
            bool shouldShow = shouldShowSecurity;
            if (!block.IsBad)
            {
                if (block.Equals(Blocks.my_favourite)
                    && (securityAmount <= 3) && shouldShow)
                    return Visibility.Visible;
            }
            return Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

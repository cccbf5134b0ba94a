/*
 * Shows an element only for a block that is not bad and whose IsSelfBlock() is true, with at most
 * three securities and a true third flag; everything else gives Hidden.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.Widgets
{
    internal class SelfBlockEqualZeroToVisibleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var block = values[0] as Block;
            // A missing or non-int count becomes 0, which passes the <= 3 test; a missing or
            // non-bool flag becomes false and hides. So [self block, 3, true] gives Visible and
            // [self block, 4, true] gives Hidden.
            int securityAmount = values.Length > 1 && values[1] is int s ? s : 0;
            bool shouldShowSecurity = values.Length > 2 && values[2] is bool b ? b : false;
            bool shouldShow = shouldShowSecurity;
            if (!block.IsBad)
            {
                if (block.IsSelfBlock() && (securityAmount <= 3) && shouldShow)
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

/*
 * Multi-binding converter that decides whether an element is shown for a block. It returns Visible
 * only when the first value is the my_favourite block and the second value does not parse as true.
 * Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Weldalio.Core;
using System.Windows;
using Weldalio.DataModel.Business;

namespace Product.B2B
{
    class WatchListHasNotDefaultToVisibleConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is expected to be a Block. Anything else makes currentItem null, and the
            // converter then returns Collapsed.
            var currentItem = values[0] as Block;
            if (currentItem == null)
            {
                return Visibility.Collapsed;
            }
            bool isDefault = false;
            // If values[1] is null or is not "true"/"false", isDefault stays false. A block marked
            // IsBad is then hidden, while any other block still goes on to the favourite check.
            if (!bool.TryParse(values[1]?.ToString(), out isDefault))
            {
                if (currentItem.IsBad)
                {
                    return Visibility.Collapsed;
                }
            }

            if (currentItem.Equals(Blocks.my_favourite) && isDefault == false)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

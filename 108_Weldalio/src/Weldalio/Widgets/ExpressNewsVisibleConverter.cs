/*
 * Maps a boolean-like value to WPF Visibility: true shows, false collapses, and anything else
 * shows.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Weldalio.Widgets
{
    public class ExpressNewsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {

                // Parses the text form, so a bool or "true"/"false" in any case works; a null
                // value throws in ToString and lands in the catch, also giving Visible.
                if (bool.TryParse(value.ToString(), out bool isTrue))
                {
                    return isTrue ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            catch (Exception)
            {
                return Visibility.Visible;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because of this, bindings using the converter must be one-way.
            throw new NotSupportedException();
        }
    }
}

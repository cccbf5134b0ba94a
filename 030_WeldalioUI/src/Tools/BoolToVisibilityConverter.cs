using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.UI.Tools
{
    /// <summary>
    /// Converts TRUE/FALSE to Visibility.Visible or Collapsed
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts TRUE/FALSE to Visibility.Visible or Collapsed
        /// </summary>
        /// <param name="value">TRUE/FALSE</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>Visibility.Visible or Collapsed</returns>
        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            if (value != null && value is bool)
            {
                bool boolValue = (bool)value;

                return boolValue ? Visibility.Visible : Visibility.Collapsed;
            }
            else
                return Visibility.Collapsed;
        }

        /// <summary>
        /// Converts Visibility.Visible to TRUE, any other visibility to FALSE
        /// </summary>
        /// <param name="value">Visibility</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            if (value != null && value is Visibility)
            {
                Visibility visibility = (Visibility)value;

                return visibility == Visibility.Visible;
            }
            else
                return false;
        }

        #endregion IValueConverter Members
    }
}

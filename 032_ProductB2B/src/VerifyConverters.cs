using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Product.B2B
{
    /// <summary>
    /// Visible while the selected verify item is of the type given as the parameter, else collapsed.
    /// </summary>
    class VerifyTypeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is VerifyListItem item && parameter is VerifyType type && item.type == type
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The hint shown in the empty verify box: none beside the drawn code, the PIN for a certificate,
    /// else the name of the chosen method.
    /// </summary>
    class VerifyMarkContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is VerifyListItem item) || item.type == VerifyType.LocalAuthCode)
            {
                return string.Empty;
            }
            return item.type == VerifyType.SSLEncryption ? "请输入PIN码" : $"请输入{item}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A communication password and a certificate PIN are typed masked; codes are typed plain.
    /// </summary>
    class VerifyPasswordModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is VerifyListItem item
                && (item.type == VerifyType.Communication || item.type == VerifyType.SSLEncryption);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

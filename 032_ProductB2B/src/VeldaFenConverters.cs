using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Weldalio.UI;

namespace Product.B2B
{
    /// <summary>A number with as many decimals as the parameter says (2 when none); no number shows "--".</summary>
    public class DoubleToNumberX : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double number) || double.IsNaN(number) || double.IsInfinity(number))
            {
                return "--";
            }
            int decimals = parameter == null ? 2 : System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
            return number.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }

    /// <summary>A gain in the theme's rise colour, a loss in its fall colour, zero or no number in its unchanged colour.</summary>
    public class NumberToRedGreen : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number = value is double d ? d : 0;
            string key = number > 0 ? BrushKeys.DataRise : number < 0 ? BrushKeys.DataFall : BrushKeys.DataUnchanged;
            return Application.Current?.TryFindResource(key) as Brush ?? DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }

    /// <summary>Shown while the value is true.</summary>
    public class TrueToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }

    /// <summary>Shown while the value is false.</summary>
    public class FalseToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }

    /// <summary>A size that is left to the layout (NaN) while the count is not zero, and none at zero.</summary>
    public class NotZeroToDoubleNaN : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is int count && count != 0 ? double.NaN : 0.0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }

    /// <summary>
    /// The masked "**" of a trade figure: shown while signed in and locked or hiding the sensitive figures (the
    /// inputs are IsLogin, IsLock, IsSensitiveHide).
    /// </summary>
    public class LoginLockOrSensitiveToVisible : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => Flag(values, 0) && (Flag(values, 1) || Flag(values, 2)) ? Visibility.Visible : Visibility.Collapsed;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => Array.ConvertAll(targetTypes, t => Binding.DoNothing);

        internal static bool Flag(object[] values, int index) => values.Length > index && values[index] is bool b && b;
    }

    /// <summary>A trade figure itself: shown while signed in, unlocked and not hiding the sensitive figures.</summary>
    public class LoginUnLockUnSensitiveToVisible : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => LoginLockOrSensitiveToVisible.Flag(values, 0) && !LoginLockOrSensitiveToVisible.Flag(values, 1) && !LoginLockOrSensitiveToVisible.Flag(values, 2)
                ? Visibility.Visible : Visibility.Collapsed;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => Array.ConvertAll(targetTypes, t => Binding.DoNothing);
    }
}

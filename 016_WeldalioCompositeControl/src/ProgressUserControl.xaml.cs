/*
 * Shows a message and a progress bar: the constructor sets the tip text, UpdateProgress animates
 * the bar to a new value, and the close button raises CancelExit for the owner to act on.
 * ProgressValueConverter rounds a bound value up to a whole number, or yields 0 when the value
 * does not parse.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ProgressUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressUserControl : UserControl
    {
        public event Action CancelExit;

        public ProgressUserControl(string tipMsg)
        {
            InitializeComponent();
            _tbMsg.Text = tipMsg;
        }

        public void UpdateProgress(double value)
        {
            // From is the bar's current, possibly still animating, value, so a call made
            // mid-animation continues from where the bar is; BeginAnimation replaces any running
            // animation on ValueProperty. Each step lasts one second.
            var doubleAnimation = new System.Windows.Media.Animation.DoubleAnimation()
            {
                From = this.progress.Value,
                To = value,
                Duration = new Duration(TimeSpan.FromMilliseconds(1000)),
            };
            this.progress.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, doubleAnimation);

        }
        private void OnCloseBtnClick(object sender, RoutedEventArgs e)
        {
            CancelExit?.Invoke();
        }

    }

    class ProgressValueConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parsing the ToString form accepts any value type; 42.1 becomes 43.0, while null or
            // non-numeric input returns a boxed int 0 rather than a double.
            if (double.TryParse(value?.ToString(), out double res))
            {
                return Math.Ceiling(res);
            }
            return 0;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * A user control whose IsActive flag, false by default, is overwritten on each visibility change
 * to match IsVisible. The static constructor makes WPF look up a style keyed on BusyBox itself
 * instead of the UserControl one.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class BusyBox : UserControl
    {
        static BusyBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyBox), new FrameworkPropertyMetadata(typeof(BusyBox)));
        }

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(BusyBox), new PropertyMetadata(false));
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public BusyBox()
        {
            IsVisibleChanged += (sender, e) =>
            {
                IsActive = this.IsVisible;
            };
        }
    }
}

/*
 * Busy indicator whose IsActive flag starts false, is styled through its own default style key,
 * and follows the control's visibility.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class BusyBox : UserControl
    {
        public static readonly DependencyProperty IsActiveProperty;

        public bool IsActive {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        static BusyBox()
        {
            IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(BusyBox), new PropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyBox), new FrameworkPropertyMetadata(typeof(BusyBox)));
        }

        public BusyBox()
        {
            // Hiding the control sets IsActive back to false, so nothing has to reset it by hand.
            IsVisibleChanged += (sender, e) =>
            {
                IsActive = IsVisible;
            };
        }
    }
}

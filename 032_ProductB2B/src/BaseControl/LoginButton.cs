/*
 * A button with a bindable IsAvailable flag, true by default. Each change of the flag switches the
 * background between two theme brush keys.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Product.B2B.BaseControl
{
    public class LoginButton: Button
    {
        public LoginButton()
        {
        }

        public static readonly DependencyProperty IsAvailableProperty = DependencyProperty.Register("IsAvailable", typeof(bool), typeof(LoginButton), new FrameworkPropertyMetadata(true, IsAvailableChanged));
        public bool IsAvailable
        {
            get
            {
                return (bool)GetValue(IsAvailableProperty);
            }
            set
            {
                SetValue(IsAvailableProperty, value);
            }
        }
   
        /// <summary>
        /// Runs only when the value actually changes. The constructor sets no background, so
        /// neither key is applied until IsAvailable changes for the first time.
        /// </summary>
        private static void IsAvailableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var b = d as LoginButton;
            if (b != null)
            {
                if (e.NewValue is bool value)
                {
                    b.ChangeAvaliableStatus();
                }
            }
        }

        /// <summary>
        /// Reads the property itself rather than the event value. By the time this callback runs
        /// the new value is already stored, so both give the same result.
        /// </summary>
        private void ChangeAvaliableStatus()
        {
            if (IsAvailable)
            {
                this.SetBackgroundKey("Brush.Background2");
            }
            else
            {
                this.SetBackgroundKey("Brush.Background7");
          
            }
        }
    }
}

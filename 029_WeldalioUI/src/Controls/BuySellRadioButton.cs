/*
 * A radio button with a nullable IsBuy flag, null until set, and a CornerRadius for its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class BuySellRadioButton : RadioButton
    {
        public virtual bool? IsBuy
        {
            get { return (bool?)GetValue(IsBuyProperty); }
            set {
                // Skips SetValue when the value is unchanged. Bindings and styles write the
                // dependency property directly and never pass through this setter.
                if (IsBuy == value)
                {
                    return;
                }

                SetValue(IsBuyProperty, value); }
        }

        public static readonly DependencyProperty IsBuyProperty = DependencyProperty.Register("IsBuy", typeof(bool?), typeof(BuySellRadioButton), new PropertyMetadata(null));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is a zero CornerRadius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(BuySellRadioButton));


    }
}

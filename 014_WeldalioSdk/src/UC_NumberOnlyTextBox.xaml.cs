using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Weldalio.Sdk
{
    /// <summary>
    /// Text box that accepts only digits and keeps its value clamped to the range from _min to
    /// _max.
    /// </summary>
    public class NumberOnlyTextBox : TextBox
    {
        public int _max; public int _min;
        public NumberOnlyTextBox(int max, int min)
        {
            _max = max;
            _min = min;
            Text = "";
            // Picks up the application's default TextBox style, which is not applied automatically
            // to a derived type.
            this.SetResourceReference(StyleProperty, typeof(TextBox));
            this.ToolTip = "设置范围:"+_min.ToString()+"-"+_max.ToString();

            this.LostFocus += (sender, e) => CheckParam();

            this.PreviewKeyDown += (sender, e) =>
            {
                // Space is blocked here because it reaches the box as a key press and
                // PreviewTextInput cannot be relied on to catch it.
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };

            this.PreviewTextInput += (sender, e) =>
            {
                // Rejects any input chunk containing a non-digit, so a minus sign cannot be typed
                // and negative values come only from clamping.
                e.Handled = string.IsNullOrEmpty(e.Text) || e.Text.Any(c => !char.IsDigit(c));
            };

            this.TextChanged += TextChangedEventHandler;
            // Turning off the input method keeps composed text from bypassing the digit filter.
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this, false);
        }
        /// <summary>
        /// Applies the range when focus leaves, and when a dialog checks its boxes before reading them.
        /// </summary>
        public void CheckParam()
        {
            // Any non-numeric text, including empty text, falls back to _min when focus
            // leaves.
            int count = 1;
            if (int.TryParse(Text, out count))
            {
                if (count> _max)
                {
                    Text = _max.ToString();
                }
                if (count < _min)
                {
                    Text = _min.ToString();
                }
            }
            else
            {
                Text = _min.ToString();
            }
        }
        /// <summary>
        /// Clamps on every change, except that a value below _min is left alone while the box has
        /// keyboard focus and is clamped when focus leaves. Writing Text raises TextChanged again, but
        /// the clamped value is already in range, so it settles after one more pass.
        /// </summary>
        private void TextChangedEventHandler(object sender, TextChangedEventArgs e)
        {
            int count = 1;
            if (int.TryParse(Text, out count))
            {
                if (count > _max)
                {
                    Text = _max.ToString();
                    return;
                }
                if (count < _min && !IsKeyboardFocusWithin)
                {
                    Text = _min.ToString();
                }
            }
            else
            {
                // Clearing the box immediately refills it with _min, so the box never stays empty
                // through typing.
                Text = _min.ToString();
            }
        }
    }
}

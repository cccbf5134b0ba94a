/*
 * A numeric TextBox that filters keystrokes, steps its value from two icons in its template and
 * keeps the text in range. Typed characters pass PreviewTextInput first. Every change of Text then
 * runs TextChanged, which clamps the value to MaxValue and, when allowed, to MinValue. LostFocus
 * reformats the value with Decimal fraction digits. Stepping and reformatting both write Text, so
 * each of those writes also passes through the TextChanged clamp.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A TextBox for numbers: typed input is limited to digits and one '.', with at most Decimal
    /// fraction digits. The MinusIcon and AddIcon template parts step the value by StepNumber, and
    /// every parsable text is clamped to [MinValue, MaxValue] when it changes, except that a
    /// typed value below MinValue is raised when the box loses focus.
    /// </summary>
    public class StepTextBox : TextBox
    {
        /// <summary>
        /// Raised on every key press in the box and on every press of either icon, before the value
        /// changes.
        /// </summary>
        public event Action UpDownMouseDownOrPreviewKeyDown = null;
        /// <summary>
        /// StepNumber, MaxValue and MinValue are plain properties with no change callback; a new
        /// limit is applied the next time Text changes or the box loses focus.
        /// </summary>
        public double StepNumber { get; set; } = 1;
        public double MaxValue { get; set; } = double.MaxValue;
        public double MinValue { get; set; } = double.MinValue;
        private WeldalioIcon MinusIcon
        {
            get; set;
        }
        private WeldalioIcon AddIcon
        {
            get; set;
        }
        /// <summary>
        /// Defaults to 0 fraction digits. IsValidDecimal rejects negative values, so setting one
        /// throws. Decimal builds the "F" format string used on every write; for example, Decimal 2
        /// gives "F2".
        /// </summary>
        public static readonly DependencyProperty DecimalProperty = DependencyProperty.Register(
                "Decimal", typeof(int),
                typeof(StepTextBox),
                new FrameworkPropertyMetadata(0), new ValidateValueCallback(IsValidDecimal));

        public StepTextBox()
        {
            this.SetResourceReference(FontSizeProperty, "FontSize.Normal");
            IsTabStop = false;
            Padding = new Thickness(2, 0, 2, 0);
            InputMethod.SetIsInputMethodEnabled(this, false);
            PreviewTextInput += StepTextBox_PreviewTextInput;
            TextChanged += StepTextBox_TextChanged;
            LostFocus += StepTextBox_LostFocus;
            PreviewKeyDown += StepTextBox_PreviewKeyDown;
        }

        private void StepTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UpDownMouseDownOrPreviewKeyDown?.Invoke();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The null checks keep the first icons found, so a later re-application of the
            // template does not rebind them. Removing the handler before adding it keeps a single
            // subscription. A missing part, or one that is not a WeldalioIcon, leaves that step
            // direction unavailable.
            if (MinusIcon == null)
            {
                if (GetTemplateChild("MinusIcon") is WeldalioIcon mi)
                {
                    this.MinusIcon = mi;
                    this.MinusIcon.PreviewMouseLeftButtonDown -= MinusIcon_PreviewMouseLeftButtonDown;
                    this.MinusIcon.PreviewMouseLeftButtonDown += MinusIcon_PreviewMouseLeftButtonDown;
                }
            }
            if (AddIcon == null)
            {
                if (GetTemplateChild("AddIcon") is WeldalioIcon ai)
                {
                    this.AddIcon = ai;
                    this.AddIcon.PreviewMouseLeftButtonDown -= AddIcon_PreviewMouseLeftButtonDown;
                    this.AddIcon.PreviewMouseLeftButtonDown += AddIcon_PreviewMouseLeftButtonDown;
                }
            }
        }

        /// <summary>
        /// Empty text becomes MinValue. Parsable text is rewritten with Decimal digits, rounded as
        /// the F format does: Decimal 2 turns "3.456" into "3.46" and "3.5" into "3.50". A value
        /// below MinValue is then replaced by MinValue. Unparsable text is kept, and only the caret
        /// moves to the end.
        /// </summary>
        private void StepTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var value = double.NaN;
            var result = string.IsNullOrEmpty(Text);
            if (!result)
            {
                var value_result = double.TryParse(Text, out value);
                if (value_result)
                {
                    var format = $"F{Decimal}";

                    Text = value.ToString(format);
                    SelectionStart = Text.Length;

                    if (value < MinValue)
                    {
                        Text = MinValue.ToString(format);
                        SelectionStart = Text.Length;
                    }
                }
                else
                {
                    SelectionStart = Text.Length;
                }
            }
            else
            {
                var format = $"F{Decimal}";
                Text = MinValue.ToString(format);
                SelectionStart = Text.Length;
            }
        }
        /// <summary>
        /// Empty text becomes StepNumber itself; unparsable text is left as it is. Text "1.5" with
        /// StepNumber 1 and Decimal 1 becomes "2.5". There is no MaxValue test here: TextChanged
        /// lowers any result above it.
        /// </summary>
        private void AddIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UpDownMouseDownOrPreviewKeyDown?.Invoke();
            var value = double.NaN;
            var result = string.IsNullOrEmpty(Text);
            var format = $"F{Decimal}";

            if (!result)
            {
                var value_result = double.TryParse(Text, out value);
                if (value_result)
                {
                    value += StepNumber;
                    Text = value.ToString(format);
                }
            }
            else
            {
                Text = StepNumber.ToString(format);
            }
            this.SelectionStart = Text.Length;
        }

        /// <summary>
        /// A decrement that would fall below MinValue is dropped: with MinValue 0, StepNumber 1 and
        /// text "0.5", -0.5 is not written and the text stays. Empty text becomes -StepNumber;
        /// because that value is negative, TextChanged raises it at once to MinValue if MinValue is
        /// higher.
        /// </summary>
        private void MinusIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UpDownMouseDownOrPreviewKeyDown?.Invoke();
            var value = double.NaN;
            var result = string.IsNullOrEmpty(Text);
            var format = $"F{Decimal}";

            if (!result)
            {
                var value_result = double.TryParse(Text, out value);
                if (value_result)
                {
                    value += -StepNumber;
                    if (value >= MinValue)
                    {
                        Text = value.ToString(format);
                    }
                }
            }
            else
            {
                Text = (-StepNumber).ToString(format);
            }
            this.SelectionStart = Text.Length;
        }

        /// <summary>
        /// Writing tb.Text here raises TextChanged again. On that pass the value is already in
        /// range, so nothing more changes. For example, MaxValue 100, Decimal 2 and typed "150"
        /// give "100.00"; MinValue 10 and typed "1" stay "1" until the box loses focus.
        /// </summary>
        private void StepTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            double result = double.NaN;
            // Text that does not parse, such as an empty box or a lone ".", is left untouched.
            var value_flag = tb != null && double.TryParse(tb.Text, out result);
            var format = $"F{Decimal}";

            if (value_flag)
            {
                var result_value = result;
                if (result > MaxValue)
                {
                    result_value = MaxValue;
                    tb.Text = result_value.ToString(format);
                    this.SetSelectionToEnd();
                }
                // This test uses the parsed value, not the value after the MaxValue clamp. While
                // the box has keyboard focus a typed value below MinValue is left for LostFocus to
                // raise, since digits typed one by one pass through smaller values; a negative
                // value, which only stepping or code gives, is raised at once.
                if (result < MinValue && (result < 0 || !IsKeyboardFocused))
                {
                    result_value = MinValue;
                    tb.Text = result_value.ToString(format);
                    this.SetSelectionToEnd();
                }
            }
        }

        /// <summary>
        /// Puts the caret after the last character; empty text is left as it is.
        /// </summary>
        public void SetSelectionToEnd()
        {
            int nLen = this.Text.Length;
            if (nLen != 0)
            {
                this.SelectionStart = nLen;
            }
        }

        /// <summary>
        /// Setting e.Handled rejects the typed character.
        /// </summary>
        private void StepTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null) { return; }
            // With Decimal above 0, a "." is accepted unless the text already has one, and it
            // skips the fraction-digit test. With Decimal 0 it falls through to isNumberic and is
            // rejected.
            if (e.Text == ".")
            {
                if (this.Decimal > 0)
                {
                    if (tb.Text.Contains("."))
                    {
                        e.Handled = true;
                    }
                    return;
                }
            }

            if (!isNumberic(e.Text))
            {
                e.Handled = true;
                return;
            }

            // The fraction-digit limit is checked only when nothing is selected. Inserting at the
            // caret builds the text as it would become. For example, with Decimal 2, text "1.23"
            // and the caret at the end, a typed "4" gives "1.234": 5 - 1 - 1 = 3 digits follow the
            // point, so the key is rejected.
            if (string.IsNullOrWhiteSpace(tb.SelectedText))
            {
                var value = tb.Text.Insert(tb.SelectionStart, e.Text);
                var index = value.IndexOf('.');
                if (index >= 0)
                {
                    if (this.Decimal > 0)
                    {
                        if (value.Length - index - 1 > this.Decimal)
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                }
            }
        }

        private static bool IsValidDecimal(object value)
        {
            return (0 <= (int)value);
        }

        public int Decimal
        {
            get { return (int)GetValue(DecimalProperty); }
            set { SetValue(DecimalProperty, value); }
        }

        /// <summary>
        /// True only for a non-empty string of digits; char.IsDigit also accepts decimal digits of
        /// other Unicode scripts. Signs and separators make it false.
        /// </summary>
        public static bool isNumberic(string _str)
        {
            if (string.IsNullOrEmpty(_str)) { return false; }
            foreach (char c in _str)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }
    }
}

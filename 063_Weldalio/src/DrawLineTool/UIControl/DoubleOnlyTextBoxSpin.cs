/*
 * A numeric text box with up/down spin buttons that keeps its text a number with a bounded count
 * of decimals. PreviewTextInput screens each typed string, the decimals are padded to the limit
 * when focus leaves, and each spin click snaps or steps the value by PriceStep. The limit comes
 * from MaxDecimalNumber when it is zero or more and otherwise from the step, through
 * GetMaxDigitalNumer. The input filter and the lost-focus formatting therefore share one rule.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Core.DataModel;

using Flight.Base;

namespace Weldalio.DrawLineTool.UIControl
{
    public class DoubleOnlyTextBoxSpin : FlightTextBoxWithUpDown
    {

        /// <summary>
        /// The amount one spin click adds or removes. A value of zero or below falls back to 0.01
        /// through GetOffset.
        /// </summary>
        public double PriceStep
        {
            get { return (double)GetValue(PriceStepProperty); }
            set { SetValue(PriceStepProperty, value); }
        }

        public static readonly DependencyProperty PriceStepProperty =
            DependencyProperty.Register("PriceStep", typeof(double), typeof(DoubleOnlyTextBoxSpin), new PropertyMetadata(0.01));


        public int MaxDecimalNumber
        {
            get { return (int)GetValue(MaxDecimalNumberProperty); }
            set { SetValue(MaxDecimalNumberProperty, value); }
        }

        /// <summary>
        /// The default of -1 sets no explicit limit, so GetMaxDigitalNumer takes the decimal count
        /// from the step instead.
        /// </summary>
        public static readonly DependencyProperty MaxDecimalNumberProperty =
            DependencyProperty.Register("MaxDecimalNumber", typeof(int), typeof(DoubleOnlyTextBoxSpin), new PropertyMetadata(-1));

        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be a binding target. When
        /// false, '-' fails IsNumberic, and the on-grid step path clamps results below zero to 0.
        /// </summary>
        public bool SupportNegative { get; set; } = true;

        private int _oldSelectionStart = 0;

        public DoubleOnlyTextBoxSpin()
        {
            // The application style is registered locally under the TextBox type key and then
            // referenced dynamically on StyleProperty, so the control takes that style.
            var style = Application.Current.Resources["TextBoxStyleWithUpDown"] as Style;
            Resources.Add(typeof(TextBox), style);

            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(TextBox));
            MaxLength = 15;
            InputMethod.SetIsInputMethodEnabled(this, false);
            IsUndoEnabled = false;
            BindEvents();
        }

        private void BindEvents()
        {
            // Removing the handlers before adding them keeps each one attached once, even if
            // BindEvents runs again.
            LostFocus -= OnTextBoxLostFocus;
            PreviewTextInput -= OnTextBoxPreviewTextInput;
            UpDownClick -= FlightDoubleOnlyTextBoxSpin_UpDownClick;

            LostFocus += OnTextBoxLostFocus;
            PreviewTextInput += OnTextBoxPreviewTextInput;
            UpDownClick += FlightDoubleOnlyTextBoxSpin_UpDownClick;
        }

        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {


            // Input passes only if every character is a digit, '.', or '-' when SupportNegative is
            // on. A lone '-' must also meet CheckNegative's position rules.
            if (!IsNumberic(e.Text) || (e.Text.Equals("-") && !CheckNegative(e.Text)))
            {
                e.Handled = true;
                return;
            }

            if (e.Text.Equals("."))
            {
                // A second point is refused, and so is a point typed into empty text.
                if (Text.Contains(".") || string.IsNullOrEmpty(Text))
                {
                    e.Handled = true;
                    return;
                }
            }

            _oldSelectionStart = SelectionStart;

            var pointIndex = Text.IndexOf('.');
            bool isDecimalStart = pointIndex != -1 && SelectionStart > pointIndex;

            // Counts the characters after the point; for example, "1.23" gives pointIndex 1 and
            // decimalNumber 2.
            int decimalNumber = pointIndex == -1 ? 0 : Text.Length - pointIndex - 1;
            int maxDigitalNumer = GetMaxDigitalNumer();
            // With limit 2 and text "1.23", typing "5" at the end is refused. Typing at the start
            // is allowed because the caret is before the point. Typing over one selected decimal
            // is allowed, since SelectionLength 1 is not below the input length 1. With limit 0
            // and no point, '.' is refused unless it replaces a selection.
            if (decimalNumber >= maxDigitalNumer)
            {
                //禁止小数点超过最大数，除非在小数点前
                if (isDecimalStart || e.Text == ".")
                {
                    //不能完全替换
                    if (SelectionLength < e.Text.Length)
                    {
                        e.Handled = true;
                    }
                }
            }

        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {

            // Text that does not parse is left as typed. When GetDecimalNumber of the value is
            // below the limit, the text is rewritten in fixed-point form, so "1.5" with limit 2
            // becomes "1.50". Text already at or above the limit is not rounded.
            if (double.TryParse(Text, out var v))
            {
                int maxDigitalNumer = GetMaxDigitalNumer();
                int decimalNumber = v.GetDecimalNumber();
                if (decimalNumber < maxDigitalNumer)
                {
                    Text = v.ToString($"f{maxDigitalNumer}");
                }
            }

        }

        private int GetMaxDigitalNumer()
        {
            // For example, MaxDecimalNumber 3 overrides any step, while -1 with PriceStep 0.05
            // uses GetDecimalNumber of 0.05.
            if (MaxDecimalNumber >= 0)
            {
                return MaxDecimalNumber;
            }

            return GetOffset().GetDecimalNumber();
        }

        private void FlightDoubleOnlyTextBoxSpin_UpDownClick(FlightTextBoxWithUpDown sender, bool e)
        {
            ModifyTextPrice(e);
        }

        public bool IsNumberic(string _str)
        {
            if (string.IsNullOrEmpty(_str))
            {
                return false;
            }
            foreach (Char c in _str)
            {
                if (!Char.IsDigit(c) && c != '.' && (c != '-' || !SupportNegative))
                    return false;
            }

            return true;
        }

        //是分复权的时候的处理,比如0.1+0.2=0.30000000000000004 设置的decimalNumber是2，会变成0.31
        private void ModifyTextPrice(bool isAdd)
        {
            if (!Text.ValidAsDouble(out var value))
            {
                return;
            }

            double offset = GetOffset();

            double setValue = 0;

            // The remainder is taken in decimal so that binary rounding does not push an on-grid
            // value off the grid. Off-grid values snap to the next multiple in the click
            // direction: 1.2 with step 0.5 gives Ceiling(2.4)*0.5 = 1.5 on add and Floor(2.4)*0.5
            // = 1.0 on subtract. This path does not apply the negative clamp.
            if ((decimal)value % (decimal)offset != 0)
            {
                setValue = (isAdd ? Math.Ceiling(value / offset) : Math.Floor(value / offset)) * Math.Abs(offset);
            }
            else
            {
                // On-grid values move by one step: 2.0 with step 0.5 becomes 2.5 or 1.5, and with
                // SupportNegative off, 0 minus 0.5 becomes 0.
                offset = offset * (isAdd ? 1 : -1);
                setValue = value + offset;
                if (setValue < 0 && !SupportNegative)
                {
                    setValue = 0;
                }
            }

            // The decimal count comes from the step, not from MaxDecimalNumber, and the whole text
            // is selected afterwards.
            int decimalNumber = offset.GetDecimalNumber();

            Text = setValue.ToString($"f{decimalNumber}");
            SelectAll();
        }

        private double GetOffset()
        {
            double offset = 0.01;
            if (PriceStep > 0)
            {
                offset = PriceStep;
            }
            return offset;
        }

        /// <summary>
        /// '-' is allowed only at position 0. If the text already holds a '-', it is allowed only
        /// when the whole text is selected and will be replaced. So "5" with the caret at 0 accepts
        /// it, while "-5" accepts a new '-' only when fully selected.
        /// </summary>
        private bool CheckNegative(string newValue)
        {
            if (!SupportNegative)
            {
                return false;
            }

            if (newValue != "-")
            {
                return false;
            }

            if (SelectionStart > 0)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(Text) && Text.Contains("-") && SelectionLength != Text.Length)
            {
                return false;
            }

            return true;
        }
    }
}

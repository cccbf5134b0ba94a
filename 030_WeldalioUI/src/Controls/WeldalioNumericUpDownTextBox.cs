/*
 * Adds stepping to the unit number box: the Prev and Next commands, the Up and Down arrow keys and
 * the mouse wheel each add or subtract Increment through UpdateValue, which clamps, rounds and
 * reformats the text. Each step first raises PreviewMouseDownOrUp. Setting Increment through its
 * property also widens DecimalPlaces so the step size can be shown.
 */
using Weldalio.UI.Commands;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 带增减按钮的数字输入框
    /// </summary>
    public class WeldalioNumericUpDownTextBox : WeldalioNumberUnitTextBox
    {
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(decimal), typeof(WeldalioNumericUpDownTextBox), new PropertyMetadata(decimal.One));
        /// <summary>
        /// 文本元素
        /// </summary>
        private const string ElementScrollViewer = "PART_ContentHost";

        private ScrollViewer _scrollViewer;

        public decimal Increment
        {
            get => (decimal)GetValue(IncrementProperty);
            set
            {
                SetValue(IncrementProperty, value);
                // Example: Increment 0.25 gives "0.25", dot at index 1, 4 - 1 - 1 = 2 places, so
                // DecimalPlaces rises to at least 2; it is never lowered. A decimal keeps trailing
                // zeros, so 1.50 also counts as 2.
                var index = value.ToString(CultureInfo.InvariantCulture).IndexOf('.');
                if (index != -1)
                {
                    var decimalPlaces = value.ToString(CultureInfo.InvariantCulture).Length - index - 1;
                    if (DecimalPlaces < decimalPlaces)
                    {
                        DecimalPlaces = decimalPlaces;
                    }
                }
            }
        }

        /// <summary>
        /// 文本框上下按键前触发
        /// </summary>
        public event Action? PreviewMouseDownOrUp;

        public WeldalioNumericUpDownTextBox()
        {
            CommandBindings.Add(new CommandBinding(Commands.ControlCommands.Prev, (s, e) =>
            {
                PreviewMouseDownOrUp?.Invoke();
                _scrollViewer?.Focus();
                // With Value 5 and Increment 0.5 this gives 5.5 and Next gives 4.5; Minimum and
                // Maximum still cap the result.
                UpdateValue(Value + Increment);
            }));

            CommandBindings.Add(new CommandBinding(Commands.ControlCommands.Next, (s, e) =>
            {
                PreviewMouseDownOrUp?.Invoke();
                _scrollViewer?.Focus();
                UpdateValue(Value - Increment);
            }));

            CommandBindings.Add(new CommandBinding(Commands.ControlCommands.Clear, (s, e) =>
            {
            }));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            IsTabStop = true;
            _scrollViewer = GetTemplateChild(ElementScrollViewer) as ScrollViewer;

            // The handler is removed before being added, so repeated template application
            // keeps a single subscription.
            PreviewKeyDown -= TextBox_PreviewKeyDown;
            PreviewKeyDown += TextBox_PreviewKeyDown;
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys step only while the text parses as a decimal, so they do nothing in an
            // empty box.
            if (decimal.TryParse(Text, out _))
            {
                if (e.Key == Key.Up)
                {
                    PreviewMouseDownOrUp?.Invoke();
                    UpdateValue(Value + Increment);
                }
                else if (e.Key == Key.Down)
                {
                    PreviewMouseDownOrUp?.Invoke();
                    UpdateValue(Value - Increment);
                }
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            // Raised on every wheel event, but the value changes only while the control itself has
            // focus; then a positive Delta such as 120 adds Increment, a negative one subtracts
            // it, and the event is marked handled.
            PreviewMouseDownOrUp?.Invoke();
            if (IsFocused)
            {
                UpdateValue(Value + (e.Delta > 0 ? Increment : -Increment));
                e.Handled = true;
            }
        }
    }
}

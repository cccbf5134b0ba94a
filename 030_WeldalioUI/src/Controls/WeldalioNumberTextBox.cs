/*
 * A text box that keeps a decimal Value in step with its Text, clamped to Minimum and Maximum and
 * rounded to DecimalPlaces unless NoLimitDecimal is set. Keystrokes are filtered first, so only
 * digits and, when decimals are allowed, a single dot reach the text. Each text change that parses
 * goes into UpdateValue with needChangeText cleared, so typing is not reformatted mid-edit. Other
 * Value changes pass through OnValueChanged, which rewrites Text and raises the bubbling
 * ValueChanged event. Losing focus clamps and reformats the text, or marks the value as null when
 * empty text is allowed.
 */
using Weldalio.UI.Attach;
using Weldalio.UI.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 数字输入框
    /// </summary>
    public class WeldalioNumberTextBox : WeldalioFuncButtonTextBox
    {
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty DecimalPlacesProperty;
        public static readonly DependencyProperty ValueProperty;
        public static readonly RoutedEvent ValueChangedEvent;
        public static readonly DependencyProperty NoLimitDecimalProperty;

        /// <summary>
        /// 文本元素
        /// </summary>
        private const string ElementTextBox = "PART_ContentHost";

        private ScrollViewer _scrollViewer;

        /// <summary>
        /// Cleared only while typed text is being applied; while false, OnValueChanged leaves Text
        /// alone, so typing "1" into an empty box with DecimalPlaces 2 is not turned into "1.00".
        /// </summary>
        internal bool needChangeText = true;

        public decimal Maximum
        {
            get => (decimal)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public decimal Minimum
        {
            get => (decimal)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public int DecimalPlaces
        {
            get => (int)GetValue(DecimalPlacesProperty);
            set => SetValue(DecimalPlacesProperty, value);
        }

        public decimal Value
        {
            // Value is stored as decimal? with a null default; the getter reads null as 0, so an
            // unset box reports 0.
            get => ((decimal?)GetValue(ValueProperty)) ?? 0;
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// 是否为 null 值，是则展示示例
        /// </summary>
        public bool ShowMarkWhenNullValue { get; set; } = false;

        /// <summary>
        /// 是否是 null 值
        /// </summary>
        public bool IsValueNull { get; set; } = false;

        private string _previewTextKey=string.Empty;
        /// <summary>
        /// 文本框的键值
        /// </summary>
        public string PreviewTextKey
        {
            get => _previewTextKey;
            set
            {
                // An empty or null key clears the placeholder instead of referencing a resource.
                // This member hides the base PreviewTextKey, so a base-class reference reaches the
                // base version and its separate field.
                if (!string.IsNullOrEmpty(value))
                    this.SetResourceReference(WeldalioInfoElement.PlaceholderProperty, value);
                else
                    this.ClearValue(WeldalioInfoElement.PlaceholderProperty);
                _previewTextKey= value;
            }
        }

        /// <summary>
        /// 展示文本
        /// </summary>
        public string PreviewText
        {
            get => (string)GetValue(WeldalioInfoElement.PlaceholderProperty);
            set => SetValue(WeldalioInfoElement.PlaceholderProperty, value);
        }

        /// <summary>
        /// 值改变事件
        /// </summary>
        public event EventHandler<FunctionEventArgs<decimal>> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        static WeldalioNumberTextBox()
        {
            // Maximum and Minimum default to the full decimal range, so values are unbounded until
            // set; Value binds two-way by default, so typing updates a bound source.
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal), typeof(WeldalioNumberTextBox), new PropertyMetadata(decimal.MaxValue), null);
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal), typeof(WeldalioNumberTextBox), new PropertyMetadata(decimal.MinValue), null);
            DecimalPlacesProperty = DependencyProperty.Register("DecimalPlaces", typeof(int?), typeof(WeldalioNumberTextBox), new PropertyMetadata(0));
            ValueProperty = DependencyProperty.Register("Value", typeof(decimal?), typeof(WeldalioNumberTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged), null);
            ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(EventHandler<FunctionEventArgs<decimal>>), typeof(WeldalioNumberTextBox));
            NoLimitDecimalProperty = DependencyProperty.Register("NoLimitDecimal", typeof(bool), typeof(WeldalioNumberTextBox), new PropertyMetadata(false));
        }

        /// <summary>
        /// 是否允许任意小数值
        /// </summary>
        public bool NoLimitDecimal
        {
            get => (bool)GetValue(NoLimitDecimalProperty);
            set => SetValue(NoLimitDecimalProperty, value);
        }

        public WeldalioNumberTextBox()
        {
            InitEvent();

            // Runs after the base constructor subscribed its clear-button handler, so both
            // TextChanged handlers are active.
            PreviewTextKey = "WeldalioNumberTextBox.PleaseEnterNumber";
        }

        private void TextBoxOnLostFocus(object sender, RoutedEventArgs e)
        {
            // With ShowMarkWhenNullValue set, empty text stays empty and only IsValueNull records
            // it, leaving Value as it was; otherwise empty text is replaced by the formatted
            // current Value.
            if (string.IsNullOrEmpty(Text) && ShowMarkWhenNullValue)
            {
                Text = "";
                IsValueNull = true;
                return;
            }
            // Typed text can exceed the range while editing: with Maximum 100, typing "150" sets
            // Value to 100 but keeps the text, and here the text becomes "100".
            UpdateValue(Value);
            Text = CurrentText;
        }

        private void TextBoxOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is rejected at key level, so it never enters the text.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        public void TextBoxOnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (decimal.TryParse(Text, out decimal tc))
            {
                needChangeText = false;
                UpdateValue(tc);
                needChangeText = true;
            }

        }

        private void TextBoxOnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A dot is accepted only when decimals are allowed and none is present yet, and then
            // it skips the digit-count check below; with decimals disallowed it falls through to
            // IsNumberic, which rejects it.
            if (e.Text == ".")
            {
                if (DecimalPlaces > 0 || NoLimitDecimal)
                {
                    if (Text.Contains("."))
                    {
                        e.Handled = true;
                    }
                    return;
                }
            }

            if (!IsNumberic(e.Text))
            {
                e.Handled = true;
                return;
            }

            // 限制位数
            if (string.IsNullOrWhiteSpace(SelectedText))
            {
                // Builds the text as it would read after this input; done only when nothing is
                // selected, since typing over a selection replaces characters.
                var inputText = Text.Insert(SelectionStart, e.Text);
                var dotIndex = inputText.IndexOf('.');

                // Example with DecimalPlaces 2: typing "5" at the end of "12.34" gives "12.345",
                // whose dot at index 2 leaves 6 - 2 - 1 = 3 decimals, so the input is rejected.
                if (dotIndex >= 0 && DecimalPlaces > 0 && ((inputText.Length - dotIndex - 1) > DecimalPlaces))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void InitEvent()
        {
            PreviewKeyDown += TextBoxOnPreviewKeyDown;
            PreviewTextInput += TextBoxOnPreviewTextInput;
            TextChanged += TextBoxOnTextChanged;
            LostFocus += TextBoxOnLostFocus;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is WeldalioNumberTextBox n)
            {
                // A null new value reads as 0, matching the Value getter.
                var v = ((decimal?)e.NewValue) ?? 0;
                if (n is WeldalioNumberTextBox num)
                {
                    // Value changes from bindings, code or UpdateValue outside typing reformat the
                    // text; the callback runs only when the value actually differs from the old
                    // one.
                    if (num.needChangeText)
                        num.UpdateText();
                    // Raised for typed and programmatic changes alike, carrying the new value in
                    // Info.
                    num.OnValueChanged(new FunctionEventArgs<decimal>(ValueChangedEvent, num) { Info = v });
                }
            }
        }

        protected virtual void OnValueChanged(FunctionEventArgs<decimal> e)
        {
            this.RaiseEvent(e);
        }

        public void UpdateValue(decimal num)
        {
            this.IsValueNull = false;

            // Clamps before rounding: with Minimum 0, Maximum 10 and DecimalPlaces 1, 12.34
            // becomes 10 and 3.456 becomes 3.5. Math.Round on decimal rounds midpoints to even, so
            // 2.25 becomes 2.2.
            if (num < Minimum)
            {
                num = Minimum;
            }

            if (num > Maximum)
            {
                num = Maximum;
            }


            if (this.NoLimitDecimal)
            {
                this.Value = num;
            }
            else
            {
                Value = Math.Round(num, DecimalPlaces);
            }
        }

        private void UpdateText()
        {
            // Restores the caret index held before the text was replaced.
            var oldSelection = SelectionStart;

            this.Text = this.CurrentText;

            SelectionStart = oldSelection;
        }

        private string CurrentText
        {
            get
            {
                // With NoLimitDecimal the value shows the digits the decimal holds; otherwise
                // exactly DecimalPlaces digits, so 3.1 with DecimalPlaces 2 shows "3.10". Both use
                // the current culture's format.
                if (NoLimitDecimal)
                {
                    return Value.ToString();
                }

                return Value.ToString($"F{DecimalPlaces}");
            }
        }

        internal bool IsNumberic(string _str)
        {
            if (string.IsNullOrEmpty(_str))
                return false;

            foreach (char c in _str)
            {
                // When decimals are allowed a dot ends the scan with true; otherwise every
                // character must be a digit, so "-" or "1,5" is rejected.
                if (DecimalPlaces > 0 || NoLimitDecimal)
                {
                    if (c == '.')
                    {
                        return true;
                    }
                }

                if (!(char.IsDigit(c)))
                {
                    return false;
                }
            }
            return true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _scrollViewer = GetTemplateChild(ElementTextBox) as ScrollViewer;
            if (_scrollViewer != null)
            {
                _scrollViewer.Padding = new System.Windows.Thickness(0);
            }
        }
    }
}

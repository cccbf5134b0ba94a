/*
 * Integer input box with up/down buttons. It filters keystrokes down to digits and a leading minus
 * sign, and it pulls any parsed value that leaves [MinValue, MaxValue] back into the range, using
 * the last accepted value. ValueChanged is raised for in-range values, and the buttons step the
 * value by one. Every programmatic write to Text re-enters OnTextBoxTextChanged. That nested call
 * performs the validation, updates the button state and records _lastValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.CompositeControl;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 数字输入框
    /// </summary>
    public class NumberTextBox : FlightTextBoxWithUpDown
    {
        #region Public Define

        /// <summary>
        /// Changing either bound refreshes the range tooltip and the enabled state of the buttons
        /// through OnMaxMinValueChanged.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty
            = DependencyProperty.Register("MaxValue", typeof(int), typeof(NumberTextBox)
                , new PropertyMetadata(0, OnMaxMinValueChanged));

        public static readonly DependencyProperty MinValueProperty
            = DependencyProperty.Register("MinValue", typeof(int), typeof(NumberTextBox)
                , new PropertyMetadata(0, OnMaxMinValueChanged));

        /// <summary>
        /// When true, empty or unparseable text is left as it is; when false, such text is replaced
        /// with MinValue.
        /// </summary>
        public static readonly DependencyProperty NullableProperty
            = DependencyProperty.Register("Nullable", typeof(bool), typeof(NumberTextBox)
                , new PropertyMetadata(true));

        

        public int MaxValue
        {
            get => (int)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public int MinValue
        {
            get => (int)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        private static void OnMaxMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is NumberTextBox textbox))
                return;
            textbox.ToolTip = $"设置范围:{textbox.MinValue}-{textbox.MaxValue}";
            textbox.UpdateUpDownIsEnable();
        }

        public bool Nullable
        {
            get => (bool)GetValue(NullableProperty);
            set => SetValue(NullableProperty, value);
        }

        public event Action<int> ValueChanged;

        public int MaxLots = 0;

        /// <summary>
        /// This starts at 0, so with the default range 1..999999 a first typed "0" parses, falls
        /// below MinValue and is replaced with Max(1, Min(999999, 0)) = 1.
        /// </summary>
        private int _lastValue;
        #endregion

        /// <summary>
        /// The parameterless constructor uses the range 1 to 999999.
        /// </summary>
        public NumberTextBox() : this(999999, 1)
        { }

        public NumberTextBox(int max, int min = 1)
        {
            // The style is stored under the implicit TextBox key in this control's own Resources,
            // so the SetResourceReference call below resolves to it.
            var style = Application.Current.Resources["TextBoxStyleWithUpDown"] as Style;
            this.Resources.Add(typeof(TextBox), style);
            MaxValue = max;
            MinValue = min;
            SetResourceReference(FrameworkElement.StyleProperty, typeof(TextBox));
            InputMethod.SetIsInputMethodEnabled(this, false);
            this.VerticalContentAlignment = VerticalAlignment.Center;
            BindEvents();
        }

        private void BindEvents()
        {
            // Pasted text does not raise PreviewTextInput, so checking it depends on the parse in
            // OnTextBoxTextChanged.
            this.PreviewTextInput += (sender, e) =>
            {
                // 只允许输入数字，或在允许负数时于开头输入负号
                if (!IsNumberic(e.Text) && !CheckNegative(e.Text))
                {
                    e.Handled = true;
                }
            };
            this.TextChanged += OnTextBoxTextChanged;
            // The event argument is true for the up button and false for the down button.
            UpDownClick += (sender, e) => { InOrDecreaseValue(e); };
        }

        /// <summary>
        /// 检测输入值是否合法
        /// </summary>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // If the text does not parse and Nullable is true, this default of 1 is what
            // _lastValue receives. A later out-of-range entry is then restored to 1, clamped into
            // the range.
            var currentValue = 1;
            if (int.TryParse(Text, out var value)){
	            currentValue = value;
	            // 判断变更后的值是否在合法范围内
	            if (value > MaxValue || value < MinValue)
	            {
	                // 重置新值到正常计算的最新值
	                currentValue = Math.Max(MinValue, Math.Min(MaxValue, _lastValue));
	                // Writing Text here re-enters this handler with a value already in range, and
	                // the nested call raises ValueChanged for it.
	                Text = currentValue.ToString();
	                // This moves the caret to the end of the restored number so the user can keep
	                // typing.
	                SelectionStart = Text.Length;
	                return;
	            }
	            // Fires for every parsed change that is in range.
	            ValueChanged?.Invoke(currentValue);
	        }
	        else if (!Nullable)
	        {
	            currentValue = MinValue;
	            // Setting Text re-enters this handler, which then parses MinValue and raises
	            // ValueChanged from the nested call.
	            Text = MinValue.ToString();
	            this.SelectAll();
	            return;
	        }
	        
	        // Reached for in-range values and for unparseable text when Nullable is true. In the
	        // second case UpdateUpDownIsEnable returns early and the buttons keep their previous
	        // state.
	        UpdateUpDownIsEnable();

            // 保留最新的输入值
            _lastValue = currentValue;
        }

        private static bool IsNumberic(string _str)
        {
            if (string.IsNullOrEmpty(_str))
            {
                return false;
            }
            foreach (var item in _str)
            {
                if (!Char.IsDigit(item))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// With empty text, the up button writes MinValue + 1 when MinValue is not negative, and
        /// "1" otherwise; the down button does nothing. Unparseable text is ignored by both.
        /// </summary>
        private void InOrDecreaseValue(bool isAdd = true)
        {
            if (string.IsNullOrEmpty(Text))
            {
                if (isAdd)
                {
                    Text = MinValue < 0 ? "1" : (MinValue + 1).ToString();
                }
                return;
            }

            if (!int.TryParse(Text, out var oldValue))
            {
                return;
            }

            if (isAdd) // 增加
            {
                // At the bound, the value is set one below MaxValue so the write below lands
                // exactly on MaxValue; with max 100, a value of 100 stays at 100.
                if (oldValue + 1 > MaxValue)
                {
                    oldValue = MaxValue - 1;
                }
                Text = (oldValue + 1).ToString();
            }
            else
            {
                if (oldValue - 1 < MinValue)
                {
                    oldValue = MinValue + 1;
                }
                Text = (oldValue - 1).ToString();
            }
            this.SelectAll();
        }

        private void UpdateUpDownIsEnable()
        {
            if (!int.TryParse(Text, out var currentValue))
            {
                return;
            }

            IsEnableDown = true;
            IsEnableUp = true;

            // Only one button is disabled per call. Because MinValue is checked first, when
            // MinValue equals MaxValue the down button is disabled and the up button stays
            // enabled.
            if (currentValue == MinValue)
            {
                IsEnableDown = false;
            }
            else if (currentValue == MaxValue)
            {
                IsEnableUp = false;
            }
        }

        /// <summary>
        /// A minus sign is accepted only when MinValue is negative, the input is exactly "-" and
        /// the caret is at position 0. The box must also be empty, contain no minus sign yet, or be
        /// fully selected; for example, "-5" fully selected accepts a new "-".
        /// </summary>
        private bool CheckNegative(string newValue)
        {
            if (MinValue >= 0 || newValue != "-" || SelectionStart > 0)
            {
                return false;
            }
            else if (!string.IsNullOrEmpty(Text) && Text.Contains("-") && SelectionLength != Text.Length)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}

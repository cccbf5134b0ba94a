/*
 * Numeric text box with up/down spin buttons for prices. It filters keystrokes before they reach
 * the text, clamps or reverts the parsed value on each text change, pads decimals when focus
 * leaves, and steps the value by one tick on arrow clicks. GetOffset supplies the tick and
 * GetMaxDigitalNumer derives the allowed decimal count from MaxDecimalNumber or from that tick, so
 * filtering, reverting, padding and stepping all share one precision. PreviewTextInput records the
 * caret in _oldSelectionStart so that the text-change handler can restore it when it reverts, and
 * that handler keeps _lastValue as the value to revert to. Parsed values reach callers through
 * ValueChanged.
 */
using Flight.Base;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Its override of IsNeedTextChangedEvent has no initializer, so it reads false when the base
    /// constructor calls BindEvents. This box therefore gets keystroke filtering, padding and
    /// stepping, but no clamping, no decimal reverting, no ValueChanged and no arrow enabling.
    /// </summary>
    public class DrawlineDoubleOnlyTextBox : FlightDoubleOnlyTextBoxSpin
    {
        protected override bool IsNeedTextChangedEvent { get; set; }

        public DrawlineDoubleOnlyTextBox()
        {
        }
    }

    /// <summary>
    /// 类似SpinBox的TextBox控件，可添加上下箭头的PriceStep步长，余额补齐偏移量默认0.01
    /// </summary>
    public class FlightDoubleOnlyTextBoxSpin : FlightTextBoxWithUpDown
    {
        private double _minValue;                       //文本的最小值
        private double _maxValue;                       //文本的最大值
        /// <summary>
        /// Value restored when a change exceeds the maximum or the decimal limit. It is set at the
        /// end of every text change, and to 0 when the text does not parse, such as when it is
        /// empty or a lone '-'.
        /// </summary>
        private double _lastValue;                      //保存上一次的值
        /// <summary>
        /// Caret position captured in PreviewTextInput before the keystroke lands, and restored
        /// when the text-change handler reverts.
        /// </summary>
        private int _oldSelectionStart;                  //上一次光标位置
        /// <summary>
        /// When set, its result takes precedence over PriceStep and the variety table in GetOffset.
        /// </summary>
        private Func<double> _offsetCallBack;            //上下偏移回调方法

        #region DependencyProperty
        public static readonly DependencyProperty VarietyCodeProperty = DependencyProperty.Register("VarietyCode", typeof(string), typeof(FlightDoubleOnlyTextBoxSpin), new PropertyMetadata(""));
        public string VarietyCode
        {
            get => (string)GetValue(VarietyCodeProperty);
            set => SetValue(VarietyCodeProperty, value);
        }

        public static readonly DependencyProperty PriceStepProperty = DependencyProperty.Register("PriceStep", typeof(double), typeof(FlightDoubleOnlyTextBoxSpin), new PropertyMetadata(default(double)));
        public double PriceStep
        {
            get => (double)GetValue(PriceStepProperty);
            set => SetValue(PriceStepProperty, value);
        }

        /// <summary>
        /// The default of -1 means no fixed limit, and GetMaxDigitalNumer then uses the decimal
        /// count of the current tick.
        /// </summary>
        public static readonly DependencyProperty MaxDecimalNumberProperty = DependencyProperty.Register("MaxDecimalNumber", typeof(int), typeof(FlightDoubleOnlyTextBoxSpin), new PropertyMetadata(-1));
        /// <summary>
        /// 最大小数位数，默认根据合约小数位数判断
        /// </summary>
        public int MaxDecimalNumber
        {
            get => (int)GetValue(MaxDecimalNumberProperty);
            set => SetValue(MaxDecimalNumberProperty, value);
        }
        #endregion

        /// <summary>
        /// Read once, from the base constructor through BindEvents, so a derived class cannot set
        /// it from its own constructor body in time.
        /// </summary>
        protected virtual bool IsNeedTextChangedEvent { get; set; } = true;

        public bool SupportNegative { get; set; } = true;

        public FlightDoubleOnlyTextBoxSpin() : this(null) { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="symbol">s=SHFE.au1910</param>
        /// <param name="low">最小值</param>
        /// <param name="high">最大值</param>
        public FlightDoubleOnlyTextBoxSpin(string symbol = null, double low = -999999999999.999, double high = 999999999999.999, Func<double> offsetCallBack = null)
        {
            var inputBoxStyle = System.Windows.Application.Current.Resources["TextBoxStyleWithUpDown"] as System.Windows.Style;
            this.Resources.Add(typeof(TextBox), inputBoxStyle);
            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(TextBox));

            if (!string.IsNullOrEmpty(symbol))
            {
                Code_F code = new Code_F(symbol);
                VarietyCode = code.GetVarietyCode();
            }

            // A NaN bound becomes 0, because every comparison with NaN is false and would never
            // trigger a bound.
            _minValue = double.IsNaN(low) ? 0 : low;
            _maxValue = double.IsNaN(high) ? 0 : high;
            MaxLength = 15;

            _offsetCallBack = offsetCallBack;
            InputMethod.SetIsInputMethodEnabled(this, false);
            IsUndoEnabled = false;

            BindEvents();
        }

        /// <summary>
        /// 绑定事件
        /// </summary>
        private void BindEvents()
        {
            if (IsNeedTextChangedEvent)
            {
                // Removing each handler before adding it keeps it from being attached twice if
                // BindEvents runs again.
                TextChanged -= OnTextBoxTextChanged;
                TextChanged += OnTextBoxTextChanged;
            }

            LostFocus -= OnTextBoxLostFocus;
            PreviewTextInput -= OnTextBoxPreviewTextInput;
            UpDownClick -= FlightDoubleOnlyTextBoxSpin_UpDownClick;

            LostFocus += OnTextBoxLostFocus;
            PreviewTextInput += OnTextBoxPreviewTextInput;
            UpDownClick += FlightDoubleOnlyTextBoxSpin_UpDownClick;
        }

        /// <summary>
        /// 输入值改变事件
        /// </summary>
        public void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that does not parse, such as empty, '-' or '.', skips all checks; oldValue then
            // stays 0 and becomes _lastValue below.
            if (double.TryParse(Text, out double oldValue))
            {
                double min = _minValue;
                // With negatives off, a minimum of zero or below is raised to 0; for example, the
                // default minimum -999999999999.999 becomes 0.
                if (_minValue <= 0 && !SupportNegative)
                {
                    min = 0;
                }
                if (oldValue < min || double.IsNaN(oldValue))
                {
                    oldValue = min;
                    // Assigning Text raises TextChanged again synchronously, so the nested call
                    // validates the new text and updates _lastValue before this call continues.
                    Text = oldValue.ToString();
                    this.SelectAll();
                }
                // A value over the maximum is not clamped but reverted to the previous value, with
                // the caret put back where the keystroke began.
                if (oldValue > _maxValue)
                {
                    oldValue = _lastValue;
                    Text = _lastValue.ToString();
                    this.SelectionStart = _oldSelectionStart;
                }
                // Example with a 0.01 tick: '1.234' has 3 decimals against a limit of 2, so the
                // text reverts to the last value.
                int newDigitalNumer = (Text ?? "0").ToDouble(0).GetDecimalNumber();
                int digitalNumer = GetMaxDigitalNumer();
                if (newDigitalNumer > digitalNumer)
                {
                    oldValue = _lastValue;
                    Text = _lastValue.ToString();
                    this.SelectionStart = _oldSelectionStart;
                }
                // Raised even after a revert, carrying the value that the text now holds.
                ValueChanged?.Invoke(oldValue);
            }

            UpdateUpOrDownIsEnable();

            _lastValue = oldValue;
        }

        /// <summary>
        /// 输入限制
        /// </summary>
        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any character other than digits, '.' or an allowed '-', and also a '-' that
            // CheckNegative refuses.
            if (!IsNumberic(e.Text) || (e.Text.Equals("-") && !CheckNegative(e.Text)))
            {
                e.Handled = true;
                return;
            }

            if (e.Text.Equals("."))
            {
                // A point is refused when one already exists or the box is empty, so the text
                // never starts with '.'.
                if (Text.Contains(".") || string.IsNullOrEmpty(Text))
                {
                    e.Handled = true;
                    return;
                }
            }

            _oldSelectionStart = this.SelectionStart;
            int pos = Text.IndexOf('.');
            //光标位置是否在小数点上或小数点后
            bool isAfterDecimalPoint = pos != -1 && this.SelectionStart > pos;

            // Counts the digits after the point before this keystroke; for example, '12.34' gives
            // 5-2-1=2.
            int oldDecimalNumber = pos == -1 ? 0 : Text.Length - pos - 1;
            int digitalNumer = GetMaxDigitalNumer(); //最大小数位数
            // At the limit, typing after the point, or typing a new point, is blocked unless the
            // input replaces a selection at least as long as itself. With a limit of 0, '.' is
            // blocked unless it replaces a selection.
            if (oldDecimalNumber >= digitalNumer)
            {
                if (isAfterDecimalPoint || e.Text == ".")
                {
                    if (this.SelectionLength < e.Text.Length)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// TextBox失去焦点小数补齐
        /// </summary>
        private void OnTextBoxLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (double.TryParse(Text, out double oldValue))
            {
                int digitalNumer = GetMaxDigitalNumer();  //最大小数位数
                if (oldValue.GetDecimalNumber() < digitalNumer)
                {
                    // Pads to full precision, so '5' becomes '5.00' when 2 decimals are allowed;
                    // this assignment raises TextChanged like typed input.
                    Text = oldValue.ToString(string.Format("f{0}", digitalNumer));
                }
            }
        }

        /// <summary>
        /// 获取最大小数位数
        /// </summary>
        private int GetMaxDigitalNumer()
        {
            // For example, MaxDecimalNumber -1 with a 0.2 tick allows 1 decimal.
            if (MaxDecimalNumber >= 0)
                return MaxDecimalNumber;
            else
                return GetOffset().GetDecimalNumber();
        }

        /// <summary>
        /// 上下增减事件
        /// </summary>
        private void FlightDoubleOnlyTextBoxSpin_UpDownClick(FlightTextBoxWithUpDown sender, bool e)
        {
            ModifyTextPrice(e);
        }

        /// <summary>
        /// 字符验证
        /// </summary>
        public bool IsNumberic(string _str)
        {
            if (string.IsNullOrEmpty(_str))
                return false;

            foreach (char c in _str)
            {
                // A '-' passes here only when SupportNegative is set; its position is checked
                // separately by CheckNegative.
                if (!Char.IsDigit(c) && c != '.' && (c != '-' || !SupportNegative))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 上下调整价格
        /// </summary>
        /// <param name="isAdd">true:增加 false:减少</param>
        private void ModifyTextPrice(bool isAdd)
        {
            if (!Text.ValidAsDouble(out double moneyStr)) return;

            double offset = GetOffset();
            double multipleTick;

            // The modulo runs in decimal so that ticks such as 0.01 divide exactly. An off-grid
            // value first snaps to the neighbouring multiple: 10.03 with a 0.05 tick goes up to
            // 10.05 or down to 10.00.
            if ((decimal)moneyStr % (decimal)offset != 0)
            {
                multipleTick = (isAdd ? Math.Ceiling(moneyStr / offset) : Math.Floor(moneyStr / offset)) * Math.Abs(offset);
            }
            else
            {
                // A value already on the grid moves by one tick, so 10.05 becomes 10.10 or 10.00.
                // A result below zero becomes 0 when negatives are off.
                offset *= isAdd ? 1 : -1;
                multipleTick = moneyStr + offset;
                if (multipleTick < 0 && !SupportNegative)
                    multipleTick = 0;
            }

            int digitalNumer = offset.GetDecimalNumber();
            // Formatted with the tick's decimal count; the assignment then passes through the
            // text-change checks against the minimum and maximum.
            Text = multipleTick.ToString(string.Format("f{0}", digitalNumer));
            this.SelectAll();
        }

        /// <summary>
        /// 更新上下键是否可用
        /// </summary>
        private void UpdateUpOrDownIsEnable()
        {
            if (!double.TryParse(Text, out double newValue)) return;

            IsEnableDown = true;
            IsEnableUp = true;

            // Compares exactly against the stored bounds, not against the 0 floor used when
            // negatives are off. At the minimum, only Down is disabled.
            if (newValue == _minValue)
            {
                IsEnableDown = false;
                return;
            }
            if (newValue == _maxValue)
                IsEnableUp = false;
        }

        /// <summary>
        /// 获取上下偏移量
        /// </summary>
        private double GetOffset()
        {
            // Priority order: the callback, then a positive PriceStep, then the PriceStep listed
            // for VarietyCode, and otherwise 0.01.
            double val = 0.01;
            if (_offsetCallBack != null)
                val = _offsetCallBack();
            else if (PriceStep > 0)
                val = PriceStep;
            else if (VarietyManager.VarietyInfos.ContainsKey(VarietyCode))
                val = VarietyManager.VarietyInfos[VarietyCode].PriceStep;
            return val;
        }

        /// <summary>
        /// 检查负数
        /// </summary>
        private bool CheckNegative(string newValue)
        {
            //仅允许输入“-”符号在索引等于0时
            if (!SupportNegative || newValue != "-" || this.SelectionStart > 0) return false;
            // A '-' is accepted only at the start of the text, and only if the text has none yet
            // or all of it is selected for replacement.
            if (!string.IsNullOrEmpty(Text) && Text.Contains("-") && this.SelectionLength != Text.Length) return false;
            return true;
        }
        /// <summary>
        /// 双向绑定用
        /// </summary>
        public event Action<double> ValueChanged;
    }
}

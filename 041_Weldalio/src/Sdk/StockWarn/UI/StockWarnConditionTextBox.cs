/*
 * Wraps a numeric up-down text box for a condition value, configured for whole numbers when the
 * value type is LONG and two decimals otherwise, and mirrors its text in Indexvalue.
 */
using System;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Core.Protocols;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.StockWarn.UI
{ 
    /// <summary>
    /// 条件输入框
    /// 
    /// </summary>
    class StockWarnConditionTextBox : ContentControl
    {
        #region 属性
        private string _indexvalue = string.Empty;
        public string DefaultValue
        {
            get
            {
                return this.InputBox.PreviewText;
            }
            set
            {
                this.InputBox.PreviewText = value;
            }
        }

        public WeldalioNumericUpDownTextBox InputBox { get; private set; }


        /// <summary>
        /// 条件数值,与数值输入框同步。
        /// </summary>
        public string Indexvalue
        {
            get
            {
                return _indexvalue;
            }
            set
            {
                // Null becomes empty; the box is written only when its text differs, so setting
                // the same value does not raise TextChanged again.
                _indexvalue = value ?? string.Empty;
                if (InputBox.Text != _indexvalue)
                    InputBox.Text = _indexvalue;
            }
        }
        /// <summary>取值类型：LONG=整数；其余=两位小数。</summary>
        public string CondValueType { get; internal set; }

        #endregion

        #region 构造函数
        internal StockWarnConditionTextBox(string condUnit,string condValueType = null)
        {
            this.CondValueType = condValueType;
            // Case-insensitive, so "long" also counts; a null type takes the two-decimal path,
            // giving steps of 0.01 from a minimum of 0.
            bool isLong = string.Equals(condValueType, "LONG", StringComparison.OrdinalIgnoreCase);
            InputBox = new WeldalioNumericUpDownTextBox()
            {
                BorderThickness = new Thickness(1),
                Width = 198,
            };
            InputBox.Increment = isLong ? 1M : 0.01M;
            InputBox.Minimum = 0M;
            InputBox.DecimalPlaces = isLong ? 0 : 2;
            InputBox.Unit = condUnit;
            InputBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            InputBox.TextChanged += (sender, e) =>
            {
                // Typing keeps the backing field current without going through the Indexvalue
                // setter, so the box is not written back.
                _indexvalue = InputBox.Text.Length > 0 ? InputBox.Text : string.Empty;
            };
            // Input method editing is turned off for the box, so keys go straight in as typed
            // text.
            InputMethod.SetIsInputMethodEnabled(InputBox, false);
            this.Content = InputBox;
        }
        #endregion
    }
}

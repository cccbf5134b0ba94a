/*
 * Turns a TextBox into a spin box that asks for steps instead of changing its own value. The mouse
 * wheel (only while the box has keyboard focus), the Up and Down keys routed through
 * PreviewKeyDownAction, and the template's two repeat buttons all go through InvokeUpOrDown, which
 * raises UpDownClick when that direction is enabled. Every text change queues a check against the
 * rule given to SetValidateRule; the result sets IsWarning and puts the message into a tip built
 * inside the template's popup. Focusing the box selects all its text, and leaving it strips
 * leading zeros.
 */
using Flight.Base;
using Weldalio.Interface;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// FlightTextBoxWithUpDown
    /// </summary>
    public class FlightTextBoxWithUpDown : TextBox, IHotKeyboardGlobal
    {
        #region 属性声明
        /// <summary>
        /// 上下按键事件集合
        /// </summary>
        public Action<HotkeyEnum, object, System.Windows.Input.KeyEventArgs> PreviewKeyDownAction { get; set; }
        /// <summary>
        /// Stays null until HotKeyGlobalHandleDic is first read or assigned.
        /// </summary>
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        /// <summary>
        /// The first read builds the dictionary once through HotKeyActions.Route and caches it.
        /// Route is given a lambda that reads PreviewKeyDownAction, not the delegate's current
        /// value. Assigning null makes the next read build a new one.
        /// </summary>
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }

        /// <summary>
        /// 上下按键事件集合
        /// </summary>
        public Action<HotkeyEnum, object, System.Windows.Input.KeyEventArgs> KeyDownAction { get; set; }

        /// <summary>
        /// Raised with the sender and true for up or false for down. The control never edits Text
        /// itself, so the step size, the bounds and the formatting all belong to the subscribers.
        /// With no subscriber, every up or down input does nothing.
        /// </summary>
        public event Action<FlightTextBoxWithUpDown, bool> UpDownClick;

        /// <summary>
        /// The text when the box last took the focus (the option board compares it on leaving).
        /// </summary>
        public string LastText { get; set; } = string.Empty;

        /// <summary>
        /// 是否开启校验规则
        /// </summary>
        public static readonly DependencyProperty EnableValidateRuleProperty =
         DependencyProperty.Register("EnableValidateRule", typeof(bool), typeof(FlightTextBoxWithUpDown),
         new PropertyMetadata(true));
        /// <summary>
        /// 是否开启校验规则
        /// </summary>
        public bool EnableValidateRule
        {
            // The property has no change callback, so toggling it does not re-run validation. It
            // takes effect at the next InvokeValidateRule, which then clears any warning while the
            // flag is false.
            get
            {
                return (bool)GetValue(EnableValidateRuleProperty);
            }
            set
            {
                SetValue(EnableValidateRuleProperty, value);
            }
        }

        /// <summary>
        /// 是否有错误
        /// </summary>
        public static readonly DependencyProperty IsWarningProperty =
         DependencyProperty.Register("IsWarning", typeof(bool), typeof(FlightTextBoxWithUpDown),
         new PropertyMetadata(false));
        /// <summary>
        /// 是否有错误
        /// </summary>
        public bool IsWarning
        {
            get
            {
                return (bool)GetValue(IsWarningProperty);
            }
            set
            {
                SetValue(IsWarningProperty, value);
            }
        }

        /// <summary>
        /// 圆角
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
         DependencyProperty.Register("CornerRadius", typeof(System.Windows.CornerRadius), typeof(FlightTextBoxWithUpDown),
         new PropertyMetadata(new System.Windows.CornerRadius(0.0)));
        /// <summary>
        /// 圆角
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// 是否显示微调按钮
        /// </summary>
        public static readonly DependencyProperty IsShowUpDownProperty =
         DependencyProperty.Register("IsShowUpDown", typeof(bool), typeof(FlightTextBoxWithUpDown),
         new PropertyMetadata(true));
        /// <summary>
        /// 是否显示微调按钮
        /// </summary>
        public bool IsShowUpDown
        {
            get
            {
                return (bool)GetValue(IsShowUpDownProperty);
            }
            set
            {
                SetValue(IsShowUpDownProperty, value);
            }
        }

        /// <summary>
        /// 是否允许数值增加
        /// </summary>
        public static readonly DependencyProperty IsEnableUpProperty =
         DependencyProperty.Register("IsEnableUp", typeof(bool), typeof(FlightTextBoxWithUpDown),
         new PropertyMetadata(true));
        /// <summary>
        /// 是否允许数值增加
        /// </summary>
        public bool IsEnableUp
        {
            // IsEnableUp and IsEnableDown only decide whether InvokeUpOrDown raises UpDownClick.
            // The wheel, the arrow keys and the buttons still mark their events handled when a
            // direction is disabled, so those inputs never fall through to the parent.
            get
            {
                return (bool)GetValue(IsEnableUpProperty);
            }
            set
            {
                SetValue(IsEnableUpProperty, value);
            }
        }

        /// <summary>
        /// 是否允许数值减小
        /// </summary>
        public static readonly DependencyProperty IsEnableDownProperty =
         DependencyProperty.Register("IsEnableDown", typeof(bool), typeof(FlightTextBoxWithUpDown),
         new PropertyMetadata(true));
        /// <summary>
        /// 是否允许数值减小
        /// </summary>
        public bool IsEnableDown
        {
            get
            {
                return (bool)GetValue(IsEnableDownProperty);
            }
            set
            {
                SetValue(IsEnableDownProperty, value);
            }
        }

        private string _warningText;
        /// <summary>
        /// 错误提示内容
        /// </summary>
        public string WarningText
        {
            get
            {
                return _warningText;
            }
            // This is a plain CLR property with no change notification. It pushes the text
            // straight into the tip once the template has created it. A value set before that
            // point is kept in the field and copied over in OnApplyTemplate.
            set
            {
                _warningText = value;
                if (this.tbTip != null)
                {
                    this.tbTip.Text = value;
                }
            }
        }

        /// <summary>
        /// 水印
        /// </summary>
        public static readonly DependencyProperty WaterMarkProperty =
                    DependencyProperty.Register("WaterMark", typeof(string), typeof(FlightTextBoxWithUpDown));
        /// <summary>
        /// 水印
        /// </summary>
        public string WaterMark
        {
            get
            {
                return (string)GetValue(WaterMarkProperty);
            }
            set
            {
                this.SetValue(WaterMarkProperty, value);
            }
        }

        /// <summary>
        /// 是否忽略空格
        /// </summary>
        public static readonly DependencyProperty IsIgnoreSpaceProperty =
                         DependencyProperty.Register("IsIgnoreSpace", typeof(bool), typeof(FlightTextBoxWithUpDown), new PropertyMetadata(true));
        /// <summary>
        /// 是否忽略空格
        /// </summary>
        public bool IsIgnoreSpace
        {
            // Defaults to true and is read fresh on every key press in PreviewKeyDownHandler.
            get
            {
                return (bool)GetValue(IsIgnoreSpaceProperty);
            }

            set
            {
                SetValue(IsIgnoreSpaceProperty, value);
            }
        }

        /// <summary>
        /// Stays null until OnApplyTemplate finds a PART_Popup in the template.
        /// </summary>
        private TextBlock tbTip = null;
        #endregion

        #region 构造函数
        /// <summary>
        /// The handler is combined into PreviewKeyDownAction, which is still null at this point, so
        /// the delegate starts as just this handler. If outside code assigns the property with =
        /// instead of +=, arrow and space handling is lost.
        /// </summary>
        public FlightTextBoxWithUpDown()
        {
            //绑定鼠标滚轮事件
            this.MouseWheel += (sender, e) =>
            {
                // 当Focus的时候鼠标滚轮操作Text，防止主页面滚动多次
                if (!this.IsKeyboardFocused)
                {
                    // The event is left unhandled when the box lacks keyboard focus, so the wheel
                    // scrolls the surrounding page instead.
                    return;
                }

                // A positive Delta steps up, and zero or a negative Delta steps down. For example,
                // a standard notch of 120 gives one up step and -120 gives one down step.
                if (e.Delta > 0)
                {
                    this.InvokeUpOrDown(true);
                }
                else
                {
                    this.InvokeUpOrDown(false);
                }

                // Marking the event handled gives one step per wheel event and keeps the parent
                // from scrolling at the same time.
                e.Handled = true;
            };

            //绑定键盘事件
            this.PreviewKeyDownAction = this.PreviewKeyDownAction + PreviewKeyDownHandler;

            //获取鼠标焦点后即可全选
            this.PreviewMouseDown += (sender, e) =>
            {
                // Nothing happens when the text is empty or already fully selected. A click on
                // text that is already fully selected therefore places the caret as usual.
                if (!string.IsNullOrEmpty(this.Text) && this.SelectionLength != this.Text.Length)
                {
                    // The selection is deferred through the dispatcher so it runs after the
                    // TextBox's own mouse-down handling. Otherwise that handling would place the
                    // caret and drop the selection.
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        this.SelectAll();
                    });
                }
            };

            //获取键盘焦点后即可全选
            this.GotKeyboardFocus += (sender, e) =>
            {
                // Entering by keyboard selects everything, so the first keystroke replaces the old
                // value.
                this.SelectAll();
            };

            //利用键盘事件处理
            this.LostKeyboardFocus += (sender, e) =>
            {
                // Rewriting Text here raises TextChanged, so validation runs again on the cleaned
                // value.
                this.ClearHeadZero();
            };

            //文本变化时监听
            this.TextChanged += FlightTextBoxWithUpDown_TextChanged;
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// 文本变化时触发规则校验
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void FlightTextBoxWithUpDown_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Background priority runs validation after pending input and layout work, so
            // IsWarning lags slightly behind typing. Each change queues its own pass, and each
            // pass reads the Text current when it runs.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    this.InvokeValidateRule();
                }));
        }

        /// <summary>
        /// 监听全局热键
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space is swallowed only while IsIgnoreSpace is true. Any key other than Space, Up
            // and Down is left unhandled for the TextBox.
            if (e.Key == System.Windows.Input.Key.Space && this.IsIgnoreSpace)
            {
                e.Handled = true;

                return;
            }
            else if (e.Key == Key.Up)
            {
                this.InvokeUpOrDown(true);

                e.Handled = true;

                return;
            }
            else if (e.Key == Key.Down)
            {
                this.InvokeUpOrDown(false);

                e.Handled = true;

                return;
            }
        }
        #endregion

        #region 重写
        /// <summary>
        /// 绑定模板控件事件
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //通过模板设置错误提示弹窗内容
            var popup = this.Template.FindName("PART_Popup", this) as System.Windows.Controls.Primitives.Popup;
            // If the template has no popup, tbTip stays null and an error shows only through
            // IsWarning.
            if (popup != null)
            {
                // The new TextBlock is seeded with the current WarningText so that a warning set
                // before the template loaded still appears.
                this.tbTip = new TextBlock()
                {
                    Text = this.WarningText
                };
                var child = this.GetTipPopupChild(this.tbTip);
                popup.Child = child;
            }

            // These are repeat buttons, so holding one down fires Click again and again, and each
            // Click makes one step.
            var borderUp = this.Template.FindName("borderUp", this) as System.Windows.Controls.Primitives.RepeatButton;
            var borderDown = this.Template.FindName("borderDown", this) as System.Windows.Controls.Primitives.RepeatButton;
            if (borderUp != null)
            {
                borderUp.Click += this.OnUpBtnMouseDown;
            }
            if (borderDown != null)
            {
                borderDown.Click += this.OnDownBtnMouseDown;
            }
        }

        /// <summary>
        ///     向上按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUpBtnMouseDown(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.InvokeUpOrDown(true);

            // Taking focus gives the box keyboard focus, which the wheel handler requires; the
            // GotKeyboardFocus handler then selects all the text.
            this.Focus();
        }

        /// <summary>
        ///     向下按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDownBtnMouseDown(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.InvokeUpOrDown(false);

            this.Focus();
        }
        #endregion

        #region 上下调整值
        /// <summary>
        /// 调整值
        /// </summary>
        /// <param name="isUp"></param>
        private void InvokeUpOrDown(bool isUp = true)
        {
            // Only one of the two checks can match for a given isUp. A request for a disabled
            // direction is dropped without any signal.
            if (isUp && this.IsEnableUp)
            {
                UpDownClick?.Invoke(this, true);
            }
            if (!isUp && this.IsEnableDown)
            {
                UpDownClick?.Invoke(this, false);
            }
        }
        #endregion

        #region 清理头部0
        /// <summary>
        /// 清理小数或者整数头部0
        /// </summary>
        private void ClearHeadZero()
        {
            // A dot sends the text to the decimal cleanup, and anything else goes to the integer
            // cleanup.
            if (Text.Contains("."))
            {
                this.ClearDoubleHeadZero();
            }
            else
            {
                this.ClearNumberHeadZero();
            }
        }

        /// <summary>
        /// 清理整数头部的0
        /// </summary>
        private void ClearNumberHeadZero()
        {
            // For example, "007" parses to 7 and becomes "7". "0" is left alone because its length
            // is 1. "-05" does not start with "0", and text that fails to parse as a long, such as
            // letters or a value too large, stays as typed.
            var longtResult = long.TryParse(Text, out long value);
            if (Text.Length > 1 &&
                Text.StartsWith("0") &&
                longtResult
                )
            {
                Text = value.ToString();
            }
        }

        /// <summary>
        /// 清理小数头部的0
        /// </summary>
        private void ClearDoubleHeadZero()
        {
            //1.排除0.
            int indexDot = this.Text.IndexOf('.');
            // Returns when the text has no dot.
            if (indexDot < 0 || indexDot > this.Text.Length)
                return;

            //2.排除开头小数点
            int indexNotZero = this.Text.IndexOf('0') + 1;
            // indexNotZero is the position just after the first '0', or 0 when there is no '0'.
            // Returns when that first '0' is the last character, so "1.50" is left unchanged.
            if (indexNotZero < 0 || indexNotZero >= this.Text.Length)
                return;

            // Stops when the character after the first '0' is a dot, so "0.5" and "10.5" stay as
            // typed, as does ".5", where position 0 holds the dot. Past this check the text is
            // reparsed and rewritten: "1.500" becomes "1.5" and ".05" becomes "0.05".
            if (this.Text.Substring(indexNotZero, 1) == ".") return;

            //3.简写
            if (double.TryParse(this.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double v))
            {
                // Example: "00.50" becomes "0.5"; parsing and output use the invariant culture, so
                // the dot stays the decimal separator.
                this.Text = v.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region 设置规则
        /// <summary>
        /// 设置数值规则
        /// </summary>
        /// <param name="funcRule"></param>
        /// <param name="isValidateRule"></param>
        /// <returns></returns>
        public void SetValidateRule(Func<string, ResultInfo> funcRule, bool isValidateRule = true)
        {
            // Replaces any earlier rule, and null is accepted.
            this.ValidateRule = funcRule;

            // When false, the new rule first applies at the next text change or the next explicit
            // InvokeValidateRule.
            if (isValidateRule)
            {
                this.InvokeValidateRule();
            }
        }

        /// <summary>
        /// 规则校验
        /// </summary>
        /// <returns></returns>
        public void InvokeValidateRule()
        {
            // While validation is disabled, every call clears the warning state, whatever the text
            // is.
            if (!this.EnableValidateRule)
            {
                this.IsWarning = false;
                this.WarningText = null;

                return;
            }

            // With no rule set, this returns and leaves IsWarning and WarningText as they were.
            if (this.ValidateRule == null) return;

            var result = ValidateRule(this.Text);

            // The rule's ErrorMsg reaches the popup tip through the WarningText setter.
            if (result.IsError)
            {
                this.IsWarning = true;
                this.WarningText = result.ErrorMsg;
            }
            else
            {
                this.IsWarning = false;
                this.WarningText = null;
            }
        }

        /// <summary>
        /// 校验规则
        /// </summary>
        protected Func<string, ResultInfo> ValidateRule;
        #endregion

        #region 获取蒙版控件
        /// <summary>
        /// 获取蒙版控件
        /// </summary>
        /// <param name="tbTip"></param>
        /// <returns></returns>
        private UIElement GetTipPopupChild(TextBlock tbTip)
        {
            if (tbTip == null)
            {
                return null;
            }

            // The text wraps and is centred so that long messages break inside the bounded tip.
            tbTip.TextWrapping = TextWrapping.Wrap;
            tbTip.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            tbTip.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            TextBlockExtension.SetForegroundKey(tbTip, BrushKeys.C1);

            // MaxWidth 124 caps the tip's width, and longer messages wrap onto more lines.
            var grid = new Grid(){
                MaxWidth = 124
            };

            // The bottom margin of 10 leaves room under the bubble for the pointer.
            var border = new Border()
            {
                CornerRadius = new System.Windows.CornerRadius(3),
                Margin = new System.Windows.Thickness(0, 0, 0, 10),
                Padding = new System.Windows.Thickness(8, 6, 8, 6)
            };
            BorderExtension.SetBackgroundKey(border, BrushKeys.F3);
            border.Child = tbTip;

            // These points make a downward-pointing triangle, 12 wide and 8 tall, running from
            // (0,0) across to (12,0) with its tip at (6,8).
            var figure = new System.Windows.Media.PathFigure()
            {
                StartPoint = new System.Windows.Point(6, 8),
            };
            figure.Segments.Add(new System.Windows.Media.LineSegment()
            {
                Point = new System.Windows.Point(0, 0)
            });
            figure.Segments.Add(new System.Windows.Media.LineSegment()
            {
                Point = new System.Windows.Point(12, 0)
            });
            var geometry = new System.Windows.Media.PathGeometry();
            geometry.Figures.Add(figure);
            var path = new System.Windows.Shapes.Path()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
            };
            // A resource reference makes the fill follow later changes to the F3 brush.
            path.SetResourceReference(System.Windows.Shapes.Path.FillProperty, BrushKeys.F3);
            path.Data = geometry;
            // With a height of 8 and a bottom margin of 4, the pointer spans 4 to 12 above the
            // grid's bottom. The bubble ends at 10, so the two overlap by 2 and the pointer's tip
            // shows 6 below the bubble.
            path.Margin = new System.Windows.Thickness(20, 0, 0, 4);

            // The path is added before the border, so the border draws over the overlapping part
            // of the pointer.
            grid.Children.Add(path);
            grid.Children.Add(border);

            return grid;
        }
        #endregion
    }
}

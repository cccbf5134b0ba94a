/*
 * A password entry with a show/hide toggle. A PasswordBox and a TextBox sit in the same grid cell,
 * and clicking the eye icon swaps which one is visible, copying the value across. Characters in a
 * blocked set, and the Space key, are rejected with a TipBox shown beside the icon. Both boxes
 * carry a Paste command binding. InputString reads from whichever box is visible and writes to
 * both, and a change in either box raises PasswordChanged with that value. Space handling goes
 * through PreviewKeyDownAction, which HotKeyGlobalHandleDic routes for the IHotKeyboardGlobal
 * interface.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Interface;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl.Trade
{
    /// <summary>
    /// 带显示隐藏的密码框
    /// </summary>
    public class PasswordBoxCanShow : Border, IHotKeyboardGlobal
    {
        #region 属性
        /// <summary>
        /// 输入的框
        /// </summary>
        public string InputString
        {
            // IsVisible is false whenever the PasswordBox is not actually displayed, including
            // before the control is shown. In that case the TextBox value is returned, and the
            // setter keeps both boxes equal.
            get
            {
                if (this.pwdBox.IsVisible)
                {
                    return this.pwdBox.Password;
                }
                else
                {
                    return this.txtBox.Text;
                }
            }
            set
            {
                this.pwdBox.Password = value;
                this.txtBox.Text = value;
            }
        }

        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        /// <summary>
        /// Built lazily on first read. Route receives a delegate that returns PreviewKeyDownAction,
        /// not the handler value itself.
        /// </summary>
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        #endregion

        #region 变量
        /// <summary>
        /// Both boxes are limited to 16 characters, so toggling never copies a longer value across.
        /// </summary>
        PasswordBox pwdBox = new PasswordBox() { MaxLength = 16, Height = 25, VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// The TextBox starts Hidden and occupies the same cell as the PasswordBox; the toggle
        /// later uses Collapsed instead.
        /// </summary>
        TextBox txtBox = new TextBox() { MaxLength = 16, Visibility = Visibility.Hidden, Height = 25, VerticalAlignment = VerticalAlignment.Center };
        Label lblIconSee = new Label() { Height = 24, Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };

        WeldalioIcon icon_see = new WeldalioIcon("DrawingGroup.TradeCanSee") { ToolTip = "隐藏", Width = 16, Height = 16 };
        WeldalioIcon icon_unsee = new WeldalioIcon("DrawingGroup.TradeCannotSee") { ToolTip = "显示", Width = 16, Height = 16 };

        TipBox _tipBox = new TipBox("不支持输入该字符");

        /// <summary>
        /// 不输入的字符
        /// </summary> 
        char[] _unvalidCollection = new[] { '|', ' ', '●', '&', '=' };
        #endregion

        public PasswordBoxCanShow()
        {
            // The input method is disabled on the plain TextBox.
            InputMethod.SetIsInputMethodEnabled(txtBox, false);
            Grid grid = new Grid();
            grid.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(30, GridUnitType.Pixel));

            lblIconSee.Content = this.icon_unsee;
            lblIconSee.MouseLeftButtonDown += OnIconSeeMouseDown;

            grid.AddChildFLight(pwdBox, 0, 0, 1, 1);
            grid.AddChildFLight(txtBox, 0, 0, 1, 1);
            grid.AddChildFLight(lblIconSee, 1, 0, 1, 1);
            this.Child = grid;

            pwdBox.PreviewTextInput += OnBindPreviewTextInput;
            txtBox.PreviewTextInput += OnBindPreviewTextInput;
            // One Paste binding is shared by both boxes. Its CanExecute handler only marks the
            // event handled and leaves CanExecute at its default false.
            var pasteCommand = new CommandBinding(ApplicationCommands.Paste);
            pasteCommand.CanExecute += (sender, e) =>
            {
                e.Handled = true;
            };
            pwdBox.CommandBindings.Add(pasteCommand);
            txtBox.CommandBindings.Add(pasteCommand);

            this.PreviewKeyDownAction += PreviewKeyDownHandler;
            pwdBox.PasswordChanged += PwdBox_PasswordChanged;
            txtBox.TextChanged += TxtBox_TextChanged;
        }

        #region 事件

        /// <summary>
        /// 密码更新后发送通知
        /// </summary>
        public event Action<string> PasswordChanged;

        private void OnBindPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the composition handled stops the rejected text from entering the box.
            // Accepted input closes any tip still open.
            if (this.CheckIsUnvalidContent(e.Text))
            {
                _tipBox.ShowTip(lblIconSee, System.Windows.Controls.Primitives.PlacementMode.Right);
                e.Handled = true;
            }
            else
            {
                this._tipBox.CloseTip();
            }
        }

        /// <summary>
        /// 显示/隐藏图标点击事件
        /// </summary>        
        private void OnIconSeeMouseDown(object sender, MouseButtonEventArgs e)
        {
            // isSee true means the value is currently masked. The control then switches to plain
            // text, copies Password into Text and shows icon_see, whose tooltip reads "隐藏". The
            // other branch copies the plain text back into the PasswordBox.
            bool isSee = this.pwdBox.Visibility == Visibility.Visible;
            this.pwdBox.Visibility = isSee ? Visibility.Collapsed : Visibility.Visible;
            this.txtBox.Visibility = isSee ? Visibility.Visible : Visibility.Collapsed;
            this.lblIconSee.Content = isSee ? this.icon_see : this.icon_unsee;
            if (isSee)
            {
                this.txtBox.Text = this.pwdBox.Password;
            }
            else
            {
                this.pwdBox.Password = this.txtBox.Text;
            }
        }
        private void TxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both change handlers report InputString, so the value sent is read from whichever
            // box is visible at that moment.
            PasswordChanged?.Invoke(InputString);
        }

        private void PwdBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordChanged?.Invoke(InputString);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 校验输入字符
        /// </summary>      
        private bool CheckIsUnvalidContent(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            // True when any character of the input is in the blocked set. For example, "a&b" is
            // rejected because of '&'.
            if (input.ToCharArray().Intersect(this._unvalidCollection).Any())
            {
                return true;
            }
            return false;
        }

        public void PreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object obj, System.Windows.Input.KeyEventArgs e)
        {
            // Space is swallowed and triggers the tip; any other key closes an open tip.
            if (e.Key == Key.Space)
            {
                _tipBox.ShowTip(lblIconSee, System.Windows.Controls.Primitives.PlacementMode.Right);
                e.Handled = true;
            }
            else
            {
                this._tipBox.CloseTip();
            }
        }

        /// <summary>
        /// 使文本框处于聚焦状态
        /// </summary>
        public void Focus()
        {
            // This method hides UIElement.Focus rather than overriding it, so it runs only when
            // called through a PasswordBoxCanShow reference. It focuses whichever box is visible.
            if (this.pwdBox.Visibility == Visibility.Visible)
            {
                this.pwdBox.Focus();
            }
            else if (this.txtBox.Visibility == Visibility.Visible)
            {
                this.txtBox.Focus();
            }
        }
        #endregion
    }
}

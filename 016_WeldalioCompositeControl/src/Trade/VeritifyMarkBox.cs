/*
 * A digits-only text entry with a watermark. A label and a TextBoxHotKeyControl share one grid
 * cell, and each text change either shows the label with the box dimmed to MainOpacity (empty
 * text) or hides it with the box fully opaque. Non-digit text input is rejected, Space is
 * swallowed, other keys are forwarded to WindowHotKeyHandle, and the input method is off.
 * MainWidth and MainHeight size the single row and column, the label and the box together.
 * IntegrateInto clears the box's style and borders and applies theme brushes. It runs in the
 * constructor and again when IconInput.Repaint wraps this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Text.RegularExpressions;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl.Trade
{
    public class VeritifyMarkBox : UserControl, Integrate
    {
        #region 属性

        /// <summary>
        /// 快捷键代理事件
        /// </summary>
        public Action<HotkeyEnum, object, KeyEventArgs> WindowHotKeyHandle;

        /// <summary>
        /// 透明度
        /// </summary>
        public double MainOpacity
        {
            // The setter applies the opacity to the box immediately, whatever the text. The
            // TextChanged handler reuses the stored value whenever the text becomes empty.
            get { return this._opacity; }
            set { TxtMain.Opacity = value; _opacity = value; }
        }
        /// <summary>
        /// Holds the last value given to MainWidth, not the measured width; it is 0 until set.
        /// </summary>
        private double _width;
        /// <summary>
        /// 宽度
        /// </summary>
        public double MainWidth
        {
            get { return this._width; }
            set
            {
                // The column, label and box are set together so the watermark lines up exactly
                // over the input area.
                this.column.Width = new GridLength(value);
                this.lbAssist.Width = value;
                TxtMain.Width = value;
                this._width = value;
            }
        }
        private double _height;
        /// <summary>
        /// 高度
        /// </summary>
        public double MainHeight
        {
            get { return this._height; }
            set
            {
                // Same pattern as MainWidth, for the single row.
                this.row.Height = new GridLength(value);
                this.lbAssist.Height = value;
                TxtMain.Height = value;
                this._height = value;
            }
        }
        public int MaxLength
        {
            get { return TxtMain.MaxLength; }
            set { TxtMain.MaxLength = value; }
        }
        public string Password
        {
            get { return TxtMain.Text; }
            set { TxtMain.Text = value; }
        }
        #endregion

        #region 控件
        Grid root = new Grid();
        ColumnDefinition column = new ColumnDefinition();
        RowDefinition row = new RowDefinition();
        /// <summary>
        /// Public so callers can reach the inner box directly, for example to subscribe to its
        /// events.
        /// </summary>
        public TextBoxHotKeyControl TxtMain = new TextBoxHotKeyControl() { VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, FontSize = 14 };
        Label lbAssist = new Label
        {
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(3, 0, 0, 0),
            FontSize = 14
        };
        #endregion

        /// <summary>
        /// The default dim level of 0.7 applies while the box is empty.
        /// </summary>
        double _opacity = 0.7;

        public VeritifyMarkBox(string waterMark_key)
        {
            root.ColumnDefinitions.Add(column);
            root.RowDefinitions.Add(row);

            root.AddChildFLight(lbAssist, 0, 0, 1, 1);
            this.lbAssist.IsHitTestVisible = false;

            root.AddChildFLight(TxtMain, 0, 0, 1, 1);
            TxtMain.Opacity = _opacity;
            this.lbAssist.Content = waterMark_key;
            this.lbAssist.IsHitTestVisible = false;
            TxtMain.TextChanged += (sender, e) =>
            {
                // Typing "1" hides the label and sets opacity 1; deleting back to "" shows the
                // label and restores _opacity.
                if (TxtMain.Text == "")
                {
                    TxtMain.Opacity = _opacity;
                    lbAssist.Visibility = Visibility.Visible;
                }
                else
                {
                    TxtMain.Opacity = 1;
                    lbAssist.Visibility = Visibility.Hidden;
                }
            };
            TxtMain.PreviewKeyDownAction += Tb_main_PreviewKeyDownAction;
            TxtMain.PreviewTextInput += (sender, e) =>
            {
                // Any run of characters outside ASCII 0–9 marks the input handled and blocks it.
                // For example, "a" is blocked and "5" passes.
                Regex regex = new Regex("[^0-9]+"); //只能输入正整数
                e.Handled = regex.IsMatch(e.Text);
            };
            // 强制把输入法关闭
            InputMethod.SetIsInputMethodEnabled(TxtMain, false);
            this.Content = root;
            // Runs after both children are in the grid, so the skin is applied to the final
            // controls.
            IntegrateInto();
        }

        private void Tb_main_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, System.Windows.Input.KeyEventArgs e)
        {
            // Space is marked handled here. Every other key goes to WindowHotKeyHandle with the
            // same event args, so that handler can mark it handled too.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            else
            {
                WindowHotKeyHandle?.Invoke(hotkeyEnum, o, e);
            }
        }
        public void SetMarkContent(string value)
        {
            lbAssist.Content = value;
        }

        /// <summary>
        /// 日常聚焦控制
        /// </summary>
        public void SetFocus()
        {
            this.TxtMain.Focus();
        }

        /// <summary>
        /// 皮肤注入
        /// </summary>
        public void IntegrateInto()
        {
            // Clearing Style first removes style setters, so only the local border, brush and
            // caret values set below apply.
            TxtMain.Style = null;
            //边框
            this.TxtMain.BorderThickness = new Thickness(0);
            this.lbAssist.BorderThickness = new Thickness(0);
            //背景
            TxtMain.SetBackgroundKey(BrushKeys.Transparent);
            TxtMain.SetForegroundKey(BrushKeys.C2);
            //背景
            lbAssist.SetBackgroundKey(BrushKeys.Transparent);
            lbAssist.SetForegroundKey(BrushKeys.C3);
            //光标
            TxtMain.SetResourceReference(TextBox.CaretBrushProperty, BrushKeys.DataUnchanged);
        }
    }
}

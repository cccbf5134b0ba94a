/*
 * A password entry control that adds a pop-up soft keyboard to a templated PasswordBox. The Text
 * dependency property and the template's PasswordBox are kept in step in both directions:
 * PasswordChanged copies the box's password into Text, and the Text change callback writes Text
 * back into the box unless it already matches. Clicking the tail label first creates the soft
 * keyboard just below that label; later clicks hide or re-show the same instance. Setting
 * InputBoxFocus to true focuses the box and puts the caret after the last character.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using static Weldalio.UI.Theme;

namespace Product.B2B.BaseControl {
    /// <summary>
    /// 密码输入框
    /// <para>用于B2B 登录界面 密码输入自绘框</para>
    /// <para>该框功能为在普通PasswordBox 的基础上添加软键盘</para>
    /// </summary>
    [TemplatePart(Name = "header", Type = typeof(Label))]
    [TemplatePart(Name = "inputContent", Type = typeof(PasswordBox))]
    [TemplatePart(Name = "tail", Type = typeof(Label))]
    public class NewPasswordTextBox : UserControl {
        /// <summary>
        /// Default is the empty string; its change callback writes the new value into the template
        /// PasswordBox once that box has been found in OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(NewPasswordTextBox),
        new FrameworkPropertyMetadata(string.Empty, TextChanged) );

        /// <summary>
        /// Only a change to true has an effect (focus and caret at end); setting it to false does
        /// nothing to the box.
        /// </summary>
        public static readonly DependencyProperty InputBoxFocusProperty = DependencyProperty.Register(
            "InputBoxFocus", typeof(bool), typeof(NewPasswordTextBox),
            new FrameworkPropertyMetadata(false, InputBoxFocusChanged) );

        public string Text {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool InputBoxFocus {
            get => (bool)GetValue(InputBoxFocusProperty);
            set => SetValue(InputBoxFocusProperty, value);
        }

        private Label _header;
        private PasswordBox _inputContent;
        private Label _tail;
        /// <summary>
        /// Created on the first tail click and kept afterwards; later clicks only switch its
        /// Visibility.
        /// </summary>
        private SoftKeyboard _softKeyboard;

        public NewPasswordTextBox() {
        }

        /// <summary>
        /// Must override OnApplyTemplate, or the template will not be applied.
        /// <para>In this method, only controls in the template style can be retrieved.</para>
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            var headerElement = GetTemplateChild("header");

            if (headerElement is Label header) {
                _header = header;
            }
            var inputBoxElement = GetTemplateChild("inputContent");

            if (inputBoxElement is PasswordBox inputBox) {
                _inputContent = inputBox;
                // The handler is attached before Password is assigned, so the assignment below
                // copies the same value back into Text, which does not change it.
                _inputContent.PasswordChanged += InputContentTextChangedHandle;
                // Text may have been set before the template existed; SetPasswordText skipped it
                // then because the box was null, so it is applied here.
                _inputContent.Password = Text;
                SetMarkContent("请输入密码");
            }
            var tailElement = GetTemplateChild("tail");

            if (tailElement is Label tail) {
                _tail = tail;
                _tail.MouseLeftButtonDown += Tail_MouseLeftButtonDown;
            }
        }

        /// <summary>
        /// First click: builds the keyboard at the tail's top-left corner in window coordinates,
        /// shifted right by xRight and down by the tail's Height plus yBottom. For example, a tail
        /// at (200, 100) with Height 20 gives x = 230 and y = 130. Later clicks show a hidden
        /// keyboard again or hide a visible one.
        /// </summary>
        private void Tail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var xRight = 30;   //消除自带的padding
            var yBottom = 10;   //消除自带的padding，控件无论Y向如何变化都只用比控件Height大就即可,设置了最大值和最小值限制，而且不随着Y坐标的改变而改变所以值越大越好
            if (_softKeyboard == null) {
                var window = Window.GetWindow(this);
                var mainTransform = _tail.TransformToAncestor(window);
                var mainPointInMainWindow = mainTransform.Transform(new Point(0, 0));

                var x = mainPointInMainWindow.X + xRight;
                var y = mainPointInMainWindow.Y + _tail.Height + yBottom;
                _softKeyboard = new SoftKeyboard(window, x, y);
                _softKeyboard.Show();
                SetTextBoxFocus();
            } else if (_softKeyboard.Visibility == Visibility.Hidden) {
                _softKeyboard.Visibility = Visibility.Visible;
                // On a re-show the keyboard is asked to re-order itself before the box takes focus
                // again.
                _softKeyboard.ReOrder();
                SetTextBoxFocus();
            } else {
                _softKeyboard.Visibility = Visibility.Hidden;
            }
            // Marks the click as handled so it does not route further up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// 输入框的内容改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputContentTextChangedHandle(object sender, RoutedEventArgs e) {
            if (sender is PasswordBox box) {
                Text = box.Password;
            }
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is NewPasswordTextBox userBox) {
                // A null new value is not a string, so it is never pushed into the box.
                if (e.NewValue is string newText) {
                    userBox.SetPasswordText(newText);
                }
            }
        }

        private static void InputBoxFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is NewPasswordTextBox passwordBox && e.NewValue is bool flag && flag) {
                passwordBox.SetTextBoxFocus();
            }
        }

        private void SetPasswordText(string text) {
            if (_inputContent == null) {
                return;
            }

            // This equality check stops the echo loop: box edit sets Text, the callback calls back
            // here, and an equal value ends it without reassigning Password.
            if (_inputContent.Password.Equals(text)) {
                return;
            }
            _inputContent.Password = text;
        }

        private void SetTextBoxFocus() {
            if (_inputContent == null) {
                return;
            }
            _inputContent.Focus();
            var type = _inputContent.GetType();
            // PasswordBox has no public caret API, so the non-public Select(start, length) method
            // is called by reflection with start equal to the password length, leaving the caret
            // at the end with nothing selected.
            var method = type.GetMethod("Select", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            method.Invoke(_inputContent, new object[] { _inputContent.Password.Length, 0 });
        }

        private void SetMarkContent(string content) {
            if (_inputContent == null) {
                return;
            }

            // Sets the hint text by finding the "hintVisualBrush" resource from the box and, if
            // its visual is a TextBox, writing the localized prompt into it.
            if (_inputContent.FindResource("hintVisualBrush") is VisualBrush visibility) {
                if (visibility.Visual is TextBox textBox) {
                    textBox.Text = Languages.GetCurrentLanguageText(content, true);
                }
            }
        }

    }
}

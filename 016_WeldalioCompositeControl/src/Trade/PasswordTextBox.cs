/*
 * Places a WaterMarkPassword inside IconInput with a password icon on the left and no tail. It
 * exposes the password as Text and forwards the inner box's PasswordChanged through a public
 * delegate field.
 */
using System.Windows;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl.Trade
{
    /// <summary>
    /// 密码输入框样式类
    /// </summary>
    public class PasswordTextBox : IconInput
    {
        /// <summary>
        /// A public delegate field rather than an event, so assigning it replaces any earlier
        /// handler.
        /// </summary>
        public RoutedEventHandler PasswordChanged;
        private WaterMarkPassword _passWord;


        public PasswordTextBox(string waterMark = "请输入交易密码")
        {
            _passWord = new WaterMarkPassword(waterMark)
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Password = "",
                MaxLength = 40,
                FontSize = 14
            };
            // The handler is attached to the inner tb_main control, so the sender forwarded
            // through PasswordChanged is that inner control.
            _passWord.tb_main.PasswordChanged += TbPasswordChanged;
            // The empty tail key leaves Tail unset, so only the icon label and the password box
            // are laid out.
            RepaintByImageKey(_passWord, "DrawingGroup.Password", "");
        }

        private void TbPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordChanged?.Invoke(sender, e);
        }

        public string Text
        {
            get
            {
                return _passWord?.Password;
            }
            set
            {
                if (_passWord == null)
                {
                    return;
                }

                _passWord.Password = value;
            }
        }

        /// <summary>
        /// 使文本框处于聚焦状态
        /// </summary>
        public void Focus()
        {
            // This method hides UIElement.Focus, so it runs only when called through a
            // PasswordTextBox reference.
            _passWord?.SetFocus();

        }


    }
}

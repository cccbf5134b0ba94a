/*
 * Password field built on IconInput: a WaterMarkPassword capped at 50 characters with a watermark,
 * a small top margin and a header icon drawn from the password key. Text reads and writes the
 * password as a plain string.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// 密码控件
    /// </summary>
    public class PasswordTextBox : IconInput
    {
        /// <summary>
        /// 密码框
        /// </summary>
        public WaterMarkPassword PassWord = new WaterMarkPassword("Product.LoginBox.Password")
        {
            Background = System.Windows.Media.Brushes.Transparent,
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Password = "",
            MaxLength = 50
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        public PasswordTextBox()
        {
            PassWord.SetMarkContent("密码");
            Margin = new Thickness(0, 6, 0, 0);
            // PassWord is set by its field initializer before this body runs, so it can be passed
            // here; no tail key is given, so Tail stays null.
            RepaintByImageKey(PassWord, "DrawingGroup.Password");
        }


        /// <summary>
        /// 文本
        /// </summary>
        public string Text
        {
            // The getter and setter go straight to PassWord.Password, with no trimming or length
            // check beyond MaxLength.
            get { return PassWord.Password; }
            set
            {
                PassWord.Password = value;
            }
        }
    }
}

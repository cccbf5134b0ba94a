using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// 登录页面专属
    /// </summary>
    public class LoginRadioButton : RadioButton
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginRadioButton()
        {
        }
    }

}

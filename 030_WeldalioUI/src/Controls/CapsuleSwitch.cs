/*
 * A CheckBox that also carries a text dependency property for its template to show. When nothing
 * is set, the text defaults to a one-character string.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class CapsuleSwitch:CheckBox
    {
        public CapsuleSwitch()
        {
            
        }
        //缩写显示的文字
        public static readonly DependencyProperty CapsuleSwitchTextProperty =
            DependencyProperty.Register("CapsuleSwitchText", typeof(string), typeof(CapsuleSwitch),
                new FrameworkPropertyMetadata("弹"));
        public string CapsuleSwitchText
        {
            get { return (string)GetValue(CapsuleSwitchTextProperty); }
            set { SetValue(CapsuleSwitchTextProperty, value); }
        }
    }
}

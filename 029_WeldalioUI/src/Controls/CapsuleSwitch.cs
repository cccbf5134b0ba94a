using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A check box restyled as a switch.
    /// </summary>
    public class CapsuleSwitch : CheckBox
    {
        public CapsuleSwitch()
        {
        }


        /// <summary>
        /// Label shown on the switch; defaults to one character from the property metadata when not
        /// set.
        /// </summary>
        public string CapsuleSwitchText
        {
            get { return (string)GetValue(CapsuleSwitchTextProperty); }
            set { SetValue(CapsuleSwitchTextProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CapsuleSwitchText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CapsuleSwitchTextProperty =
            DependencyProperty.Register("CapsuleSwitchText", typeof(string), typeof(CapsuleSwitch), new FrameworkPropertyMetadata("弹"));

        
    }
}

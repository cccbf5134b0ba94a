/*
 * Code-behind for the hot-key instructions panel; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl.SystemSetting
{ 
    /// <summary>
    /// HotKeyInstructionsControl.xaml 的交互逻辑
    /// </summary>
    public partial class HotKeyInstructionsControl : UserControl
    {
        public HotKeyInstructionsControl()
        {
            InitializeComponent();
        }
    }
}

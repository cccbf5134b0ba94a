/*
 * WPF user control whose only code-behind step builds the elements declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// CustomPagePropertyBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomPagePropertyBox : UserControl
    {
        public CustomPagePropertyBox()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a property box user control that only loads its XAML markup and adds no logic of
 * its own.
 */
using System.Windows.Controls;


namespace Weldalio.Widgets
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

/*
 * Code-behind for a user control that only loads its XAML layout and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// NewBubbleTipCtl.xaml 的交互逻辑
    /// </summary>
    public partial class NewBubbleTipCtl : UserControl
    {
        public NewBubbleTipCtl()
        {
            InitializeComponent();
        }
    }
}

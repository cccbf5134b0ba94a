/*
 * A user control whose code-behind only loads its XAML content and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DrawLineTool.UIControl
{
    /// <summary>
    /// CloseButton.xaml 的交互逻辑
    /// </summary>
    public partial class CloseButton : UserControl
    {
        public CloseButton()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a user control that only loads its XAML-defined content in the constructor and
 * adds no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DrawLineTool.MVVM
{
    /// <summary>
    /// PlanDisplayBoardCtl.xaml 的交互逻辑
    /// </summary>
    public partial class PlanDisplayBoardCtl : UserControl
    {
        public PlanDisplayBoardCtl()
        {
            InitializeComponent();
        }
    }
}

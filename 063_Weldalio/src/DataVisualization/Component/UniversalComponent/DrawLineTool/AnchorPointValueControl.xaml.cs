/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// AnchorPointValueControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnchorPointValueControl : UserControl
    {
        public AnchorPointValueControl()
        {
            InitializeComponent();
        }
    }
}

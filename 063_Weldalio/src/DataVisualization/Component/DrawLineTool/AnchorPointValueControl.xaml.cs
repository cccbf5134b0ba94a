/*
 * Code-behind for a user control whose content comes entirely from its XAML; it adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// AnchorPointValueControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnchorPointValueControl : UserControl
    {
        public AnchorPointValueControl()
        {
            this.InitializeComponent();
     
        }


    }
}

/*
 * Hosts the bubble tip view defined in its markup; the constructor only loads those components.
 */
namespace Weldalio.DataVisualization.Component.DrawLineTool {
    using System.Windows;
    using System.Windows.Controls;
    
    public partial class NewBubbleTipCtl : System.Windows.Controls.UserControl {
        public NewBubbleTipCtl() {
            this.InitializeComponent();
        }
    }
}

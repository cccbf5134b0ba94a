/*
 * Hosts the layout defined in its XAML markup, adding no logic beyond loading it through
 * InitializeComponent.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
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

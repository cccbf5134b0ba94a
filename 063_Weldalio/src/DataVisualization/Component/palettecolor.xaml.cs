/*
 * Code-behind for a WrapPanel that only loads its XAML content and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// PaletteColor.xaml 的交互逻辑
    /// </summary>
    public partial class PaletteColor : WrapPanel
    {
        public PaletteColor()
        {
            InitializeComponent();
        }   
    }
}

/*
 * Code-behind for the filter panel view; the constructor only loads the content defined in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// GridHeaderFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class GridHeaderFilterView : UserControl
    {
        public GridHeaderFilterView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Hosts the visual row for one completion entry, bound to the view model it is given.
 */
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// CompletionListBoxItem.xaml 的交互逻辑
    /// </summary>
    public partial class CompletionListBoxItem : UserControl
    {
        public CompletionListBoxItem(CompletionItemViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

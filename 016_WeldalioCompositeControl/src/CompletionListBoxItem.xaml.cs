/*
 * Code-behind for a completion list row: it loads the XAML and binds it to a view model built from
 * a function's name, category and short definition.
 */
using Weldalio.UI.Controls;
using Weldalio.DataVisualization.Component;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// CompletionListBoxItem.xaml 的交互逻辑
    /// </summary>
    public partial class CompletionListBoxItem : UserControl
    {
        public CompletionListBoxItem(CompletionItemViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}

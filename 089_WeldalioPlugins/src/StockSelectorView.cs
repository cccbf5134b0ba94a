using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The AI stock selector's content: a question box (Enter asks it) above the list of the
    /// securities answered; selecting a row focuses its security. Its DataContext is the plugin's
    /// StockSelectorViewModel.
    /// </summary>
    public class StockSelectorView : UserControl
    {
        private readonly TextBox _queryBox = new TextBox();

        public StockSelectorView()
        {
            _queryBox.SetBinding(TextBox.TextProperty, new Binding(nameof(StockSelectorViewModel.QueryText)) { Mode = BindingMode.OneWay });
            _queryBox.KeyDown += QueryBox_KeyDown;
            DockPanel.SetDock(_queryBox, Dock.Top);

            var grid = new DataGrid
            {
                AutoGenerateColumns = false,
                IsReadOnly = true,
                SelectionMode = DataGridSelectionMode.Single,
            };
            grid.Columns.Add(new DataGridTextColumn { Header = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("代码"), Binding = new Binding(nameof(StockSelectorResult.Code)) });
            grid.Columns.Add(new DataGridTextColumn { Header = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("名称"), Binding = new Binding(nameof(StockSelectorResult.Name)) });
            grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(StockSelectorViewModel.Results)));
            grid.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(nameof(StockSelectorViewModel.FocusResult)) { Mode = BindingMode.TwoWay });

            var panel = new DockPanel();
            panel.Children.Add(_queryBox);
            panel.Children.Add(grid);
            Content = panel;
        }

        private void QueryBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || !(DataContext is StockSelectorViewModel viewModel))
                return;
            _ = viewModel.SetQueryAsync(_queryBox.Text, false);
            e.Handled = true;
        }
    }
}

/*
 * Code-behind for the stock note view that links the title colour button and the view model in
 * both directions. The button's BrushKeyChangedEvent writes CurrentTitleBrushkey, and the view
 * model's change notice for that property writes the key back into the button. The parameterless
 * constructor only loads the XAML and attaches no view model.
 */
using Weldalio.UI.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.Plugins
{
    /// <summary>
    /// StockNoteMTView.xaml 的交互逻辑
    /// </summary>
    public partial class StockNoteMTView : UserControl
    {
        private StockNoteMTViewModel _viewModel;
        public StockNoteMTView()
        {
            InitializeComponent();
        }

        public StockNoteMTView(StockNoteMTViewModel viewModel) : this()
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            // Initial hint text key and colour key, shown until the view model reports a different
            // colour.
            _markTextBox.PreviewTextKey = "Common.MaxEightChar";
            _textMarkColorBtn.BrushKey = "Brush.Cyan6";
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            _textMarkColorBtn.BrushKeyChangedEvent += (button, brushKey) => SelectColorControl_BrushKeyChanged(button, brushKey);

            _newBtn.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("新建", true);
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(StockNoteMTViewModel.CurrentTitleBrushkey))
            {
                // Skipping an equal key keeps the write-back from reassigning the value the button
                // has just reported.
                if (_viewModel.CurrentTitleBrushkey == _textMarkColorBtn.BrushKey)
                {
                    return;
                }
                _textMarkColorBtn.BrushKey = _viewModel.CurrentTitleBrushkey;
            }
        }

        private void SelectColorControl_BrushKeyChanged(ColorOnlyButton button, string brushKey)
        {
            _viewModel.CurrentTitleBrushkey = brushKey;
        }
    }
}

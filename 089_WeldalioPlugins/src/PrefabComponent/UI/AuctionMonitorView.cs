using System.Windows;
using System.Windows.Controls;
using PrefabComponent.Business;
using Weldalio.Table;
using Weldalio.Widgets;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The auction monitor plug-in's content (its DataContext is an AuctionMonitorViewModel): the
    /// block setting's button over the quote table of the chosen blocks' securities.
    /// </summary>
    public class AuctionMonitorView : UserControl
    {
        private readonly QuotationTableControl _table = WeldalioTableControlFactory.CreateQuotationTableControl();
        private readonly Button _blockSetting = new Button { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(2) };

        public AuctionMonitorView()
        {
            var root = new DockPanel();
            DockPanel.SetDock(_blockSetting, Dock.Top);
            root.Children.Add(_blockSetting);
            root.Children.Add(_table);
            Content = root;
            _blockSetting.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("板块设置");
            _blockSetting.Click += (sender, e) => (DataContext as AuctionMonitorViewModel)?.ShowBlockSetting();
            DataContextChanged += (sender, e) => _table.DataContext = (e.NewValue as AuctionMonitorViewModel)?.QuotationTableViewModel;
        }
    }
}

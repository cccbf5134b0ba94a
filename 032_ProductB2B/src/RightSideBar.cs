/*
 * Right-hand side panel whose content is a PluginDockingManager created with the name
 * "NewRightSideBar". The layout is not built in the constructor. On Loaded, the manager is
 * initialised with InitUI as the layout builder and the current security. InitUI returns a
 * vertical panel of stacked panes whose trade widgets are created through PluginHelps from their
 * content ids. The bottom profit pane is added only when the HasTradeProfit special config is on.
 */
using System.Windows.Controls;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.LayoutManager.Model;
using Weldalio.Plugins;
using System.Windows;
using Weldalio.LayoutManager.Layout;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// 右侧边栏
    /// </summary>
    internal class RightSideBar : UserControl
    {
        private readonly PluginDockingManager _dockingManager;
        private const string RIGHT_SIDE_BAR = "NewRightSideBar";

        public RightSideBar()
        {
            _dockingManager = new PluginDockingManager(RIGHT_SIDE_BAR);
            // One-pixel splitters between the stacked panes.
            _dockingManager.GridSplitterHeight = 1;
            _dockingManager.GridSplitterWidth = 1;
            _dockingManager.DisplayMode = DisplayModel.Auto;
            _dockingManager.LayoutFlag = 0x01;
            this.Content = _dockingManager;

            // Init is deferred to the Loaded event rather than run here; WPF can raise Loaded
            // again when the control is re-attached, which calls Init again.
            this.Loaded += RightSideBar_Loaded;
        }

        private void RightSideBar_Loaded(object sender, RoutedEventArgs e)
        {
            _dockingManager.Init(InitUI, Helpers._Security);
        }

        public LayoutPanel InitUI()
        {
            // By GridLength rules, the pixel panes keep fixed heights of 286 and, if added, 105,
            // while the two 40-star panes split the remaining height equally.
            LayoutPanel layoutPanel = new LayoutPanel() { Orientation = Orientation.Vertical, DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            #region  锁仓持仓
            // Fixed 286-pixel pane holding a single widget.
            LayoutAnchorablePane Pane1 = new LayoutAnchorablePane() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(286, GridUnitType.Pixel) };
            // Each anchorable's ContentId is the same string passed as the widget name to
            // CreateCustomWidget, which pairs the layout item with its widget.
            LayoutAnchorable VeldaFenBoardMT = new LayoutAnchorable() { AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            VeldaFenBoardMT.IsSelected = true;
            VeldaFenBoardMT.ContentId = "VeldaFenBoardMT";
            // This anchorable sets no CanFloat value, unlike the others in the panel.
            VeldaFenBoardMT.CanClose = false;
            var VeldaFenBoardMTContent = PluginHelps.CreateCustomWidget("VeldaFenBoardMT", VeldaFenBoardMT, null);
            VeldaFenBoardMT.Content = VeldaFenBoardMTContent;
            Pane1.Children.Add(VeldaFenBoardMT);
            #endregion
            #region 持仓
            // Two widgets share this pane; the positions widget is marked selected and the
            // favourites widget is not.
            LayoutAnchorablePane Pane2 = new LayoutAnchorablePane() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(40, GridUnitType.Star) };
            LayoutAnchorable IntradePositionGridMT = new LayoutAnchorable() { AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            IntradePositionGridMT.IsSelected = true;
            IntradePositionGridMT.ContentId = "IntradePositionGridMT";
            IntradePositionGridMT.CanClose = false;
            IntradePositionGridMT.CanFloat = false;
            var IntradePositionGridMTContent = PluginHelps.CreateCustomWidget("IntradePositionGridMT", IntradePositionGridMT, null);
            IntradePositionGridMT.Content = IntradePositionGridMTContent;
            LayoutAnchorable IntradeFavoriteGridMT = new LayoutAnchorable() { AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            IntradeFavoriteGridMT.IsSelected = false;
            IntradeFavoriteGridMT.ContentId = "IntradeFavoriteGridMT";
            IntradeFavoriteGridMT.CanClose = false;
            IntradeFavoriteGridMT.CanFloat = false;
            var IntradeFavoriteGridMTContent = PluginHelps.CreateCustomWidget("IntradeFavoriteGridMT", IntradeFavoriteGridMT, null);
            IntradeFavoriteGridMT.Content = IntradeFavoriteGridMTContent;
            Pane2.Children.Add(IntradePositionGridMT);
            Pane2.Children.Add(IntradeFavoriteGridMT);
            #endregion
            #region 预计可撤单
            // Same two-widget pattern as the pane above, with the cancellable-orders widget
            // selected.
            LayoutAnchorablePane Pane3 = new LayoutAnchorablePane() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(40, GridUnitType.Star) };
            LayoutAnchorable IntradeCanRepealGridMT = new LayoutAnchorable();
            IntradeCanRepealGridMT.IsSelected = true;
            IntradeCanRepealGridMT.ContentId = "IntradeCanRepealGridMT";
            IntradeCanRepealGridMT.CanClose = false;
            IntradeCanRepealGridMT.CanFloat = false;
            // The cancellable-orders and deals widgets receive Helpers._Security as their third
            // argument, while the other widgets receive null.
            var IntradeCanRepealGridMTContent = PluginHelps.CreateCustomWidget("IntradeCanRepealGridMT", IntradeCanRepealGridMT, Helpers._Security);
            IntradeCanRepealGridMT.Content = IntradeCanRepealGridMTContent;
            LayoutAnchorable IntradeDealGridMT = new LayoutAnchorable() { AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            IntradeDealGridMT.IsSelected = false;
            IntradeDealGridMT.ContentId = "IntradeDealGridMT";
            IntradeDealGridMT.CanClose = false;
            IntradeDealGridMT.CanFloat = false;
            var IntradeDealGridMTContent = PluginHelps.CreateCustomWidget("IntradeDealGridMT", IntradeDealGridMT, Helpers._Security);
            IntradeDealGridMT.Content = IntradeDealGridMTContent;

            Pane3.Children.Add(IntradeCanRepealGridMT);
            Pane3.Children.Add(IntradeDealGridMT);
            #endregion
            #region 交易收益
            // Pane4 is always created but is only added to the panel, with its widget, when the
            // profit feature is enabled.
            LayoutAnchorablePane Pane4 = new LayoutAnchorablePane() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(105, GridUnitType.Pixel) };
            #endregion
            // Panes are added top to bottom in this order, and the optional profit pane goes last.
            layoutPanel.Children.Add(Pane1);
            layoutPanel.Children.Add(Pane2);
            layoutPanel.Children.Add(Pane3);

            // Read each time InitUI runs, so the profit pane follows the configuration at the
            // moment the layout is built.
            if (Helpers.GetSpecialConfig(Functions.HasTradeProfit))
            {
                LayoutAnchorable VeldaFenProfitMT = new LayoutAnchorable() { AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
                VeldaFenProfitMT.IsSelected = true;
                VeldaFenProfitMT.ContentId = "VeldaFenProfitMT";
                VeldaFenProfitMT.CanClose = false;
                VeldaFenProfitMT.CanFloat = false;
                var VeldaFenProfitMTContent = PluginHelps.CreateCustomWidget("VeldaFenProfitMT", VeldaFenProfitMT, null);
                VeldaFenProfitMT.Content = VeldaFenProfitMTContent;
                Pane4.Children.Add(VeldaFenProfitMT);
                layoutPanel.Children.Add(Pane4);
            }
            return layoutPanel;
        }
    }
}

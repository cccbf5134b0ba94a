/*
 * Builds an edit page with three fixed Level2 tabs and any other tabs, where each tab holds a
 * docking layout of market plugins bound to the page's Security. The constructor puts a help icon
 * next to the inherited toolbox button, then InitUI hooks the reset event and applies per-tab
 * rules through CreateDragTabItem. LoadDefaultDockingManager and the reset handler both send the
 * three fixed names through SettingDefaultDockingManager, which picks one of three builder
 * methods. Fixed tabs can be reset but not deleted; other tabs keep deletion but have no reset
 * control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Layout;
using Weldalio.Plugins;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public class Level2ChinaMarketCustomEditPage : BaseCustomHandicapPage
    {
        /// <summary>
        /// The three tab names that mark fixed tabs. CreateDragTabItem, LoadDefaultDockingManager,
        /// the reset handler and SettingDefaultDockingManager all compare against these strings, so
        /// adding a fixed tab means adding a case in each of them.
        /// </summary>
        private const string LEVEL2_ZONGHEKANPAN_STR = "Level2ZongHeKanPan";
        private const string LEVEL2_REDIANDINGPAN_STR = "Level2ReDianDingPan";
        private const string LEVEL2_ZHINENGZHENGU_STR = "Level2ZhiNengZhengu";

        private readonly WeldalioIcon _questionButton;

        protected override string QUOTEKEY => "Level2QuoteRight";

        public Level2ChinaMarketCustomEditPage()
        {
            // The right margin of 8 separates this icon from the toolbox button placed after it.
            // Stretch.None keeps the icon at its natural size.
            _questionButton = new WeldalioIcon("Drawline.Tool.Tip") { Margin = new Thickness(0, 0, 8, 0), IconStretch = Stretch.None };

            // Order in Children sets the left-to-right order: the help icon first, then the
            // inherited toolbox button.
            _saveableDragTabControl.RightSettingContent = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Children = { _questionButton, _toolBoxButton } };
            _questionButton.MouseDown += QuestionButton_MouseDown;
            // InitUI is called only from this constructor, so the reset handler is attached once
            // and the per-tab rules are applied once, when the page is built.
            InitUI();
        }

        private void InitUI()
        {
            _saveableDragTabControl.Init();
            _saveableDragTabControl.OnResetItem += SaveableDragTabWrapping_ResetItemHandle;
            _saveableDragTabControl.SelectedIndex = 0; //默认选中第一个

            // Only the items present at this point get their delete and reset rules here. Tabs
            // added later are not covered by this loop.
            foreach (var saveableDragTabItem in _saveableDragTabControl.SaveableDragTabItems)
            {
                CreateDragTabItem(saveableDragTabItem);
            }
        }

        /// <summary>
        /// A fixed name returns its prebuilt default layout. Any other name, such as a user-added
        /// tab, gets a panel holding one empty anchorable pane. SettingDefaultDockingManager is
        /// reached only for the three fixed names, so its null default is never returned from here.
        /// </summary>
        protected override LayoutPanel LoadDefaultDockingManager(string dockingName)
        {
            LayoutPanel docManager = null;
            if (dockingName == LEVEL2_ZONGHEKANPAN_STR || dockingName == LEVEL2_REDIANDINGPAN_STR || dockingName == LEVEL2_ZHINENGZHENGU_STR) docManager = SettingDefaultDockingManager(dockingName);
            else
            {
                // The singleton creating center is fetched on each call rather than kept in a
                // field.
                var layoutCenter = LayoutCenterFactory.Instance.GetSingletonCenter<ICreatingCenter>();
                docManager = new LayoutPanel
                {
                    Children = { layoutCenter.CreateEmptyLayoutAnchorablePane() },
                };
            }
            return docManager;
        }

        /// <summary>
        /// Fixed tabs get DeleteEnabled false, so they stay permanent while reset remains
        /// available. Other tabs have reset both disabled and collapsed; for them
        /// LoadDefaultDockingManager would give only an empty pane, so there is no built layout to
        /// return to.
        /// </summary>
        protected void CreateDragTabItem(SaveableDragTabItem saveableDragTabItem)
        {
            switch (saveableDragTabItem.QuoteName)
            {
                case LEVEL2_ZONGHEKANPAN_STR:
                case LEVEL2_REDIANDINGPAN_STR:
                case LEVEL2_ZHINENGZHENGU_STR:
                    saveableDragTabItem.DeleteEnabled = false;
                    break;

                default:
                    saveableDragTabItem.ResetEnable = false;
                    saveableDragTabItem.ResetVisibility = Visibility.Collapsed;
                    break;
            }
        }

        private void SaveableDragTabWrapping_ResetItemHandle(object sender, DragTabItemEventArgs e)
        {
            // Events whose tab is not a SaveableDragTabItem are ignored, with no rebuild and no
            // notification.
            if (e.DragTabItem is not SaveableDragTabItem sdti) return;
            switch (sdti.QuoteName)
            {
                case LEVEL2_ZONGHEKANPAN_STR:
                case LEVEL2_REDIANDINGPAN_STR:
                case LEVEL2_ZHINENGZHENGU_STR:
                    // A fixed tab whose content is not a SaveableDockingManager is left as it is,
                    // but it still reaches the notification below.
                    if (sdti.Content is SaveableDockingManager sdm)
                    {
                        // Existing elements are closed before the default layout is loaded, so the
                        // manager starts from empty rather than holding old and new panes
                        // together.
                        sdm.CloseAllElement();
                        // A new LayoutPanel is built on each reset, so every reset creates fresh
                        // plugin instances rather than reusing earlier ones.
                        sdm.LoadedCodeData(SettingDefaultDockingManager(sdti.QuoteName));
                    }
                    break;
            }
            // Header goes through ToString, so a non-string header yields that object's string
            // form. Any matched tab, fixed or not, is then reported to the page-menu click method
            // with a reset label built around the title.
            var tabTitle = sdti.Header.ToString();
            PageMenuItemClickWeldalioBratenor(tabTitle, $"重置 {tabTitle} 页面");
        }

        private void QuestionButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A new window and a new browser are created on every click, so repeated clicks open
            // separate help windows.
            CefWinformBrowser cef = new CefWinformBrowser
            {
                Url = "https://help.example/level2-guide.shtml",
                Background = Brushes.White
            };
            // The window is 950 by 700 with no minimize or maximize buttons. It is owned by, and
            // centred on, the application's main window.
            WeldalioWindow weldalioWindow = new WeldalioWindow(needMinimizeButton: false, needMaximizeButton: false)
            {
                Content = cef,
                Width = 950, 
                Height = 700,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Owner = System.Windows.Application.Current.MainWindow
            };
            // Show rather than ShowDialog, so the page stays usable while the help window is open.
            weldalioWindow.Show();
        }

        /// <summary>
        /// Maps a fixed tab name to its builder method. Any other name falls to the default case
        /// and returns null.
        /// </summary>
        private LayoutPanel SettingDefaultDockingManager(string dockingName)
        {
            LayoutPanel docM = null;
            switch (dockingName)
            {
                case LEVEL2_ZONGHEKANPAN_STR:
                    docM = SettingLevel2ZongHeKanPanDefaultDM();
                    break;

                case LEVEL2_REDIANDINGPAN_STR:
                    docM = SettingLevel2ReDianDingPanDefaultDM();
                    break;

                case LEVEL2_ZHINENGZHENGU_STR:
                    docM = SettingLevel2ZhiNengZhenGuDefaultDM();
                    break;

                default:
                    break;
            }
            return docM;
        }

        /// <summary>
        /// Level2 综合看盘
        /// </summary>
        /// <returns></returns>
        private LayoutPanel SettingLevel2ZongHeKanPanDefaultDM()
        {
            // Level2ZongHeKanPan layout: a horizontal row of two vertical column groups. Star
            // widths of 250 and 260 split the row about 250/510, roughly 49% for the left column
            // and 51% for the right.
            LayoutPanel rowLp = new LayoutPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorablePaneGroup columnLapg = new LayoutAnchorablePaneGroup { Orientation = System.Windows.Controls.Orientation.Vertical, DockWidth = new GridLength(250, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            // 盘口
            LayoutAnchorablePane lap = new LayoutAnchorablePane { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            // Each plugin is created with its own LayoutAnchorable and the page's Security, then
            // set as that anchorable's Content. ContentId is the same PluginType name passed to
            // CreateCustomWidget. CanClose false keeps the tab from being closed.
            LayoutAnchorable layoutAnchorable = new LayoutAnchorable { IsSelected = true, ContentId = PluginType.NewBidAskBoardMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin = PluginHelps.CreateCustomWidget(PluginType.NewBidAskBoardMT.ToString(), layoutAnchorable, Security);
            layoutAnchorable.Content = plugin;
            lap.Children.Add(layoutAnchorable);

            // 成交明细
            LayoutAnchorablePane lap2 = new LayoutAnchorablePane { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable layoutAnchorable2 = new LayoutAnchorable { IsSelected = true, ContentId = PluginType.TradingHistoryMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin2 = PluginHelps.CreateCustomWidget(PluginType.TradingHistoryMT.ToString(), layoutAnchorable2, Security);
            layoutAnchorable2.Content = plugin2;
            lap2.Children.Add(layoutAnchorable2);

            // Left column: the bid/ask pane sits above the trading history pane. Both heights are
            // 100 star, so they split the column evenly.
            columnLapg.Children.Add(lap);
            columnLapg.Children.Add(lap2);

            LayoutAnchorablePaneGroup columnLapg2 = new LayoutAnchorablePaneGroup { Orientation = System.Windows.Controls.Orientation.Vertical, DockWidth = new GridLength(260, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            // 关键统计
            LayoutAnchorablePane lap3 = new LayoutAnchorablePane { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(245, GridUnitType.Pixel) };
            LayoutAnchorable layoutAnchorable3 = new LayoutAnchorable { IsSelected = true, ContentId = PluginType.KeyStatisticsMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin3 = PluginHelps.CreateCustomWidget(PluginType.KeyStatisticsMT.ToString(), layoutAnchorable3, Security);
            layoutAnchorable3.Content = plugin3;
            // This second tab in lap3 is not marked selected, so layoutAnchorable3 is the one
            // shown. Its AutoHideMinHeight is 220 instead of 100.
            LayoutAnchorable layoutAnchorable4 = new LayoutAnchorable { ContentId = PluginType.PerformanceTrendMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 220 };
            layoutAnchorable4.Content = PluginHelps.CreateCustomWidget(PluginType.PerformanceTrendMT.ToString(), layoutAnchorable4, Security);
            lap3.Children.Add(layoutAnchorable3);
            lap3.Children.Add(layoutAnchorable4);

            // Four tabs share this pane, and only the first, TradingDetailsMT, is marked selected.
            // The insertion order below sets the tab order.
            LayoutAnchorablePane lap4 = new LayoutAnchorablePane { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(90, GridUnitType.Star) };
            LayoutAnchorable layoutAnchorable5 = new LayoutAnchorable { IsSelected = true, ContentId = PluginType.TradingDetailsMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin5 = PluginHelps.CreateCustomWidget(PluginType.TradingDetailsMT.ToString(), layoutAnchorable5, Security);
            layoutAnchorable5.Content = plugin5;
            LayoutAnchorable layoutAnchorable6 = new LayoutAnchorable { ContentId = PluginType.CapitalFlowMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin6 = PluginHelps.CreateCustomWidget(PluginType.CapitalFlowMT.ToString(), layoutAnchorable6, Security);
            layoutAnchorable6.Content = plugin6;
            LayoutAnchorable layoutAnchorable7 = new LayoutAnchorable { ContentId = PluginType.FinancePageMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin7 = PluginHelps.CreateCustomWidget(PluginType.FinancePageMT.ToString(), layoutAnchorable7, Security);
            layoutAnchorable7.Content = plugin7;
            LayoutAnchorable layoutAnchorable8 = new LayoutAnchorable { ContentId = PluginType.LimitupGeneMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin8 = PluginHelps.CreateCustomWidget(PluginType.LimitupGeneMT.ToString(), layoutAnchorable8, Security);
            layoutAnchorable8.Content = plugin8;
            lap4.Children.Add(layoutAnchorable5);
            lap4.Children.Add(layoutAnchorable6);
            lap4.Children.Add(layoutAnchorable7);
            lap4.Children.Add(layoutAnchorable8);

            columnLapg2.Children.Add(lap3);
            columnLapg2.Children.Add(lap4);

            rowLp.Children.Add(columnLapg);
            rowLp.Children.Add(columnLapg2);

            return rowLp;
        }

        /// <summary>
        /// Level2 热点定盘
        /// </summary>
        /// <returns></returns>
        private LayoutPanel SettingLevel2ReDianDingPanDefaultDM()
        {
            // Level2ReDianDingPan layout: a vertical panel with a horizontal group of two panes on
            // top and a column group holding the mini chart below. Both children have a height of
            // 100 star, so the top and bottom halves are equal.
            LayoutPanel columnLp = new LayoutPanel { Orientation = System.Windows.Controls.Orientation.Vertical, DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorablePaneGroup rowLapg = new LayoutAnchorablePaneGroup { Orientation = System.Windows.Controls.Orientation.Horizontal, DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            // 盯盘助手
            LayoutAnchorablePane lap = new LayoutAnchorablePane { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(200, GridUnitType.Star) };
            LayoutAnchorable layoutAnchorable = new LayoutAnchorable { ContentId = PluginType.WatchAssistMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin = PluginHelps.CreateCustomWidget(PluginType.WatchAssistMT.ToString(), layoutAnchorable, Security);
            layoutAnchorable.Content = plugin;
            lap.Children.Add(layoutAnchorable);

            // 热度排行
            LayoutAnchorablePane lap2 = new LayoutAnchorablePane { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            // LimitupGeneMT is built first but added second, with IsSelected false.
            // PopularRankingMT therefore becomes the first tab and the selected one in lap2.
            LayoutAnchorable layoutAnchorable3 = new LayoutAnchorable { IsSelected = false, ContentId = PluginType.LimitupGeneMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin3 = PluginHelps.CreateCustomWidget(PluginType.LimitupGeneMT.ToString(), layoutAnchorable3, Security);
            layoutAnchorable3.Content = plugin3;

            LayoutAnchorable layoutAnchorable2 = new LayoutAnchorable { IsSelected = true, ContentId = PluginType.PopularRankingMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin2 = PluginHelps.CreateCustomWidget(PluginType.PopularRankingMT.ToString(), layoutAnchorable2, Security);
            layoutAnchorable2.Content = plugin2;

            lap2.Children.Add(layoutAnchorable2);
            lap2.Children.Add(layoutAnchorable3);

            rowLapg.Children.Add(lap);
            rowLapg.Children.Add(lap2);

            LayoutAnchorablePaneGroup columnLapg = new LayoutAnchorablePaneGroup { Orientation = System.Windows.Controls.Orientation.Vertical, DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            // MINI行情
            LayoutAnchorablePane lap3 = new LayoutAnchorablePane { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable layoutAnchorable4 = new LayoutAnchorable { IsSelected = true, ContentId = PluginType.MiniChartGroupMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            // The mini chart group comes from its own factory method instead of
            // CreateCustomWidget. SaveConfig runs only when the result is a
            // MiniChartGroupMTPlugin, and it runs before the plugin is placed into the layout.
            var plugin4 = PluginHelps.CreateCustomMinichartGroupWidget(layoutAnchorable4, Security);
            (plugin4 as MiniChartGroupMTPlugin)?.SaveConfig();
            layoutAnchorable4.Content = plugin4;
            lap3.Children.Add(layoutAnchorable4);

            columnLapg.Children.Add(lap3);

            columnLp.Children.Add(rowLapg);
            columnLp.Children.Add(columnLapg);
            return columnLp;
        }

        /// <summary>
        /// Level2 智能诊股
        /// </summary>
        /// <returns></returns>
        private LayoutPanel SettingLevel2ZhiNengZhenGuDefaultDM()
        {
            // Level2ZhiNengZhengu layout: a single pane holding the one diagnosis plugin. The row
            // orientation has no visible effect with only one child.
            LayoutPanel rowLp = new LayoutPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            // 智能诊断
            LayoutAnchorablePane lap = new LayoutAnchorablePane { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable layoutAnchorable = new LayoutAnchorable { IsSelected = true, ContentId = PluginType.IntelligentDiagnosisMT.ToString(), CanClose = false, AutoHideMinWidth = 100, AutoHideMinHeight = 100 };
            var plugin = PluginHelps.CreateCustomWidget(PluginType.IntelligentDiagnosisMT.ToString(), layoutAnchorable, Security);
            layoutAnchorable.Content = plugin;
            lap.Children.Add(layoutAnchorable);

            rowLp.Children.Add(lap);
            return rowLp;
        }
    }
}

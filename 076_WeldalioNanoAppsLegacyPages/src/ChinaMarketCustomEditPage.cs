/*
 * Builds a tabbed page where each tab hosts a docking layout of market widgets for the page's
 * security. Four tab names map to fixed default layouts built in code, and any other tab name gets
 * a single empty pane. The constructor puts a switch button and the inherited toolbox button into
 * the tab strip, initialises the tab control, and sets each tab's delete and reset permissions by
 * name. A reset request on one of the four named tabs closes that tab's current elements and loads
 * a freshly built default layout. A press on the switch button is passed on to subscribers through
 * SwitchEvent.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.DataModel;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Layout;
using Weldalio.Plugins;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The drag tab control, the toolbox button and Security are not declared here and come from
    /// BaseCustomHandicapPage. This class supplies the layouts and the per-tab rules.
    /// </summary>
    public class ChinaMarketCustomEditPage : BaseCustomHandicapPage
    {
        /// <summary>
        /// These are the four tab names that have built-in default layouts. Each string is matched
        /// both against a tab's QuoteName and against the docking name passed to
        /// LoadDefaultDockingManager, so any changed value must stay in step across all four
        /// switches below.
        /// </summary>
        private const string ZONGHEKANPAN_STR = "ZongHeKanPan";

        private const string ZIJINFENXI_STR = "ZiJinFenXi";

        private const string CAIWUGUXING_STR = "CaiWuGuXing";

        private const string ZHINENGZHENGU_STR = "ZhiNengZhengu";

        /// <summary>
        /// Icon button placed to the left of the toolbox button. Its preview mouse-down raises
        /// SwitchEvent.
        /// </summary>
        private readonly WeldalioIcon switchButton;

        protected override string QUOTEKEY => "QuoteRight";

        /// <summary>
        /// Raised with no arguments when the switch button gets a left mouse button press. The page
        /// does nothing else on that press.
        /// </summary>
        public event Action? SwitchEvent;

        public ChinaMarketCustomEditPage()
        {
            // Stretch.None keeps the icon at its natural size. The 8-unit right margin separates
            // it from the toolbox button that follows in the same horizontal panel.
            switchButton = new WeldalioIcon("DrawingGroup.HeBingXianShi")
            {
                Margin = new Thickness(0, 0, 8, 0),
                IconStretch = Stretch.None
            };

            // Replaces the tab strip's right-side content with a horizontal panel, so the switch
            // button and the inherited toolbox button sit side by side, with the switch button
            // first.
            _saveableDragTabControl.RightSettingContent = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children =
                    {
                        switchButton,
                        _toolBoxButton
                    }
            };

            // The preview event tunnels from the root toward the source, so this handler on the
            // icon sees the press before any element inside the icon does.
            switchButton.PreviewMouseLeftButtonDown += SwitchButton_PreviewMouseLeftButtonDown;
            // Tab initialisation runs last, after the header content and the switch handler are
            // wired.
            InitUI();
        }

        /// <summary>
        /// Hides the page by setting its width to zero instead of changing Visibility. Showing sets
        /// Width to NaN, which WPF treats as automatic sizing, and stretches the page horizontally.
        /// The hide branch leaves HorizontalAlignment unchanged, so only a later show call restores
        /// stretching.
        /// </summary>
        public void SetVisiblity(bool isVisiblity)
        {
            if (isVisiblity)
            {
                Width = double.NaN;
                HorizontalAlignment = HorizontalAlignment.Stretch;
            }
            else
            {
                Width = 0;
            }
        }

        /// <summary>
        /// Order matters here. Init is called before the reset handler is attached and before
        /// SaveableDragTabItems is read. Each existing item then gets its delete and reset rules
        /// from CreateDragTabItem.
        /// </summary>
        private void InitUI()
        {
            _saveableDragTabControl.Init();
            _saveableDragTabControl.OnResetItem += SaveableDragTabWrapping_ResetItemHandle;
            _saveableDragTabControl.SelectedIndex = 0;
            foreach (var item in _saveableDragTabControl.SaveableDragTabItems)
            {
                CreateDragTabItem(item);
            }
        }

        /// <summary>
        /// Returns the default layout for a docking name. The four named tabs get their hand-built
        /// layouts. Any other name gets a new LayoutPanel holding one empty anchorable pane,
        /// created by the singleton ICreatingCenter from the layout factory.
        /// </summary>
        protected override LayoutPanel LoadDefaultDockingManager(string dockingName)
        {
            LayoutPanel? panel = null;
            switch (dockingName)
            {
                case ZONGHEKANPAN_STR:
                case ZIJINFENXI_STR:
                case CAIWUGUXING_STR:
                case ZHINENGZHENGU_STR:
                    panel = SettingDefaultDockingManager(dockingName);
                    break;
                default:
                    ICreatingCenter creatingCenter = LayoutCenterFactory.Instance.GetSingletonCenter<ICreatingCenter>();
                    panel = new LayoutPanel();
                    panel.Children.Add(creatingCenter.CreateEmptyLayoutAnchorablePane());
                    break;
            }

            return panel;
        }

        /// <summary>
        /// Applies per-name permissions to a tab. ZongHeKanPan, ZiJinFenXi and CaiWuGuXing cannot
        /// be deleted but keep reset. ZhiNengZhengu reaches the default branch but skips the inner
        /// block, so it keeps both delete and reset. Every other name can be deleted, but its reset
        /// is disabled and its reset control collapsed.
        /// </summary>
        protected void CreateDragTabItem(SaveableDragTabItem saveableDragTabItem)
        {
            var dockingName = saveableDragTabItem.QuoteName;
            switch (dockingName)
            {
                case ZONGHEKANPAN_STR:
                case ZIJINFENXI_STR:
                case CAIWUGUXING_STR:
                    saveableDragTabItem.DeleteEnabled = false;
                    break;
                default:
                    // Equals is called on dockingName itself, so tabs reaching this branch are
                    // expected to have a non-null QuoteName.
                    if (!dockingName.Equals(ZHINENGZHENGU_STR))
                    {
                        saveableDragTabItem.ResetEnable = false;
                        saveableDragTabItem.ResetVisibility = Visibility.Collapsed;
                    }

                    break;
            }
        }


        /// <summary>
        /// Handles the tab control's reset request. Items that are not a SaveableDragTabItem are
        /// ignored completely, including the header recording at the end.
        /// </summary>
        private void SaveableDragTabWrapping_ResetItemHandle(object? sender, DragTabItemEventArgs e)
        {
            if (e.DragTabItem is not SaveableDragTabItem saveableItem)
            {
                return;
            }

            switch (saveableItem.QuoteName)
            {
                case ZONGHEKANPAN_STR:
                case ZIJINFENXI_STR:
                case CAIWUGUXING_STR:
                case ZHINENGZHENGU_STR:
                    // Only a tab whose content is a SaveableDockingManager gets rebuilt.
                    // CloseAllElement runs before SettingDefaultDockingManager is evaluated as the
                    // argument, so the old widgets are closed before their replacements are
                    // created.
                    if (saveableItem.Content is SaveableDockingManager saveableDM)
                    {
                        saveableDM.CloseAllElement();
                        saveableDM.LoadedCodeData(SettingDefaultDockingManager(saveableItem.QuoteName));
                    }

                    break;
            }

            // Runs for every reset request, including tabs outside the four fixed names whose
            // layout was not rebuilt above. The header is recorded with a reset label through
            // PageMenuItemClickWeldalioBratenor.
            var headerString = saveableItem.Header.ToString()!;
            PageMenuItemClickWeldalioBratenor(headerString, $"重置 {headerString} 页面");
        }


        /// <summary>
        /// Dispatches to the builder for one of the four names. Both callers pass only those names,
        /// so the initial null is returned only when that contract is broken.
        /// </summary>
        private LayoutPanel SettingDefaultDockingManager(string dockingName)
        {
            LayoutPanel panel = null;
            switch (dockingName)
            {
                case ZONGHEKANPAN_STR:
                    panel = SettingZongHeKanPanDefaultDM();
                    break;
                case ZIJINFENXI_STR:
                    panel = SettingZiJinFenXiDefaultDM();
                    break;
                case CAIWUGUXING_STR:
                    panel = SettingCaiWuGuXingDefaultDM();
                    break;
                case ZHINENGZHENGU_STR:
                    panel = SettingZhiNengZhenGuDefaultDM();
                    break;
            }

            return panel;
        }


        /// <summary>
        /// Builds the ZongHeKanPan layout: a horizontal panel with two vertical columns of three
        /// panes each. The left column stacks NewBidAskBoardMT, KeyStatisticsMT and
        /// TradingHistoryMT. The right column stacks PerformanceTrendMT, WatchAssistMT and
        /// MiniChartGroupMT.
        /// </summary>
        private LayoutPanel SettingZongHeKanPanDefaultDM()
        {

            // Star sizes are ratios among siblings, so giving both columns 100 stars splits the
            // width evenly.
            LayoutPanel hBigPanel = new()
            {
                Orientation = Orientation.Horizontal,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(100, GridUnitType.Star)
            };

            // The left column is a pane group oriented vertically, so its panes stack. All three
            // panes use 100 stars and share the height equally.
            LayoutAnchorablePaneGroup leftPanelGroup = new()
            {
                Orientation = Orientation.Vertical,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(100, GridUnitType.Star)
            };

            LayoutAnchorablePane leftTopPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            // Each anchorable in these builders follows the same pattern. It is selected, cannot
            // be closed, has a 100 by 100 auto-hide minimum, and its ContentId equals the widget
            // name passed to the plugin helper.
            LayoutAnchorable leftTopAnchorable = new()
            {
                IsSelected = true,
                ContentId = "NewBidAskBoardMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            // The widget is created with the anchorable it will live in and the page's current
            // Security. It is set as the content before the anchorable joins its pane.
            var leftTopContent = PluginHelps.CreateCustomWidget("NewBidAskBoardMT", leftTopAnchorable, this.Security);
            leftTopAnchorable.Content = leftTopContent;
            leftTopPane.Children.Add(leftTopAnchorable);

            LayoutAnchorablePane leftMiddlePane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable leftMiddleAnchorable = new()
            {
                IsSelected = true,
                ContentId = "KeyStatisticsMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var leftMiddleContent = PluginHelps.CreateCustomWidget("KeyStatisticsMT", leftMiddleAnchorable, this.Security);
            leftMiddleAnchorable.Content = leftMiddleContent;
            leftMiddlePane.Children.Add(leftMiddleAnchorable);


            LayoutAnchorablePane leftBottomPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable leftBottomAnchorable = new()
            {
                IsSelected = true,
                ContentId = "TradingHistoryMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var leftBottomContent = PluginHelps.CreateCustomWidget("TradingHistoryMT", leftBottomAnchorable, this.Security);
            leftBottomAnchorable.Content = leftBottomContent;
            leftBottomPane.Children.Add(leftBottomAnchorable);

            leftPanelGroup.Children.Add(leftTopPane);
            leftPanelGroup.Children.Add(leftMiddlePane);
            leftPanelGroup.Children.Add(leftBottomPane);


            LayoutAnchorablePaneGroup rightPanelGroup = new()
            {
                Orientation = Orientation.Vertical,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(100, GridUnitType.Star)
            };

            LayoutAnchorablePane rightTopPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable rightTopAnchorable = new()
            {
                IsSelected = true,
                ContentId = "PerformanceTrendMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var rightTopContent = PluginHelps.CreateCustomWidget("PerformanceTrendMT", rightTopAnchorable, this.Security);
            rightTopAnchorable.Content = rightTopContent;
            rightTopPane.Children.Add(rightTopAnchorable);

            // The right column's heights are 100, 400 and 200 stars, totalling 700. The top pane
            // gets 1/7 of the height, this pane 4/7 and the mini chart pane 2/7.
            LayoutAnchorablePane rightMiddlePane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(400, GridUnitType.Star) };
            LayoutAnchorable rightMiddleAnchorable = new()
            {
                IsSelected = true,
                ContentId = "WatchAssistMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var rightMiddleContent = PluginHelps.CreateCustomWidget("WatchAssistMT", rightMiddleAnchorable, this.Security);
            rightMiddleAnchorable.Content = rightMiddleContent;
            rightMiddlePane.Children.Add(rightMiddleAnchorable);

            LayoutAnchorablePane rightBottomPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(200, GridUnitType.Star) };
            LayoutAnchorable rightBottomAnchorable = new()
            {
                IsSelected = true,
                ContentId = "MiniChartGroupMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            // The mini chart group is created by its own helper, not CreateCustomWidget.
            // SaveConfig is called only when the result is a MiniChartGroupMTPlugin, and it runs
            // before the result is assigned as content.
            var obj = PluginHelps.CreateCustomMinichartGroupWidget(rightBottomAnchorable, this.Security, false);
            (obj as MiniChartGroupMTPlugin)?.SaveConfig();
            rightBottomAnchorable.Content = obj;
            rightBottomPane.Children.Add(rightBottomAnchorable);


            rightPanelGroup.Children.Add(rightTopPane);
            rightPanelGroup.Children.Add(rightMiddlePane);
            rightPanelGroup.Children.Add(rightBottomPane);

            hBigPanel.Children.Add(leftPanelGroup);
            hBigPanel.Children.Add(rightPanelGroup);

            return hBigPanel;
        }

        /// <summary>
        /// Builds the ZiJinFenXi layout: a vertical stack of four rows. The top row is a single
        /// CapitalFlowMT pane. Each of the other three rows is a horizontal group of two
        /// side-by-side panes.
        /// </summary>
        private LayoutPanel SettingZiJinFenXiDefaultDM()
        {
            LayoutPanel vBigPanel = new()
            {
                Orientation = Orientation.Vertical,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(100, GridUnitType.Star)
            };

            // Row heights are 90, 70, 70 and 70 stars, totalling 300. The capital flow row takes
            // 30% of the height, and each paired row takes about 23.3%.
            LayoutAnchorablePane topPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(90, GridUnitType.Star) };
            LayoutAnchorable topAnchorable = new()
            {
                IsSelected = true,
                ContentId = "CapitalFlowMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var topContent = PluginHelps.CreateCustomWidget("CapitalFlowMT", topAnchorable, this.Security);
            topAnchorable.Content = topContent;
            topPane.Children.Add(topAnchorable);

            // Second row: BalanceDataAnalysisMT on the left and NetDataAnalysisMT on the right, at
            // equal widths.
            LayoutAnchorablePaneGroup middlePanelGroup = new()
            {
                Orientation = Orientation.Horizontal,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(70, GridUnitType.Star)
            };

            LayoutAnchorablePane middleLeftPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable middleLeftAnchorable = new()
            {
                IsSelected = true,
                ContentId = "BalanceDataAnalysisMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var middleLeftContent = PluginHelps.CreateCustomWidget("BalanceDataAnalysisMT", middleLeftAnchorable, this.Security);
            middleLeftAnchorable.Content = middleLeftContent;
            middleLeftPane.Children.Add(middleLeftAnchorable);

            LayoutAnchorablePane middleRightPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable middleRightAnchorable = new()
            {
                IsSelected = true,
                ContentId = "NetDataAnalysisMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var middleRightContent = PluginHelps.CreateCustomWidget("NetDataAnalysisMT", middleRightAnchorable, this.Security);
            middleRightAnchorable.Content = middleRightContent;
            middleRightPane.Children.Add(middleRightAnchorable);


            middlePanelGroup.Children.Add(middleLeftPane);
            middlePanelGroup.Children.Add(middleRightPane);


            // Third row: SellingShortDataAnalysisMT on the left and MarginNetDataAnalysisMT on the
            // right.
            LayoutAnchorablePaneGroup bottomPanelGroup = new()
            {
                Orientation = Orientation.Horizontal,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(70, GridUnitType.Star)
            };

            LayoutAnchorablePane bottomLeftPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable bottomLeftAnchorable = new()
            {
                IsSelected = true,
                ContentId = "SellingShortDataAnalysisMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var bottomLeftContent = PluginHelps.CreateCustomWidget("SellingShortDataAnalysisMT", bottomLeftAnchorable, this.Security);
            bottomLeftAnchorable.Content = bottomLeftContent;
            bottomLeftPane.Children.Add(bottomLeftAnchorable);

            LayoutAnchorablePane bottomRightPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable bottomRightAnchorable = new()
            {
                IsSelected = true,
                ContentId = "MarginNetDataAnalysisMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var bottomRightContent = PluginHelps.CreateCustomWidget("MarginNetDataAnalysisMT", bottomRightAnchorable, this.Security);
            bottomRightAnchorable.Content = bottomRightContent;
            bottomRightPane.Children.Add(bottomRightAnchorable);


            bottomPanelGroup.Children.Add(bottomLeftPane);
            bottomPanelGroup.Children.Add(bottomRightPane);

            // Fourth row holds the two Lgt widgets. It uses the same 70-star height weight as the
            // two rows above it.
            LayoutAnchorablePaneGroup lastPanelGroup = new()
            {
                Orientation = Orientation.Horizontal,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(70, GridUnitType.Star)
            };

            LayoutAnchorablePane lastPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable lastAnchorable = new()
            {
                IsSelected = true,
                ContentId = "LgtCumulativeDataAnalysisMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var lastContent = PluginHelps.CreateCustomWidget("LgtCumulativeDataAnalysisMT", lastAnchorable, this.Security);
            lastAnchorable.Content = lastContent;
            lastPane.Children.Add(lastAnchorable);

            LayoutAnchorablePane lastPane2 = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable lastAnchorable2 = new()
            {
                IsSelected = true,
                ContentId = "LgtMoneyDataAnalysisMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var lastContent2 = PluginHelps.CreateCustomWidget("LgtMoneyDataAnalysisMT", lastAnchorable2, this.Security);
            lastAnchorable2.Content = lastContent2;
            lastPane2.Children.Add(lastAnchorable2);

            lastPanelGroup.Children.Add(lastPane);
            lastPanelGroup.Children.Add(lastPane2);

            // The order of these additions sets each row's top-to-bottom position in the vertical
            // panel.
            vBigPanel.Children.Add(topPane);
            vBigPanel.Children.Add(middlePanelGroup);
            vBigPanel.Children.Add(bottomPanelGroup);
            vBigPanel.Children.Add(lastPanelGroup);

            return vBigPanel;
        }

        /// <summary>
        /// Builds the CaiWuGuXing layout: two equal vertical columns. The left column holds three
        /// PerformanceTrendMT panes, each set to its own category and metric. The right column
        /// holds a pane shared by PopularRankingMT and LimitupGeneMT, above a FinancePageMT pane.
        /// </summary>
        private LayoutPanel SettingCaiWuGuXingDefaultDM()
        {
            LayoutPanel hBigPanel = new()
            {
                Orientation = Orientation.Horizontal,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(100, GridUnitType.Star)
            };

            LayoutPanel leftPanel = new()
            {
                Orientation = Orientation.Vertical,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(100, GridUnitType.Star)
            };

            LayoutPanel rightPanel = new()
            {
                Orientation = Orientation.Vertical,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(100, GridUnitType.Star)
            };
            // The two lists are paired by index. Pane 0 gets ALLA with SYL, pane 1 gets SSE with
            // HBJZ, and pane 2 gets TWELVEMETAL with JLRGRTB. The loop counts the categories, so
            // the metrics list needs at least as many entries.
            List<PerformanceTrendCategory> PerformanceTrendCategories = [PerformanceTrendCategory.ALLA, PerformanceTrendCategory.SSE, PerformanceTrendCategory.TWELVEMETAL];
            List<PerformanceTrendMetric> PerformanceTrendMetrics = [PerformanceTrendMetric.SYL, PerformanceTrendMetric.HBJZ, PerformanceTrendMetric.JLRGRTB];
            for (int i = 0; i < PerformanceTrendCategories.Count; i++)
            {
                LayoutAnchorablePane topPanel = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
                LayoutAnchorable topAnchorable = new()
                {
                    IsSelected = true,
                    ContentId = "PerformanceTrendMT",
                    CanClose = false,
                    AutoHideMinWidth = 100,
                    AutoHideMinHeight = 100,
                };
                // Category and metric are set on the created plugin before it becomes the
                // anchorable's content. Each pane is added to the left column in loop order, top
                // to bottom.
                var content = PluginHelps.CreateCustomWidget("PerformanceTrendMT", topAnchorable, this.Security);
                (content as PerformanceTrendMTPlugin).CurPerformanceTrendCategory = PerformanceTrendCategories[i];
                (content as PerformanceTrendMTPlugin).CurPerformanceTrendMetric = PerformanceTrendMetrics[i];
                topAnchorable.Content = content;
                topPanel.Children.Add(topAnchorable);
                leftPanel.Children.Add(topPanel);
            }


            LayoutAnchorablePane rightPane1 = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable rightPane1Anchorable = new()
            {
                IsSelected = true,
                ContentId = "FinancePageMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var rightPane1Content = PluginHelps.CreateCustomWidget("FinancePageMT", rightPane1Anchorable, this.Security);
            rightPane1Anchorable.Content = rightPane1Content;
            rightPane1.Children.Add(rightPane1Anchorable);

            LayoutAnchorablePane rightPane2 = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            // This anchorable is built unselected and added after PopularRankingMT. Of the two
            // entries sharing the pane, popular ranking is therefore the one shown selected.
            LayoutAnchorable rightPane2Anchorable2 = new()
            {
                IsSelected = false,
                ContentId = "LimitupGeneMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var rightPane2Content2 = PluginHelps.CreateCustomWidget("LimitupGeneMT", rightPane2Anchorable2, this.Security);
            rightPane2Anchorable2.Content = rightPane2Content2;

            LayoutAnchorable rightPane2Anchorable1 = new()
            {
                IsSelected = true,
                ContentId = "PopularRankingMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var rightPane2Content1 = PluginHelps.CreateCustomWidget("PopularRankingMT", rightPane2Anchorable1, this.Security);
            rightPane2Anchorable1.Content = rightPane2Content1;
            rightPane2.Children.Add(rightPane2Anchorable1);
            rightPane2.Children.Add(rightPane2Anchorable2);

            // rightPane2 is added before rightPane1, even though it was created later, which
            // places the ranking pane above the finance pane.
            rightPanel.Children.Add(rightPane2);
            rightPanel.Children.Add(rightPane1);


            hBigPanel.Children.Add(leftPanel);
            hBigPanel.Children.Add(rightPanel);

            return hBigPanel;
        }

        /// <summary>
        /// Builds the ZhiNengZhenGu layout: a horizontal panel holding only one
        /// IntelligentDiagnosisMT pane, which therefore fills the whole tab.
        /// </summary>
        private LayoutPanel SettingZhiNengZhenGuDefaultDM()
        {
            LayoutPanel hBigPanel = new()
            {
                Orientation = Orientation.Horizontal,
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(100, GridUnitType.Star)
            };
            LayoutAnchorablePane leftPane = new() { DockWidth = new GridLength(100, GridUnitType.Star), DockHeight = new GridLength(100, GridUnitType.Star) };
            LayoutAnchorable leftAnchorable = new()
            {
                IsSelected = true,
                ContentId = "IntelligentDiagnosisMT",
                CanClose = false,
                AutoHideMinWidth = 100,
                AutoHideMinHeight = 100,
            };
            var leftContent = PluginHelps.CreateCustomWidget("IntelligentDiagnosisMT", leftAnchorable, this.Security);
            leftAnchorable.Content = leftContent;
            leftPane.Children.Add(leftAnchorable);
            hBigPanel.Children.Add(leftPane);
            return hBigPanel;
        }
        /// <summary>
        /// Passes the switch button press on to SwitchEvent subscribers without marking the mouse
        /// event handled.
        /// </summary>
        private void SwitchButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SwitchEvent.Invoke();
        }
    }
}

/*
 * Builds a quotation page for one security: a chart with a tabbed news area below it on the left,
 * and a resizable right column on the right. The right column holds a header with tags and a
 * word-cloud widget above a tabbed panel of market-data plugins. Most tab contents are created
 * lazily on first click or selection, and each one takes the page's security at that moment. The
 * right column's width is shared state across several handlers. A drag records it in
 * _userHandicapWidth and saves it through personal_center, while page resizes and visibility
 * changes re-apply it. handled_keyboard_event switches the security, and when the security changes
 * it refreshes the industry-news tab header asynchronously on the dispatcher.
 */
using Weldalio;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using static Weldalio.Sdk.Helpers;
using BratenorMouseInput = Weldalio.Sdk.BratenorMouseInput;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.NanoApps.LegacyPages
{
    public class BeiJingASubPage : QuotationSubPage, ISubPageHandlers
    {

        /// <summary>
        /// Root grid whose first column holds the chart side and whose last column is the right
        /// column; most width logic in this class reads or writes that last ColumnDefinition.
        /// </summary>
        private FuturesLayout MiddleRighLayouter;
        /// <summary>
        /// Last accepted keyboard-selection arguments; it starts as an empty instance, so it is
        /// non-null before the first selection arrives.
        /// </summary>
        private KeyboardElfResultCastArgs PreArgs = new KeyboardElfResultCastArgs();
        private FuturesLayout RightTop;
        private releted_page StubRelativeLabel;
        private TabItem InfoIndustryTag;
        private TabItem InfoYanBao;
        private TabItem RelativeQuotationTag;
        private TabItem InfoTag;
        private Widget InfoBox;
        private WidgetContainer UnEditPage;
        private Widget WordCloudImage;
        private Widget BidAskBoard;
        private Widget BriefBoard;
        private Widget TransactionHistoryNav;
        /// <summary>
        /// Pending header update, kept so that a newer call to UpdateHeaderText can abort one that
        /// has not started yet.
        /// </summary>
        private DispatcherOperation UpdateOperation;

        /// <summary>
        /// Order matters here: all layout cells are divided before LoadItems fills them, and
        /// right_layouter must exist before its handlers are attached.
        /// </summary>
        public BeiJingASubPage(string Key)
        {
            page_name = Key;

            MiddleRighLayouter = MakeRootLayouter();
            MiddleRighLayouter.Splitter.IsEnabled = true;
            // The left cell takes the star share and the right cell starts Auto-sized; the pixel
            // widths are set later by the size and visibility handlers.
            MiddleRighLayouter.DivideToChilds(System.Windows.Controls.Dock.Left, new GridLength(100, GridUnitType.Star), System.Windows.GridLength.Auto);
            // A zero minimum lets the right column collapse completely;
            // RightLayouter_IsVisibleChanged raises it to 250 when the column is shown.
            MiddleRighLayouter.ColumnDefinitions.Last().MinWidth = 0;

            FuturesLayout MiddleLeftLayouter = MiddleRighLayouter.ChildCell_0;
            right_layouter = MiddleRighLayouter.ChildCell_1;
            MiddleLeftLayouter.DivideToChilds(System.Windows.Controls.Dock.Top, new GridLength(100, GridUnitType.Star), System.Windows.GridLength.Auto);

            bottom_layouter = MiddleLeftLayouter.ChildCell_1;

            // The top row of the right column (header and word cloud) is Auto-sized, and the
            // star-sized bottom row takes the rest for the tabbed plugin panel.
            right_layouter.DivideToChilds(System.Windows.Controls.Dock.Top, System.Windows.GridLength.Auto, new GridLength(100, GridUnitType.Star));
            this.Child = MiddleRighLayouter;
            MiddleRighLayouter.ColumnDefinitions.First().MinWidth = 400;

            // _isUserResizing is true only between a press on the splitter and its release or loss
            // of capture, so MiddleRightLayouter_SizeChanged saves only drag-driven widths; the
            // LostMouseCapture handler also clears it when a drag ends without a button-up
            // reaching the splitter.
            MiddleRighLayouter.Splitter.PreviewMouseLeftButtonDown += delegate (object s, MouseButtonEventArgs e)
                {
                    _isUserResizing = true;
                };
            MiddleRighLayouter.Splitter.PreviewMouseLeftButtonUp += delegate (object s, MouseButtonEventArgs e)
                {
                    _isUserResizing = false;
                };
            MiddleRighLayouter.Splitter.LostMouseCapture += delegate (object s, MouseEventArgs e)
                {
                    _isUserResizing = false;
                };
            right_layouter.SizeChanged += MiddleRightLayouter_SizeChanged;
            right_layouter.IsVisibleChanged += RightLayouter_IsVisibleChanged;
            this.LoadItems();
            this.SizeChanged += OnSizeChanged;

        }

        /// <summary>
        /// Caps the right column at the page width minus 600 pixels: a 1000-pixel page allows at
        /// most 400, and a 500-pixel page allows 0. A saved width is re-applied only if it fits
        /// under the cap and differs from the current width by more than half a pixel. A saved
        /// width that does not fit is left to the MaxWidth clamp.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0)
            {
                double maxRightWidth = Math.Max(e.NewSize.Width - 600, 0); 
                MiddleRighLayouter.ColumnDefinitions.Last().MaxWidth = maxRightWidth;
                if (_userHandicapWidth > 0 && _userHandicapWidth <= maxRightWidth)
                {
                    if (Math.Abs(MiddleRighLayouter.ColumnDefinitions.Last().Width.Value - _userHandicapWidth) > 0.5)
                    {
                        // MiddleRightLayouter_SizeChanged returns early while this flag is set,
                        // and the finally block clears it even if the assignment throws.
                        _isRestoring = true;
                        try
                        {
                            MiddleRighLayouter.ColumnDefinitions.Last().Width = new GridLength(_userHandicapWidth, GridUnitType.Pixel);
                        }
                        finally
                        {
                            _isRestoring = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Kept in a field because both SetBelongsHeader overloads read the security from this
        /// widget.
        /// </summary>
        private Widget MakeWordCloudImageWidget()
        {
            WordCloudImage = ModuleHost.CreateWidget(WidgetKeys.NewWordCloudImageWidget);
            WordCloudImage.CastGroup = WidgetGroups.InLayout;
            WordCloudImage.BorderThickness = new Thickness(0, 0, 0, 1);
            return WordCloudImage;
        }

        /// <summary>
        /// Fills the cells built by the constructor. UnEditPage must exist before SetSingleRightBar
        /// runs, because that method places it and pushes the security into the widgets that
        /// MakeRightBottomWidget stored in fields.
        /// </summary>
        private void LoadItems()
        {
            FuturesLayout MiddleLeftLayouter = MiddleRighLayouter.ChildCell_0;
            MiddleLeftLayouter.ChildCell_0.SetContent(MakeChargroup());

            RightTop = right_layouter.ChildCell_0;
            // With the splitter hidden, the user cannot move the boundary between the
            // header/word-cloud row and the plugin panel.
            right_layouter.Splitter.Visibility = System.Windows.Visibility.Collapsed;
            //右侧的左右顶部布局容器
            RightTop.DivideToChilds(System.Windows.Controls.Dock.Left, System.Windows.GridLength.Auto, new GridLength(100.0, GridUnitType.Star));
            // The header is docked on top, and the tag strip goes below it with a one-pixel top
            // border as a separator.
            DockPanel dockpanel = new DockPanel();
            dockpanel.AddChild(MakeHeader(page_name), Dock.Top);
            var block = new Border
            {
                Child = Makeothertags(page_name),
                BorderThickness = new Thickness(0, 1, 0, 0),
            };
            block.SetBorderBrushKey(BrushKeys.L2);
            dockpanel.AddChild(block, Dock.Top);

            //右侧上部左面放报价、相关品种
            RightTop.ChildCell_0.SetContent(dockpanel);

            //右侧上部右面放置词云图
            RightTop.ChildCell_1.SetContent(MakeWordCloudImageWidget());
            // Hovering over the word-cloud cell sends a fixed action number with the same three
            // labels that RightLayouterPart_click sends on a click.
            RightTop.ChildCell_1.MouseEnter += (sender, e) => WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, new BratenorMouseInput()
            {
                Left_value = BratenorUserInput.SHOW_QUOTEABOUT,
                Roll_value = BratenorUserInput.DO_NOTHING,
                Right_value = BratenorUserInput.DO_NOTHING
            }, "个股", "盘口", "概念词云");
            RightTop.ChildCell_1.MouseDown += this.RightLayouterPart_click;
            //右侧下面大框放置此容器
            right_layouter.Splitter.Visibility = System.Windows.Visibility.Collapsed;
            UnEditPage = MakeRightBottomWidget(page_name);
            SetSingleRightBar();

            bottom_layouter = MiddleLeftLayouter.ChildCell_1;
            BottomContainer = MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);
            // btn_lgt comes from the base page and is placed at the right end of the bottom tab
            // strip.
            BottomContainer.AddRightControl(btn_lgt);
        }

        /// <summary>
        /// Shows the shared window and fills it right away with IsExposed set to true. It also
        /// subscribes the Loaded overload; removing it before adding keeps at most one such
        /// subscription from this page.
        /// </summary>
        private void RightLayouterPart_click(object obj, EventArgs e)
        {
            var bh = BelongsWindow.Current.getWindow();
            bh.Visibility = Visibility.Visible;
            SetBelongsHeader(true);
            bh.Loaded -= SetBelongsHeader;
            bh.Loaded += SetBelongsHeader;
            WeldalioBratenor.Current.SendActionNew(25165,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "盘口", "概念词云");
        }

        /// <summary>
        /// Requires the word-cloud widget to implement ISecuritySettable; the null-forgiving
        /// operator does no check, so another widget type would throw when Security is read. Being
        /// async void, the caller cannot observe its exceptions.
        /// </summary>
        async void SetBelongsHeader(bool isexpose)
        {
            await BelongsWindow.Current.setContent(new BelongsConfiguare()
            {
                IsExposed = isexpose,
                securityName = "",
                security = (WordCloudImage as ISecuritySettable)!.Security
            });
        }

        /// <summary>
        /// Unsubscribes itself first, so it runs once per subscription made in
        /// RightLayouterPart_click; it leaves IsExposed at the default of BelongsConfiguare.
        /// </summary>
        async void SetBelongsHeader(object sender, RoutedEventArgs e)
        {
            BelongsWindow.Current.getWindow().Loaded -= SetBelongsHeader;
            await BelongsWindow.Current.setContent(new BelongsConfiguare()
            {
                securityName = "",
                security = (WordCloudImage as ISecuritySettable)!.Security
            });
        }

        /// <summary>
        /// Each of these overrides returns a fixed value and ignores whatever the setter stores in
        /// the base, so this page always reports the same chart and menu kinds.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get => TrendComponentTypes.Quotation;
            set => base.TrendComponentTypes = value;
        }

        public override CandleComponentTypes CandleComponentTypes
        {
            get => CandleComponentTypes.Normal;
            set => base.CandleComponentTypes = value;
        }

        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get => TrendMenuItemsTypes.SingleCode;
            set => base.TrendMenuItemsTypes = value;
        }

        public override TrendMenuToolTypes TrendMenuToolTypes
        {
            get => TrendMenuToolTypes.Normal;
            set => base.TrendMenuToolTypes = value;
        }

        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get => CandleMenuItemsTypes.SingleCode;
            set => base.CandleMenuItemsTypes = value;
        }

        public override CandleMenuToolTypes CandleMenuToolTypes
        {
            get => CandleMenuToolTypes.Normal;
            set => base.CandleMenuToolTypes = value;
        }

        /// <summary>
        /// Loads both indicator sets for this page name before the chart container is built, and
        /// records the candle set in a shared dictionary keyed by page name; a later page with the
        /// same name overwrites the entry.
        /// </summary>
        private Widget MakeChargroup()
        {
            this.TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            this.CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(this.page_name);
            system_variable_instance.instance.DicPageNameToIndicator[page_name] = CandleIndicator;
            return MakeChartContainer();
        }

        /// <summary>
        /// Builds the bottom tab strip. Only the news tab gets its content up front; the research,
        /// industry-news and related-quotation tabs create their content on the first mouse press,
        /// using the security the page has at that moment.
        /// </summary>
        private WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer
            {
                Height = 179,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0),
            };
            AddCollapseBottomBehavor(appendix_tab);

            InfoBox = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            InfoBox.CastGroup = WidgetGroups.InLayout;
            // The Name values set below are fixed labels; UpdateHeaderText finds the industry tab
            // by its Header text, not by its Name.
            InfoTag = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            InfoTag.Content = InfoBox;
            InfoTag.Name = "资讯";
            appendix_tab.Items.Add(InfoTag);

            InfoYanBao = TabItemHelp.MakeTemp("Product.YanBao", null, appendix_tab);
            InfoYanBao.Name = "研报";
            // With a default of true, the research tab is added unless that setting turns it off;
            // the tab object and its handlers are still created either way.
            if (GetSpecialConfig(Functions.RECEARCHREPORT, true))
            {
                appendix_tab.Items.Add(InfoYanBao);
            }
            InfoIndustryTag = TabItemHelp.MakeTemp("Product.InfoIndustry", null, appendix_tab);
            InfoIndustryTag.Name = "行业资讯";
            appendix_tab.Items.Add(InfoIndustryTag);
            RelativeQuotationTag = TabItemHelp.MakeTemp("Product.RelativeQuotation", null, appendix_tab);
            RelativeQuotationTag.Name = "关联报价";
            // Keyboard Tab navigation skips this tab.
            RelativeQuotationTag.IsTabStop = false;
            appendix_tab.Items.Add(RelativeQuotationTag);
            InfoTag.PreviewMouseDown += (sender, e) => { set_tag_height(appendix_tab); };
            InfoYanBao.PreviewMouseDown += (sender, e) =>
            {
                // The null-content check makes creation happen once; the widget is created on
                // PreviewMouseDown, so it exists before the tab's selection change is processed.
                if (InfoYanBao.Content == null)
                {
                    var w = ModuleHost.CreateWidget(WidgetKeys.ResearchReport);
                    w.CastGroup = WidgetGroups.InLayout;
                    w.IsChildWidget = true;
                    (w as ISecuritySettable).Security = security;
                    InfoYanBao.Content = w;
                }
                set_tag_height(appendix_tab);
            };
            InfoIndustryTag.PreviewMouseDown += (sender, e) =>
            {
                if (InfoIndustryTag.Content == null)
                {
                    var w = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
                    (w as IInfoTypeSettable).IsIndustryNewsBox = true;
                    w.CastGroup = WidgetGroups.InLayout;
                    w.IsChildWidget = true;
                    (w as ISecuritySettable).Security = security;
                    InfoIndustryTag.Content = w;
                }
                set_tag_height(appendix_tab);
            };
            RelativeQuotationTag.PreviewMouseDown += (sender, e) =>
            {
                if (RelativeQuotationTag.Content == null)
                {
                    // Both lists are switched to the same function before the security is
                    // assigned; OnAppendixTtabSSelectionChanged shows and hides these lists
                    // afterwards.
                    StubRelativeLabel = new releted_page();
                    (StubRelativeLabel.stock_list as IFunctionSettable)!.weldalio_func = weldalio_function.BELONGS_QUOTATION;
                    (StubRelativeLabel.block_list as IFunctionSettable)!.weldalio_func = weldalio_function.BELONGS_QUOTATION;
                    StubRelativeLabel.security = security;
                    RelativeQuotationTag.Content = StubRelativeLabel;
                }
                set_tag_height(appendix_tab);
            };
            InfoYanBao.MouseDown += (s, e) => 
            {
                set_tag_height(appendix_tab);
            };
            appendix_tab.SelectionChanged += OnAppendixTtabSSelectionChanged;
            // The news box is shown once the strip loads, because InfoTag is the only tab with
            // content at that point.
            appendix_tab.Loaded += (sender, e) =>
            {
                if (InfoBox != null)
                {
                    InfoBox.Visibility = Visibility.Visible;
                }
            };

            RelativeQuotationTag.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue && StubRelativeLabel != null)
                {
                    StubRelativeLabel.Visibility = Visibility.Visible;
                }
            };

            return appendix_tab;
        }

        /// <summary>
        /// Keeps the news box visible only while the news tab is selected, and keeps both
        /// related-quotation lists visible only while their tab is selected. After that it reports
        /// the selected tab through SendActionNew.
        /// </summary>
        private void OnAppendixTtabSSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InfoBox.Visibility = InfoBox != null && InfoTag != null && InfoTag.IsSelected
                   ? Visibility.Visible : Visibility.Collapsed;

            if (RelativeQuotationTag != null && RelativeQuotationTag.IsSelected)
            {
                if (StubRelativeLabel != null)
                {
                    StubRelativeLabel.block_list.Visibility = Visibility.Visible;
                    StubRelativeLabel.stock_list.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (StubRelativeLabel != null)
                {
                    StubRelativeLabel.block_list.Visibility = Visibility.Collapsed;
                    StubRelativeLabel.stock_list.Visibility = Visibility.Collapsed;
                }
            }

            try
            {
                // If sender is not a TabControl, the null-forgiving access throws, and the catch
                // below reports it to the APM center instead of letting it escape.
                var item = (sender as TabControl)!.SelectedItem as TabItem;
                if (item?.Header != null)
                {
                    SendActionNew(item, e.Source);
                }
            }
            catch (Exception ex)
            {
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Sdk.Apm.WidgetStatisticInfo
                {
                    WidgetName = "BeiJingASubPage",
                    Business = "OnAppendixTtabSSelectionChanged"
                }, ex);
            }
        }

        /// <summary>
        /// Splits the right column's top row 70/30 between the header and the word cloud. For
        /// example, 500 pixels gives 350 and 150, while anything under 400 pixels (say 300) gives
        /// the header all 300 and the word cloud 0. The width is saved only during a splitter drag.
        /// </summary>
        private void MiddleRightLayouter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Skips width changes that arrive while OnSizeChanged is restoring the saved width.
            if (_isRestoring) return;
            if (right_layouter.IsVisible)
            {
                if (e.NewSize.Width >= 400)
                {
                    right_layouter.ChildCell_0.ColumnDefinitions.First().Width = new GridLength(e.NewSize.Width * 0.7, GridUnitType.Pixel);
                    right_layouter.ChildCell_0.ColumnDefinitions.Last().Width = new GridLength(e.NewSize.Width * 0.3, GridUnitType.Pixel);
                }
                else
                {
                    right_layouter.ChildCell_0.ColumnDefinitions.First().Width = new GridLength(e.NewSize.Width, GridUnitType.Pixel);
                    right_layouter.ChildCell_0.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                }

                if (_isUserResizing)
                {
                    // Records the dragged width, pins the column to it in pixels, and persists it
                    // under a key built from the page name; the int cast truncates, so 312.7 is
                    // saved as "312".
                    _userHandicapWidth = e.NewSize.Width;
                    MiddleRighLayouter.ColumnDefinitions.Last().Width = new GridLength(e.NewSize.Width, GridUnitType.Pixel);
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state//" + page_name + "/level1_right_layout_width",
                             ((int)e.NewSize.Width).ToString(), "right_layout");
                }
                MiddleRighLayouter.Splitter.IsEnabled = true;
            }

        }

        /// <summary>
        /// When the column becomes visible, it gets a 250-pixel minimum and its remembered width,
        /// or, if none is remembered yet, the width loaded from settings. When it is hidden, the
        /// column collapses to zero and the splitter is disabled so it cannot be dragged open.
        /// </summary>
        private void RightLayouter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                MiddleRighLayouter.ColumnDefinitions.Last().MinWidth = 250;
                MiddleRighLayouter.Splitter.IsEnabled = true;

                if (_userHandicapWidth > 0)
                {
                    MiddleRighLayouter.ColumnDefinitions.Last().Width = new GridLength(_userHandicapWidth, GridUnitType.Pixel);
                }
                else
                {
                    SetSingleRightBarWidth();
                }
            }
            else
            {
                MiddleRighLayouter.ColumnDefinitions.Last().MinWidth = 0;
                MiddleRighLayouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                MiddleRighLayouter.Splitter.IsEnabled = false;
            }
        }


        /// <summary>
        /// A value of 0 means no width has been remembered yet. It is set by a splitter drag or by
        /// SetSingleRightBarWidth, and read by OnSizeChanged and RightLayouter_IsVisibleChanged.
        /// </summary>
        private double _userHandicapWidth = 0;
        private bool _isUserResizing = false;
        private bool _isRestoring = false;

        private WidgetContainer RightContainer;

        /// <summary>
        /// Builds the right column's tab panel. The first tab stacks the bid/ask, key-statistics
        /// and trading-history widgets in one DockPanel and is created now. The other three tabs
        /// are added by plugin id and get their content later from OnSelectionChanged.
        /// </summary>
        private WidgetContainer MakeRightBottomWidget(string Key)
        {
            RightContainer = new WidgetContainer
            {
                TabStripPlacement = System.Windows.Controls.Dock.Top,
                TabItemMinWidth = 50.0,
                HeaderDefualtVisibility = Visibility.Visible
            };
            RightContainer.InnerTab.BorderThickness = new Thickness(0, 0, 0, 1);
            var p1 = PluginInfoFactory.CreatePlugin("NewBidAskBoardMT");
            Widget widget1 = p1.AsWidget();
            (widget1 as ISetFields)!.SetFields(Key);
            widget1.CastGroup = WidgetGroups.InLayout;
            BidAskBoard = widget1;

            var p2 = PluginInfoFactory.CreatePlugin("KeyStatisticsMT");
            Widget widget2 = p2.AsWidget();
            widget2.CastGroup = WidgetGroups.InLayout;
            widget2.BorderThickness = new Thickness(0, 1, 0, 0);
            BriefBoard = widget2;
            DockPanel briefDockPanel = new();
            briefDockPanel.AddChild(widget1, Dock.Top);
            briefDockPanel.AddChild(widget2, Dock.Top);

            var p3 = PluginInfoFactory.CreatePlugin("TradingHistoryMT");
            Widget widget3 = p3.AsWidget();
            widget3.CastGroup = WidgetGroups.InLayout;
            widget3.BorderThickness = new Thickness(0, 1, 0, 0);
            TransactionHistoryNav = widget3;
            widget3.Loaded += AddDefaultSecurity;
            briefDockPanel.AddChild(widget3, Dock.Top);
            RightContainer.AddWidget_Animation(briefDockPanel, "Common.Brief", "明细");
            // The first tab is selected before the other tabs are added and before
            // OnSelectionChanged is subscribed, so that handler does not run for this initial
            // selection.
            RightContainer.SelectedIndex = 0;
            RightContainer.AddWidget_Animation("CapitalFlowMT", "Product.Buttom.Money", "资金");
            RightContainer.AddWidget_Animation("FinancePageMT", "Product.Buttom.Finance", "财务");
            RightContainer.AddWidget_Animation("LimitupGeneMT", "Product.Buttom.Gene", "股性");
            RightContainer.SelectionChanged += OnSelectionChanged;

            return RightContainer;
        }

        /// <summary>
        /// Creates the plugin for a tab only the first time it is selected; it reads the plugin id
        /// from the tab's Tag and assigns the page's current security. Tabs that already have
        /// content, such as the first one, are skipped.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as TabControl;
            if (tabControl != null)
            {
                var selectItem = tabControl.SelectedItem as TabItem;
                if (selectItem != null && selectItem.Content == null)
                {
                    var pluginId = selectItem.Tag as string;
                    if (pluginId != null)
                    {
                        var p = PluginInfoFactory.CreatePlugin(pluginId);
                        Widget widget = p.AsWidget();
                        widget.CastGroup = WidgetGroups.InLayout;
                        widget.IsChildWidget = true;
                        selectItem.Content = widget;
                        var m = widget as ISecuritySettable;
                        m!.Security = this.security;
                    }
                }
            }
        }

        /// <summary>
        /// Only the industry-news tab is touched. For a market other than USTM, that tab is
        /// deselected and its header reset to the plain label. For USTM, the industry name is
        /// requested, and a reply is dropped if the page has switched security during the await.
        /// </summary>
        private void UpdateHeaderText(Security value)
        {
            // 防止数据没请求回来，连续切换页面，导致最后这个页面在请求这个页面之前的数据，显示服务器错误
            if (UpdateOperation != null && UpdateOperation.Status == DispatcherOperationStatus.Pending)
            {
                // Abort only cancels an operation still waiting in the queue; once one has
                // started, the security comparison after the await is what discards its stale
                // result.
                UpdateOperation.Abort();
            }

            // Background priority lets pending layout and input work run before the header
            // refresh.
            UpdateOperation = this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(async () =>
            {
                foreach (var item in BottomContainer.Items)
                {
                    var tab = item as TabItem;
                    // Contains, rather than an exact match, also finds the tab after its header
                    // has gained a bracketed name from an earlier update.
                    if (tab!.Header.ToString().Contains("行业资讯"))
                    {
                        if (!value.Market.IsOneOf(Markets.USTM))
                        {
                            tab.IsSelected = false;
                            tab.Header = "行业资讯";
                        }
                        else
                        {
                            var result = await NewProtocol.DataCenter.RequestIndustryNameV2(new[] { value });
                            if (!value.Equals(this.security))
                            {
                                return;
                            }
                            var name = result.AsString();
                            if (string.IsNullOrEmpty(name))
                            {
                                // An empty reply resets the header and ends the loop over the
                                // tabs.
                                tab.Header = "行业资讯";
                                break;
                            }
                            // A reply with three or more comma-separated parts keeps only the
                            // second part, so "a,b,c" becomes "b"; a reply with fewer parts is
                            // used whole.
                            var tmp = name.Split(',');
                            if (tmp.Length >= 3)
                            {
                                name = tmp[1];
                            }
                            if (!string.IsNullOrEmpty(name))
                            {
                                // The name is cut to six characters, so an eight-character name
                                // shows only its first six inside the brackets.
                                if (name.Length > 6)
                                {
                                    name = name.Substring(0, 6);
                                }
                                tab.Header = "行业资讯" + "[" + name + "]";
                            }
                            else
                            {
                                tab.Header = "行业资讯";
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// A missing or bad security is ignored, leaving both the page and PreArgs unchanged.
        /// Otherwise the new security is applied and ChangePage runs. The warning controller and
        /// the header are updated only when the market and code actually changed. The bottom strip
        /// is then given a selection if it has none.
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {

            Security tmp = ((KeyboardElfResultCastArgs)e.Parameter).new_security;
            if (Security.IsNullOrBad(tmp))
            {
                return;
            }
            PreArgs = (KeyboardElfResultCastArgs)e.Parameter;

            // A copy of the old market and code is taken before this.security is replaced, so the
            // comparison below still sees the previous security.
            var preSecurity = new Security(this.security.Market, this.security.Code);
            this.security = tmp;
            ChangePage(PreArgs);

            if (!preSecurity.Equals(tmp))
            {
                Sdk.StockWarn.WarnController.Instance.Security = tmp;

                UpdateHeaderText(tmp);
            }

            if (BottomContainer.SelectedIndex < 0)
            {
                BottomContainer.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Places the tab panel in the right column's bottom cell and pushes the page's current
        /// security into the three widgets of the first tab; any widget that does not implement
        /// ISecuritySettable is skipped.
        /// </summary>
        private void SetSingleRightBar()
        {
            //右侧的右侧布局容器里面放入看盘中3个模块
            FuturesLayout RightWidge = right_layouter.ChildCell_1;
            UnEditPage.Visibility = Visibility.Visible;
            RightWidge.SetContent(UnEditPage);
            if (BidAskBoard is ISecuritySettable m)
            {
                m.Security = this.security;
            }
            if (BriefBoard is ISecuritySettable k)
            {
                k.Security = this.security;
            }
            if (TransactionHistoryNav is ISecuritySettable n)
            {
                n.Security = this.security;
            }
        }

        /// <summary>
        /// Loads the saved right-column width for this page name. A missing, blank or "bad_value"
        /// entry, or one that is not an integer, falls back to 260; for example, "320" gives 320.
        /// The result is also stored in _userHandicapWidth, so OnSizeChanged keeps re-applying it.
        /// </summary>
        private void SetSingleRightBarWidth()
        {
            var res = personal_center.instance.GetLayoutValue(page_name, "level1_right_layout_width");
            if (string.IsNullOrEmpty(res) || string.IsNullOrWhiteSpace(res) || res.Equals("bad_value"))
            {
                _userHandicapWidth = 260;
                MiddleRighLayouter.ColumnDefinitions.Last().Width = new GridLength(260, GridUnitType.Pixel);
            }
            else
            {
                int width;
                if (!int.TryParse(res, out width))
                {
                    width = 260;
                }
                _userHandicapWidth = width;
                MiddleRighLayouter.ColumnDefinitions.Last().Width = new GridLength(width, GridUnitType.Pixel);
            }

        }
    }
}

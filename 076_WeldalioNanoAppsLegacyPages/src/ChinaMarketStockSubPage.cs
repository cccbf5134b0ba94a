/*
 * Builds a stock quotation sub-page from nested FuturesLayout splits. Column 0 holds the chart
 * above a bottom tab strip of news, reports and related views. Column 1 holds a header, a
 * word-cloud widget and order-book and statistics panels, shown as a single tab view or as a
 * multi-column editPage. A web editor layer sits over the right column and slides in and out. The
 * column width is kept consistent across drags, editor open and close, and stored layout settings
 * through _handicapGuard, _isWebLayerVisible and _isResizing. The security setter pushes each new
 * stock into the tabs, the right panels and the bottom backtest browser URL; that URL is cached in
 * _pendingBottomUrl until the browser can show it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Controls;
using Weldalio.DataModel.Business;
using Weldalio.Context.Interface;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Util;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Weldalio.Sdk.StockWarn;
using static Weldalio.Sdk.Controls.BelongsWindow;
using Weldalio.ContextImpl;
using Weldalio.Widgets;
using Weldalio.DataVisualization.Interface;
using BratenorMouseInput = Weldalio.Sdk.BratenorMouseInput;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class ChinaMarketStockSubPage : QuotationSubPage, ISubPageHandlers
    {
        #region member & constructor
        /// <summary>
        /// Root grid set as the page's Child. SetupRightWebResizer also uses it as a fixed
        /// reference frame for mouse positions, because it does not move while the editor layer is
        /// resized.
        /// </summary>
        Grid _gridContaintor = new Grid();
        /// <summary>
        /// Top-level split. ChildCell_0 is the chart-plus-bottom area and ChildCell_1 is the right
        /// column. The last ColumnDefinition's Width is the right column width that most methods in
        /// this class read and write.
        /// </summary>
        private FuturesLayout middle_right_layouter;
        private FuturesLayout right_top;
        /// <summary>
        /// ChildCell_0 of middle_right_layouter, split into rows. The last RowDefinition is the
        /// bottom tab strip whose height is stored in the layout settings.
        /// </summary>
        private FuturesLayout middle_layouter;
        private TabItem StrategyTag;           // 策略回测
        private releted_page stub_relative_label = null;
        private AiSimilarityPage aiSillarity;
        // 其他页面
        private TabItem info_industry_tag;  // 行业资讯非上证A/深A
        private TabItem info_YanBao;
        private TabItem AI_similarity_tag;
        private TabItem relative_quotation_tag;
        /// <summary>
        /// Strategy ID last shown in the editor layer. The Open command uses it to close on a
        /// repeated ID, and as the fallback ID when the command carries none.
        /// </summary>
        private string _lastId = "";

        private readonly ChinaMarketCustomEditPage editPage = new ChinaMarketCustomEditPage();

        public string ComponentName { get; set; } = "个股底部资讯栏";
        private TabItem info_tag;
        private Widget info_box = null;
        private WidgetContainer unEditPage;
        private Widget WordCloud_Image = null;
        /// <summary>
        /// Header text of the bottom tab selected most recently. It supplies the "from" half of the
        /// tab-switch action log and the selected-tab entry of the plugin context.
        /// </summary>
        private string _selectTabItem = "";
        /// <summary>
        /// Set around height changes made by the code itself, so that Bottom_layouter_SizeChanged
        /// does not store them as a user-chosen height.
        /// </summary>
        bool _isResizingBottom = false;
        private Widget _chartgroup;
        private string _componentId;
        private string _pendingBottomUrl; // 添加待导航URL缓存

        /// <summary>
        /// Reset to 0 by some bottom-strip handlers when the news box is missing or the
        /// related-quotes tab becomes invisible.
        /// </summary>
        public int tab_index;
        private WidgetContainer right_container;
        private Widget bid_ask_board;
        private Widget brief_board;
        private Widget transaction_history_nav;
        private Widget capital_nav;
        private Widget finance_nav;
        private Widget gene_nav;

        /// <summary>
        /// Grid in the right cell. It stacks _internalRightLayout and _rightWebLayer in the same
        /// cell, so the editor layer draws over the panels.
        /// </summary>
        private Grid _rightContentContainer;
        private FuturesLayout _internalRightLayout;
        private CefWinformBrowser _rightWebBrowser;
        private CefWinformBrowser _bottomWebBrowser;
        private Border _rightWebLayer;
        private TranslateTransform _rightWebTransform;
        /// <summary>
        /// True from the start of ShowRightWebLayer until the start of HideRightWebLayer. Animation
        /// completion handlers check it so that a slide finishing after the state flipped does
        /// nothing.
        /// </summary>
        private bool _isWebLayerVisible;
        /// <summary>
        /// Right column width recorded while the editor is open, by a splitter drag or by an edge
        /// drag. ShowRightWebLayer opens at the larger of this value and the panel width. It is
        /// kept in memory only.
        /// </summary>
        private double _sessionEditorWidth;
        private const string _pineEditorBaseUrl = "https://strategy.example/platform/pinescriptstrategyfront/html/index.html";
        private Border _resizingOverlay;
        /// <summary>
        /// True during an editor edge drag and during the hide slide. While set, the size-changed
        /// handlers leave the column alone.
        /// </summary>
        private bool _isResizing;
        private UIElement _referenceContainer;
        private Point _startPointInRef;
        private double _startWidth;
        /// <summary>
        /// Holds the user's right column width (UserHandicapWidth) and the IsUserResizing and
        /// IsRestoring flags that the size handlers consult.
        /// </summary>
        private readonly HandicapWidthGuard _handicapGuard;
        /// <summary>
        /// Last queued header update from UpdateHeaderText. It is kept so a still-pending update
        /// can be aborted when a newer one is queued.
        /// </summary>
        private System.Windows.Threading.DispatcherOperation UpdateOperation;
        /// <summary>
        /// Last keyboard search result. It is passed to ChangePage when a new security is chosen.
        /// </summary>
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        /// <summary>
        /// Construction order matters: the root split, the inner right layout and the web layer
        /// must exist before LoadItems fills the cells, and LoadItems must run before the command
        /// handlers that touch its tabs are attached.
        /// </summary>
        public ChinaMarketStockSubPage(string Key)
        {
            this.page_name = Key;
            middle_right_layouter = MakeRootLayouter();
            middle_right_layouter.Splitter.IsEnabled = true;
            _handicapGuard = new HandicapWidthGuard(middle_right_layouter);
            // Left column takes the remaining space (star). The right column is Auto until a pixel
            // width is assigned from the layout settings or the guard.
            middle_right_layouter.DivideToChilds(Dock.Left, new GridLength(100d, GridUnitType.Star), GridLength.Auto);
            // A zero minimum lets the right column collapse completely when the panel is hidden.
            middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
            middle_layouter = middle_right_layouter.ChildCell_0;
            var right_cell = middle_right_layouter.ChildCell_1;
            
            // 创建右侧内部FuturesLayout
            _internalRightLayout = new FuturesLayout();
            
            // 创建右侧主容器 - 关键修改：添加ClipToBounds=false
            _rightContentContainer = new Grid { ClipToBounds = false };
            
            // 将内部layout添加到容器
            right_cell.SetContent(_rightContentContainer);
            // The internal layout is added before InitializeRightWebLayer adds the editor layer,
            // so the later child draws above it in the same grid cell.
            _rightContentContainer.Children.Add(_internalRightLayout);
            
            // 创建右侧WebLayer
            InitializeRightWebLayer();
            
            // 设置right_layouter为内部布局（保持原有逻辑兼容性）
            this.right_layouter = _internalRightLayout;
            
            // Chart row is star-sized. The bottom row is Auto here and gets its stored pixel
            // height a few lines below.
            middle_layouter.DivideToChilds(Dock.Top, new GridLength(100d, GridUnitType.Star), GridLength.Auto);
            middle_layouter.Splitter.IsEnabled = true;
            middle_layouter.Splitter.Visibility = Visibility.Visible;
            bottom_layouter = middle_layouter.ChildCell_1;
            this.right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100d, GridUnitType.Star));

            Child = _gridContaintor;
            _gridContaintor.Children.Add(middle_right_layouter);
            // A 400 px minimum on the chart column keeps the chart usable however wide the right
            // column is dragged.
            middle_right_layouter.ColumnDefinitions.First().MinWidth = 400;
            middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
            middle_layouter.RowDefinitions.Last().MinHeight = 150;
            middle_layouter.Splitter.IsEnabled = true;
            int height;
            // Stored bottom height, or 208 when the value is missing or not an integer. For
            // example "180" gives 180 and an empty string gives 208.
            if (!int.TryParse(personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ,"level1_bottom_layout_height"), out height))
                height = 208;
            middle_layouter.RowDefinitions.Last().Height = new GridLength(height);
            // The right column size handler is attached to right_layouter, so it sees the panels'
            // size, including size changes caused by the editor layer.
            right_layouter.SizeChanged += Middle_right_layouter_SizeChanged;
            right_layouter.IsVisibleChanged += Right_layouter_IsVisibleChanged;
            middle_layouter.ChildCell_1.SizeChanged += new SizeChangedEventHandler(Bottom_layouter_SizeChanged);
            // LoadItems relies on the row and column splits made above, and on right_layouter
            // already pointing at the inner layout.
            LoadItems();
            this.SizeChanged += OnSizeChanged;

            ConsoleCommands.OpenQuotePageRightPageCommand.command_binding.Executed += OpenQuotePageRightPageCommand_command_binding_Executed;
            ConsoleCommands.NotifyPeriodCommand.command_binding.Executed += OnPeriodChange;
            ConsoleCommands.SwitchBottomTabCommand.command_binding.Executed += new ExecutedRoutedEventHandler(SwitchBottomTabCommand_command_binding_Executed);
            // A plain assignment to a static hook, so the page constructed most recently supplies
            // the plugin context.
            Weldalio.ContextImpl.ClientContextHelper.GetPluginContext = GetPluginContext;
        }



        /// <summary>
        /// Only a Period parameter is acted on. It rebuilds the bottom backtest URL with that
        /// period instead of the chart's current one.
        /// </summary>
        private void OnPeriodChange(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (e.Parameter!=null)
            {
                if (e.Parameter is Period)
                {
                    var now_period = e.Parameter as Period;
                    UpdateBottomBrowserUrl(now_period);
                }
            }
            
        }

        #endregion  member & constructor

        #region update
        /// <summary>
        /// 打开策略编辑器-控制右侧WebLayer展开/收起
        /// </summary>
        private void OpenQuotePageRightPageCommand_command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Handles Hide and Open requests for the editor layer. Other operations and
            // non-matching parameters are ignored.
            var args = e.Parameter as OpenQuotePageRightEventArgs;
            if (args == null)
                return;

            // 处理Hide操作
            if (args.Operation == OpenQuotePageRightEventArgs.Action.Hide)
            {
                HideRightWebLayer();
                return;
            }
            if (args.Operation != OpenQuotePageRightEventArgs.Action.Open)
                return;

            // Toggle：强制刷新时，忽略“相同ID直接关闭”的优化
            if (_isWebLayerVisible && 
                !string.IsNullOrEmpty(args.UniqueId) && 
                _lastId == args.UniqueId &&
                !args.ForceRefresh)
            {
                HideRightWebLayer();
                return;
            }

            // An Open that asks for no navigation while the layer is already open acts as a close.
            if (!args.ShouldNavigate && _isWebLayerVisible)
            {
                HideRightWebLayer();
                return;
            }
            // 确定策略ID
            string strategyId = args.UniqueId;
            // With no ID in the request, the first use takes the manager's default script; later
            // uses look up the stored _lastId again through the manager.
            if (string.IsNullOrEmpty(strategyId))
            {
                if (string.IsNullOrEmpty(_lastId))
                {
                    _lastId = PineScriptManagerImpl.GetInstance().GetDefaultScript().ID;
                }
                else
                {
                    _lastId = PineScriptManagerImpl.GetInstance().GetScriptByID(_lastId).ID;
                }
                strategyId = _lastId;
            }

            // ShouldNavigate is inverted into skipNavigation, so a non-navigating open only slides
            // the layer in over whatever page it already holds.
            ShowRightWebLayer(strategyId, skipNavigation: !args.ShouldNavigate, forceRefresh: args.ForceRefresh);

            // Only an explicit ID replaces _lastId. The fallback path above has already stored its
            // resolved ID.
            if (!string.IsNullOrEmpty(args.UniqueId))
            {
                _lastId = args.UniqueId;
            }
        }

        /// <summary>
        /// Stores the bottom row height only when the change is not flagged as code-driven and the
        /// height is above 100, so small heights, such as the strip shrunk to its header, are not
        /// saved.
        /// </summary>
        private void Bottom_layouter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_isResizingBottom)
            {
                //非拖拽事件 传给后台保存
                if (e.NewSize.Height > 100)
                {
                    personal_center.instance.SetValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/level1_bottom_layout_height", ((int)e.NewSize.Height).ToString());
                }
            }
        }
        /// <summary>
        /// Caps the bottom row at the page height minus 400, never below 0; a 900 px tall page
        /// allows at most 500 px. It then lets the guard clamp or restore the right column for the
        /// new width.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0)
            {
                this.middle_layouter.RowDefinitions.Last().MaxHeight = Math.Max(e.NewSize.Height - 400, 0);
                var collapsedConfig = personal_center.instance.GetLayoutValue(page_name, "collapsed_button");
                // Normal mode means the right panels are visible and the right-button collapse
                // entry is absent from the layout settings; a null setting counts as not
                // collapsed.
                var is_normal_mode = right_layouter.Visibility == Visibility.Visible && !(collapsedConfig?.Contains("quotation_page_right_button") ?? false);
                _handicapGuard.SetMaxWidthAndTryRestore(e.NewSize.Width, _isWebLayerVisible, is_normal_mode);
            }
        }
        #endregion

        #region middle layouter
        /// <summary>
        /// The widget is kept in WordCloud_Image because the word-cloud window handlers read its
        /// Security when they fill that window.
        /// </summary>
        private Widget MakeWordCloudImageWidget()
        {
            WordCloud_Image = ModuleHost.CreateWidget(WidgetKeys.NewWordCloudImageWidget);
            WordCloud_Image.CastGroup = WidgetGroups.InLayout;
            WordCloud_Image.BorderThickness = new Thickness(0, 0, 0, 1);
            return WordCloud_Image;
        }
        #endregion middle layouter

        #region right layouter
        /// <summary>
        /// Fills the chart cell, builds the right header and word cloud, picks the single or
        /// multi-column right view from settings, and creates the bottom tab strip. It then hooks
        /// that strip's content panel once the page has loaded.
        /// </summary>
        private void LoadItems()
        {
            var middle_layouter = this.middle_right_layouter.ChildCell_0;
            middle_layouter.ChildCell_0.SetContent(MakeChargroup());
            right_top = right_layouter.ChildCell_0;
            right_layouter.Splitter.Visibility = Visibility.Collapsed;
            // Header panel on the left sized by content, word cloud taking the rest.
            // Middle_right_layouter_SizeChanged later overrides these with fixed 70/30 pixel
            // widths.
            right_top.DivideToChilds(Dock.Left, GridLength.Auto, new GridLength(100d, GridUnitType.Star));

            DockPanel right_top_panel = new DockPanel();
            right_top_panel.AddChild(MakeHeader(page_name), Dock.Top);
            Border right_top_Border_Line = new Border
            {
                Child = Makeothertags(page_name),
                BorderThickness = new Thickness(0d, 1, 0, 0),
            };
            right_top_Border_Line.SetBorderBrushKey(BrushKeys.L2);
            right_top_panel.AddChild(right_top_Border_Line, Dock.Top);
            right_top.ChildCell_0.SetContent(right_top_panel);
            right_top.ChildCell_1.SetContent(MakeWordCloudImageWidget());
            // Hovering the word cloud only sends an action record with its tag path; nothing
            // visual changes here.
            right_top.ChildCell_1.MouseEnter += delegate (object sender, MouseEventArgs e)
            {
                WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, new BratenorMouseInput {
                    Left_value = BratenorUserInput.Hover,
                    Roll_value = BratenorUserInput.Hidden,
                    Right_value = BratenorUserInput.Hidden
                }, new string[] { "个股", "盘口", "概念词云" });
               
            };
            right_top.ChildCell_1.MouseDown += Right_Layouter_part_click; // 概念词云点击事件
            right_layouter.Splitter.Visibility = Visibility.Collapsed;

            // The tab view must exist before the single/multi choice below shows it, and before
            // right_container is used for the icon a few lines down.
            unEditPage = MakeRightBottomWidget(page_name);

            if (GetIsExpandConfig())
            {
                SetMulitiRightBar();
            }
            else
            {
                SetSingleRightBar();
            }

            WeldalioIcon diy_layout_icom = new WeldalioIcon("DrawingGroup.ZiDongFenLie");
            diy_layout_icom.Margin = new Thickness(0, 0, 8, 0);
            diy_layout_icom.IconStretch = Stretch.None;
            // Switches to multi-column, applies the stored multi-column width, and stores "true"
            // so later loads and width lookups use the multi-column keys.
            diy_layout_icom.PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                SetMulitiRightBar();
                SetMulitiRightBarWidth();
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state//" + page_name + "/level1_right_bar_expand", "true", "right_layout");
                WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[]
                {
                        "个股",
                        "盘口",
                        "切换多列"
                });
            };

            right_container.AddRightControl(diy_layout_icom);

            // The multi-column page's switch event is the way back: single view, single-view
            // width, and "false" stored under the same setting.
            editPage.SwitchEvent += () =>
            {
                SetSingleRightBar();
                SetSingleRightBarWidth();
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state//" + page_name + "/level1_right_bar_expand", "false", "right_layout");
                WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[]
                {
                        "个股",
                        "盘口",
                        "切换单列"
                });
            };
            bottom_layouter = middle_layouter.ChildCell_1;
            
            BottomContainer = MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);
            

            BottomContainer.AddRightControl(btn_lgt);
            // The TabControl's content panel is a template part with no public accessor, so it is
            // fetched through the non-public GetTemplateChild. This is only possible once the
            // template has been applied, hence the Loaded event. A template without a
            // "contentPanel" Border gives null and no hook is attached.
            Loaded += (sender1, ee1) =>
            {
                var contentPanel = typeof(TabControl)
            .GetMethod("GetTemplateChild", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(BottomContainer.InnerTab, new object[] { "contentPanel" }) as Border;

                if (contentPanel != null)
                {
                    contentPanel.IsVisibleChanged += (s, e) =>
                    {
                        // Panel shown: re-enable the splitter and the 150 px minimum and restore
                        // the stored height (208 by default). Panel hidden: Auto height shrinks
                        // the row to the tab headers and the splitter is disabled.
                        if ((bool)e.NewValue == true) // Changed to visible
                        {
                            middle_layouter.RowDefinitions.Last().MinHeight = 150;
                            middle_layouter.Splitter.IsEnabled = true;

                            int height;
                            if (!int.TryParse(personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "level1_bottom_layout_height"), out height))
                            {
                                height = 208;
                            }
                            _isResizingBottom = true;
                            middle_layouter.RowDefinitions.Last().Height = new GridLength(height);
                            _isResizingBottom = false;
                        }
                        else // Changed to hidden
                        {
                            _isResizingBottom = true;
                            middle_layouter.RowDefinitions.Last().Height = GridLength.Auto;
                            middle_layouter.Splitter.IsEnabled = false;
                            middle_layouter.RowDefinitions.Last().MinHeight = 0;
                            _isResizingBottom = false;
                        }
                    };
                }
            };
        }
        /// <summary>
        /// 点击概念词云
        /// </summary>
        private void Right_Layouter_part_click(object obj, EventArgs e)
        {
            var window = BelongsWindow.Current.getWindow();
            window.Visibility = Visibility.Visible;
            set_belongs_header(true);
            window.Loaded -= set_belongs_header; window.Loaded += set_belongs_header;
            WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "盘口", "概念词云" });
        }
        /// <summary>
        /// Fills the word-cloud window with the word-cloud widget's security and the given exposed
        /// flag. The routed-event overload below leaves IsExposed at its default.
        /// </summary>
        private async void set_belongs_header(bool isexpose)
        {
            await BelongsWindow.Current.setContent(new BelongsConfiguare
            {
                IsExposed = isexpose,
                securityName = "",
                security = (WordCloud_Image as ISecuritySettable).Security
            });
        }
        private async void set_belongs_header(object sender, RoutedEventArgs e)
        {
            await BelongsWindow.Current.setContent(new BelongsConfiguare
            {
                securityName = "",
                security = (WordCloud_Image as ISecuritySettable).Security
            });
        }
        /// <summary>
        /// The getters here and in the three overrides below return None whatever was assigned.
        /// Setters still store into the base, but reading through this page never sees that value.
        /// </summary>
        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get
            {
                return TrendMenuItemsTypes.None;
            }
            set
            {
                base.TrendMenuItemsTypes = value;
            }
        }
        public override TrendMenuToolTypes TrendMenuToolTypes
        {
            get
            {
                return TrendMenuToolTypes.None;
            }
            set
            {
                base.TrendMenuToolTypes = value;
            }
        }
        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get
            {
                return CandleMenuItemsTypes.None;
            }
            set
            {
                base.CandleMenuItemsTypes = value;
            }
        }
        public override CandleMenuToolTypes CandleMenuToolTypes
        {
            get
            {
                return CandleMenuToolTypes.None;
            }
            set
            {
                base.CandleMenuToolTypes = value;
            }
        }
        /// <summary>
        /// Indicators for this page name are loaded before the chart container is built. The candle
        /// set is also stored in a shared dictionary keyed by page name, replacing any earlier
        /// entry for that name.
        /// </summary>
        private Widget MakeChargroup()
        {

            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            system_variable_instance.instance.DicPageNameToIndicator[page_name] = this.CandleIndicator;

            var widget = MakeChartContainer();
            _chartgroup = widget;
            return widget;
        }
        /// <summary>
        /// Returns null while the page is not visible. Otherwise it snapshots the component ID, the
        /// visible bottom tabs, collapsed status and the selected tab. Research report data is
        /// added only when the strip is expanded, that tab is selected and its content implements
        /// IClawContext.
        /// </summary>
        private Dictionary<string, object> GetPluginContext()
        {
            if (!IsVisible)
            {
                return null;
            }
            var plugin_context = new Dictionary<string, object>()
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = $"资讯栏",
            };
            var tab = new List<string>();
            if (info_tag?.IsVisible == true) tab.Add($"资讯");
            if (info_YanBao?.IsVisible == true) tab.Add($"研报");
            // The industry tab is reported by its Name, which stays fixed, not by its Header,
            // which UpdateHeaderText rewrites with the industry name.
            if (info_industry_tag?.IsVisible == true) tab.Add($"{info_industry_tag.Name}");
            if (relative_quotation_tag?.IsVisible == true) tab.Add($"关联报价");
            if (AI_similarity_tag?.IsVisible == true) tab.Add($"相似个股");
            if (StrategyTag?.IsVisible == true) tab.Add($"策略回测");
            plugin_context["Tab"] = tab;

            var isHide = true;
            if (BottomContainer.IsCollapsed)
            {
                plugin_context["status"] = $"已折叠";
            }
            else
            {
                plugin_context["status"] = $"已展开";
                isHide = false;
            }
            plugin_context["当前选中Tab"] = _selectTabItem;

            if (!isHide)
            {
                if (info_YanBao.IsSelected && info_YanBao.Content is IClawContext widget)
                {
                    plugin_context["SelectTabItemData"] = widget.GetPluginContext();
                }
            }

            return plugin_context;
        }
        /// <summary>
        /// Created lazily on first read and kept for the life of the page, so every plugin context
        /// and action log from one page carries the same GUID.
        /// </summary>
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        /// <summary>
        /// Only the news tab gets its content now. The report, industry, related-quotes and AI tabs
        /// create theirs on first PreviewMouseDown, using the security current at that moment.
        /// </summary>
        private WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer
            {
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0),
                UseDefaultShowHeight = false
            };
            AddCollapseBottomBehavor(appendix_tab);

            info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            info_tag = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            info_tag.Content = info_box;
            info_tag.Name = "资讯";
            appendix_tab.Items.Add(info_tag);


            // The report tab is created and wired even when the config check below leaves it out
            // of the strip, so later code that touches info_YanBao never meets null; a tab outside
            // the strip reports IsVisible false.
            info_YanBao = TabItemHelp.MakeTemp("Product.YanBao", null, appendix_tab);
            info_YanBao.Name = "研报";
            // 渠道包独立版需求不需要研报栏
            if (Helpers.GetSpecialConfig(Functions.ModeDu, true))
            {
                appendix_tab.Items.Add(info_YanBao);
            }


            info_industry_tag = TabItemHelp.MakeTemp("Product.InfoIndustry", null, appendix_tab);
            info_industry_tag.Name = "行业资讯";
            appendix_tab.Items.Add(info_industry_tag);

            relative_quotation_tag = TabItemHelp.MakeTemp("Product.RelativeQuotation", null, appendix_tab);
            relative_quotation_tag.Name = "关联报价";
            relative_quotation_tag.IsTabStop = false;
            appendix_tab.Items.Add(relative_quotation_tag);

            AI_similarity_tag = TabItemHelp.MakeTemp("Product.AISimilarity", null, appendix_tab);
            Label AI_similarity_Header = new Label();
            AI_similarity_tag.Header = AI_similarity_Header;
            AI_similarity_Header.SetResourceReference(ContentControl.ContentProperty, "Product.AISimilarity");
            AI_similarity_Header.SetResourceReference(ToolTipProperty, "Product.AISimilarity.ToolTip");
            AI_similarity_tag.Name = "相似个股";
            appendix_tab.AddItem(AI_similarity_tag);

            StrategyTag = TabItemHelp.MakeTemp("Product.StrategyBacktesting", null, appendix_tab);
            StrategyTag.Name = "策略回测";
            // The backtest tab shows only for the listed markets. The same list is checked again
            // on Loaded and in the security setter.
            StrategyTag.Visibility = _security.Market.IsOneOf(
                Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShanghaiCDR, 
                Markets.ShenzhenCDR, Markets.StockOff, Markets.QuitArrange, Markets.ShenzhenStockA, 
                Markets.ShenzhenStockB, Markets.USHT) ? Visibility.Visible : Visibility.Collapsed;
            appendix_tab.AddItem(StrategyTag);

            // Before the backtest tab opens, the current script's source is written into the cache
            // folder under its ID. An existing file is left as it is, so only the first write for
            // that ID happens here.
            StrategyTag.PreviewMouseDown += (sender,e) =>
            {

                var strategy = PineScriptManagerImpl.GetInstance().GetCurrentPineScript();
                string filePath = Constants.CoreServerCachePath + "\\Scheme\\Platform\\" + strategy.ID;
                if (!System.IO.File.Exists(filePath))
                {
                    System.IO.File.WriteAllText(filePath, strategy.ScriptSourceCode);
                }

            };

            // Subscribes to a static strategy-changed event so the bottom backtest URL follows the
            // selected strategy.
            CurrentStrategyContext.StrategyIdChanged +=  CurrentStrategyContext_StrategyIdChanged;
            info_tag.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                set_tag_height(appendix_tab);
            };
            // Report content is built once, on first press. Later security changes reach it only
            // through code that sets its Security elsewhere.
            info_YanBao.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (info_YanBao.Content == null)
                {
                    var widget_info_YanBao = ModuleHost.CreateWidget(WidgetKeys.ResearchReport);
                    widget_info_YanBao.CastGroup = WidgetGroups.InLayout;
                    widget_info_YanBao.IsChildWidget = true;
                    var setable_info_YanBao = widget_info_YanBao as ISecuritySettable;
                    setable_info_YanBao.Security = security;
                    info_YanBao.Content = widget_info_YanBao;
                }
                set_tag_height(appendix_tab);
            };
            // Industry news reuses the news-box widget, switched to industry mode through
            // IInfoTypeSettable before the security is set.
            info_industry_tag.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (info_industry_tag.Content == null)
                {
                    var widget_info_industry_tag = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
                    widget_info_industry_tag.CastGroup = WidgetGroups.InLayout;
                    widget_info_industry_tag.IsChildWidget = true;
                    var setableInfoTag = widget_info_industry_tag as ISecuritySettable;
                    var infoTagContent = widget_info_industry_tag as IInfoTypeSettable;
                    infoTagContent.IsIndustryNewsBox = true;
                    setableInfoTag.Security = security;
                    info_industry_tag.Content = widget_info_industry_tag;
                }
                set_tag_height(appendix_tab);
            };
            relative_quotation_tag.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                // 关联报价栏
                if (relative_quotation_tag.Content == null)
                {
                    stub_relative_label = new releted_page();
                    (stub_relative_label.stock_list as IFunctionSettable).weldalio_func = weldalio_function.relate_quote;
                    (stub_relative_label.block_list as IFunctionSettable).weldalio_func = weldalio_function.relate_quote;
                    stub_relative_label.security = security;
                    relative_quotation_tag.Content = stub_relative_label;
                }
                set_tag_height(appendix_tab);
            };
            info_YanBao.MouseDown += (object s, MouseButtonEventArgs e) =>
            {
                set_tag_height(appendix_tab);
            };
            appendix_tab.SelectionChanged += OnAppendixTtabSSelectionChanged;
            // When the report, industry and related-quotes tabs are all collapsed, a click on the
            // strip focuses the news tab and forces it and its content visible, so the strip never
            // shows an empty body.
            appendix_tab.MouseLeftButtonDown += (object s, MouseButtonEventArgs e) =>
            {
                if (info_YanBao.Visibility == Visibility.Collapsed && info_industry_tag.Visibility == Visibility.Collapsed && relative_quotation_tag.Visibility == Visibility.Collapsed)
                {
                    info_tag.Focus();
                    info_tag.Visibility = Visibility.Visible;
                    ((info_tag.Content as Widget)).Visibility = Visibility.Visible;
                }
            };

            // On load, the backtest tab is re-evaluated for the current market. Markets that hide
            // the partial tabs are forced to index 0, and a selected tab that is not visible is
            // replaced by the first visible tab.
            appendix_tab.Loaded += (object sender, RoutedEventArgs e) =>
            {
                if (info_box != null)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                {
                    this.tab_index = 0;
                }
                StrategyTag.Visibility = _security.Market.IsOneOf(
                    Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShanghaiCDR, 
                    Markets.ShenzhenCDR, Markets.StockOff, Markets.QuitArrange, Markets.ShenzhenStockA, 
                    Markets.ShenzhenStockB, Markets.USHT) ? Visibility.Visible : Visibility.Collapsed;
                if (security.Market.IsHideBottomPartialTag() && BottomContainer.SelectedIndex != 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
                var selected_item = BottomContainer.SelectedItem as TabItem;
                if (selected_item != null && !selected_item.IsVisible)
                {
                    var first_visible = BottomContainer.Items.Cast<TabItem>().FirstOrDefault(item => item.IsVisible);
                    if (first_visible != null)
                    {
                        first_visible.IsSelected = true;
                    }
                }
            };
            // Once the strip is shorter than 30 px, its news box and related-quotes lists are
            // collapsed. They are made visible again by the tab selection handler.
            appendix_tab.SizeChanged += delegate (object sender2, SizeChangedEventArgs e2)
            {
                if (appendix_tab.Height < 30 && e2.HeightChanged)
                {
                    info_box.Visibility = Visibility.Collapsed;
                    if (stub_relative_label != null)
                    {
                        stub_relative_label.block_list.Visibility = Visibility.Collapsed;
                        stub_relative_label.stock_list.Visibility = Visibility.Collapsed;
                    }
                }
            };
            // Showing the related-quotes tab also shows its page if it has been created. Hiding
            // the tab resets tab_index to 0.
            relative_quotation_tag.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if ((bool)e.NewValue == true)
                {
                    if (stub_relative_label != null)
                    {
                        stub_relative_label.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    this.tab_index = 0;
                }
            };

            // AI类股
            AI_similarity_tag.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                // 关联AI类股
                if (aiSillarity == null)
                {
                    aiSillarity = new AiSimilarityPage();
                    aiSillarity.Set_Security(security);
                    AI_similarity_tag.Content = aiSillarity;
                }
                set_tag_height(appendix_tab);
            };

            return appendix_tab;
        }

        /// <summary>
        /// When the bottom browser becomes visible, a URL cached while it was hidden is used and
        /// then cleared; without one, the URL is rebuilt from the current state.
        /// </summary>
        private void BottomWebBrowser_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && _bottomWebBrowser.IsVisible)
            {
                // 有缓存的URL时进行导航
                if (!string.IsNullOrEmpty(_pendingBottomUrl))
                {
                    _bottomWebBrowser.Url = _pendingBottomUrl;
                    _pendingBottomUrl = null;
                }
                else
                {
                    UpdateBottomBrowserUrl();
                }
            }
        }

        /// <summary>
        /// The scriptId in the URL comes from CurrentStrategyContext.CurrentStrategyId. The URL is
        /// navigated when the browser is visible and cached otherwise; here the navigate branch
        /// leaves an old cached URL in place.
        /// </summary>
        private void CurrentStrategyContext_StrategyIdChanged(string Id)
        {
            if (this._bottomWebBrowser != null && _bottomWebBrowser.IsVisible)
            {
                _bottomWebBrowser.Url = $"https://strategy.example/platform/pinescriptstrategyfront/html/chartbacktest.html" +
                $"#market={this.security.Market.OldIdOrNewMarket}&code={this.security.Code}&scriptId={CurrentStrategyContext.CurrentStrategyId}" +
                    $"&period={GetCurrentPeriod().GetRealId()}";
            }
            else
            {
                _pendingBottomUrl = $"https://strategy.example/platform/pinescriptstrategyfront/html/chartbacktest.html" +
                    $"#market={this.security.Market.OldIdOrNewMarket}&code={this.security.Code}&scriptId={CurrentStrategyContext.CurrentStrategyId}" +
                    $"&period={GetCurrentPeriod().GetRealId()}";
            }
        }



        /// <summary>
        /// Null is ignored. A changed security updates the backtest tab and the partial bottom tabs
        /// for its market, reloads the brief board when CDR status flips, updates editPage and the
        /// base, and rebuilds the bottom URL.
        /// </summary>
        public override Security security

        {
            get
            {
                return _security;
            }
            set
            {
                if (value != null)
                {
                    if (base.security!=value)
                    {
                        StrategyTag.Visibility = value.Market.IsOneOf(
                            Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShanghaiCDR, 
                            Markets.ShenzhenCDR, Markets.StockOff, Markets.QuitArrange, Markets.ShenzhenStockA, 
                            Markets.ShenzhenStockB, Markets.USHT) ? Visibility.Visible : Visibility.Collapsed;

                        // 更改资讯栏目
                        if (value.Market.IsHideBottomPartialTag())
                        {
                            info_YanBao.Visibility = Visibility.Collapsed;
                            info_industry_tag.Visibility = Visibility.Collapsed;
                            relative_quotation_tag.Visibility = Visibility.Collapsed;
                            AI_similarity_tag.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            info_YanBao.Visibility = Visibility.Visible;
                            info_industry_tag.Visibility = Visibility.Visible;
                            relative_quotation_tag.Visibility = Visibility.Visible;
                            AI_similarity_tag.Visibility = Visibility.Visible;
                        }
                    }
                    // Reload happens only on a CDR status change in either direction, so moving
                    // from one CDR to another, or between two non-CDR stocks, does not reload the
                    // brief board.
                    if (SecurityToBlock.instance.IsCdrSecurity(value) && !(SecurityToBlock.instance.IsCdrSecurity(_security)))
                    {
                        (this.brief_board as i_reload_settable).Reload(value);
                    }
                    else if (!(SecurityToBlock.instance.IsCdrSecurity(value)) && SecurityToBlock.instance.IsCdrSecurity(_security))
                    {
                        (this.brief_board as i_reload_settable).Reload(value);
                    }
                    
                    editPage.Security = value;

                    // The base security is set after the CDR comparison, because that comparison
                    // reads the old _security.
                    base.security = value;
                    UpdateBottomBrowserUrl();
                }
            }
        }
        
        /// <summary>
        /// Builds the backtest URL with market, code, current strategy and period after the '#'. A
        /// passed Period supplies its GetRealId; otherwise the chart's current period is used. A
        /// hidden or missing browser gets the URL cached for BottomWebBrowser_IsVisibleChanged.
        /// </summary>
        private void UpdateBottomBrowserUrl(Period period = null)
        {
            var url = $"https://strategy.example/platform/pinescriptstrategyfront/html/chartbacktest.html" +
                $"#market={this.security.Market.OldIdOrNewMarket}&code={this.security.Code}&scriptId={CurrentStrategyContext.CurrentStrategyId}" +
                 $"&period={period?.GetRealId() ?? GetCurrentPeriod().GetRealId()}";
            if (this._bottomWebBrowser != null && _bottomWebBrowser.IsVisible)
            {
                _bottomWebBrowser.Url = url;
                _pendingBottomUrl = null; // 清除缓存
            }
            else
            {
                _pendingBottomUrl = url; // 缓存等待WebBrowser可见时导航
            }
        }

        /// <summary>
        /// Records the tab switch, then makes only the selected tab's lazily built content visible:
        /// the news box, the related-quotes lists or the AI page. The other contents are collapsed.
        /// </summary>
        private void OnAppendixTtabSSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //埋点
            string strPointLog = "";
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var tabItem = e.AddedItems[0] as TabItem;
                if (tabItem != null)
                {
                    // The first selection has no "from" tab, so no switch text is built; an empty
                    // string is still pushed as the user action.
                    if (!string.IsNullOrEmpty(_selectTabItem))
                    {
                        strPointLog = string.Format("底部资讯栏切换 {0} -> {1}",
                        _selectTabItem, tabItem.Header);
                    }
                    _selectTabItem = tabItem.Header.ToString();
                }
            }
            WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>()
                .OnUserActionPush(string.IsNullOrEmpty(strPointLog) ? strPointLog : ComponentId + ": "+strPointLog, this);

            if (info_box != null && info_tag != null)
            {
                info_box.Visibility = info_tag.IsSelected ? Visibility.Visible : Visibility.Collapsed;
            }


            if (relative_quotation_tag != null && relative_quotation_tag.IsSelected == true)
            {
                if (stub_relative_label != null)
                {
                    stub_relative_label.block_list.Visibility = Visibility.Visible;
                    stub_relative_label.stock_list.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (stub_relative_label != null)
                {
                    stub_relative_label.block_list.Visibility = Visibility.Collapsed;
                    stub_relative_label.stock_list.Visibility = Visibility.Collapsed;
                }
            }

            // AI类股
            if (AI_similarity_tag != null && AI_similarity_tag.IsSelected)
            {
                if (aiSillarity != null)
                {
                    aiSillarity.Visibility = Visibility.Visible;
                    aiSillarity.stock_list.Visibility = Visibility.Visible;
                    aiSillarity.block_list.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (aiSillarity != null)
                {
                    aiSillarity.Visibility = Visibility.Collapsed;
                    aiSillarity.stock_list.Visibility = Visibility.Collapsed;
                    aiSillarity.block_list.Visibility = Visibility.Collapsed;
                }
            } 

            // Any exception while sending the tab action record is caught and ignored, so tab
            // switching completes regardless.
            try
            {
                var select_item = (sender as TabControl).SelectedItem as TabItem;

                if (select_item?.Header != null)
                {
                    SendActionNew(select_item, e.Source);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Attached to right_layouter's SizeChanged. It does nothing while the guard restores a
        /// width, or while the editor is being resized or sliding out. It collapses the column when
        /// both the panels and the editor are hidden, otherwise splits the header row, and stores
        /// widths from user drags.
        /// </summary>
        private void Middle_right_layouter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_handicapGuard.IsRestoring)
                return;
            if (_isResizing && _isWebLayerVisible)
                return;

            if (!right_layouter.IsVisible && !_isWebLayerVisible)
            {
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0);
                middle_right_layouter.Splitter.IsEnabled = false;
                return;
            }

            if (!_isWebLayerVisible)
            {
                var right_top_columns = right_layouter.ChildCell_0.ColumnDefinitions;
                // At 400 px or wider the header row splits 70/30, so 500 px gives 350 for the
                // header and 150 for the word cloud. Below 400 the header takes everything, so 300
                // px gives 300 and 0.
                if (e.NewSize.Width >= 400)
                {
                    right_top_columns.First().Width = new GridLength(e.NewSize.Width * 0.7);
                    right_top_columns.Last().Width = new GridLength(e.NewSize.Width * 0.3);
                }
                else
                {
                    right_top_columns.First().Width = new GridLength(e.NewSize.Width);
                    right_top_columns.Last().Width = new GridLength(0);
                }
            }

            // Only splitter drags are stored. With the editor open, the width is kept for this
            // session only; otherwise it goes to the multi-column or single-column width setting,
            // matching the current mode.
            if (_handicapGuard.IsUserResizing)
            {
                _handicapGuard.HandleUserResize(e.NewSize.Width);
                if (_isWebLayerVisible)
                {
                    _sessionEditorWidth = e.NewSize.Width;
                }
                else
                {
                    string SetKey = GetIsExpandConfig() ? "right_layout_diy_width" : "right_layout_width";
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/level1_" + SetKey, ((int)e.NewSize.Width).ToString(), "right_layout");
                }
            }
            middle_right_layouter.Splitter.IsEnabled = true;
        }

        /// <summary>
        /// Becoming visible restores the 250 px minimum and a width: none when the right-button
        /// collapse setting is present; otherwise the guard's width, then the multi-column setting,
        /// then the single-column setting.
        /// </summary>
        private void Right_layouter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                editPage.SetVisiblity(true);
                middle_right_layouter.ColumnDefinitions.Last().MinWidth = 250;
                if (personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_right_button"))
                {
                    middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0);
                    return;
                }
                middle_right_layouter.Splitter.IsEnabled = true;
                if (_handicapGuard.UserHandicapWidth > 0)
                {
                    middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(_handicapGuard.UserHandicapWidth);
                }
                else if (GetIsExpandConfig())
                {
                    SetMulitiRightBarWidth();
                }
                else
                {
                    SetSingleRightBarWidth();
                }
                return;
            }

            // ShowRightWebLayer hides the panels under an open editor, which also lands here.
            // Returning keeps the column width so the editor still has its space.
            if (_isWebLayerVisible)
                return;

            editPage.SetVisiblity(false);
            middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
            middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0);
            middle_right_layouter.Splitter.IsEnabled = false;
        }

        public ISecurityCastable default_castor { get; set; }
        #endregion

        #region right tab

        /// <summary>
        /// The first tab stacks the order book, summary and trade history widgets in one panel. The
        /// capital, finance and gene tabs are added empty; OnSelectionChanged builds their content
        /// from each tab's Tag string the first time it is selected.
        /// </summary>
        private WidgetContainer MakeRightBottomWidget(string Key)
        {
            right_container = new WidgetContainer
            {
                TabStripPlacement = Dock.Top,
                TabItemMinWidth = 50,
                HeaderDefualtVisibility = Visibility.Visible
            };
            right_container.InnerTab.BorderThickness = new Thickness(0, 0, 0, 1);

            var plugin_bibinfo = PluginInfoFactory.CreatePlugin("NewBidAskBoardMT");
            bid_ask_board = plugin_bibinfo.AsWidget();
            (bid_ask_board as ISetFields).SetFields(Key);
            bid_ask_board.CastGroup = WidgetGroups.InLayout;
            #region 摘要
            var plugin_briefinfo = PluginInfoFactory.CreatePlugin("KeyStatisticsMT");
            brief_board = plugin_briefinfo.AsWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;
            brief_board.BorderThickness = new Thickness(0, 1, 0, 0);
            #endregion 摘要

            #region sub笼子区
            var plugin_translist = PluginInfoFactory.CreatePlugin("TradingHistoryMT");
            transaction_history_nav = plugin_translist.AsWidget();
            transaction_history_nav.CastGroup = WidgetGroups.InLayout;
            transaction_history_nav.BorderThickness = new Thickness(0, 1, 0, 0);
            transaction_history_nav.Loaded += AddDefaultSecurity;
            #endregion
            var panel = new DockPanel();
            panel.AddChild(bid_ask_board, Dock.Top);
            panel.AddChild(brief_board, Dock.Top);
            panel.AddChild(transaction_history_nav, Dock.Top);
            right_container.AddWidget_Animation(panel, "Common.Brief", "明细", null);


            // The first tab is selected before the other tabs are added and before
            // OnSelectionChanged is attached, so startup builds no lazy content.
            right_container.SelectedIndex = 0;
            right_container.AddWidget_Animation("CapitalFlowMT", "Product.Buttom.Money", "资金");
            right_container.AddWidget_Animation("FinancePageMT", "Product.Buttom.Finance", "财务");
            right_container.AddWidget_Animation("LimitupGeneMT", "Product.Buttom.Gene", "股性");
            right_container.SelectionChanged += OnSelectionChanged;


            return right_container;
        }
        /// <summary>
        /// Content is built only when the selected tab is still empty and its Tag is a string. The
        /// widget is created from that string as a plugin key, given the current security, and kept
        /// afterwards.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 获取TabControl
            TabControl tabControl = sender as TabControl;
            if (tabControl != null)
            {
                // 获取当前选中的TabItem
                TabItem selectedTab = tabControl.SelectedItem as TabItem;

                if (selectedTab != null && selectedTab.Content == null)
                {
                    // 获取Tag属性中的值
                    string tagValue = selectedTab.Tag as string;
                    if (tagValue != null)
                    {
                        Widget tabwidget = PluginInfoFactory.CreatePlugin(tagValue).AsWidget();
                        tabwidget.CastGroup = WidgetGroups.InLayout;
                        tabwidget.IsChildWidget = true;
                        selectedTab.Content = tabwidget;
                        (tabwidget as ISecuritySettable).Security = security;
                    }
                }
            }
        }



        /// <summary>
        /// Queues one background header update for the industry tab and aborts a previous update
        /// that has not started. For Shanghai A, Shenzhen A and ShanghaiRisk securities, the
        /// industry name is requested and shown in brackets; other markets get the plain header and
        /// the tab is deselected.
        /// </summary>
        private void UpdateHeaderText(Security value)
        {
            if (UpdateOperation != null
                && UpdateOperation.Status == System.Windows.Threading.DispatcherOperationStatus.Pending)
                UpdateOperation.Abort();

            UpdateOperation = Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(async () =>
                {
                    foreach

                        (var item in this.BottomContainer.Items)
                    {
                        TabItem tab = item as TabItem;
                        if (tab.Header.ToString().Contains("行业资讯"))
                        {
                            // 判断是否是上证A
                            var isShShA = value.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk);
                            // 获取行业
                            if (isShShA)
                            {
                                var ret = await NewProtocol.DataCenter.RequestIndustryNameV2(new[] { value }, "");
                                // Abort cannot stop an update that is already awaiting the
                                // request, so a reply for a security no longer shown is dropped
                                // here.
                                if (!value.Equals(this.security))
                                    return;
                                var industryStr = ret.AsString();
                                if (string.IsNullOrEmpty(industryStr))
                                {
                                    tab.Header = "行业资讯";
                                    break;
                                }
                                // A reply with at least three comma-separated parts uses the
                                // second part, cut to 6 characters. For example "a,bcdefghi,c"
                                // gives "bcdefg" and the header becomes the plain label plus
                                // "[bcdefg]".
                                string[] arr = industryStr.Split(',');

                                if (arr.Length >= 3)
                                {
                                    industryStr = arr[1];
                                }
                                if (!string.IsNullOrEmpty(industryStr))
                                {
                                    if (industryStr.Length > 6)
                                        industryStr = industryStr.Substring(0, 6);
                                    tab.Header = "行业资讯[" + industryStr + "]";
                                    continue;
                                }
                            }
                            else
                            {
                                tab.IsSelected = false;
                            }
                            tab.Header = "行业资讯";

                        }
                    }
                }));
        }
        #endregion

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (e.Parameter as KeyboardElfResultCastArgs).new_security as Security;
            if (Security.IsNullOrBad(item))
            {
                return;
            }
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            var lastSecurity = new Security(security.Market, security.Code);
            this.security = item;
            ChangePage(pre_args);
            if (!lastSecurity.Equals(item))
            {
                WarnController.Instance.Security = item;
                UpdateHeaderText(item);
            }

            // After the change the bottom selection may point at a tab that is now collapsed. The
            // first visible tab is selected instead, or index 0 when none is visible.
            if (BottomContainer.SelectedIndex < 0 || (BottomContainer.SelectedItem as TabItem).Visibility != Visibility.Visible)
            {
                foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(delegate (TabItem nextitem)
                {
                    return nextitem.IsVisible;
                }))
                {
                    if (nextitem != null)
                    {
                        nextitem.IsSelected = true;
                        break;
                    }
                }

                if (BottomContainer.SelectedIndex < 0)
                    BottomContainer.SelectedIndex = 0;
            }

            // A strip collapsed to 26 px with no content visible gets its selection cleared, so it
            // stays collapsed.
            if (!this.BottomContainer.IsTagContentVisible() && this.BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }

        }

        /// <summary>
        /// A missing or non-boolean setting leaves result false, so the single-column view is the
        /// default.
        /// </summary>
        private bool GetIsExpandConfig()
        {
            string value = personal_center.instance.GetLayoutValue(page_name, "level1_right_bar_expand");
            bool result = false;
            bool.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// 显示多列形态
        /// </summary>
        private void SetMulitiRightBar()
        {
            var right_bottom_layout = right_layouter.ChildCell_1;
            unEditPage.Visibility = Visibility.Collapsed;
            editPage.Visibility = Visibility.Visible;
            right_bottom_layout.SetContent(editPage);

        }

        /// <summary>
        /// An empty, whitespace or "bad_value" setting gives 500 px; otherwise the parsed value is
        /// used. The guard's width is set too, so later restores use the same number.
        /// </summary>
        private void SetMulitiRightBarWidth()
        {
            var value = personal_center.instance.GetLayoutValue(page_name, "level1_right_layout_diy_width");
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value) || value.Equals("bad_value"))
            {
                _handicapGuard.UserHandicapWidth = 500;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(500);
            }
            else
            {
                var width = -1;
                int.TryParse(value, out width);
                width = width == -1 ? 500 : width;
                _handicapGuard.UserHandicapWidth = width;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(width);
            }

        }
        /// <summary>
        /// 显示单列形态
        /// </summary>
        private void SetSingleRightBar()
        {
            var right_bottom_layout = right_layouter.ChildCell_1;
            editPage.Visibility = Visibility.Collapsed;
            unEditPage.Visibility = Visibility.Visible;
            right_bottom_layout.SetContent(unEditPage);
            if (bid_ask_board is ISecuritySettable context1)
            {
                context1.Security = security;
            }
            if (brief_board is ISecuritySettable context2)
            {
                context2.Security = security;
            }
            if (transaction_history_nav is ISecuritySettable context3)
            {
                context3.Security = security;
            }
            if (capital_nav is ISecuritySettable context4)
            {
                context4.Security = security;
            }
            if (finance_nav is ISecuritySettable context5)
            {
                context5.Security = security;
            }
            if (gene_nav is ISecuritySettable context6)
            {
                context6.Security = security;
            }
        }

        /// <summary>
        /// Same rules as the multi-column width, with a 260 px default and the single-column
        /// setting key.
        /// </summary>
        private void SetSingleRightBarWidth()
        {
            var value = personal_center.instance.GetLayoutValue(page_name, "level1_right_layout_width");
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value) || value.Equals("bad_value"))
            {
                _handicapGuard.UserHandicapWidth = 260;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(260);
            }
            else
            {
                var width = -1;
                int.TryParse(value, out width);
                width = width == -1 ? 260 : width;
                _handicapGuard.UserHandicapWidth = width;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(width);
            }
        }
        /// <summary>
        /// The right editor layer (the Pine Script editor's browser under the resizing overlay), laid over the right
        /// column and slid in and out by ShowRightWebLayer/HideRightWebLayer through its transform; hidden until opened.
        /// </summary>
        private void InitializeRightWebLayer()
        {
            _rightWebBrowser = new CefWinformBrowser { Visibility = Visibility.Collapsed };
            // The overlay must exist before the grid below is composed, because the grid takes
            // _resizingOverlay as a child.
            InitializeResizingOverlay();
            _rightWebTransform = new TranslateTransform();
            // Right alignment plus an X offset equal to the layer width places the layer just past
            // the right edge, which is where the slide-in starts.
            _rightWebLayer = new Border
            {
                Child = new Grid { Children = { _rightWebBrowser, _resizingOverlay } },
                RenderTransform = _rightWebTransform,
                HorizontalAlignment = HorizontalAlignment.Right,
                Visibility = Visibility.Collapsed,
            };
            _rightContentContainer.Children.Add(_rightWebLayer);
            SetupSplitterOverlayEvents();
        }

        /// <summary>
        /// The strategy tools ask for the bottom strategy backtest tab: it is selected where this security shows it.
        /// </summary>
        private void SwitchBottomTabCommand_command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (StrategyTag?.Visibility == Visibility.Visible)
            {
                StrategyTag.IsSelected = true;
            }
        }

        #region 拖拽事件 
        /// <summary>
        /// Splitter drags mark the guard as user-resizing. With the editor open, the browser is
        /// hidden behind the spinner overlay during the drag and shown again on release or lost
        /// capture.
        /// </summary>
        private void SetupSplitterOverlayEvents()
        {
            if (middle_right_layouter?.Splitter == null) return;

            var splitter = middle_right_layouter.Splitter as UIElement;

            splitter.PreviewMouseLeftButtonDown += (s, e) => {
                _handicapGuard.IsUserResizing = true;
                if (!_isWebLayerVisible) return;
                if (_resizingOverlay != null) _resizingOverlay.Visibility = Visibility.Visible;
                if (_rightWebBrowser != null) _rightWebBrowser.Visibility = Visibility.Collapsed;
            };

            splitter.PreviewMouseLeftButtonUp += (s, e) => {
                _handicapGuard.IsUserResizing = false;
                if (_resizingOverlay != null) _resizingOverlay.Visibility = Visibility.Collapsed;
                if (_rightWebBrowser != null && _isWebLayerVisible) _rightWebBrowser.Visibility = Visibility.Visible;
            };
            
            // 拖拽渲染在Middle_right_layouter_SizeChanged中统一调度
            splitter.LostMouseCapture += (s, e) => {
                _handicapGuard.IsUserResizing = false;
                // Lost capture clears the guard flag, but restores the overlay and browser only
                // when the edge-drag flag was set, so splitter-only drags end in the mouse-up
                // handler.
                if (!_isResizing) return;
                _isResizing = false;

                if (_resizingOverlay != null) _resizingOverlay.Visibility = Visibility.Collapsed;
                if (_rightWebBrowser != null && _isWebLayerVisible) _rightWebBrowser.Visibility = Visibility.Visible;
            };
        }

        /// <summary>
        /// 初始化细节拉动的resizingOverlay
        /// </summary>
        private void InitializeResizingOverlay()
        {
            var containerSize = 80d; // loading容器大小
            var spreadRadius = 25d; // 散点半径
            var particleSize = 8d; // 散点大小
            var particleCount = 8; // 散点数量
            var canvas = new Canvas
            {
                Width = containerSize,
                Height = containerSize,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            for (int i = 0; i < particleCount; i++)
            {
                // 计算散点位置（八方向均匀分布）
                var angle = i * Math.PI * 45 / 180; // 8方向：0°,45°,...,315°
                // Alpha steps down by 25 per dot, from 255 for the first to 80 for the eighth (255
                // − 7 × 25), which gives the ring its fading tail.
                var alpha = (byte)(255 - i * 25); // alpha值

                var particle = new Ellipse
                {
                    Width = particleSize,
                    Height = particleSize,
                    Fill = new SolidColorBrush(Color.FromArgb(alpha, 255, 255, 255)), // 白色散点
                    RenderTransformOrigin = new Point(0.5, 0.5)
                };

                // 设置散点位置
                var x = containerSize / 2 + spreadRadius * Math.Cos(angle) - particleSize / 2;
                // For dot 0 (angle 0) this gives x = 40 + 25 − 4 = 61 and y = 40 − 4 = 36;
                // subtracting half the dot size centres each dot on its point of the circle.
                var y = containerSize / 2 + spreadRadius * Math.Sin(angle) - particleSize / 2;

                Canvas.SetLeft(particle, x);
                Canvas.SetTop(particle, y);

                canvas.Children.Add(particle);
            }

            // 整体旋转动画
            var rotateTransform = new RotateTransform
            {
                CenterX = 40,
                CenterY = 40
            };
            canvas.RenderTransform = rotateTransform;

            var rotateAnimation = new DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = TimeSpan.FromSeconds(1.2),
                RepeatBehavior = RepeatBehavior.Forever
            };

            // The forever animation starts when the canvas loads, rather than when the spinner is
            // created.
            canvas.Loaded += (s, e) => rotateTransform.BeginAnimation(
                RotateTransform.AngleProperty,
                rotateAnimation);

            // 包裹用于居中
            _resizingOverlay = new Border
            {
                Child = canvas,
                Visibility = Visibility.Collapsed,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };

            if (Weldalio.UI.Theme.LastThemeName != "ThemeLight")
            {
                _resizingOverlay.Background = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0));
            }
            else
            {
                _resizingOverlay.Background = Brushes.White;
            }
        }
        #endregion 拖拽事件

        #region 策略编辑器右侧弹窗
        /// <summary>
        /// 显示右侧WebLayer（从右侧滑入，覆盖）
        /// </summary>
        /// <param name="id">策略ID，null时使用当前策略</param>
        /// <param name="skipNavigation">true时跳过重新加载navigateUrl（用于共享实例场景）</param>
        /// <param name="forceRefresh">true时强制prefetch和重新加载</param>
        public void ShowRightWebLayer(string id = null, bool skipNavigation = false, bool forceRefresh = false)
        {
            if (_rightContentContainer == null || _rightWebLayer == null)
                return;

            // The earlier state decides whether the column width is captured as the panel width.
            // Only a closed-to-open transition captures it, so reopening over an open editor keeps
            // the stored panel width.
            bool wasWebLayerVisible = _isWebLayerVisible;
            _isWebLayerVisible = true;

            if (_rightWebBrowser != null && !skipNavigation)
            {
                if (string.IsNullOrEmpty(id))
                {
                    // With no ID, the first script in the manager's list is opened.
                    var strategy = PineScriptManagerImpl.GetInstance().GetAllScripts()?.First();
                    if (strategy != null)
                        id = strategy.ID;
                }
                var targetUrl = _pineEditorBaseUrl;
                if (!string.IsNullOrEmpty(id))
                {
                    targetUrl = _pineEditorBaseUrl + "#" + id;
                }
                else if (_rightWebBrowser.Url.Contains(_pineEditorBaseUrl))
                {
                    targetUrl = _rightWebBrowser.Url;
                }
                // Navigation happens only when the target differs from the browser's address, or
                // when forceRefresh is set, so reopening the same script does not reload it.
                if (forceRefresh || targetUrl != (_rightWebBrowser?.webBrowser?.Address))
                {
                    _rightWebBrowser.Url = targetUrl;
                }
            }

            // 1. 读取列表框当前宽度（用户拖拽宽度）
            if (middle_right_layouter != null && !wasWebLayerVisible)
            {
                // The panel width in use before the editor opened becomes the guard's width, so
                // HideRightWebLayer can restore it. NaN or non-positive values reset it to 0.
                _handicapGuard.UserHandicapWidth = middle_right_layouter.ColumnDefinitions.Last().Width.Value;
                if (double.IsNaN(_handicapGuard.UserHandicapWidth) || _handicapGuard.UserHandicapWidth <= 0)
                {
                    _handicapGuard.UserHandicapWidth = 0; // 重置
                }
            }

            // 2. 计算应该显示的宽度
            int widgetWidth = (int)_handicapGuard.UserHandicapWidth;
            if (widgetWidth <= 0)
            {
                // 从配置读取
                bool isExpand = GetIsExpandConfig();
                string SetKey = isExpand ? "right_layout_diy_width" : "right_layout_width";
                if (!int.TryParse(personal_center.instance.GetLayoutValue(page_name, "level1_" + SetKey), out widgetWidth) || widgetWidth <= 0)
                {
                    widgetWidth = isExpand ? 500 : 260;
                }
            }

            // 3. 计算实际显示宽度（与WebLayer宽度一致）
            int realWebLayerWidth = 0;
            // Example: panel width 260 and session editor width 600 open the editor at 600; with
            // no session width yet it opens at 260.
            if (_sessionEditorWidth <= 0)
            {
                realWebLayerWidth = widgetWidth;
            }
            else
            {
                realWebLayerWidth = (int)Math.Max(_sessionEditorWidth, widgetWidth);
            }

            // 4. 调整列表框宽度
            if (middle_right_layouter != null)
            {
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(realWebLayerWidth);
            }

            // 5. 设置WebLayer宽度（从列表框当前宽度开始动画）
            double targetWidth = realWebLayerWidth;
            _rightWebLayer.Width = targetWidth;
            _rightWebLayer.Visibility = Visibility.Visible;
            if (_rightWebBrowser != null)
                _rightWebBrowser.Visibility = Visibility.Visible;

            // 6. 滑动动画：从WebLayer宽度开始（起始偏移量=当前WebLayer宽度）
            _rightWebTransform.X = targetWidth;
            var slideAnimation = new DoubleAnimation(
                toValue: 0,
                duration: TimeSpan.FromMilliseconds(500))
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };

            // 动画完成后：隐藏列表框（避免双路径）
            slideAnimation.Completed += (s, e) =>
            {
                // If the layer was closed before the slide finished, it is left as
                // HideRightWebLayer set it.
                if (!_isWebLayerVisible)
                    return;

                // 不再显示列表框（WebLayer已覆盖）
                _rightWebLayer.Width = double.NaN;
                if (_internalRightLayout != null)
                    _internalRightLayout.Visibility = Visibility.Hidden;
            };

            _rightWebTransform.BeginAnimation(TranslateTransform.XProperty, slideAnimation);
        }

        /// <summary>
        /// 隐藏右侧WebLayer（平滑依次顺序动画）
        /// </summary>
        /// <param name="restoreHandicap">true时同时恢复列表框宽度（手动关闭时使用）</param>
        public void HideRightWebLayer(bool restoreHandicap = true)
        {
            if (_rightContentContainer == null || _rightWebLayer == null || !_isWebLayerVisible)
                return;

            _isWebLayerVisible = false;
            _isResizing = true;  // 抑制Panel_SizeChanged干扰

            // 1. 捕获当前WebLayer实际宽度（含用户拖拽的值）
            double currentWidth = _rightWebLayer.ActualWidth;
            // Freezing the actual width keeps the layer's size fixed while it slides out, even if
            // the column changes under it.
            _rightWebLayer.Width = currentWidth;

            // 2. 立即恢复列表框布局（使其在WebLayer底部显示）
            if (restoreHandicap && _internalRightLayout != null)
            {
                _internalRightLayout.Visibility = Visibility.Visible;
            }

            // 3. 滑动动画：WebLayer向右滑出
            var slideDownAnimation = new DoubleAnimation(
                toValue: currentWidth,
                duration: TimeSpan.FromMilliseconds(500))
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseIn }
            };

            // 动画完成后隐藏WebLayer
            slideDownAnimation.Completed += (s, e) =>
            {
                _isResizing = false;
                if (_isWebLayerVisible)
                    return;

                _rightWebLayer.Visibility = Visibility.Collapsed;
                _rightWebBrowser.Visibility = Visibility.Collapsed;
                _rightWebLayer.Width = double.NaN;

                // 最终确认宽度（防止回弹，使用用户拖拽宽度）
                if (restoreHandicap && middle_right_layouter != null && _handicapGuard.UserHandicapWidth > 0)
                {
                    _handicapGuard.ApplyUserWidth();
                }
            };

            _rightWebTransform.BeginAnimation(TranslateTransform.XProperty, slideDownAnimation);
        }

        /// <summary>
        /// 在WebLayer左边缘添加拖拽调整宽度的区域
        /// </summary>
        /// <param name="webLayerGrid">WebLayer容器</param>
        private void SetupRightWebResizer(Grid webLayerGrid)
        {
            var resizeRect = new Rectangle
            {
                Width = 5,
                Fill = Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
                Cursor = Cursors.SizeWE,
                Margin = new Thickness(-2, 0, 0, 0)  // 在WebLayer内部左边缘
            };
            webLayerGrid.Children.Add(resizeRect);
            resizeRect.MouseLeftButtonDown += (s, e) =>
            {
                _isResizing = true;
                _referenceContainer = _gridContaintor;
                _startPointInRef = e.GetPosition(_referenceContainer);  // 使用固定参考系
                _startWidth = _rightWebLayer.ActualWidth;

                if (_resizingOverlay != null) _resizingOverlay.Visibility = Visibility.Visible;
                if (_rightWebBrowser != null) _rightWebBrowser.Visibility = Visibility.Collapsed;

                _rightWebLayer.CaptureMouse();
                _rightWebLayer.MouseMove += OnRightWebMouseMove;
                Application.Current.MainWindow?.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent,
                    new MouseButtonEventHandler(OnRightWebGlobalMouseUp), true);
                e.Handled = true;
            };
        }

        /// <summary>
        /// WebLayer拖拽处理
        /// </summary>
        private void OnRightWebMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isResizing || _referenceContainer == null)
                return;

            // 计算鼠标相对于参考系的位置
            var currentPos = e.GetPosition(_referenceContainer);
            var deltaX = currentPos.X - _startPointInRef.X;
            // 计算新宽度（向左拖拽增加宽度，与左侧拖转结果一致）
            var newWidth = _startWidth - deltaX;
            newWidth = Math.Max(200, Math.Min(2000, newWidth));

            // 同时操作WebLayer和列表框宽度
            if (middle_right_layouter != null)
            {
                // 清除WebLayer的本地宽度，让它自动填充列表框的可见区域
                _rightWebLayer.Width = double.NaN;
                // 直接更新列表框宽度
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(newWidth);
            }
        }

        /// <summary>
        /// WebLayer鼠标释放处理
        /// </summary>
        private void OnRightWebGlobalMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isResizing) return;

            _isResizing = false;
            _rightWebLayer?.ReleaseMouseCapture();
            if (_rightWebLayer != null)
            {
                _rightWebLayer.MouseMove -= OnRightWebMouseMove;
            }
            Application.Current.MainWindow?.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent,
                new MouseButtonEventHandler(OnRightWebGlobalMouseUp));

            if (_resizingOverlay != null) _resizingOverlay.Visibility = Visibility.Collapsed;
            if (_rightWebBrowser != null && _isWebLayerVisible)
                _rightWebBrowser.Visibility = Visibility.Visible;

            // 记录用户拖拽宽度（会话级别，退出后清除）
            if (_rightWebLayer != null && middle_right_layouter != null)
            {
                var finalWidth = (int)middle_right_layouter.ColumnDefinitions.Last().Width.Value;
                // 只在WebLayer可见时记录会话宽度
                if (_isWebLayerVisible)
                {
                    _sessionEditorWidth = finalWidth;
                }

                _rightWebLayer.Width = double.NaN; // 拖拽结束，让布局生效
            }
        }
        #endregion

        /// <summary>
        /// Hiding happens only when forced or when the right-button collapse setting is present;
        /// the editor is closed without restoring panel widths. Showing picks a width from the
        /// guard, the multi-column setting or the single-column setting, then restores the 250 px
        /// minimum and the splitter.
        /// </summary>
        public override void SetRightLayouterVisible(bool visible, bool force = false)
        {
            if (visible == false)
            {
                if (!force && !personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_right_button"))
                    return;

                right_layouter.Visibility = Visibility.Collapsed;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0);
                middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
                middle_right_layouter.Splitter.IsEnabled = false;
                // 当隐藏右侧栏时，优雅关闭Web编辑器
                if (_isWebLayerVisible)
                {
                    HideRightWebLayer(false);
                }
            }
            else
            {
                right_layouter.Visibility = Visibility.Visible;
                if (_handicapGuard.UserHandicapWidth > 0)
                {
                    middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(_handicapGuard.UserHandicapWidth);
                }
                else if (GetIsExpandConfig())
                {
                    SetMulitiRightBarWidth();
                }
                else
                {
                    SetSingleRightBarWidth();
                }
                middle_right_layouter.ColumnDefinitions.Last().MinWidth = 250;
                middle_right_layouter.Splitter.IsEnabled = true;
            }
        }

        /// <summary>
        /// While the editor is open and no drag or slide is running, a fixed layer width is cleared
        /// so the column size decides the layer size.
        /// </summary>
        private void Panel_SizeChanged(object s, SizeChangedEventArgs e)
        {
            if (_isWebLayerVisible && _rightWebLayer != null)
            {
                if (!_isResizing && !double.IsNaN(_rightWebLayer.Width))
                {
                    _rightWebLayer.Width = double.NaN; // 清除本地宽度，由列表框决定
                }
            }
        }



    }
}

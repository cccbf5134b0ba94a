/*
 * Builds a sector-quote panel: a block table on top, a sub-industry widget, a sub-title bar with a
 * count, and a constituent-stock table below, all in one grid. Setting HotBlockMode rebuilds the
 * table view models and the switch buttons. Focus changes from either table or from the widget
 * turn into PluginSecurityArgs that CastMessage either broadcasts or sends to group-matched
 * siblings, and they point the stock table at the focused security. Two visibility flags live in
 * GeneralSettings and are saved on every write; the context menu and the MCP actions both change
 * them. MCP callers get JObject results carrying a success flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Plugin.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.Util;
using Weldalio.Widgets;
using Weldalio.Context.Interface.MCP;
using Weldalio.Table;
using Weldalio.Util;
using PrefabComponent.UI;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using BarEventArgs = Weldalio.CompositeControl.BarEventArgs;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Combines the MT plug-in base with the two MCP interfaces, so one instance serves the
    /// on-screen panel and the scripted actions and status queries handled further down.
    /// </summary>
    public class HotBlockMTPlugin : MTPluginBase<HotBlockMTOptions, HotBlockMTGeneralSettings, HotBlockMTSecureSettings>
    , IMcpComponentInstance, IMcpGetDataInterface
    {
        public string ComponentName { get; set; } = "HotBlock";

        /// <summary>
        /// 二级行业插件
        /// </summary>
        public Widget ThirdIndustryControl { get; set; }

        /// <summary>
        /// 右侧中间的文本，也就是热门行业名字文本
        /// </summary>
        public HotNameTextBlock CenterNameText { get; set; }

        /// <summary>
        /// InitLayout adds the count panel to this bar, but its settings-driven Init only runs in
        /// the Loaded handler when a DockingLayout exists.
        /// </summary>
        public PluginSubTitleBar StockSubBar { get; set; } = new PluginSubTitleBar();
        /// <summary>
        /// Sits in the main title bar's head area. UpdateHotBlockModeLayout clears and refills its
        /// buttons on every mode change, and its RadioChanged event switches the block table's
        /// block.
        /// </summary>
        public Weldalio.CompositeControl.BlockThirdBar HotBlockBar { get; private set; } = new Weldalio.CompositeControl.BlockThirdBar();

        // 该变量代表 右侧热度板块的 count 数量( 只 字段)
        private TextBlock _centerCountText = new Weldalio.Sdk.Controls.HotCountText() { Text = "", VerticalAlignment = System.Windows.VerticalAlignment.Center, };

        /// <summary>
        /// Backing field only; writes that must rebuild the layout go through HotBlockMode.
        /// </summary>
        private HotBlockModes _hotBlockMode;

        /// <summary>
        /// Set true when a focus comes from the block table or the sub-industry widget. The next
        /// constituent-stock focus reads and clears it to decide whether its cast would repeat one
        /// already sent.
        /// </summary>
        private bool _isBlockCast;

        /// <summary>
        /// Upper table. Its QuoteService object identifies focus events coming from this table, and
        /// its QuoteService.Block is what the bar buttons and navigate_to_block change.
        /// </summary>
        public QuotationTableControl block_list;
        /// <summary>
        /// Constituent table. Focus handlers redirect its view model's Block and LinkSecurity
        /// rather than replacing the view model.
        /// </summary>
        public QuotationTableControl stock_list;

        /// <summary>
        /// Kept so the constituent row can switch between 50-star height and 0 pixels; Visibility
        /// alone would still leave the row's space.
        /// </summary>
        private System.Windows.Controls.RowDefinition _stockListRowDefinition;

        /// <summary>
        /// 当前插件模式（ps:业务需要 可以根据配置不同展现不用的模式<比如板块模式 行业模式 等等/>）
        /// </summary>
        public HotBlockModes HotBlockMode
        {
            get { return _hotBlockMode; }
            // Any assignment, even of the current value, rebuilds the layout and gives both tables
            // fresh view models, so earlier sort or focus state on them is dropped.
            set
            {
                _hotBlockMode = value;
                UpdateHotBlockModeLayout();
            }
        }


        public override bool isLogicSealMember { get; set; }
        private bool _isInLayoutContent = true;// 这个字段对外没有任何影响，主要是内部 cast 做区分
        /// <summary>
        /// Adds the CastSecurity flag to whatever the base class reports, so hosts see that this
        /// plug-in sends securities.
        /// </summary>
        public override PluginCastCapabilitys CastCapabilitys => base.CastCapabilitys | PluginCastCapabilitys.CastSecurity;

        /// <summary>
        /// The layout is built in the constructor so block_list, stock_list and the bars exist
        /// before anyone sets HotBlockMode. Work that needs DockingLayout or saved settings waits
        /// for Loaded.
        /// </summary>
        public HotBlockMTPlugin(Weldalio.Plugin.Interface.PluginDirectorBase director) : base(director)
        {
            InitLayout();
            Loaded += HotBlockMTPlugin_Loaded;
            // Sets IsPopDelEnabled to false for this plug-in.
            IsPopDelEnabled = false;
        }
       

        private void HotBlockMTPlugin_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Detaches itself first, because WPF raises Loaded again whenever the element
            // re-enters the visual tree; the setup below runs only once per instance.
            Loaded -= HotBlockMTPlugin_Loaded;
            // A null DataContext means HotBlockMode was never assigned before loading. The layout
            // is then built for the field's current value, which is the enum's default.
            if (this.block_list.DataContext == null)
            {
                 UpdateHotBlockModeLayout();
            }

            // Without a DockingLayout both title bars lose their plug-in menus. With one, the tip
            // icon is added once and the sub bar is initialised from the saved
            // StockSubTitleBarSettings.
            if(DockingLayout == null)
            {
                this.MTPluginTitleBar.PluginMenu = null;
                this.StockSubBar.TitleBar.PluginMenu = null;
            }else
            {
                if (_tipIcon == null)
                {
                    InitTipIcon();
                }
                StockSubBar.Init(MTOptions.GeneralSettings.StockSubTitleBarSettings, this);
            }

            // Applies the saved flag. Both table rows at 50-star split the height left after the
            // two auto rows evenly, so 600 px left gives 300 px each. A 0-pixel row gives all of
            // it to the block table.
            _stockListRowDefinition.Height = IsConstituentStocksVisible ? new System.Windows.GridLength(50, System.Windows.GridUnitType.Star) :new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
            (ThirdIndustryControl as ThirdIndustryControlWidget).IsShowSubdivide= IsSubCategoryVisible;
            // Hidden still reserves layout space, so the 0-pixel row height above is what actually
            // removes the constituent area.
            StockSubBar.Visibility = IsConstituentStocksVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            stock_list.Visibility = IsConstituentStocksVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        private WeldalioIcon _tipIcon;
        /// <summary>
        /// Tooltip text comes from the environment key "StockListTip", wrapped at 240 px. The icon
        /// goes to the tail of the sub bar's title bar and reports hover events.
        /// </summary>
        private void InitTipIcon()
        {
            TextBlock textBlock = new TextBlock() { Text = Director.Environment["StockListTip"], TextWrapping = System.Windows.TextWrapping.Wrap, Width = 240 };
            _tipIcon = new WeldalioIcon("Drawline.Tool.Tip") { IconStretch = System.Windows.Media.Stretch.None, ToolTip = textBlock };
            this.StockSubBar.TitleBar.AddTailElements(_tipIcon);
            _tipIcon.MouseEnter += _tipIcon_MouseEnter;
        }

        /// <summary>
        /// Reads DockingLayout.Title. That is available because InitTipIcon is only called from the
        /// branch where DockingLayout is not null.
        /// </summary>
        private void _tipIcon_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Sends a hover action report whose arguments are the docking title and a fixed
            // sub-component label.
            WeldalioBratenor.Current.SendActionNew(24990, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { DockingLayout.Title, "子组件.说明" });
        }

        /// <summary>
        /// The main title label is hidden so the switch bar added next takes its place.
        /// </summary>
        private void InitLayout()
        {
            this.MTPluginTitleBar.TitleLabel.Visibility = System.Windows.Visibility.Hidden;
            this.MTPluginTitleBar.AddHeadElements(HotBlockBar);
            HotBlockBar.RadioChanged += ThirdBarBarRadioChanged;
            //默认是没有顶部的一条bar的 只有 stock_bar  
            //当热门行业展示板块的时候 就需要顶部的 bar 用来切换 A股 A股行业 ... 这些内容 
            var grid = new Grid();
            // Grid rows, top to bottom: row 0 holds the block table (50-star), row 1 the
            // sub-industry widget (auto), row 2 the sub title bar (auto), and row 3 the
            // constituent table. Row 3 is the only one whose height changes later.
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
            grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new System.Windows.GridLength(50, System.Windows.GridUnitType.Star) });
            grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = System.Windows.GridLength.Auto });//thirdIndustry control
            grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = System.Windows.GridLength.Auto });//sub title bar
            _stockListRowDefinition = new System.Windows.Controls.RowDefinition() { Height = new System.Windows.GridLength(50, System.Windows.GridUnitType.Star) };
            grid.RowDefinitions.Add(_stockListRowDefinition);
            // Both tables come from the same factory. Every difference between them comes from the
            // view models that UpdateHotBlockModeLayout assigns.
            block_list = create_security_grid_by_collection_id();
            stock_list = create_security_grid_by_collection_id();
            // The widget is created through ModuleHost by key. Its focus events are wired only for
            // the interfaces it turns out to implement, so a widget with neither interface never
            // drives the tables.
            ThirdIndustryControl= ModuleHost.CreateWidget(WidgetKeys.ThirdIndustryControl);
            // Hidden at creation; the plug-in only sets IsShowSubdivide on it afterwards, so
            // any later showing is decided by the widget.
            ThirdIndustryControl.Visibility = System.Windows.Visibility.Hidden;
            if(ThirdIndustryControl is ISecurityFocusChanged securityFocusChanged)
            {
                securityFocusChanged.SecurityFocusChanged += ThirdIndustrySecurityFocusChanged;
            }
            if (ThirdIndustryControl is IBlockFocusChanged blockFocuChanged)
            {
                blockFocuChanged.BlockFocusChanged += ThirdIndustryBlockFocusChanged;
            }

            // The label's text is bound by resource key, so it follows resource changes.
            var centerPanel = MakeCenterPanel("Product.HotBlockCountTip");
            // The sub bar's own title is hidden so the name/count panel becomes its visible
            // heading.
            this.StockSubBar.TitleBar.TitleLabel.Visibility = System.Windows.Visibility.Hidden;
            this.StockSubBar.TitleBar.AddHeadElements(centerPanel);

            // 上方板块列表、二级行业、子标题栏、成分股列表依次放入 grid 的各行
            grid.AddChild(block_list, 0, 0);
            grid.AddChild(ThirdIndustryControl, 0, 1);
            grid.AddChild(StockSubBar, 0, 2);
            grid.AddChild(stock_list, 0, 3);
            // Setting MTPluginContent is what puts the grid into the plug-in frame.
            MTPluginContent = grid;
        }

        /// <summary>
        /// Only the first security of the collection is used. A null or empty collection casts a
        /// null security and labels the centre text with null, while SetLinkSecurity ignores it.
        /// </summary>
        private void ThirdIndustrySecurityFocusChanged(IReadOnlyCollection<Security> collection)
        {
            var args = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack);
            args.CastSecurity = collection?.FirstOrDefault();

            CenterNameText.Security = collection?.FirstOrDefault();
            CenterNameText.Block = Blocks.industry_type;

            // Set before casting so that the next focus on a constituent stock can see that a
            // block-level cast just went out.
            _isBlockCast = true;
            CastMessage(args);
            SetLinkSecurity(collection?.FirstOrDefault());
        }

        /// <summary>
        /// Only the first block is used, and only if it is present and not flagged IsBad. The stock
        /// table and the centre label change only when the stock table holds a
        /// QuotationTableViewModel.
        /// </summary>
        private void ThirdIndustryBlockFocusChanged(IReadOnlyCollection<Block> blocks)
        {
            if (blocks != null && blocks.Any() && !blocks.First().IsBad)
            {
                if (stock_list.DataContext is QuotationTableViewModel quotationTableViewModel)
                {
                    quotationTableViewModel.ConfigurationProperties.Block = blocks.First();
                    CenterNameText.Block = blocks.First();
                }
            }
        }

        /// <summary>
        /// Points the constituent table at the stocks linked to the given security by setting its
        /// Block to industry_type and its LinkSecurity. Null or bad securities leave the table
        /// unchanged.
        /// </summary>
        private void SetLinkSecurity(Security security)
        {
            if (!Security.IsNullOrBad(security))
            {
                if (stock_list.DataContext is QuotationTableViewModel quotationTableViewModel)
                {
                    quotationTableViewModel.ConfigurationProperties.Block = Blocks.industry_type;
                    quotationTableViewModel.ConfigurationProperties.LinkSecurity = security;
                }
            }
        }

        /// <summary>
        /// 聚焦证券
        /// 右侧热门行业 name 右侧数量
        /// </summary>
        private DockPanel MakeCenterPanel(string str)
        {
            // 热门行业的 name
            CenterNameText = new HotNameTextBlock() { Margin = new System.Windows.Thickness(4, 4, 0, 4), Text = "", VerticalAlignment = System.Windows.VerticalAlignment.Center };
            // Replaces CenterNameText on every call. InitLayout calls this once, so the focus
            // handlers always write to the label that is on screen.
            CenterNameText.SetForegroundKey(BrushKeys.C2);

            // 热门行业的 count 数量( 静态字段)
            var text = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, Padding = new System.Windows.Thickness(3, 0, 3, 0) };
            text.SetForegroundKey(BrushKeys.C2);
            text.SetResourceReference(TextBlock.TextProperty, str);

            // Only the colour is set here; HandleStockSecuritiesChanged fills in the text when the
            // stock table reports its total.
            _centerCountText.SetForegroundKey(BrushKeys.C2);

            var stockText = new TextBlock() { Text = " 只", VerticalAlignment = System.Windows.VerticalAlignment.Center }; stockText.SetForegroundKey(BrushKeys.C2);




            // DockPanel children default to Left docking and the last child fills what is left.
            // The panel therefore reads name, label, count, then the unit text.
            var centerPanel = new DockPanel();
            centerPanel.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Smaller);
            centerPanel.Children.Add(CenterNameText);
            centerPanel.Children.Add(text);
            centerPanel.Children.Add(_centerCountText);
            centerPanel.Children.Add(stockText);
            DockPanel.SetDock(CenterNameText, Dock.Left);
            centerPanel.SetBackgroundKey(BrushKeys.F3);

            return centerPanel;
        }

        /// <summary>
        /// Each call returns a new view model sorted by rise percentage, descending, with header
        /// menus enabled. Scroll and trend-window options are copied from SystemConfig at creation,
        /// so later config changes reach a table only after the layout is rebuilt.
        /// </summary>
        private static QuotationTableViewModel GetQuotationTableViewModel()
        {
            var quotationTableViewModel = new QuotationTableViewModel()
            {
                ConfigurationProperties =
                {
                    EnableHeaderMenu = true,
                    SortField = QuoteFields.rise_percentage,
                    SortOrder = SortOrder.Descending,
                },
                InteractionProperties =
                {
                    ScrollWholePage = SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.WholeWindow,
                    ScrollLoop = SystemConfig.Instance.BaseSet.LoopPage,
                    IsShowTrendWindow = SystemConfig.Instance.BaseSet.IsShowTrendWindow
                },
                StyleProperties =
                {
                    BorderThickness = 0,
                    RowRules = RowRulesType.Smart
                }
            };
            return quotationTableViewModel;
        }
        private static QuotationTableControl create_security_grid_by_collection_id()
        {
            // Thin wrapper over the table factory, shared by both tables.
            return WeldalioTableControlFactory.CreateQuotationTableControl();
        }

        /// <summary>
        /// Detaching before attaching keeps a single subscription when the same view model is bound
        /// twice. A null view model is ignored.
        /// </summary>
        private void BindSecuriyChangedEvent(QuotationTableViewModel quotationTableViewModel)
        {
            if(quotationTableViewModel != null)
            {
                quotationTableViewModel.FocusSecurityChanged -= HotBlockMTPlugin_CustomBusinessSecurityChanged;
                quotationTableViewModel.FocusSecurityChanged += HotBlockMTPlugin_CustomBusinessSecurityChanged;
            }
        }

        private void HotBlockMTPlugin_CustomBusinessSecurityChanged(object sender, Security security)
        {
            // These defaults are used when the sender is not a TableBusinessBase; the
            // constituent-table path below replaces them with sub-group args.
            PluginSecurityArgs args = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack);
            args.CastSecurity = security;
            // Senders that are not a TableBusinessBase skip both branches and cast the plain args
            // built above.
            if (sender is TableBusinessBase)
            {
                // Only the block list's quote service goes down this path; any other
                // TableBusinessBase sender is treated as the constituent list and is cast with the
                // sub-group condition.
                if (sender == block_list.QuoteService)
                {
                    // A block-table focus does three things: it retargets the constituent table,
                    // pushes the security into the widget when the widget accepts one, and labels
                    // the centre text with the industry block.
                    SetLinkSecurity(security);
                    if(ThirdIndustryControl is ISecuritySettable securityController)
                    {
                        securityController.Security = security;
                    }

                    CenterNameText.Security = security;
                    CenterNameText.Block = Blocks.industry_type;

                    // Marks the cast as block-level for the next constituent focus.
                    _isBlockCast = true;
                }
                else
                {
                    // 这样做的目的是为了，在点击右侧行业情况下 就不发送 security 消息了 发block 消息了 / 到此处表示 点击右侧成分股 /
                    // 所以这里进行一次判断  如果是点击的热门板块的成分股 则发送 block （分组二） 当然如果 熟门板块和股票列表在一起的情况下 还是会发送分组一的 
                    var cast = _isBlockCast;
                    _isBlockCast = false;
                    args = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionPluginSubCallBack);
                    args.CastSecurity = security;
                    args.PluginSubGroupID = MTOptions.GeneralSettings.StockSubTitleBarSettings.PluginGroupID;  // subGrouptitle 的组
                    if (cast && MTOptions.GeneralSettings.PluginGroupID == MTOptions.GeneralSettings.StockSubTitleBarSettings.PluginGroupID)
                    {
                        return;
                    }
                }
            }
            // Reached by block-table focuses, by non-table senders, and by constituent focuses
            // that were not suppressed above.
            CastMessage(args);

        }

        /// <summary>
        /// Starts each mode from an empty bar and a new constituent view model defaulting to the
        /// industry block. A mode value other than the three handled below leaves the bar empty and
        /// keeps the block table's previous view model, but still replaces the stock table's.
        /// </summary>
        private void UpdateHotBlockModeLayout()
        {
            HotBlockBar.Clear();
            var stockViewModel = GetQuotationTableViewModel();
            stockViewModel.ConfigurationProperties.Block = Blocks.industry_type;
            // 这里强制设置 默认不获取焦点
            stockViewModel.InteractionProperties.IsDefaultGetFocus = false;

            // BlockA and BKTL share the A-share setup and differ in the Search header style; BKTL
            // also hides the main title bar.
            if (HotBlockMode == HotBlockModes.BlockA)
            {
                //默认情况
                InitABlockStock(stockViewModel, true);
            }
            else if (HotBlockMode == HotBlockModes.HKBlock)
            {
                //港股板块

                HotBlockBar.AddButtonMapping("Product.HK.JalsavanIndex", BlockBarCommand.ChangeBlock, Blocks.HK_JALSAVAN);
                // Four Hong Kong block buttons. Their keys match the HK ids and names that
                // get_status and navigate_to_block use.
                HotBlockBar.AddButtonMapping("Product.HK.HY", BlockBarCommand.ChangeBlock, Blocks.HK_HY);
                HotBlockBar.AddButtonMapping("Product.HK.GN", BlockBarCommand.ChangeBlock, Blocks.HK_GN);
                HotBlockBar.AddButtonMapping("Product.HK.TS", BlockBarCommand.ChangeBlock, Blocks.HK_TS);

                // The HK block table gets its own view model, header scheme and starting block,
                // matching the first button selected below.
                var thirdIndustryStockViewModel = GetQuotationTableViewModel();
                BindSecuriyChangedEvent(thirdIndustryStockViewModel);
                thirdIndustryStockViewModel.ConfigurationProperties.HeaderSchemeIdentity = GridIdentity.CreateTableGridIdentity(GridBoardTypes.HotQuotesManager_Table_HK_JALSAVAN_Secondary, string.Empty);
                thirdIndustryStockViewModel.ConfigurationProperties.Block = Blocks.HK_JALSAVAN;
                block_list.DataContext = thirdIndustryStockViewModel;

                // A plain += is enough here because stockViewModel was created a few lines earlier
                // and has no handlers yet.
                stockViewModel.SecuritiesChanged += HandleStockSecuritiesChanged;
                BindSecuriyChangedEvent(stockViewModel);
                stockViewModel.ConfigurationProperties.HeaderSchemeIdentity = GridIdentity.CreateTableGridIdentity(GridBoardTypes.HotQuotesManager_Table_HK_JALSAVAN_Stock, string.Empty);
                // Marks the first HK button as selected, in step with the block table's starting
                // block.
                HotBlockBar.SetTargetWeldalioThirdTag("Product.HK.JalsavanIndex");

                // HK mode switches casting from broadcast-to-all to the group-filtered walk in
                // cast_security; nothing in the plug-in sets this back to true, so changing
                // back from HK mode keeps group casting.
                _isInLayoutContent = false;
            }
            else if (HotBlockMode == HotBlockModes.BKTL) // 板块题材期的情况
            {
                InitABlockStock(stockViewModel, false);
                this.MTPluginTitleBar.Visibility = System.Windows.Visibility.Hidden;
            }

            // Assigned last, after the mode branch has finished configuring it, so the table never
            // shows a half-configured view model.
            stock_list.DataContext = stockViewModel;

        }

        /// <summary>
        /// Adds five A-share buttons and binds a new block table whose starting block,
        /// jalsavan_hs_bk, matches the button selected at the end. When isHasSerach is true the
        /// block table header gets the Search style.
        /// </summary>
        private void InitABlockStock(QuotationTableViewModel stockViewModel, bool isHasSerach)
        {
            HotBlockBar.AddButtonMapping("Product.JalsavanIndex", BlockBarCommand.ChangeBlock, Blocks.jalsavan_hs_bk);
            HotBlockBar.AddButtonMapping("Product.IndustryIndex", BlockBarCommand.ChangeBlock, Blocks.hy_index_bk);
            HotBlockBar.AddButtonMapping("Product.Concept", BlockBarCommand.ChangeBlock, Blocks.gn_index_bk);
            HotBlockBar.AddButtonMapping("Product.WindDirection", BlockBarCommand.ChangeBlock, Blocks.dp_fx_bk);
            HotBlockBar.AddButtonMapping("Product.Region", BlockBarCommand.ChangeBlock, Blocks.dy_index_bk);

            // 左侧板块表格
            var blockViewModel = GetQuotationTableViewModel();
            BindSecuriyChangedEvent(blockViewModel);
            if (isHasSerach)
            {
                blockViewModel.StyleProperties.SortHeaderStyle = SortHeaderStyle.Search;
            }

            blockViewModel.ConfigurationProperties.Block = Blocks.jalsavan_hs_bk;
            blockViewModel.ConfigurationProperties.HeaderSchemeIdentity = GridIdentity.CreateTableGridIdentity(GridBoardTypes.A1stcolumn_hold, string.Empty);
            block_list.DataContext = blockViewModel;

            //右侧股票表格
            stockViewModel.ConfigurationProperties.HeaderSchemeIdentity = GridIdentity.CreateTableGridIdentity(GridBoardTypes.A2ndcolumn_hold, string.Empty);
            // The remove-then-add pair keeps the count handler attached once per view model.
            stockViewModel.SecuritiesChanged -= HandleStockSecuritiesChanged;
            stockViewModel.SecuritiesChanged += HandleStockSecuritiesChanged;
            BindSecuriyChangedEvent(stockViewModel);
            HotBlockBar.SetTargetWeldalioThirdTag("Product.JalsavanIndex");
        }

        /// <summary>
        /// Only totalCount is shown; the securities list is ignored. BeginInvoke posts the update
        /// to the control's dispatcher, so the text is set on the UI thread whichever thread raises
        /// the event.
        /// </summary>
        private void HandleStockSecuritiesChanged(ICollection<Security> securities, int totalCount)
        {
            Dispatcher.BeginInvoke(new Action(() => _centerCountText.Text = totalCount.ToString()));
        }

        protected void ThirdBarBarRadioChanged(object sender, BarEventArgs args)
        {
            // Acts only on ChangeBlock commands, and only when the widget implements
            // IBlockSettable. Otherwise even the block table keeps its block.
            if (ThirdIndustryControl is IBlockSettable blockSettable && args.type == BlockBarCommand.ChangeBlock)
            {
                block_list.QuoteService.Block = args.block;
                blockSettable.Block = args.block;
            }
        }

        /// <summary>
        /// Non-security messages are dropped. Security messages go either to all businesses or
        /// through the group walk, and the security is then always passed to NotifyOtherModules.
        /// </summary>
        public override void CastMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs securityArgs)
            {
                // 为了区分 视图中  group setting 的问题，目前分为两种 发送 广播 和  发送group 1
                if (_isInLayoutContent)
                {
                    PluginsManagerCenter.CastToAllBusinesses(args);
                }
                else
                {
                    cast_security(securityArgs);
                }
                WeldalioTableHelper.NotifyOtherModules(securityArgs.CastSecurity);
            }
        }
        /// <summary>
        /// A PluginSubGroupID of Two targets WidgetGroups.Number01; any other value targets
        /// InLayout. Logical children of the parent module group that are ISecuritySettable and
        /// IGroupable in that group, apart from this plug-in, receive the security.
        /// </summary>
        private void cast_security(PluginSecurityArgs pluginSecurityArgs)
        {
           var group= WidgetGroups.InLayout;
            if(pluginSecurityArgs.PluginSubGroupID == PluginGroupIDs.Two)
                group = WidgetGroups.Number01;

            foreach (var iSecuritySettable in LogicTreeHelpers.FindLogicChildren<ISecuritySettable>(ParentModuleGroupObject))
            {
                if(iSecuritySettable is IGroupable grouable)
                {
                    if(grouable.CastGroup.GroupID== group.GroupID && grouable != this)
                    {
                        iSecuritySettable.Security = pluginSecurityArgs.CastSecurity;
                    }
                }
            }
        }
        /// <summary>
        /// Incoming plug-in messages are ignored; this plug-in only sends.
        /// </summary>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

        /// <summary>
        /// Starts only the block table's feed, and only when it already has a view model.
        /// </summary>
        public override void StartDataFeed()
        {
            if (block_list.DataContext != null)
            {
                block_list.StartDataFeed();
            }
        }

        public override void StopDataFeed()
        {
        }


        /// <summary>
        /// Both tables receive the market change, whether or not they are visible.
        /// </summary>
        public override void MarketChanged(string market)
        {
            block_list.MarketChanged(market);
            stock_list.MarketChanged(market);
        }

        /// <summary>
        /// The contextMenu argument is not used; the two items go into MTPluginContextMenu, checked
        /// from the saved flags.
        /// </summary>
        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            CreateMenuItem(IsSubCategoryVisible, "Subdivide.ShowSubCategory", HotBlockMenuItemType.Category);
            CreateMenuItem(IsConstituentStocksVisible, "Subdivide.ShowContituentStock", HotBlockMenuItemType.ContituentStock);
        }

        /// <summary>
        /// The Tag carries the HotBlockMenuItemType that OnMenuItemClicked and
        /// UpdateContextMenuCheckState use to tell the two items apart.
        /// </summary>
        private void CreateMenuItem(bool isChecked, string headerKey, object tag)
        {
            var item = new MenuItem
            {
                IsChecked = isChecked,
                Tag = tag
            };

            item.set_header_text(headerKey);

            item.Click += OnMenuItemClicked;
            this.MTPluginContextMenu.Items.Add(item);
        }
        /// <summary>
        /// The foreach casts every entry to MenuItem, so MTPluginContextMenu.Items must contain
        /// only MenuItems. Only the first item with a matching tag is updated.
        /// </summary>
        private void UpdateContextMenuCheckState(HotBlockMenuItemType type, bool isChecked)
        {
            foreach (MenuItem item in this.MTPluginContextMenu.Items)
            {
                if (item.Tag is HotBlockMenuItemType itemType && itemType == type)
                {
                    item.IsChecked = isChecked;
                    break;
                }
            }
        }

        /// <summary>
        /// Clicks from a non-MenuItem sender, or from an item without a HotBlockMenuItemType tag,
        /// are ignored. Otherwise the check mark and the stored flag both flip, which keeps them in
        /// step.
        /// </summary>
        private void OnMenuItemClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is not MenuItem menuItem)
            {
                return;
            }

            if (menuItem.Tag is not HotBlockMenuItemType type)
            {
                return;
            }
            menuItem.IsChecked = !menuItem.IsChecked;
            if (type == HotBlockMenuItemType.Category) // 是否显示相关行业
            {
                // Writing the property saves settings right away.
                IsSubCategoryVisible = !IsSubCategoryVisible;
                (ThirdIndustryControl as ThirdIndustryControlWidget).IsShowSubdivide = IsSubCategoryVisible;
                // Reports the toggle as an action event labelled with the new state.
                WeldalioBratenor.Current.SendActionNew(29907, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "A股板块", IsSubCategoryVisible ? "显示细分分类" : "隐藏细分分类" });
            }
            else // 是否显示成分股
            {
                IsConstituentStocksVisible = !IsConstituentStocksVisible;
                // Same row, bar and table handling as the Loaded handler, so a toggle matches a
                // fresh load with the same setting.
                _stockListRowDefinition.Height = IsConstituentStocksVisible ? new System.Windows.GridLength(50, System.Windows.GridUnitType.Star) : new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
                StockSubBar.Visibility = IsConstituentStocksVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                stock_list.Visibility = IsConstituentStocksVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                WeldalioBratenor.Current.SendActionNew(29909, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "A股板块", IsConstituentStocksVisible ? "显示成分股列表" : "隐藏成分股列表" });
            }
        }


        /// <summary>
        /// Stored in GeneralSettings and read back on every get. Each set saves settings, even when
        /// the value does not change.
        /// </summary>
        public bool IsSubCategoryVisible
        {
            get { return MTOptions.GeneralSettings.IsSubCategoryVisible; }
            set
            {
                MTOptions.GeneralSettings.IsSubCategoryVisible = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Same storage and save-on-every-set rule as IsSubCategoryVisible; Loaded, the menu and
        /// the MCP action all go through it.
        /// </summary>
        public bool IsConstituentStocksVisible
        {
            get { return MTOptions.GeneralSettings.IsConstituentStocksVisible; }
            set
            {
                MTOptions.GeneralSettings.IsConstituentStocksVisible = value;
                SaveSettings();
            }
        }

        #region MCP 接口实现

        /// <summary>
        /// Created lazily as a new GUID on first read and then kept for the instance's lifetime;
        /// nothing here saves it.
        /// </summary>
        private string _componentId;

        /// <summary>
        /// MCP 脚本使用的组件 ID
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
        /// 指示组件是否可见
        /// </summary>
        public bool IsCanVisble => IsVisible;

        #endregion

        #region IMcpGetDataInterface 实现

        /// <summary>
        /// 获取数据接口（占位实现）
        /// </summary>
        public Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            // Returns an already completed task holding an empty array, whatever the arguments.
            return Task.FromResult(new JArray());
        }

        #endregion

        #region IMcpComponentInstance 接口实现

        /// <summary>
        /// 获取支持的所有操作列表
        /// </summary>
        public List<string> GetSupportedActions()
        {
            // These five names are the same keys handled in GetActionSchema and ExecuteMcpAction.
            return new List<string>
            {
                "get_component_data",
                "get_status",
                "set_sub_category_visibility",
                "set_constituent_stocks_visibility",
                "navigate_to_block"
            };
        }
        /// <summary>
        /// 获取操作参数规范
        /// </summary>
        public ActionSchema GetActionSchema(string action)
        {
            // Unknown action names return null rather than a schema.
            return action switch
            {
                "get_component_data" => new ActionSchema
                {
                    Action = "get_component_data",
                    Description = "获取A股板块插件的当前展示数据。包括当前板块类型、板块名称、成分股数量、当前选中的板块信息、细分行业导航状态。",
                    Parameters = new Dictionary<string, ParameterSchema>(),
                    Required = new List<string>()
                },
                "get_status" => new ActionSchema
                {
                    Action = "get_status",
                    Description = "获取A股板块插件的配置状态。包括细分分类显示状态、成分股列表显示状态、当前板块类型、运行模式。",
                    Parameters = new Dictionary<string, ParameterSchema>(),
                    Required = new List<string>()
                },
                "set_sub_category_visibility" => new ActionSchema
                {
                    Action = "set_sub_category_visibility",
                    Description = "设置是否显示细分分类。设置后自动保存到持久化配置。",
                    Parameters = new Dictionary<string, ParameterSchema>
                    {
                        ["visible"] = new ParameterSchema
                        {
                            Type = "boolean",
                            Description = "true=显示细分分类，false=隐藏细分分类"
                        }
                    },
                    Required = new List<string> { "visible" }
                },
                "set_constituent_stocks_visibility" => new ActionSchema
                {
                    Action = "set_constituent_stocks_visibility",
                    Description = "设置是否显示成分股列表。设置后自动保存到持久化配置。",
                    Parameters = new Dictionary<string, ParameterSchema>
                    {
                        ["visible"] = new ParameterSchema
                        {
                            Type = "boolean",
                            Description = "true=显示成分股列表，false=隐藏成分股列表"
                        }
                    },
                    Required = new List<string> { "visible" }
                },
                "navigate_to_block" => new ActionSchema
                {
                    Action = "navigate_to_block",
                    Description = "切换到指定板块类型。请先调用 get_status 接口获取当前可用的 blockType 列表。",
                    Parameters = new Dictionary<string, ParameterSchema>
                    {
                        ["blockType"] = new ParameterSchema
                        {
                            Type = "string",
                            Description = "板块类型，需从 get_status 接口获取 availableBlocks 中的 id"
                        }
                    },
                    Required = new List<string> { "blockType" }
                },
                _ => null
            };
        }

        /// <summary>
        /// 执行操作
        /// </summary>
        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            // Dispatches by exact action name. Unknown names return success=false with the name in
            // the error text instead of throwing.
            return action switch
            {
                "get_component_data" => ExecuteGetComponentData(),
                "get_status" => ExecuteGetStatus(),
                "set_sub_category_visibility" => ExecuteSetSubCategoryVisibility(parameters),
                "set_constituent_stocks_visibility" => ExecuteSetConstituentStocksVisibility(parameters),
                "navigate_to_block" => ExecuteNavigateToBlock(parameters),
                _ => new JObject
                {
                    ["success"] = false,
                    ["error"] = $"未知操作: {action}"
                }
            };
        }

        #endregion

        #region MCP 查询操作（get_component_data / get_status）

        /// <summary>
        /// 执行 get_component_data 操作
        /// 获取 A 股板块插件的当前展示数据
        /// </summary>
        /// <returns>JSON 对象，包含当前板块类型、板块名称、成分股数量等</returns>
        private JObject ExecuteGetComponentData()
        {
            // Any exception inside becomes success=false with the exception message, so MCP
            // callers always get a JObject.
            try
            {
                // 1. 获取当前板块类型和板块名称
                string blockType = "";
                string blockName = "";
                // Block type and name come from the block table's current QuoteService block. If
                // there is no service or no block, both are empty strings.
                if (block_list.QuoteService?.Block != null)
                {
                    blockType = block_list.QuoteService.Block.id.ToString();
                    blockName = block_list.QuoteService.Block.name;
                }

                int stockCount = 0;
                var stockArray = new JArray();


                // 2. 获取当前选中的板块信息（CenterNameText）
                var currentBlock = new JObject();
                // CenterNameText.Block is industry_type after a security focus, or the widget's
                // block after a block focus. currentBlock stays an empty object until one of those
                // has happened.
                if (CenterNameText?.Block != null)
                {
                    currentBlock["code"] = CenterNameText.Block.id.ToString();
                    currentBlock["name"] = CenterNameText.Block.name;
                }

                return new JObject
                {
                    ["success"] = true,
                    ["blockType"] = blockType,
                    ["blockName"] = blockName,
                    ["stockCount"] = stockCount,
                    ["currentBlock"] = currentBlock,
                    ["subCategoryVisible"] = IsSubCategoryVisible,
                    ["constituentStocksVisible"] = IsConstituentStocksVisible,
                    ["stockList"] = stockArray
                };
            }
            catch (Exception exception)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = exception.Message
                };
            }
        }

        /// <summary>
        /// 执行 get_status 操作
        /// 获取 A 股板块插件的配置状态
        /// </summary>
        /// <returns>JSON 对象，包含细分分类显示状态、成分股列表显示状态等</returns>
        private JObject ExecuteGetStatus()
        {
            // Builds a status snapshot; any exception is turned into an error result.
            try
            {
                // 获取当前板块类型
                string currentBlockType = "";
                if (block_list.QuoteService?.Block != null)
                {
                    currentBlockType = block_list.QuoteService.Block.id.ToString();
                }

                // 根据当前模式返回对应的板块列表
                var availableBlocks = new JArray();
                // Only HKBlock gets the HK list; BlockA, BKTL and any other mode get the five
                // A-share entries. The ids are the exact strings navigate_to_block accepts, and
                // the names are resource keys, not display text.
                if (HotBlockMode == HotBlockModes.HKBlock)
                {
                    availableBlocks.Add(new JObject { ["id"] = "HK_JALSAVAN", ["name"] = "Product.HK.JalsavanIndex" });
                    availableBlocks.Add(new JObject { ["id"] = "HK_HY", ["name"] = "Product.HK.HY" });
                    availableBlocks.Add(new JObject { ["id"] = "HK_GN", ["name"] = "Product.HK.GN" });
                    availableBlocks.Add(new JObject { ["id"] = "HK_TS", ["name"] = "Product.HK.TS" });
                }
                else
                {
                    availableBlocks.Add(new JObject { ["id"] = "jalsavan_hs_bk", ["name"] = "Product.JalsavanIndex" });
                    availableBlocks.Add(new JObject { ["id"] = "hy_index_bk", ["name"] = "Product.IndustryIndex" });
                    availableBlocks.Add(new JObject { ["id"] = "gn_index_bk", ["name"] = "Product.Concept" });
                    availableBlocks.Add(new JObject { ["id"] = "dp_fx_bk", ["name"] = "Product.WindDirection" });
                    availableBlocks.Add(new JObject { ["id"] = "dy_index_bk", ["name"] = "Product.Region" });
                }

                return new JObject
                {
                    ["success"] = true,
                    ["subCategoryVisible"] = IsSubCategoryVisible,
                    ["constituentStocksVisible"] = IsConstituentStocksVisible,
                    ["currentBlockType"] = currentBlockType,
                    ["hotBlockMode"] = HotBlockMode.ToString(),
                    ["availableBlocks"] = availableBlocks
                };
            }
            catch (Exception exception)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = exception.Message
                };
            }
        }
        #endregion

        #region MCP 操作执行（set_sub_category_visibility / set_constituent_stocks_visibility / navigate_to_block）

        /// <summary>
        /// 执行 set_sub_category_visibility 操作
        /// 设置是否显示细分分类，设置后自动保存到持久化配置
        /// </summary>
        /// <param name="parameters">参数对象，包含 visible 布尔值</param>
        /// <returns>执行结果</returns>
        private JObject ExecuteSetSubCategoryVisibility(JObject parameters)
        {
            try
            {
                // The value must be a JSON boolean, so the string "true" or the number 1 is
                // rejected. A null parameters object throws inside the try and comes back as a
                // failure result.
                if (!parameters.ContainsKey("visible") || parameters["visible"] == null || parameters["visible"].Type != JTokenType.Boolean)
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "缺少必填参数: visible，且必须为 boolean 类型"
                    };
                }

                // Safe to read as bool because the token type was checked just above.
                bool visible = parameters["visible"].Value<bool>();

                // 更新持久化配置（属性 setter 内部会自动保存）
                IsSubCategoryVisible = visible;

                // 直接操作二级行业插件（ThirdIndustryControl）的可见性
                if (ThirdIndustryControl is ThirdIndustryControlWidget industryControl)
                {
                    // For the known widget type the flag is passed through, and the widget decides
                    // what to show.
                    industryControl.IsShowSubdivide = visible;
                }
                else if (ThirdIndustryControl != null)
                {
                    // Any other widget type has its whole Visibility switched instead.
                    ThirdIndustryControl.Visibility = visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }


                // 同步更新右键菜单的勾选状态
                UpdateContextMenuCheckState(HotBlockMenuItemType.Category, visible);

                return new JObject
                {
                    ["success"] = true
                };
            }
            catch (Exception exception)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = exception.Message
                };
            }
        }

        /// <summary>
        /// 执行 set_constituent_stocks_visibility 操作
        /// 设置是否显示成分股列表，设置后自动保存到持久化配置
        /// </summary>
        /// <param name="parameters">参数对象，包含 visible 布尔值</param>
        /// <returns>执行结果</returns>
        private JObject ExecuteSetConstituentStocksVisibility(JObject parameters)
        {
            try
            {
                // Same boolean check as the sub-category action; anything other than a JSON true
                // or false is refused before any state changes.
                if (!parameters.ContainsKey("visible") || parameters["visible"] == null || parameters["visible"].Type != JTokenType.Boolean)
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "缺少必填参数: visible，且必须为 boolean 类型"
                    };
                }

                bool visible = parameters["visible"].Value<bool>();

                // 更新持久化配置（属性 setter 内部会自动保存）
                IsConstituentStocksVisible = visible;

                // 直接操作右侧成分股列表的行高和可见性
                _stockListRowDefinition.Height = visible
                    ? new System.Windows.GridLength(50, System.Windows.GridUnitType.Star)
                    : new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
                // Mirrors the menu toggle: row height, sub bar and table are all switched so the
                // layout matches the saved flag.
                StockSubBar.Visibility = visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                stock_list.Visibility = visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

                // 同步更新右键菜单的勾选状态
                UpdateContextMenuCheckState(HotBlockMenuItemType.ContituentStock, visible);

                return new JObject
                {
                    ["success"] = true
                };
            }
            catch (Exception exception)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = exception.Message
                };
            }
        }

        /// <summary>
        /// 执行 navigate_to_block 操作
        /// 切换到指定的板块类型
        /// </summary>
        /// <param name="parameters">参数对象，blockType 为板块类型字符串</param>
        /// <returns>执行结果</returns>
        private JObject ExecuteNavigateToBlock(JObject parameters)
        {
            try
            {
                // 获取并校验 blockType 参数
                string blockType = parameters["blockType"]?.ToString();
                // A missing key, JSON null, or an empty string all give the missing-parameter
                // error.
                if (string.IsNullOrEmpty(blockType))
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "缺少必填参数: blockType"
                    };
                }

                // 根据当前模式定义支持的板块类型列表
                string[] supportedTypes;
                // The allowed ids depend on the current mode. For example, "HK_HY" in BlockA mode
                // is rejected, and the reply lists the five A-share ids.
                if (HotBlockMode == HotBlockModes.HKBlock)
                {
                    supportedTypes = new[] { "HK_JALSAVAN", "HK_HY", "HK_GN", "HK_TS" };
                }
                else
                {
                    supportedTypes = new[] { "jalsavan_hs_bk", "hy_index_bk", "gn_index_bk", "dp_fx_bk", "dy_index_bk" };
                }

                // Matching is exact and case-sensitive, so "hk_hy" fails even in HK mode.
                if (!supportedTypes.Contains(blockType))
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = $"无效的 blockType: {blockType}。当前模式({HotBlockMode})支持的类型: {string.Join(", ", supportedTypes)}",
                        ["availableBlockTypes"] = new JArray(supportedTypes)
                    };
                }

                // blockType -> Block 对象映射
                var blockMap = new Dictionary<string, Block>
                {
                    ["jalsavan_hs_bk"] = Blocks.jalsavan_hs_bk,       // Product.JalsavanIndex
                    ["hy_index_bk"] = Blocks.hy_index_bk,   // Product.IndustryIndex
                    ["gn_index_bk"] = Blocks.gn_index_bk,   // Product.Concept
                    ["dp_fx_bk"] = Blocks.dp_fx_bk,         // Product.WindDirection
                    ["dy_index_bk"] = Blocks.dy_index_bk,   // Product.Region
                    ["HK_JALSAVAN"] = Blocks.HK_JALSAVAN,             // Product.HK.JalsavanIndex
                    ["HK_HY"] = Blocks.HK_HY,               // Product.HK.HY
                    ["HK_GN"] = Blocks.HK_GN,               // Product.HK.GN
                    ["HK_TS"] = Blocks.HK_TS                // Product.HK.TS
                };

                // blockType -> trademarkKey 映射（用于刷新 BlockThirdBar 选中态）
                var tradeMarkKeyMap = new Dictionary<string, string>
                {
                    ["jalsavan_hs_bk"] = "Product.JalsavanIndex",
                    ["hy_index_bk"] = "Product.IndustryIndex",
                    ["gn_index_bk"] = "Product.Concept",
                    ["dp_fx_bk"] = "Product.WindDirection",
                    ["dy_index_bk"] = "Product.Region",
                    ["HK_JALSAVAN"] = "Product.HK.JalsavanIndex",
                    ["HK_HY"] = "Product.HK.HY",
                    ["HK_GN"] = "Product.HK.GN",
                    ["HK_TS"] = "Product.HK.TS"
                };

                // 切换左侧板块列表的数据源
                var block = blockMap[blockType];
                // The dictionary lookups cannot miss because blockType was checked against
                // supportedTypes. Changing the block table's block does not by itself change the
                // constituent table.
                block_list.QuoteService.Block = block;

                // 同步更新二级行业插件的板块
                if (ThirdIndustryControl is IBlockSettable blockSettable)
                {
                    // The widget follows the new block only when it implements IBlockSettable.
                    blockSettable.Block = block;
                }

                // 刷新 BlockThirdBar 顶部选中态
                var trademarkKey = tradeMarkKeyMap[blockType];
                // The bar's selection is set by hand here because this path does not go through a
                // button click.
                HotBlockBar.SetTargetWeldalioThirdTag(trademarkKey);

                return new JObject
                {
                    ["success"] = true
                };
            }
            catch (Exception exception)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = exception.Message
                };
            }
        }
        #endregion
    }

}

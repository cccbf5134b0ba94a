/*
 * Shows a quote table for one stock block (recent, favourites, or a self or strategy block) and
 * lays float buttons over it. The visibility of those buttons comes from multi-bindings on a
 * shared BlockFloatBtnsViewModel. The constructor configures the table for the recent block and
 * then builds the three button grids; the BlockStockId setter later swaps the table's header
 * scheme and block, rebuilds the row menus, logs the switch and records how long the old block was
 * shown. Focus changes in the table flow through OnFocusSecurityChanged into SecurityInGridChanged
 * and per-security dwell statistics. Add, delete and membership calls dispatch on the block kind
 * to the block manager, the favourites list or the recent-browse list.
 */
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.LayoutManager;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.TradeData;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Config;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xaml;

using ReplyData = Weldalio.Sdk.ReplyData;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BlockExtension = Weldalio.Sdk.BlockExtension;
using AdRequester = Weldalio.Common.AdRequester;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    public class FavoriteStockWidget : Widget, IBlockStockChangeSetable, IBlockStockManageOpen, ICustomBusinessCast, IMcpCapabilityProvider
    {
        protected DockPanel ImportToWatchlistPanel;

        private QuotationTableViewModel _tableViewModel;  // 表格的ViewModel
        /// <summary>
        /// While true, the next BlockStockId assignment neither enqueues block statistics nor
        /// builds a switch text; that setter clears it, so only one assignment is exempted.
        /// </summary>
        public bool IsDefault;

        private Security _security;
        /// <summary>
        /// Last valid focused security, compared against each new focus to decide whether a switch
        /// is timed and logged.
        /// </summary>
        private Security _lastSecurity;
        /// <summary>
        /// Time the current focused security was entered; set at construction and reset on every
        /// valid focus change.
        /// </summary>
        DateTime _securityDateTime;
        /// <summary>
        /// Time the current block was entered; set at construction and reset on every BlockStockId
        /// assignment.
        /// </summary>
        DateTime _blockDateTime;

        /// <summary>
        /// Dwell times per security, fed by OnFocusSecurityChanged with the time spent on the
        /// security being left.
        /// </summary>
        public readonly DataStatistics SecurityStatistics = new DataStatistics();
        /// <summary>
        /// Dwell times per block, fed by the BlockStockId setter unless IsDefault is set.
        /// </summary>
        public readonly DataStatistics BlockStatistics = new DataStatistics();

        private QuotationTableControl _tableControl;
  
        protected Grid ImportOrAddWatchlistBtns;
        protected Grid AddToBlockBtns;

        protected Grid LoginAndOpenAccountBtns;

        /// <summary>
        /// Modal import window; InitNewImportWindow closes any previous one and builds a fresh one
        /// on every open.
        /// </summary>
        private WeldalioWindow BlockStockPopupSecond;

        private string _boardType = "";
        private Widget BlockStockImportWidget;
        /// <summary>
        /// Backing field for BlockStockId; starts at the recent-browse block, which the constructor
        /// uses directly so no switch is logged.
        /// </summary>
        Block _BlockStockId = Blocks.my_recent;
        /// <summary>
        /// Row menu set for the current block, rebuilt on each block switch.
        /// </summary>
        private BlockSameMenus _menuFactory;

        /// <summary>
        /// The favourites grid (FavoriteStockModel, WidgetKeys.FavoriteStockWidget): the quote table of the shown
        /// block (the recent stocks until a caller sets BlockStockId) with the float buttons over it that the
        /// converters show for an empty or short list (import or add favourites, add to a self block, trade
        /// login and account opening for the holdings).
        /// </summary>
        public FavoriteStockWidget(ViewableModule module) : base(module)
        {
            // Created first because every float-button binding built below uses it as its Source,
            // and OnIsLoginChanged writes to it.
            BlockFloatBtnsViewModel = new BlockFloatBtnsViewModel();
            _tableViewModel = new QuotationTableViewModel();
            // Subscribed before the table is configured, so every row-count change updates
            // Securities and the float-button view model.
            _tableViewModel.SecuritiesChanged += OnSecuritiesChanged;
            // Configures the table for the initial recent block through the field, which skips the
            // BlockStockId setter's statistics and logging.
            ConfigureTable(_BlockStockId);
            _tableControl = WeldalioTableControlFactory.CreateQuotationTableControl();
            _tableControl.DataContext = _tableViewModel;

            ImportOrAddWatchlistBtns = new Grid();
            AddToBlockBtns = new Grid();
            LoginAndOpenAccountBtns = new Grid();
            // Each Create call fills one of the three grids and binds its Visibility to a
            // converter over the view model.
            CreateAllFavoritePanel();
            CreateSelfStockPanel();
            CreateMyPositionPanel();
            // Seeds IsTradeLogin with the current login state; later changes arrive through the
            // event subscribed in CreateMyPositionPanel.
            OnIsLoginChanged();

            // Grid children added later are drawn on top, so the button grids overlay the table
            // and appear only where their converters allow.
            var root = new Grid();
            root.Children.Add(_tableControl);
            root.Children.Add(ImportOrAddWatchlistBtns);
            root.Children.Add(AddToBlockBtns);
            root.Children.Add(LoginAndOpenAccountBtns);
            Child = root;

            _securityDateTime = _blockDateTime = DateTime.Now;
            // Focus tracking is wired on first load rather than here.
            Loaded += OnLoaded;
            // There are two visibility handlers: one registers for block membership updates only
            // while visible, the other reports visibility to the pipe service host.
            IsVisibleChanged += FavoriteBlockStockGridCtrl_IsVisibleChanged;
            IsVisibleChanged += OnVisibilityChanged;
        }

        /// <summary>
        /// Names of the MCP tools this widget advertises: four fixed entries.
        /// </summary>
        public string[] GetMcpTools()
        {
            return new[] { "tableAction", "tableHeadScheme", "manageSector", "manageDividerLine" };
        }

        /// <summary>
        /// Raised with a one-element list whenever a valid security gains focus.
        /// </summary>
        public event Action<ICollection<Security>> SecurityInGridChanged;
        public event Action<object, Security> CustomBusinessSecurityChanged;
        private void OnLoaded(object o, EventArgs e)
        {
            // Unsubscribes itself so a later reload does not attach the focus handler a second
            // time.
            Loaded -= OnLoaded;
            _tableControl.QuoteService.FocusSecurityChanged += OnFocusSecurityChanged;
        }

        /// <summary>
        /// 自选股表头标识名称
        /// </summary>
        public string HeaderSchemeIdentityName => _tableViewModel.ConfigurationProperties.HeaderSchemeIdentity.HeadGroupUniqueID;

        /// <summary>
        /// 自选股标识
        /// </summary>
        public TableGridIdentity HeaderSchemeIdentity => _tableViewModel.ConfigurationProperties.HeaderSchemeIdentity;

        /// <summary>
        /// 自选股排序列
        /// </summary>
        public Field SortField => _tableViewModel.ConfigurationProperties.SortField;

        /// <summary>
        /// 自选股排序方式
        /// </summary>
        public SortOrder SortOrder => _tableViewModel.ConfigurationProperties.SortOrder;

        public Security LastSecurity => _lastSecurity;

        /// <summary>
        /// Handles table focus changes. Null or bad securities are ignored. A valid security is
        /// cast, and when it differs from the previous valid one, the time the previous one held
        /// focus is enqueued. For example, focusing A and then B twelve seconds later enqueues
        /// twelve seconds for A. The timestamp is reset even when the same security is focused
        /// again.
        /// </summary>
        public void OnFocusSecurityChanged(object sender, Security security)
        {
            if (!Security.IsNullOrBad(security))
            {
                // 将变量值 _Security 设置为 Helpers 类的静态变量 _Security
                Helpers._Security = security;

                // 投送联动
                CastSecurityChanged(security);

                // No entry is made on the first valid focus, since there is no earlier security to
                // time.
                if (!Security.Equals(_lastSecurity, security) && !Security.IsNullOrBad(_lastSecurity))
                {
                    SecurityStatistics.Enqueue(DateTime.Now - _securityDateTime, _lastSecurity);
                    // This text is built from _lastSecurity, so its left side shows the code just
                    // left.
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush($"自选股列表切换代码{_lastSecurity} -> {security}", this);
                }
                _lastSecurity = security;
                _securityDateTime = DateTime.Now;
            }
        }


        /// <summary>
        /// Builds one float button: a 48 by 48 gray icon tile over a single-line caption. Only the
        /// icon tile receives the click handler. The caption's MaxWidth includes both side
        /// paddings, so the login button's 150 and 4 give 158.
        /// </summary>
        private DockPanel CreatePanel(string icon, string tip, MouseButtonEventHandler mouseDownHandler, double tipMaxWidth = 120, double tipHorizontalPadding = 0)
        {
            Border borderIcon = new Border()
            {
                Child = new WeldalioIcon(icon) { SizePattern = IconSizePattern.W40H40, IconStretch = Stretch.None },
                Width = 48,
                Height = 48,
                CornerRadius = new CornerRadius(8),
            }.SetBackgroundKey(BrushKeys.Gray3);
            borderIcon.MouseDown += mouseDownHandler;

            TextBlock tipTb = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 12, 0, 0),
                MaxWidth = tipMaxWidth + tipHorizontalPadding * 2,
                Padding = new Thickness(tipHorizontalPadding,0, tipHorizontalPadding, 0),
                TextWrapping = TextWrapping.NoWrap
            };
            tipTb.set_ui_text(tip);
            tipTb.SetForegroundKey(BrushKeys.C2);


            DockPanel stackPanel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            stackPanel.AddChild(borderIcon, Dock.Top);
            stackPanel.AddChild(tipTb, Dock.Top);

            return stackPanel;
        }
        /// <summary>
        /// Import and add buttons for favourites. Both columns are 120 wide with a 68 gap, and the
        /// pair shows only when the converter over block, count and one-screen state allows.
        /// </summary>
        private void CreateAllFavoritePanel()
        {
            // The import click logs an action before opening the import dialog in favourites mode.
            var leftPanel = CreatePanel("ImportToFavorite", "FavoriteBlockStockGridCtrl.ImportWatchList", (s, e) =>
            {
                WeldalioBratenor.Current.SendActionAnywhere(25047,
                        PageNames.GlobalPage, BratenorInputDevice.None, BratenorUserInput._UNKNOWN_, BratenorBurying.None,
                        new[] { "导入自选", "新用户" });
                ShowImportSecurityDialog();
            });

            var rightPanel = CreatePanel("AddToFavorite", "AddToWatchlist", (sender, e) =>
            {
                AddToWatchlistOrAddToBlock();
            });

            leftPanel.Width = rightPanel.Width = 120;
            rightPanel.Margin = new Thickness(68, 0, 0, 0);
            var all = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            all.AddChild(leftPanel, Dock.Left);
            all.AddChild(rightPanel, Dock.Right);

            ImportOrAddWatchlistBtns.Children.Add(all);
            ImportOrAddWatchlistBtns.SetBinding(VisibilityProperty, GetVisibilityBinding(new WatchListLessEqualThen3ToVisibleConverter()));
        }

        /// <summary>
        /// Add-to-block button. It is paired with an import button only when the self-stock import
        /// feature is enabled; otherwise the add button stands alone.
        /// </summary>
        private void CreateSelfStockPanel()
        {
            var leftPanel = CreatePanel("AddToFavorite", "AddToBlock", (sender, e) =>
            {
                AddToWatchlistOrAddToBlock();
            });
       
            if (Helpers.GetSpecialConfig(Functions.enable_self_stock_import))             // 导入自选
            {
                var rightPanel = CreatePanel("ImportToFavorite", "FavoriteBlockStockGridCtrl.ImportBlockList", ImportToBlockIcon_MouseDown);

                rightPanel.Margin = new Thickness(123, 0, 0, 0);
                var all = new DockPanel()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                };
            all.AddChild(leftPanel, Dock.Left);
            all.AddChild(rightPanel, Dock.Right);
                AddToBlockBtns.Children.Add(all);
            }
            else
            {
                AddToBlockBtns.Children.Add(leftPanel);
            }
            // Shown according to a converter over the same three view model values as the
            // favourites buttons.
            AddToBlockBtns.SetBinding(VisibilityProperty, GetVisibilityBinding(new SelfBlockEqualZeroToVisibleConverter()));
        }

        /// <summary>
        /// Login-trade and open-account buttons, whose visibility depends only on the block and the
        /// trade login state.
        /// </summary>
        private void CreateMyPositionPanel()
        {
            var leftPanel = CreatePanel("SelfStock.LoginTrade", "FavoriteBlockStockGridCtrl.LoginTrade", OnLoginTradeMouseDown, 150, 4);
            var rightPanel = CreatePanel("SelfStock.OpenAccount", "FavoriteBlockStockGridCtrl.OpenAccount", OnOpenAccountMouseDown);

            leftPanel.Width = 150;
            rightPanel.Width = 120;
            rightPanel.Margin = new Thickness(38, 0, 0, 0);
            var all = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            all.AddChild(leftPanel, Dock.Left);
            all.AddChild(rightPanel, Dock.Right);
            LoginAndOpenAccountBtns.Children.Add(all);
            LoginAndOpenAccountBtns.SetBinding(VisibilityProperty, GetPositionButtonVisibilityBinding(new MyPositionButtonVisbleConverter()));

            // Keeps IsTradeLogin current, so the position buttons re-evaluate when the user logs
            // in or out.
            trader_instance.IsLoginChanged += OnIsLoginChanged;
        }

        /// <summary>
        /// Logs the click, then goes through the same path as the F12 trade hotkey.
        /// </summary>
        private void OnLoginTradeMouseDown(object sender, MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25101, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "自选", "自选股", "我的持仓", "登录" });
            TradeHotKey.HandleF12();

        }
   
        private void OnOpenAccountMouseDown(object sender, MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25123, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "自选", "自选股", "我的持仓", "开户" });
            AdRequester.ShowOpenAccountWindow();
        }

        /// <summary>
        /// Copies the trader login flag into the view model the position buttons bind to.
        /// </summary>
        private void OnIsLoginChanged()
        {
            BlockFloatBtnsViewModel.IsTradeLogin = trader_instance.instance.is_loging;
        }
   
        /// <summary>
        /// Block membership callback. It acts only for the shown block, never for the recent block,
        /// and restarts the feed only while visible. Recent-list changes restart the feed
        /// themselves in AddSecurityToBlock and DelBlock.
        /// </summary>
        public virtual void OnBlockSecuritiesHandler(ReplyData e)
        {
            BlockSecuritiesChangedReplyData sender = e as BlockSecuritiesChangedReplyData;
            if (BlockStockId.id == sender.blockid)
            {
                if (BlockStockId.Equals(Blocks.my_recent))
                {
                    return;
                }
                if (IsVisible)
                {
                    _tableViewModel.RestartDataFeed();
                }
            }
        }

        /// <summary>
        /// Registers the membership callback when the widget is shown and removes it when hidden.
        /// </summary>
        private void FavoriteBlockStockGridCtrl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                BlockStockManager.current.RegistorBlockSecurities(OnBlockSecuritiesHandler);
            }
            else
            {
                BlockStockManager.current.UnregistorBlockSecurities(OnBlockSecuritiesHandler);
            }
        }

        /// <summary>
        /// Opens a new import window aimed at the shown block. The flags tell the import widget
        /// whether the target is a self or strategy block or the favourites list.
        /// </summary>
        private void ImportToBlockIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InitNewImportWindow(); 

            (BlockStockImportWidget as IBlock).block = BlockStockId;
            IwhereFromImport switchState = BlockStockImportWidget as IwhereFromImport;
            switchState.IsFromToBlocklist = BlockStockId.IsSelfBlockOrStrategyBlock();
            switchState.IsFromToFavorite = Blocks.my_favourite == BlockStockId;
            BlockStockPopupSecond.ShowDialog();
        }

        /// <summary>
        /// The converter receives Block, SecurityAmount and IsLessThanOneScreen in that order, all
        /// read from BlockFloatBtnsViewModel.
        /// </summary>
        protected virtual MultiBinding GetVisibilityBinding(IMultiValueConverter converter)
        {
            return new MultiBinding()
            {
                Bindings = 
                {
                    new Binding("Block") { Source = BlockFloatBtnsViewModel },
                    new Binding("SecurityAmount") { Source = BlockFloatBtnsViewModel },
                    new Binding("IsLessThanOneScreen") { Source = BlockFloatBtnsViewModel }
                },
                Converter = converter
            };
        }
        /// <summary>
        /// The converter receives Block then IsTradeLogin, for the position buttons.
        /// </summary>
        protected virtual MultiBinding GetPositionButtonVisibilityBinding(IMultiValueConverter converter)
        {
            return new MultiBinding()
            {
                Bindings = 
                {
                    new Binding("Block") { Source = BlockFloatBtnsViewModel },
                    new Binding("IsTradeLogin") { Source = BlockFloatBtnsViewModel }
                },
                Converter = converter
            };
        }
        /// <summary>
        /// Holds the state the float-button bindings read; this widget writes its block, count,
        /// one-screen and login values.
        /// </summary>
        protected BlockFloatBtnsViewModel BlockFloatBtnsViewModel { get; set; }
        /// <summary>
        /// 重新开启表格的数据推送
        /// 因为要求设置《只显示沪深A股》
        /// </summary>
        /// <param name="market"></param>
        public override void MarketChanged(string market)
        {
            _tableViewModel.MarketChanged(market);
        }

        /// <summary>
        /// 重新开启表格的数据推送
        /// </summary>
        public override void StartDataFeed()
        {
            _tableViewModel.StartDataFeed();
        }

        /// <summary>
        /// 结束数据推送
        /// </summary>
        public override void StopDataFeed()
        {
            _tableViewModel.StopDataFeed();
        }

        /// <summary>
        /// 自选股添加股票事件
        /// </summary>
        private void AddToWatchlistOrAddToBlock()
        {
            // Logs the new-user add action, then opens the add-securities window for the shown
            // block, owned by the parent window, with this widget passed along.
            WeldalioBratenor.Current.SendActionAnywhere(25029, PageNames.GlobalPage, BratenorInputDevice.None, BratenorUserInput._UNKNOWN_, BratenorBurying.None, new[] { "添加自选股", "新用户" });
            Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", WeldalioWindow.GetParentWindow(this) as Window, this, BlockStockId);
        }
        private void ShowImportSecurityDialog()
        {
            InitNewImportWindow();

            // Always targets the favourites list, whatever block is shown.
            IwhereFromImport switchState = BlockStockImportWidget as IwhereFromImport;
            switchState.IsFromToBlocklist = false;
            switchState.IsFromToFavorite = true;
            BlockStockPopupSecond.ShowDialog();
        }
        /// <summary>
        /// Closes and drops any earlier import window, then builds a new modal window. Its content
        /// is either the auto-import widget or the local image import widget, chosen by a special
        /// config flag. Only the second gets a minimum size of 650 by 285.
        /// </summary>
        private void InitNewImportWindow()
        {
            if (BlockStockPopupSecond != null)
            {
                BlockStockPopupSecond.Close();
                BlockStockPopupSecond = null;
            }
            BlockStockPopupSecond = new WeldalioWindow() { SizeToContent = SizeToContent.WidthAndHeight };
            BlockStockPopupSecond.SetTitleContentByKey("FavoriteBlockStockGridCtrl.ImportWatchList");
           if(Helpers.GetSpecialConfig(Functions.enable_self_stock_import_shortcut))             // 导入自选股列表是否显示插件
            {
                BlockStockImportWidget = ModuleHost.CreateWidget(WidgetKeys.AutoImportWatchList);
            }
            else
            {
                BlockStockImportWidget = (ModuleHost.CreateWidget(WidgetKeys.ShowImporWindows));    // 本地图片导入插件
                BlockStockPopupSecond.MinHeight = 285;
                BlockStockPopupSecond.MinWidth = 650;
            }
            BlockStockImportWidget.Tag = "favorite_create";
            BlockStockPopupSecond.SizeToContent = SizeToContent.WidthAndHeight;
            BlockStockPopupSecond.Content = BlockStockImportWidget;
            BlockStockPopupSecond.BorderThickness = new Thickness(1);
            BlockStockPopupSecond.Owner = WeldalioWindow.GetParentWindow(this) as Window;
            BlockStockPopupSecond.EnableEscapeQuit();
            BlockStockPopupSecond.EnableDragging(false);
            BlockStockPopupSecond.ShowInTaskbar = false;
            BlockStockPopupSecond.HideMaxAndMinBtn();
            (BlockStockImportWidget as IBlockStockSetable).BlockManager = this;
            BlockStockPopupSecond.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Full table setup for a block. The header scheme group comes from the block id for self
        /// or strategy blocks and from the shared favourite group otherwise. Sorting is cleared,
        /// and scroll and trend options are read from system config at this moment only. A new
        /// quote service is then built with the same header identity and block.
        /// </summary>
        private void ConfigureTable(Block block)
        {
            string head_group_id;
            if (BlockExtension.IsSelfBlockOrStrategyBlock(block))
            {
                head_group_id = list_head_scheme_manager.instance.get_block_type(block.id);
            }
            else
            {
                head_group_id = list_head_scheme_manager.instance.favorite_type;
            }
            TableGridIdentity _HeaderIdentity = new TableGridIdentity()
            {
                BoardTypeName = GridBoardTypes.StockCenter.ToString(),
                BoardType = (int)GridBoardTypes.StockCenter,
                HeadGroupUniqueID = head_group_id
            };
            _tableViewModel.ConfigurationProperties.HeaderSchemeIdentity = _HeaderIdentity;
            _tableViewModel.ConfigurationProperties.SortField = QuoteFields.zero;
            _tableViewModel.ConfigurationProperties.SortOrder = SortOrder.None;
            _tableViewModel.ConfigurationProperties.EnableHeaderMenu = true;
            _tableViewModel.ConfigurationProperties.EnableHeaderSwitch = true;
            _tableViewModel.ConfigurationProperties.IsEnableRestore = true;
            _tableViewModel.ConfigurationProperties.IsEnableAddStock = true;
            _tableViewModel.ConfigurationProperties.Block = block;
            _tableViewModel.ConfigurationProperties.ListUnSupportPushField = new List<Field>()// 不是全局报价服务要推送的字段
            {
                QuoteFields.upperlim, QuoteFields.lowerlim
            };
            // Page scrolling is on only when the configured list scroll type is Page.
            _tableViewModel.InteractionProperties.ScrollWholePage = SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.Page;
            _tableViewModel.InteractionProperties.ScrollLoop = SystemConfig.Instance.BaseSet.LoopPage;
            _tableViewModel.InteractionProperties.IsShowTrendWindow = SystemConfig.Instance.BaseSet.IsShowTrendWindow;
            _tableViewModel.StyleProperties.SortHeaderStyle = SortHeaderStyle.Huge;

            var favoriteStockQuoteService = new FavoriteStockQuoteService(_HeaderIdentity, QuoteFields.zero, SortOrder.None, "");
            favoriteStockQuoteService.Block = block;
            favoriteStockQuoteService.EnableHeaderSwitch();
            _tableViewModel.ConfigurationProperties.QuoteService = favoriteStockQuoteService;
        }

        #region 键盘精灵自选股联动
        public void DealLocation(KeyboardElfResultCastArgs agrs)
        {
        }
        #endregion

        #region Widget基类实现
        public string BoardType
        {
            get { return _boardType; }
            set
            {
                if (_boardType != value)
                {
                    _boardType = value;
                }
            }
        }


        /// <summary>
        /// The table view model cast to ICustomBusinessCast; null when it does not implement that
        /// interface.
        /// </summary>
        public ICustomBusinessCast CustomBusinessCast => _tableViewModel as ICustomBusinessCast;

        public bool IsCustomBusiness { get; set; }

        /// <summary>
        /// Wraps one valid security in a list for SecurityInGridChanged. It does nothing for a null
        /// or bad security, or when nobody has subscribed.
        /// </summary>
        public void CastSecurityChanged(Security security)
        {
            if (!Security.IsNullOrBad(security))
            {
                var securities = new List<Security>() { security };
                SecurityInGridChanged?.Invoke(securities);
            }
        }

        public override bool isLogicSealMember { get ; set ; }

        #endregion

        #region IBlockStockChangeSetable 实现
        /// <summary>
        /// Clears the table's local securities by assigning a new empty list.
        /// </summary>
        public void EmptyData()
        {
            _tableViewModel.ConfigurationProperties.LocalSecurities = new List<Security>();
        }

        /// <summary>
        /// Membership by block kind: self or strategy blocks ask the block manager, favourites
        /// check the self-stock list, and recent checks the recent-browse list. Any other block is
        /// reported as not containing the security.
        /// </summary>
        public bool IsInBlock(Block blockid, Security security)
        {
            if (blockid.IsSelfBlockOrStrategyBlock())
            {
                //查询自选股板块，或其它版块
                return BlockStockManager.current.IsInBlock(blockid, security);
            }
            else if (blockid.Equals(Blocks.my_favourite))
            {
                return NewProtocol.SelfStock.Contains(security);
            }
            else if (blockid.Equals(Blocks.my_recent))
            {
                return UserConfig.Current.securities.IndexOf(security) >= 0;
            }

            return false;
        }

        /// <summary>
        /// Adds by block kind and returns true for every block, including kinds it does not handle.
        /// For self or strategy blocks, the new codes are moved to the top when the add direction
        /// is Left, and then observers are notified.
        /// </summary>
        public bool AddSecurityToBlock(Block blockid, List<Security> codes)
        {
            if (blockid.IsSelfBlockOrStrategyBlock())
            {
                BlockStockManager.current.AddSecurityToBlock(blockid.id, codes);
                if (SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Left)
                {
                    BlockStockManager.current.ChangeSecuritiesToTop(blockid.id, codes);
                }

                BlockStockManager.current.NotifyUpdate();
            }
            else if (blockid.Equals(Blocks.my_favourite))
            {
                // Favourites: the Left direction adds the range with the extra flag set; any other
                // direction moves the codes to the end of the list.
                if (SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Left)
                {
                    NewProtocol.SelfStock.AddRange(codes, true);
                }
                else
                {
                    NewProtocol.SelfStock.MoveSecuritiesToEnd(codes);   // 后期需求：新加自选股总是添加到列表末尾
                }
            }
            else if (blockid.Equals(Blocks.my_recent))
            {
                // Recent-browse entries are added one at a time. The feed then restarts here,
                // because OnBlockSecuritiesHandler ignores the recent block.
                foreach (var security in codes)
                {
                    UserConfig.Current.add_recent_browser_security(security, null);
                }
                _tableViewModel.RestartDataFeed();
            }
            return true;
        }

        /// <summary>
        /// Removes by block kind, mirroring AddSecurityToBlock, and likewise returns true in every
        /// case.
        /// </summary>
        public bool DelBlock(Block blockid, List<Security> codes)
        {
            if (blockid.IsSelfBlockOrStrategyBlock())
            {
                BlockStockManager.current.DelSecurityToBlock(blockid.id, codes);
            }
            else if (blockid.Equals(Blocks.my_favourite))
            {
                NewProtocol.SelfStock.RemoveRange(codes);
            }
            else if (blockid.Equals(Blocks.my_recent))
            {
                foreach (var security in codes)
                {
                    UserConfig.Current.del_recent_browser_security(security);
                }
                _tableViewModel.RestartDataFeed();
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Switches blocks. It records the old block's dwell time unless IsDefault is set, resets
        /// the timer, builds the switch text, updates the table, rebuilds the menus, tells the view
        /// model and then logs the action. Example: switching away after 45 seconds enqueues 45
        /// seconds with the old block.
        /// </summary>
        public Block BlockStockId { get { return _BlockStockId; }
            set
            {
                if (!IsDefault)
                {
                    BlockStatistics.Enqueue(DateTime.Now - _blockDateTime, _BlockStockId);
                }
                _blockDateTime = DateTime.Now;

                // Built before the field changes, so it reads old name then new name; when
                // IsDefault is set, no switch text is built.
                string recordBehavior = IsDefault ? "" : "自选股，切换板块: " + _BlockStockId.name + " -> " + value.name;
                IsDefault = false;
                _BlockStockId = value;
                // ChangeBlock and SetMenuByBlock use the new value, and the view model update that
                // follows makes the float buttons' converters re-evaluate.
                ChangeBlock(value);
                //菜单工厂初始化
                SetMenuByBlock(value);
                BlockFloatBtnsViewModel.Block = value;
                // 自选股切换板块（包括打开应用时切换到最近浏览）
                WeldalioBratenor.Current.SendActionNew(24997, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new[] { "自选股", "切换板块" });
                WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(recordBehavior, this); // 板块切换
            }
        }
        /// <summary>
        /// Updates only the header identity and block on the existing table configuration. Sorting,
        /// scroll options and the quote service set by ConfigureTable stay in place.
        /// </summary>
        private void ChangeBlock(Block block)
        {
            string head_group_id;
            if (BlockExtension.IsSelfBlockOrStrategyBlock(block))
            {
                head_group_id = list_head_scheme_manager.instance.get_block_type(block.id);
            }
            else
            {
                head_group_id = list_head_scheme_manager.instance.favorite_type;
            }
            TableGridIdentity _HeaderIdentity = new TableGridIdentity()
            {
                BoardTypeName = GridBoardTypes.StockCenter.ToString(),
                BoardType = (int)GridBoardTypes.StockCenter,
                HeadGroupUniqueID = head_group_id
            };
            _tableViewModel.ConfigurationProperties.HeaderSchemeIdentity = _HeaderIdentity;
            _tableViewModel.ConfigurationProperties.Block = block;
        }

        /// <summary>
        /// Builds a fresh menu factory per block; it is not applied when the table has no quote
        /// service.
        /// </summary>
        private void SetMenuByBlock(Block block)
        {
            _menuFactory = new BlockSameMenus(block);
            _tableViewModel.ConfigurationProperties.QuoteService?.SetMenuBussiness(_menuFactory);
        }

        /// <summary>
        /// Opens the same add window as the float add button, logged under a different source tag.
        /// </summary>
        public void OpenBlockStockManage()
        {
            WeldalioBratenor.Current.SendActionAnywhere(25029, PageNames.GlobalPage, BratenorInputDevice.None, BratenorUserInput._UNKNOWN_, BratenorBurying.None, new[] { "添加自选股", "左侧小图标" });
            Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", WeldalioWindow.GetParentWindow(this) as Window, this, BlockStockId);
        }

        #region IBlockStockChangeSetable

        public ICollection<Security> Securities { get; set; }
        #endregion

        /// <summary>
        /// Table row callback: stores the securities and sets the float-button values.
        /// IsLessThanOneScreen is true when the total count fits in the passed collection, for
        /// example 3 total with 3 passed. It is false for 50 total with 20 passed.
        /// </summary>
        private void OnSecuritiesChanged(ICollection<Security> securities, int totalCount)
        {
            Securities = securities;
            BlockFloatBtnsViewModel.SecurityAmount = totalCount;
            BlockFloatBtnsViewModel.IsLessThanOneScreen = totalCount <= securities.Count;
        }

        /// <summary>
        /// Reports the new visibility to PipeServiceHost when a listener is set.
        /// </summary>
        private void OnVisibilityChanged(object a, DependencyPropertyChangedEventArgs e)
        {
            PipeServiceHost.OnComponentVisibilityChanged?.Invoke(this, (bool)e.NewValue);
        }
    }
}

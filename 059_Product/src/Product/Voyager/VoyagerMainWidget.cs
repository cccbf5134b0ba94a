/*
 * Builds the main window content: a left side bar beside a tab host of pages above a status bar,
 * topped by a dimming overlay grid and one shared tooltip. The constructor wires market switches,
 * keyboard commands, Windows power and session events, WM_COPYDATA traffic and server kick notices
 * to the handlers below; heavier start-up work runs on background tasks or from one-shot Loaded
 * handlers. Pages are created on demand by FindWidgetLayoutByName and cached in
 * dic_pagename_to_page, while PageStack drives Escape and Back navigation. Copy-data messages from
 * companion trading windows are decoded by type and either queued to TradeCopyDataReceiver or
 * handled in place, including writing DES-processed files under the users folder and answering
 * sync-state notices with an XML request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Win32;
using GalvoLin.Charting;
using Autofac;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.LayoutManager;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.PPC;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.controls.Rank;
using Weldalio.Sdk.@global;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Sylelia;
using Weldalio.Sdk.TradeData;
using Weldalio.Sdk.TradeProtocol;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Sdk.WebIntegration.CefBrowser;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.UI.Theming;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using Weldalio.Widgets;
using Product.Voyager.Trade;
using Product.Voyager.Trade.Legacy;
using Product.Voyager.Trade.TradeProtocol;
using Product.Voyager.Trade.TradeProtocol.TradeInterfaces;
using Weldalio.Sdk.LgtPublish;
using Product.Voyager.Injection;
using Weldalio.Screenshot.Controls;
using Weldalio.Screenshot.Helpers;
using Weldalio.Screenshot.ViewModels;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.ContextImpl;
using Weldalio.Sdk.ContentSecurity;
using Weldalio.Sdk.controls;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Screenshot;
using Weldalio.Screenshot.Interop;
using static Weldalio.Sdk.CopyData;
using Logger = Weldalio.Core.Protocols.Logger;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using RankControl = Weldalio.CompositeControl.RankControl;
using Functions = Weldalio.Sdk.Functions;
using NotifyType = Weldalio.Sdk.NotifyType;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Product.Voyager
{
    public partial class VoyagerMainWidget : ProductWidget, IGlobalHandleKeyDown, INewThemeColorChangedInterface, Weldalio.Sdk.IGloabalTipInterface
    {

        #region Constructor and Initialization

        /// <summary>
        /// 总被引入边栏切换会造成removechild crash,暂时改成这样
        /// </summary>
        public override bool isLogicSealMember
        {
            // The getter returns false every time and the setter discards its value, so whatever
            // is assigned, this widget reads as not being a sealed logic member.
            get { return false; }
            set { }
        }
        /// <summary>
        /// Starts collapsed and empty; CreateDefaultLayout puts it in the bottom row of mainLayout,
        /// and the constructor later fills it with dock_panel and makes it visible.
        /// </summary>
        protected readonly UserControl StatusBar = new UserControl { Visibility = Visibility.Collapsed };
        /// <summary>
        /// Status bar height in pixels. It sizes the bottom row of mainLayout, is that row's
        /// minimum height, sets StatusBar.MinHeight, and HideSpliter restores it.
        /// </summary>
        private readonly double status_bar_default_height = 26;
        private DockPanel dock_panel = new DockPanel { LastChildFill = true };
        protected readonly UserControl LeftSideBar = new UserControl();
        /// <summary>
        /// Vertical split with the page area on top and the status bar below. Its splitter stays
        /// disabled except while ShowSpliter is in effect.
        /// </summary>
        RecursiveLayouter mainLayout = new RecursiveLayouter();
        private Weldalio.NanoApps.LegacyPages.RankingIntegration _rankingIntergration;
        /// <summary>
        /// Created on first use. Ranking objects therefore exist only once a market change, a rank
        /// command or an online data request reaches them.
        /// </summary>
        private Weldalio.NanoApps.LegacyPages.RankingIntegration RankingIntergration
        {
            get
            {
                return this._rankingIntergration ?? (this._rankingIntergration = new Weldalio.NanoApps.LegacyPages.RankingIntegration());
            }
        }
        /// <summary>
        /// Holds the page splitter's enabled state from before full-screen, so the restore branch
        /// of ClawEventHandler can put it back as it was.
        /// </summary>
        bool _isEnable = false;
        /// <summary>
        /// True while the side bar fills the claw layout. ClawEventHandler and the side bar drag
        /// handler both test it, so full-screen is entered only once per cycle.
        /// </summary>
        bool _isFullScreen = false;
        /// <summary>
        /// Quote fields that InitCalcQuoteField adds to the realtime calc-field dispatcher. Each
        /// entry is cast to QuoteField there, and the entry built inline by id is added the same
        /// way as the named ones.
        /// </summary>
        readonly List<Field> _unSupportPushFields = new List<Field>
        {
            QuoteFields.ZPWPPL,QuoteFields.ZPWPPJE,QuoteFields.ZPJJL,QuoteFields.ZPJJJE,QuoteFields.DDE_MONEY,QuoteFields.NCZJ,
            QuoteFields.WPWPPL,QuoteFields.WPWPPJE,QuoteFields.WPJJL,QuoteFields.WPJJJE,QuoteFields.JJZF,QuoteFields.rise_limit_count,
            QuoteFields.turnover_rate,QuoteFields.market_capitalization,QuoteFields.PriceCageUpLimit,QuoteFields.PriceCageDownLimit,
            QuoteFields.JZZPJJLBZ,QuoteFields.AuctionTurnoverRate,new QuoteField(199190, "", FieldDataType.String, TradeClass.Extend),
            QuoteFields.BLOCK_DDE,QuoteFields.volume_ratio,QuoteFields.ZHANGDIFU_5D,QuoteFields.ZHANGDIFU_10D,QuoteFields.ZHANGDIFU_20D,QuoteFields.price_to_earning_ratio_new
        };
        /// <summary>
        /// Maps session tag values to the market keys recorded during a kick. For TagString
        /// "16,128,5", InsertDownMarketToNotify yields {HS_L2, ZJ_L2}: 16 and 32 share a key, and 5
        /// has no entry.
        /// </summary>
        private Dictionary<string, string> _dicTagsToUpLoadMarket = new Dictionary<string, string> { { "16", "HS_L2" }, { "32", "HS_L2" }, { "128", "ZJ_L2" } };
        /// <summary>
        /// Notify box and window for the Level-2 downshift prompt. The window's Closed event sets
        /// _level2DownShiftWindowIsClosed, which HandleKickUsers reads to decide whether to prompt
        /// again.
        /// </summary>
        Level2DownShiftNotifyBox _level2DownShiftNotifyBox;
        WeldalioWindow _level2DownShiftWindow;
        bool _level2DownShiftWindowIsClosed = false;

        /// <summary>
        /// Once InitCookie starts it, it ticks every 23 * 3600 * 1000 = 82,800,000 ms (23 hours) to
        /// run CheckCookie.
        /// </summary>
        private System.Timers.Timer timer_request_bratenor = new System.Timers.Timer();
        /// <summary>
        /// Fires after 900,000 ms (15 minutes). ClearLog stops it on its first tick, so it runs
        /// only once.
        /// </summary>
        private System.Timers.Timer timerClearLog = new System.Timers.Timer();

        public VoyagerMainWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Runs before CreateDefaultLayout, so the core language is already chosen while the
            // layout and the first page are built.
            InitWeldalioCoreLanguage(Languages.CurrentLanguageID);
            // Building the layout first means LayoutTab already holds the favourites page before
            // any handler below can reach it.
            Child = CreateDefaultLayout();
            this.Loaded += VoyagerMainWidget_Loaded;

            // The status bar widget is the only child of dock_panel, so LastChildFill stretches
            // it. It is given the default 26-pixel height.
            Widget status_bar = ModuleHost.CreateWidget(WidgetKeys.StatusBar);
            status_bar.Height = status_bar_default_height;
            dock_panel.AddChild(status_bar, Dock.Bottom);
            StatusBar.Content = dock_panel;
            StatusBar.Visibility = Visibility.Visible;

            // Components that the pipe service reports as visible join the MCP tool context
            // aggregator, and hidden ones leave it. The context then lists only what is on screen.
            PipeServiceHost.OnComponentVisibilityChanged = (provider, isVisible) =>
            {
                if (isVisible)
                    McpToolContextAggregator.Register(provider);
                else
                    McpToolContextAggregator.Unregister(provider);
            };
            // Keys go through on_key_down in the preview (tunnelling) phase, before child controls
            // inside the widget see them.
            this.PreviewKeyDown += (sender, e) => on_key_down(e);
            // Each time the data center comes online, the time-zone cache is cleared and ranking
            // data is requested again.
            NewProtocol.DataCenter.Onlined += () => data_request();
            // Subscribes to Microsoft.Win32.SystemEvents. A failure here is swallowed, and only
            // the resume and unlock session checks are lost.
            try
            {
                SystemEvents.PowerModeChanged += OnHandlePowerModeChanged;
                SystemEvents.SessionSwitch += OnHandleSessionSwitch;
            }
            catch (Exception) { }

            // Market switches are ignored until a tab is selected. The time-zone service, the
            // market start time, the data pool and the security service are updated even when the
            // window is minimized; the visual fan-out after that is skipped while it is minimized.
            DataService.MarketChanged += (sender, e) =>
            {
                if (LayoutTab.SelectedItem == null)
                    return;

                time_zone_market_info_service.instance.MarketChanged(e.market);
                MarketInitial.Current.RecordInitialTime(e.market);
                DataPool.MarketChanged(e.market);
                Singleton<SecurityService>.GetInstance().HandleMarketChanged(e.market);

                WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(this);
                if (parentWindow != null && parentWindow.WindowState == WindowState.Minimized)
                    return;

                // Notifies in this order: visible ChartPacks in the side bar, visible Widgets in
                // the selected page, every IMarketChanged in that page, top-level tab items that
                // are UserControls implementing IMarketChanged, the big trade warning, visible
                // floating widgets, and last the ranking integration.
                List<Widget> widgets = new List<Widget>();
                var chartPacks = VirtualTreeHelpers.FindVisualChildren<ChartPack>(LeftSideBar.Content as DependencyObject);
                if (chartPacks != null)
                    foreach (var chartPack in chartPacks.Where(p => p.IsVisible)) chartPack.MarketChanged(e.market);
                var pageWidgets = VirtualTreeHelpers.FindVisualChildren<Widget>(LayoutTab.SelectedItem as DependencyObject);
                if (pageWidgets != null)
                    widgets.AddRange(pageWidgets);
                foreach (var widget in widgets)
                {
                    if (widget.IsVisible)
                        widget.MarketChanged(e.market);
                }
                foreach (IMarketChanged child in VirtualTreeHelpers.FindVisualChildren<IMarketChanged>(LayoutTab.SelectedItem as DependencyObject))
                    child.MarketChanged(e.market);
                foreach (var item in LayoutTab.Items)
                {
                    if (item is UserControl && item is IMarketChanged)
                        (item as IMarketChanged).MarketChanged(e.market);
                }
                BigTradeWaring_instance.instance.MarketChanged(e.market);
                foreach (Widget floating in LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>().GetContentsOfTypeByLogicalTree<Widget>())
                {
                    if (floating.IsVisible)
                        floating.MarketChanged(e.market);
                }
                RankingIntergration.OnMarketChange(e.market);
            };

            // For WM_COPYDATA traffic, windows that HxDaemonManager recognises are handled there
            // and go no further. Every other sender goes through handle_copydata_message.
            FuncHandle += (hWnd, type, pStruct) =>
            {
                if (HxDaemonManager.IsHxdaemonWindow(hWnd))
                {
                    HxDaemonManager.HandleHxdaemonMsg(pStruct);
                    return;
                }
                handle_copydata_message(hWnd, type, pStruct);
            };

            // Parameters "80", "81", "83" and "810" open the summary rank on sh_sz_a, sh_a, sz_a
            // and BeiJingA, each with its own title key. Any other value, null included, falls
            // back to summary_rank_click.
            ConsoleCommands.goto_summary_rank_page.command_binding.Executed += (sender, e) =>
            {
                switch (e.Parameter?.ToString())
                {
                    case "80":
                        RankingIntergration.summary_rank_keyboard_elf_open(Blocks.sh_sz_a);
                        RankingIntergration.SetTitleKey("RankingIntergration.Title.Total");
                        return;
                    case "81":
                        RankingIntergration.summary_rank_keyboard_elf_open(Blocks.sh_a);
                        RankingIntergration.SetTitleKey("RankingIntergration.Title.SH");
                        return;
                    case "83":
                        RankingIntergration.summary_rank_keyboard_elf_open(Blocks.sz_a);
                        RankingIntergration.SetTitleKey("RankingIntergration.Title.SZ");
                        return;
                    case "810":
                        RankingIntergration.summary_rank_keyboard_elf_open(Blocks.BeiJingA);
                        RankingIntergration.SetTitleKey("RankingIntergration.Title.BJ");
                        return;
                    default:
                        RankingIntergration.summary_rank_click();
                        return;
                }
            };

            // Extended arguments carry a modifier and a key and go to onExtendKeyDown. Plain
            // arguments are unwrapped to their KeyEventArgs for on_key_down.
            ConsoleCommands.app_key_down_apply_command.command_binding.Executed += (sender, e) =>
            {
                if (e.Parameter is key_down_cast_args_ext)
                {
                    onExtendKeyDown(e.Parameter as key_down_cast_args);
                    return;
                }
                on_key_down((e.Parameter as key_down_cast_args).e);
            };

            // Parameter 0 only closes owned windows. If no window consumed Escape and the current
            // tab is a QuotationPage, a synthetic Escape is forwarded to its sub page. Any other
            // value goes straight to back navigation.
            ConsoleCommands.esc_return_command.command_binding.Executed += (sender, e) =>
            {
                if (Convert.ToInt32(e.Parameter) == 0)
                {
                    if (!EscCloseWindow(null))
                        return;
                    if (LayoutTab.SelectedItem is QuotationPage)
                    {
                        (LayoutTab.SelectedItem as QuotationPage).SubPage.HandlePreviewKeyDown(1, new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Escape));
                    }
                }
                else
                {
                    EscReturnFirstTag(new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Escape));
                }
            };

            ConsoleCommands.OpenPluginWindowCommand.command_binding.Executed += (sender, e) =>
            {
                // Commands without OpenPluginWindowEventArgs are ignored, as are plugins that
                // produce no float widget.
                OpenPluginWindowEventArgs args = e.Parameter as OpenPluginWindowEventArgs;
                if (args == null)
                    return;

                IPluginInfo plugin = PluginInfoFactory.GetPlugin(args.PluginId);
                UIElement floatWindow = PluginHelps.CreateFloatCustomWidget(plugin, false);
                if (floatWindow == null)
                    return;
                (floatWindow as ISecuritySettable).Security = args.Security;

                // Only a widget already hosted in a window is owned by the main window, tagged
                // with the security and tracked in ShowedWeldalioWindows. It leaves that list on
                // Unloaded once no window holds it.
                Window curWindow = Window.GetWindow(floatWindow);
                if (curWindow != null)
                {
                    curWindow.Owner = Application.Current.MainWindow;
                    curWindow.Tag = args.Security;
                    Helpers.ShowedWeldalioWindows.Add(floatWindow as Widget);
                    (floatWindow as FrameworkElement).Unloaded += (s, a) =>
                    {
                        if (Window.GetWindow(floatWindow) == null)
                        {
                            Helpers.ShowedWeldalioWindows.Remove(floatWindow as Widget);
                        }
                    };
                }
            };

            // The market start time is seeded from the server clock before InitBusinessServer
            // starts the background services, which is the last step of construction.
            HuaCodeManager.instance.HuaCodeReceived += HandleHuaCodeReceived;
            DataCenter.Current.KickUsers += HandleKickUsers;
            PageChanged += HandlePageChanged;
            this.Loaded += OnLoaded;
            MarketInitial.Current.StartTime = DataCenter.Current.ServerTimeV2;
            Languages.LanguageChanged += Languages_LanguageChanged;
            InitBusinessServer();
        }

        #endregion

        #region Members

        public System.Windows.Controls.UserControl trade_parent;
        public TradeClientHost trade;
        //用于P3大单分析小工具创建和关闭
        private Widget big_trade_analysis_tools = null;
        private WeldalioWindow module_window = null;
        private BlockShareWindow block_share_window = null; // 板块分享数据窗口

        ClawLayouter _layout;
        private RecursiveLayouter _clawLayouter;
        LeftSideBarWidget _sideBar;
        #endregion

        public Dictionary<string,FrameworkElement> dic_pagename_to_page = new Dictionary<string, FrameworkElement>();

        #region CopyData

        /// <summary>
        /// The low byte of COPYDATASTRUCT.dwData selects the message type in
        /// handle_copydata_message.
        /// </summary>
        const int CPYDATA_TYPE_MASK = 0xff;   //数据类型掩码

        const int CPYDATA_HQ_DATA = 0;       //指示数据的意义是hq数据
        const int CPYDATA_WND_HANDLE = 2;     //指示数据的意义是登初的窗口句柄

        const int CPYDATA_LOGIN_PASS = 7;    //指示数据的意义是登录的账号密码
        const int CPYDATA_TRANSFER_JSON_DATA = 20;
        const int CPYDATA_XD_CHANGE_USER = 22;    //指示数据的意义是交易客户端切换用户
        const int CPYDATA_HQ_DATA_XML = 12;   //指示数据的意义是hq数据的XML格式
        const int CPYDATA_EXTERN_DATA_XML = 13;
        const int CPYDATA_ASK_PASSPORT = 14;
        const int CPYDATA_SHOW_MINIXD = 16;   //是否显示行情迷你下单
        const int CPYDATA_GLT_STOCK_CHANGE = 160; // 国立通交易品种改变
        const int CPYDATA_READDES = 117;
        const int CPYDATA_WRITEDES = 118;
        const int CPYDARA_NOTIFY_SYNC_STATE = 119;
        const int CPYDATA_BRATENOR_WEITUO = 129;

        /// <summary>
        /// Event id passed to trader_instance.do_invoke when a sync_state=2 notice arrives.
        /// </summary>
        const int EVT_XIADAN_LOGIN = 0x100;

        private const int CPYDATA_WELDALIO_BUILD_LOG = 0xFFFD;
        #endregion

        const string EXTN_REQUEST_UID = "UID";
        const string EXTN_REQUEST_CMD = "Command";
        const string EXTN_REQUEST_CODE = "CodeList";
        const string EXTN_REQUEST_TIME = "DateTime";
        const string EXTN_REQUEST_DATA = "DataType";
        const string EXTN_REQUEST_DATE = "DATE";
        const string EXTN_REQUEST_MONEY = "MONEY";

        const string EXTN_REQUEST_MARKET = "market";

        const string XD_ZYY_TONGBU = "zyy_tongbu";
        const string XD_ZYY_MAIRU = "zyy_mairu";
        const string XD_ZYY_MAICHU = "zyy_maichu";
        const string XD_ZYY_BTNCLICKED = "zyy_btnclicked";



        /// <summary>
        /// Text digested into the DES key used by handle_cpydata_writedes.
        /// </summary>
        const string COPYDATA_KEY = " ";
        const int SW_MAXIMIZE = 3;
        const int SW_SHOW = 5;

        const int DATA_TYPE_MASK = 0x0f;   //数据类型掩码
        const int DATA_TYPE_NORMAL = 0;   //指示数据传输采用明文传送
        const int DATA_TYPE_ENCRYPT = 1;   //指示数据传输采用密文传送

        const string ACCOUNT_TRADE_CODE = "TradeCode";
        const string ACCOUNT_LOGIN_IN = "xd_login";
        const string ACCOUNT_LOGIN_EXIT = "xd_exit";
        const string ACCOUNT_USER_CHANGE = "xd_change";

        private Dictionary<IntPtr, TradeClientHost> trades = new Dictionary<IntPtr, TradeClientHost>();
        public const string PRICE_LINE_BID = "1";
        public const string PRICE_LINE_ASK = "2";
        List<DataPushJob> push_jobs = new List<DataPushJob>();
        private List<Security> trade_registor_securities = new List<Security>();
        Action<DataResponse> DoPushAction;

        #region InitBusinessServer
        private void InitBusinessServer()
        {
            // Starts the three services on a thread-pool task that is not awaited. An exception in
            // one skips the ones after it and is only logged.
            _ = Task.Run(() =>
            { try
                {
                    InitBratenor();
                    InitCalcQuoteField();
                    CefWinformBrowser.Initial();
                }
                catch (Exception e)
                {
                    Weldalio.Core.Protocols.Logger.Error("InitBusinessServer error" + e.Message, true);
                }
            });
        }
        #endregion

        #region common overriden member functions of ProductWidget
        /// <summary>
        /// Runs once, because it unsubscribes itself on the first Loaded. It registers the MCP
        /// services, makes each new pipe client connection resend the whole context, applies test
        /// settings, subscribes to ClawEvent and marks the claw manager as logged in.
        /// </summary>
        private void VoyagerMainWidget_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= VoyagerMainWidget_Loaded;
            RegisterMcpBuilder();
            // 客户端连接后，若面板已可见则立即重发完整上下文
            PipeServiceHost.OnClientConnected = () => McpToolContextAggregator.NotifyChanged();
            ProductHelpers.ApplyTestSetting();

            Action<ClawEvent> handler = ClawEventHandler;
            AggregatorInstance.EventAggregator.Subscribe(handler);

            IClawManager claw = WeldalioContextHelper.WeldalioContext.GetInterface<IClawManager>();
            claw.IsLoginSuccess = true;
            // 新登录但当前用户为游客 → 杀掉预热中的乐米进程（实验性）
            if (NewProtocol.CurrentToken.IsGuest && claw.IsLumiRun)
            {
                Logger.Info("[VoyagerMainWidget] Guest user detected, killing preheated Lumi process");
                claw.LumiClosed();
            }
        }
        /// <summary>
        /// Drives the side bar's full-screen state. JumpPage only asks the pipe client to restore,
        /// and only while full-screen; it changes nothing locally. Branch order matters: a
        /// FullScreen event that arrives while already full-screen fails the second test and
        /// matches the restore branch, so it acts as a toggle.
        /// </summary>
        private void ClawEventHandler(ClawEvent argEvent)
        {
            if (argEvent.JumpPage)
            {
                if (_isFullScreen)
                {
                    PipeServiceHost.Instance.SendCommandAsync("notify", "manual_restore");
                }

                return;
            }

            if (argEvent.NormalState)
            {
                _isFullScreen = false;
                _sideBar.IsFullScreen = false;
                _clawLayouter.SizeChanged -= OnSizeChanged;
            }
            else if (argEvent.FullScreen && !_isFullScreen && !argEvent.Hide)
            {
                _isFullScreen = true;
                _sideBar.IsFullScreen = true;
                // Saved before both splitters are disabled, so the restore branch can give the
                // page splitter back its earlier state.
                _isEnable = _layout.Splitter.IsEnabled;
                // The side bar spans the claw layout minus 2 pixels, and OnSizeChanged repeats
                // this on every resize while full-screen. The handler is removed before it is
                // added, so repeated entries never attach it twice.
                _sideBar.Width = _clawLayouter.ActualWidth - 2;
                _layout.Splitter.IsEnabled = false;
                _clawLayouter.Splitter.IsEnabled = false;
                _clawLayouter.SizeChanged -= OnSizeChanged;
                _clawLayouter.SizeChanged += OnSizeChanged;
                _sideBar.HideSelectState();
            }
            else if (argEvent.Collapsed || (_isFullScreen && !argEvent.Hide))
            {
                _clawLayouter.SizeChanged -= OnSizeChanged;
                _isFullScreen = false;
                _sideBar.IsFullScreen = false;
                // The restored width is a fixed 462 pixels, whatever the width was before
                // full-screen.
                _sideBar.Width = 462;
                _sideBar.LeftSideRestoreChanged(null);
                _layout.Splitter.IsEnabled = _isEnable;
                _clawLayouter.Splitter.IsEnabled = true;
                _sideBar.RestoreSelectState();
            }
            else if (argEvent.Hide)
            {
                _sideBar.RestoreSelectState();
                _clawLayouter.SizeChanged -= OnSizeChanged;
            }
        }

        /// <summary>
        /// Builds an Autofac container with the five MCP services, each registered one instance per
        /// lifetime scope, and hands it to McpServiceDispatcher as McpBridge's handler. The
        /// draw-line subscription service is registered as its shared Instance.
        /// </summary>
        private static void RegisterMcpBuilder()
        {
            ContainerBuilder builder = new ContainerBuilder();
            builder.RegisterType<McpDrawLine>().As<IMcpDrawLine>().InstancePerLifetimeScope();
            builder.RegisterType<McpChartIndicator>().As<IMcpChartIndicator>().InstancePerLifetimeScope();
            builder.RegisterType<McpPage>().As<IMcpPage>().InstancePerLifetimeScope();
            builder.RegisterType<McpComponent>().As<IMcpComponent>().InstancePerLifetimeScope();
            builder.RegisterType<McpPageLayout>().As<IMcpPageLayout>().InstancePerLifetimeScope();
            var container = builder.Build();
            McpBridge.Handler = new McpServiceDispatcher(container);
            McpBridge.RegisterLocalService<IDrawLineSubscriptionService>(DrawLineSubscriptionManager.Instance);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _sideBar.Width = _clawLayouter.ActualWidth - 2;
        }

        /// <summary>
        /// Uses the last dispatcher registered under SubscribeRealtime. When there is none, the
        /// null-conditional skips every add.
        /// </summary>
        private void InitCalcQuoteField()
        {
            var api = DataCenterService.GetDispatcher<ISubscribeRealtimeCalcFieldsDispatcher>(ApiGuids.SubscribeRealtime).LastOrDefault();

            foreach (var field in _unSupportPushFields)
                api?.CalcFields.TryAdd(field as QuoteField);
        }

        private static void InitBratenor()
        {
            BratenorController.Start();
        }
        /// <summary>
        /// BusinessServices.Services acts as a one-time guard. Once it is set, later calls return
        /// before the draw-line types are registered a second time.
        /// </summary>
        private static void InjectionBusiness()
        {
            //避免popview 二次
            if (Weldalio.Business.BusinessServices.Services != null)
                return;

            InjectionDrawLine();

            Weldalio.Business.BusinessServices.Services = new Injection.WeldalioBusinessServices();
        }
        /// <summary>
        /// Registers the draw-line implementations against their interfaces with the flags given,
        /// builds the controller, and then enables the vertical line function type.
        /// </summary>
        private static void InjectionDrawLine()
        {
            Weldalio.DrawLineLib.Interfaces.DrawLineControler.Current
                .RegisterType<WeldalioDrawLineTheme, Weldalio.DrawLineLib.Interfaces.IDrawlineTheme>(true)
                 .RegisterType<Injection.BusinessServices.WeldalioHttpService, Weldalio.DrawLineLib.Interfaces.IHttpService>(true)
                .RegisterType<WeldalioDrawLineAccountStorage, Weldalio.UGC.IAccountStorage>(true)
                .RegisterType<DrawlineShareManager, Weldalio.DataVisualization.Interface.IDrawlineShare>(true)
                .RegisterType<Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool.DrawLineChartFunction, Weldalio.DrawLineLib.Interfaces.IDrawLineChartFunction>(false)
                  .Build();

            Weldalio.DrawLineLib.Interfaces.DrawLineControler.Current.AddDrawLineFunctionType(Weldalio.DrawLineLib.Define.DrawLineFunctionType.VerticalLine);

        }
        #region Init Weldalio review
        /// <summary>
        /// Fonts are refreshed before the core language changes. The id is lower-cased so it
        /// compares with the lower-cased enum names.
        /// </summary>
        private void Languages_LanguageChanged(string lang_id)
        {
            LayoutCenterFactory.Instance.GetSingletonCenter<IStyleCenter>().UpdateFontsFromKey();
            InitWeldalioCoreLanguage(lang_id.ToString().ToLower());
        }
        /// <summary>
        /// Lower-cased en_us maps to En_Us and zh_tw maps to Zh_Tw. Every other id, unknown ones
        /// included, maps to Zh_Cn.
        /// </summary>
        private void InitWeldalioCoreLanguage(string langId)
        {
            if (langId == LanguageType.en_us.ToString().ToLower())
                WeldalioCoreLanguage.Current = LanguageKey.En_Us;
            else if(langId == LanguageType.zh_tw.ToString().ToLower())
                WeldalioCoreLanguage.Current = LanguageKey.Zh_Tw;
            else
                WeldalioCoreLanguage.Current = LanguageKey.Zh_Cn;
        }

        #endregion

        /// <summary>
        /// Splits the session's comma-separated tags. Each mapped market is added to the notify
        /// box's shared SessionTagString and returned in a set; unmapped tags are skipped and
        /// duplicates collapse.
        /// </summary>
        HashSet<string> InsertDownMarketToNotify(IDataSession session)
        {
            var tags = session.TagString.Split(',');
            Logger.Info("传来降档消息，链接下的市场" + session.TagString, true);
            HashSet<string> markets = new HashSet<string>();
            foreach (var tag in tags)
            {
                if (_dicTagsToUpLoadMarket.TryGetValue(tag, out var market))
                {
                    Level2DownShiftNotifyBox.SessionTagString.Add(market);
                    markets.Add(market);
                }

            }
            return markets;

        }

        /// <summary>
        /// Builds the 500x235 modal prompt owned by the main window. Its close button is hidden on
        /// load, and Closed sets the flag that HandleKickUsers checks.
        /// </summary>
        void CreateLevel2DownShiftWindow()
        {
            _level2DownShiftWindow = Level2KickNotifyBox.MakeNotifyWindow(_level2DownShiftNotifyBox, 500, 235, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "Level-2权限提醒");
            _level2DownShiftWindow.Loaded += (s, e) =>
            {
                _level2DownShiftWindow.CloseButton.Visibility = Visibility.Collapsed;

            };
            _level2DownShiftWindow.Closed += (s, e) =>
            {
                _level2DownShiftWindowIsClosed = true;
            };
        }
        /// <summary>
        /// Each call creates a new notify box, seeded with every open tab that implements
        /// IDownShiftPage. ShowDialog blocks until the prompt closes.
        /// </summary>
        void ShowLevel2DownShiftWindow()
        {
            //只用于第一次判断是否降档的逻辑
            _level2DownShiftNotifyBox = new Level2DownShiftNotifyBox();
            _level2DownShiftWindowIsClosed = false;
            foreach (var item in LayoutTab.Items)
            {
                if (item is IDownShiftPage downshiftPage)
                {
                    _level2DownShiftNotifyBox.DownShiftPages.Add(downshiftPage);
                }
            }

            CreateLevel2DownShiftWindow();
            _level2DownShiftWindow.ShowDialog();
        }
        /// <summary>
        /// Applies the downshift to newly kicked markets. A failure is logged and reported to APM,
        /// and auto-reconnect is re-enabled in finally whatever the outcome.
        /// </summary>
        async Task DownShift(HashSet<string> newDownShiftMarkets)
        {
            try
            {
                await _level2DownShiftNotifyBox.DownShiftMarket(newDownShiftMarkets, true).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error("ReciveDownShiftMessageAgainExcetion:" + e.Message, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo()
                        {
                            WidgetName = nameof(Level2DownShiftNotifyBox),
                            Business = nameof(HandleKickUsers),
                            Message = "再次收到降档消息后降档异常，异常情况可能是断网"
                        },
                        e
                    );

            }
            finally
            {
                DataCenter.Current.IsStopAutoConnected = false;
            }

        }
        /// <summary>
        /// Acts only on DataResponseV2 messages whose text contains ACTION=KICK in any letter case.
        /// HqUserOnline, with the downgrade notice enabled, takes the downshift path; every other
        /// kick shows a blocking 500x215 notice. Both paths run on the UI dispatcher and hold
        /// auto-reconnect off until they finish.
        /// </summary>
        private void HandleKickUsers(IDataSession session, DataResponse data_response)
        {

            if (data_response is DataResponseV2 response)
            {
                var resp = response.AsString();
                Logger.Info("Kick Message:" + resp, true);
                if (resp.ToUpper().Contains("ACTION=KICK"))
                { //可能被踢的前置机行情协议
                    if (resp.Contains("ERRORMSG=HqUserOnline") && Helpers.GetSpecialConfig(Functions.AllVersionDowngradeNotice,true))
                    {

                        //执行降档逻辑
                        Dispatcher.Invoke(async () =>
                        {
                            // Sets the stop flag and clears the auth bytes before closing every
                            // online session.
                            DataCenter.Current.IsStopAutoConnected = true;
                            NewProtocol.CurrentToken.ClearAuthBytes();
                            DataCenter.Current.CloseAllOnlineSession();
                            // Prompts on the first kick, or again once the prompt has closed
                            // without a downshift; auto-reconnect is re-enabled after the dialog
                            // returns. If a downshift has already happened, the new markets are
                            // downshifted without asking.
                            try
                            {
                                //先插入信息
                                var newDownShiftMarkets = InsertDownMarketToNotify(session);
                                //第一次检测是否降档启动
                                if (_level2DownShiftNotifyBox == null || (_level2DownShiftWindowIsClosed  && !Level2DownShiftNotifyBox.IsDownShift))
                                {
                                    ShowLevel2DownShiftWindow();
                                    DataCenter.Current.IsStopAutoConnected = false;
                                    return;
                                }
                                if (Level2DownShiftNotifyBox.IsDownShift)
                                    await DownShift(newDownShiftMarkets);
                            }
                            catch (Exception e)
                            {
                                Logger.Error("HqUserOnlineExcetion:" + e.Message, true);
                                DataCenter.Current.IsStopAutoConnected = false;
                            }
                        });
                    }
                    else
                    {
                       Dispatcher.Invoke(() =>
                        {
                        DataCenter.Current.IsStopAutoConnected = true;
                        Level2KickNotifyBox level2ForceNotifyBox = new Level2KickNotifyBox();
                        var root = Level2KickNotifyBox.MakeNotifyWindow(level2ForceNotifyBox, 500, 215, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "Level-2权限提醒");
                        root.Loaded += (s, e) =>
                        {
                            root.CloseButton.Visibility = Visibility.Collapsed;
                        };
                        _ = root.ShowDialog();
                        DataCenter.Current.IsStopAutoConnected = false;
                        });
                    }

                }
            }
        }
        /// <summary>
        /// Refreshes the MCP context on every page change. The trade-side page notification runs
        /// only when a Xiadan window handle exists. The security falls back to the SH index; if it
        /// is still bad, a trace is uploaded and nothing is sent.
        /// </summary>
        private async void HandlePageChanged(object sender, EventArgs e)
        {
            McpToolContextAggregator.NotifyChanged();
            if (e is PageChangedEventArgs args && XiaDanHelper.GetFirstHandle(XiaDanHelper.xidanName) != -1)
            {
                var sec = Helpers._Security;
                if (Security.IsNullOrBad(sec))
                    sec = releated_securites.sh_index;

                if (Security.IsNullOrBad(sec))
                {
                    TraceIDControl.Instance.AddTraceID(nameof(HandlePageChanged), (long)TraceIDModel.EmptyData, "页面切换数据异常", "页面切换数据异常", $"数据：{sec}");
                    TraceIDControl.Instance.UpLoadTraceRigthNow();
                    return;
                }

                var page = LayoutTab.SelectedItem as QuotationPage;
                // If DataPool has no name for the security, it is requested with cache, and the
                // notification is sent only when the reply contains it. The page name comes from
                // the selected QuotationPage's sub page, or else from the event args.
                if (DataPool.GetValue(sec, QuoteFields.security_name) == null)
                {
                    var data = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { sec }, new List<QuoteField>() { QuoteFields.security_name }, "");
                    RealtimeReplyDataWithCache realtime = new RealtimeReplyDataWithCache(data, new List<QuoteField> { QuoteFields.security_name });
                    if (realtime?.Data != null && realtime.Data.TryGetValue(sec, out var secDic) && secDic.TryGetValue(QuoteFields.security_name, out var secName))
                    {
                        if (LayoutTab.SelectedItem is QuotationPage selectedPage)
                        {
                            Singleton<TradeProtocolFactory>.GetInstance().PageChange.CreateNotifyPageProtocol(selectedPage.SubPage.page_name, sec, secName.ToString());
                        }
                        else
                        {
                            Singleton<TradeProtocolFactory>.GetInstance().PageChange.CreateNotifyPageProtocol(args.PageName, sec, secName.ToString());
                        }
                    }
                }
                else
                {
                    if (LayoutTab.SelectedItem is QuotationPage)
                    {
                        Singleton<TradeProtocolFactory>.GetInstance().PageChange.CreateNotifyPageProtocol(page.SubPage.page_name, sec,DataPool.GetValue(sec, QuoteFields.security_name).ToString());
                    }
                    else
                    {
                        Singleton<TradeProtocolFactory>.GetInstance().PageChange.CreateNotifyPageProtocol(args.PageName, sec, DataPool.GetValue(sec, QuoteFields.security_name).ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Pauses visible widgets, then probes the link with one realtime request for the SH
        /// index's latest price. If any response is bad, every online session is closed and the
        /// feeds stay paused. A null or all-good reply restarts feeds for the widgets visible at
        /// that moment.
        /// </summary>
        private async Task CheckSessions()
        {
            var widgets = VirtualTreeHelpers.FindVisualChildren<Widget>(this);
            foreach (var widget in widgets)
            {
                if (widget.IsVisible)
                    widget.StopDataFeed();
            }
            var responses = await NewProtocol.DataCenter.RequestRealtimeV2(new List<Security>() { releated_securites.sh_index }, new List<QuoteField> { QuoteFields.latest }, "");
            if (responses != null)
                if (responses.Any(response => response.IsBad))
                {
                    NewProtocol.DataCenter.CloseAllOnlineSession();
                    return;
                }
            foreach (var widget in widgets)
            {
                if (widget.IsVisible)
                    widget.RestartDataFeed();
            }
        }
        /// <summary>
        /// Only the resume transition acts: the time-zone cache is cleared and the sessions are
        /// rechecked.
        /// </summary>
        private async void OnHandlePowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Resume)
            {
                Weldalio.Core.Protocols.Logger.Info("休眠后唤醒", true);
                time_zone_market_info_service.instance.Clear();
                await CheckSessions();
            }
        }
        /// <summary>
        /// Unlock rechecks the sessions. Any other reason is only logged.
        /// </summary>
        private async void OnHandleSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                Weldalio.Core.Protocols.Logger.Info("OnHandleSessionSwitch:系统解锁", true);
               await CheckSessions();
            }
            else
            {
             Weldalio.Core.Protocols.Logger.Info("OnHandleSessionSwitch:" + e.Reason.ToString(), true);
            }
            
        }
        /// <summary>
        /// Runs once. Everything after the unsubscribe runs on a thread-pool task, and the trade
        /// preload is posted back to the UI at ApplicationIdle priority. InitJiepan and
        /// RequestShangHaiStockName are started without being awaited.
        /// </summary>
        private void OnLoaded(object o, RoutedEventArgs e)
        {
            this.Loaded -= OnLoaded;
            Task.Run(() =>
            {
                if (Helpers.GetSpecialConfig(Functions.PreloadXiadan, true))
                {
                    Dispatcher.InvokeAsync(() =>
                    {
                        trade_commands.instance.call_preLoad_xia_dan("", "-sc 600", "");
                    }, DispatcherPriority.ApplicationIdle);
                }

                InitCookie();

                CleanVoteAndLog();
                InitTraceWorker();
                InitJiepan();
                RequestShangHaiStockName();
                LumiUpdateService.Instance.CheckOnStartupAsync();
            });
        }
        /// <summary>
        /// Reading Instance creates the TraceIDControl singleton before the pack worker starts and
        /// uploads DNS data.
        /// </summary>
        static void InitTraceWorker()
        {
            _ = TraceIDControl.Instance;
            TracePackWork tracePackWork = new TracePackWork();
            tracePackWork.StartWork();
            tracePackWork.UpLoadDnsRightNow();
        }
        /// <summary>
        /// 上面从实时行情拿了，沪股可以那个数据源，有个默认值，随便拿一只也行，否则从本地个股行情的sqlite拿并且存储到内存
        /// </summary>
        async Task RequestShangHaiStockName()
        {
            // The sqlite-backed load runs only when V1 quotes are supported. The two market
            // requests run one after the other, USHI first.
            if (DataCenter.Current.IsHqSupportV1)
            {
                await StockNameSqlite.Instance.RequestStockName();
            }
            await StockNameRequestManager.instance.RequestStockName(Markets.USHI);
            await StockNameRequestManager.instance.RequestStockName(Markets.USZI);
        }
        /// <summary>
        /// The timer repeats, so CheckCookie runs about once every 23 hours for as long as the
        /// client stays open.
        /// </summary>
        private void InitCookie()
        {
            timer_request_bratenor.Interval = 23 * 3600 * 1000d;
            timer_request_bratenor.Start();
            timer_request_bratenor.Elapsed += CheckCookie;
        }
        /// <summary>
        /// Timer ticks arrive on a pool thread, so the cookie check is posted to the UI dispatcher.
        /// </summary>
        private void CheckCookie(object sender, ElapsedEventArgs e)
        {
            Dispatcher.BeginInvoke(async () => 
            {
                //当客户端打开一段时间之后，超过4天会过期，所以需要加个定时器监控，检查客户端是否少于1天的过期时间，如果小于1天则直接更新cookie中TicketDate字段，保证客户端一直有效
                await CookieManager.CheckAndUpdate().ConfigureAwait(false);
            });    
        }
        /// <summary>
        /// If a user.vote marker exists in the base directory, it is deleted together with
        /// has_voted.xml. The one-shot log timer is then started.
        /// </summary>
        private void CleanVoteAndLog()
        {

            var voteFile = AppDomain.CurrentDomain.BaseDirectory + "user.vote";
            if (File.Exists(voteFile))
            {
                WeldalioFileHelper.Delete(AppDomain.CurrentDomain.BaseDirectory + @"users/config/has_voted.xml");
                WeldalioFileHelper.Delete(voteFile);
            }
            //清除15分鐘的日誌
            timerClearLog.Interval = 900000;
            timerClearLog.Start();
            timerClearLog.Elapsed += ClearLog;
        }
        /// <summary>
        /// Stops the timer first, so the log pruning runs once. The value 100 is passed to
        /// ClearLogFile as it is.
        /// </summary>
        private void ClearLog(object sender, ElapsedEventArgs e)
        {
            timerClearLog.Stop();
            LoggerHelpers.ClearLogFile(100);
        }
        /// <summary>
        /// Keys are ignored while a TextBox, a RichTextBox or an active web browser has focus, so
        /// typing is untouched. Escape and Back run three stages in turn: close owned windows, then
        /// clear chart cross lines or sub page state, and only then step back a page. Any stage
        /// that consumes the key ends the chain.
        /// </summary>
        public void on_key_down(KeyEventArgs e)
        {
            if (Keyboard.FocusedElement != null && (Keyboard.FocusedElement is TextBox || Keyboard.FocusedElement is RichTextBox))
                return;

            if (CefBrowserHelper.IsWebBrowserActivate(Keyboard.FocusedElement))
                return;

            if (e.Key == Key.Escape)
            {
                if (!EscCloseWindow(e))
                {
                    Logger.Info("cloase the esc_close_window", true);
                    e.Handled = true; return;
                }
                if (!esc_close_history_popup_and_cross_line(e))
                {
                    Logger.Info("cloase the esc_close_window", true);
                    return;
                }
                Logger.Info("EscReturnFirstTag start", true);
                EscReturnFirstTag(e);
                Logger.Info("EscReturnFirstTag end", true);
            }
            else if (e.Key == Key.Back)
            {
                if (!EscCloseWindow(e))
                {
                    Logger.Info("cloase the esc_close_window", true);
                    e.Handled = true; return;
                }
                if (!esc_close_history_popup_and_cross_line(e))
                    return;

                EscReturnFirstTag(e);
            }
            else if (e.Key == Key.F1)
            {
                // F1 and F2 work as toggles. Pressing again while the matching page is shown steps
                // back; see go_to_stand_along_page.
                go_to_stand_along_page(e, "transaction_history_page");
            }
            else if (e.Key == Key.F2)
            {
                go_to_stand_along_page(e, "price_and_volume_distribution_page");
            }
            else if (e.Key == Key.F3)
            {
                // F3 and F4 switch to the quotation page and cast fixed securities, USHI 1A0001
                // and USZI 399001, as keyboard elf results tagged as coming from F3/F4.
                KeyboardElfResultCastArgs arg = new KeyboardElfResultCastArgs
                {
                    from_type = where_from_type.is_form_F3_F4,
                    new_security = new Security("USHI", "1A0001"),
                };
                BratenorData.add_cur_to_module_op(B_Actions.G_To_Page, BratenorInputDevice.KeyboardKey, BratenorUserInput.ShortcutKeys);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(arg, ParentWindow);
            }
            else if (e.Key == Key.F4)
            {
                KeyboardElfResultCastArgs arg = new KeyboardElfResultCastArgs
                {
                    from_type = where_from_type.is_form_F3_F4,
                    new_security = new Security("USZI", "399001"),
                };
                BratenorData.add_cur_to_module_op(B_Actions.G_To_Page, BratenorInputDevice.KeyboardKey, BratenorUserInput.ShortcutKeys);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(arg, ParentWindow);
            }
            else if (e.Key == Key.F6)
            {
                // F6 opens favourites, passing args that carry the my_favourite block.
                KeyboardElfResultCastArgs arg = new KeyboardElfResultCastArgs
                {
                    new_security = new Security("SPECIAL", "06"),
                    block = Blocks.my_favourite
                };
                BratenorData.add_cur_to_module_op(B_Actions.G_To_Page, BratenorInputDevice.KeyboardKey, BratenorUserInput.ShortcutKeys);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.FavouritesPage, arg);
            }
            else if (e.Key == Key.F12)
            {
                // F12 is logged as a key-pack action before TradeHotKey handles it.
                WeldalioBratenor.Current.SendActionNew((int)BratenorMenus.Menu_Key_Pack, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "F12" });
                TradeHotKey.HandleF12();
            }

            else if (e.Key == Key.F10 || e.SystemKey == Key.F10)
            {
                // F10 can arrive as a system key, so both Key and SystemKey are checked.
                QuotationPageHandlePreviewKeyDown(e);
            }
            else if (e.Key == Key.LeftAlt || e.SystemKey == Key.LeftAlt || e.Key == Key.RightAlt || e.SystemKey == Key.RightAlt)
            {
                // Left and right Alt presses are marked handled here and go no further.
                e.Handled = true; return;

            }
            else if (e.Key == Key.F5 || e.Key == Key.Return)
            {
                QuotationPageHandlePreviewKeyDown(e);
            }
            else if (e.Key == Key.F8)
            {
                // F8 moves the quotation page to the next period and consumes the key. On any
                // other page the key passes through.
                if (LayoutTab.SelectedItem is QuotationPage)
                {
                    (LayoutTab.SelectedItem as QuotationPage).change_to_next_period(true);
                    e.Handled = true; return;

                }
            }
            else if (e.Key.ValueAsInt32() == CPYDATA_TRANSFER_JSON_DATA || e.Key.ValueAsInt32() == 19)
            {
                // Keys whose numeric value is 19 or 20 go to the quotation page; 20 is compared
                // through CPYDATA_TRANSFER_JSON_DATA.
                QuotationPageHandlePreviewKeyDown(e);
            }
            //添加截图快捷键调用
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.S, ModifierKeys.Alt))
            {

                // Alt+S records the screenshot action, then starts image recognition.
                WeldalioBratenor.Current.SendActionNew(24578, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "圈选", "快捷键" });
                AimeImageRecongnition();
            }
        }
        /// <summary>
        /// 应用级快捷键处理，A5应用级快捷键迁移，用户设置在P2以后的A5接口处理，不在这里处理
        /// </summary>
        public void onExtendKeyDown(key_down_cast_args args)
        {
            // Only the extended arguments carry modifiers. Alt+S starts the same image recognition
            // as in on_key_down, and every other combination is ignored.
            if (args is not key_down_cast_args_ext arg)
                return;
            if (arg.ModifierKeys == ModifierKeys.Alt && arg.InputKey == Key.S)
            {
                AimeImageRecongnition();

            }
        }
        /// <summary>
        /// Builds a tip but does not open it; callers chain OpenTip. TextKey is assigned only when
        /// it is non-empty, and a null offset becomes (0, 0).
        /// </summary>
        private static MildTip ShowMildTip(string text, FrameworkElement targetUI, string textKey = "", (double TopOffset, double LeftOffset)? offset = null, int durationTime = 3, DirectionType direction = DirectionType.Center, TipIconType tipIconType = TipIconType.BigWarning, BubbleCloseType closeType = BubbleCloseType.CloseButton)
        {
            MildTip tip = new MildTip(targetUI)
            {
                DirectionType = direction,
                Text = text,
                TipTypeKey = tipIconType,
                CloseType = closeType,
                AutoCloseDuration = durationTime,
            };
            if (!string.IsNullOrEmpty(textKey))
                tip.TextKey = textKey;
            tip.Offset = offset.HasValue ? offset.Value : (TopOffset: 0.0, LeftOffset: 0.0);
            return tip;
        }
        /// <summary>
        /// The side bar is gated per page type. The quotation page reads
        /// LeftSideBar/EnableQuotation and every other page reads LeftSideBar/EnableTable; only a
        /// case-insensitive "true" enables it.
        /// </summary>
        private static bool IsSideBarSupport()
        {
            return (ModuleHost.CurrentPageName == PageNames.QuotationPage && personal_center.instance.GetValue("LeftSideBar/EnableQuotation").ToLower().Equals("true")) ||
                (ModuleHost.CurrentPageName != PageNames.QuotationPage && personal_center.instance.GetValue("LeftSideBar/EnableTable").ToLower().Equals("true"));
        }
        /// <summary>
        /// Captures from the main window's screen rectangle, starting at the mouse point; the
        /// rectangle is shrunk by the screenshot margins when the window is maximized. The config
        /// loaded first is reset in finally, even when the capture throws.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapSource GetClientScreenShoot(NativeMethods.POINT pt)
        {
            Logger.Info("GetClientScreenShoot Begin");
            WinApi.RECT winBounds = new WinApi.RECT();
            WinApi.GetWindowRect(Application.Current.MainWindow.GetHandle(), ref winBounds);
            Rect bounds = new Rect(winBounds.left, winBounds.top, winBounds.right - winBounds.left, winBounds.bottom - winBounds.top);
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                bounds = RectHelper.ShrinkRect(bounds, Weldalio.Screenshot.Controls.WeldalioScreenshootWindow.LEFT_MARGIN, Weldalio.Screenshot.Controls.WeldalioScreenshootWindow.BOTTOM_MARGIN);
            try
            {
                WeldalioScreenshootHelper.LoadConfig(ShootMode.CuttingAndDrawing, long.MaxValue, AnchorPosition.TopLeft, true);
                return WeldalioScreenshootHelper.Instance.StartScreenshot(WeldalioScreenMode.ClientScreenshot, pt, bounds, true).Item1;
            }
            finally
            {
                WeldalioScreenshootHelper.ResetConfig();
                Logger.Info("GetClientScreenShoot End");
            }
        }
        /// <summary>
        /// With one page or none on the stack, the stack is cleared and favourites opens. Otherwise
        /// the second-to-last page is selected and the last is dropped: [Fav, Quote, Info] becomes
        /// [Fav, Quote] with Quote shown. The tab command and PageChanged are raised after that.
        /// </summary>
        public override void CallReturnBack()
        {
            if (PageStack.Count <= 1)
            {
                PageStack.Clear();
                KeyboardElfResultCastArgs e = new KeyboardElfResultCastArgs();
                e.new_security = new Security("SPECIAL", "06");
                BratenorData.add_cur_to_module_op(B_Actions.G_To_Page, BratenorInputDevice.KeyboardKey, BratenorUserInput.ShortcutKeys);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.FavouritesPage, null);
                return;
            }

            if (PageStack.Count > 1)
            {
                //多进一击的特殊要求
                var page = PageStack[PageStack.Count - 2];
                LayoutTab.SelectedItem = page;
                PageStack.Remove(PageStack[PageStack.Count - 1]);

                ConsoleCommands.primary_tab_active_command.command.Execute(page, ParentWindow);
                Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.RaisePageChanged(this, new Weldalio.Sdk.ModuleModel.PageChangedEventArgs { PageName = Weldalio.Sdk.ModuleModel.ModuleHost.CurrentPageName });
            }
        }


        /// <summary>
        /// Requires the side bar to be enabled and the mouse to be on the main window's screen. It
        /// then captures, uploads the image as base64, validates the result and, on Success, opens
        /// the side bar and web panel with the image URL. An empty URL or a non-success result
        /// shows an error tip, and any exception is logged and sent to APM.
        /// </summary>
        private async void AimeImageRecongnition()
        {
            try
            {
                if (!IsSideBarSupport())
                {
                    ShowMildTip("", Application.Current.MainWindow, "KeyStatistics.LeftSideBarWarn", new(0,100), 1, direction: DirectionType.Center, tipIconType: TipIconType.CommonTip, closeType: BubbleCloseType.AutoClose).OpenTip();
                    Logger.Info("AimeImageRecongnition SideBar not Support Exit");
                    return;
                }
                var screen = System.Windows.Forms.Screen.FromHandle(Application.Current.MainWindow.GetHandle());
                NativeMethods.POINT pt = Win32Helper.GetPhysicalMousePosition();
                if (!screen.Bounds.Contains(pt.X, pt.Y))
                {
                    ShowMildTip(Languages.GetCurrentLanguageText("当前仅支持分析客户端内容，您可以移动鼠标至端内再圈选!"),Application.Current.MainWindow,"",new(0,100), 2, direction: DirectionType.Center, tipIconType: TipIconType.CommonTip, closeType: BubbleCloseType.AutoClose).OpenTip();
                    Logger.Info("AimeImageRecongnition out of bounds Exit");
                    return;
                }
                // FigureCount is read right after the capture. Whether shapes were drawn on the
                // screenshot decides both the question text and IsCircled.
                var source = GetClientScreenShoot(pt);
                //判断是否进行了圈选
                bool isCircled = WeldalioScreenshootHelper.Instance.ConfigModel.FigureCount > 0;
                if (source != null)
                {
                    WeldalioBratenor.Current.SendActionNew(24578, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "圈选", "发送" });
                    // The analysing tip closes only when told to, so each path after the upload
                    // closes it explicitly before showing the outcome.
                    var tip = ShowMildTip(Languages.GetCurrentLanguageText("正在分析中..."), Application.Current.MainWindow, "", new(0, 100), 3, direction: DirectionType.Center, tipIconType: TipIconType.DisPlay, closeType: BubbleCloseType.Manual);
                    tip.OpenTip();
                    var imageUrl = await LgtPublishManager.GetUploadBase64ImageUrlAync(source, "3", "b2c");
                    if (string.IsNullOrEmpty(imageUrl))
                    {
                        tip.Close();
                        ShowMildTip(Languages.GetCurrentLanguageText("上传失败了，请再试一次吧！"), Application.Current.MainWindow, "", new(0, 100), 3, direction: DirectionType.Center, tipIconType: TipIconType.SMSErrors, closeType: BubbleCloseType.CloseButton).OpenTip();
                        return;
                    }
                    var contentSecurityResult = await ContentSecurityValidate.ValidateImageAsync(new RequestAimeModel
                    {
                        Content = imageUrl,
                        QAType = "2",
                        UserId = NewProtocol.CurrentToken.Info.UserID,
                        Source = "jalsavan_pc_weldalio_AIQX",
                        MediaType = "IMAGE"
                    });
                    tip.Close();
                    switch (contentSecurityResult)
                    {
                        // Success preloads the side bar first and then sends the image question.
                        // The default branch covers every result other than Success and Fail.
                        case ContentSecurityResult.Success:
                            //预加载AI小结
                            var preEvent_= new LeftSideBarChangeEventArgs()
                            {
                                OpenAime = true,
                                UpdateSetting = true,
                                PreArgs = new KeyboardElfResultCastArgs()
                            };
                            ConsoleCommands.LeftSideBarChangeCommand.command.Execute(preEvent_, Application.Current.MainWindow);
                            //开启截图分析
                            var eventArgs = new WebBrowserChangeEventArgs()
                            {
                                ArgsType = WebBrowserChangeEventArgs.EventArgsType.Image,
                                AimeQuestion = isCircled ? "对图中圈选部分的内容做进一步解读" : "对图片内容做进一步解读",
                                ImageUrl = imageUrl,
                                IsCircled = isCircled
                            };
                            ConsoleCommands.WebBrowserChangeCommand.command.Execute(eventArgs, Application.Current.MainWindow);
                            break;
                        default:
                            ShowMildTip(Languages.GetCurrentLanguageText("上传失败了，请再试一次吧！"), Application.Current.MainWindow, "", new(0, 100), 3, direction: DirectionType.Center, tipIconType: TipIconType.SMSErrors, closeType: BubbleCloseType.CloseButton).OpenTip();
                            break;
                        case ContentSecurityResult.Fail:
                            ShowMildTip(Languages.GetCurrentLanguageText("很抱歉，您截取的图片审核未通过，请重新截取合适的图片上传！"), Application.Current.MainWindow, "", new(0, 100), 3, direction: DirectionType.Center, tipIconType: TipIconType.SMSErrors, closeType: BubbleCloseType.CloseButton).OpenTip();
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("AimeImageRecongnition error " + e.Message,true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                         new WidgetStatisticInfo()
                         {
                             WidgetName = nameof(VoyagerMainWidget),
                             Business = nameof(AimeImageRecongnition),
                             Message = "AimeImageRecongnition exit on exception!"
                         },
                         e
                     );
            }
        }
        /// <summary>
        /// Forwards the key to the selected QuotationPage with a null sender. On any other page the
        /// key is dropped.
        /// </summary>
        private void QuotationPageHandlePreviewKeyDown(KeyEventArgs args)
        {
            QuotationPage quotationPage = LayoutTab.SelectedItem as QuotationPage;
            if (quotationPage != null)
                quotationPage.HandlePreviewKeyDown(null, args);
        }
        /// <summary>
        /// 板块分享数据接收处理
        /// </summary>
        private async void HandleHuaCodeReceived(HuaCodeHead head, string data)
        {
            // Only BlockShare payloads whose Compress or EnCode is "None" open a window, and other
            // BlockShare payloads do nothing. Any other function shows the unsupported-version
            // dialog.
            if (head.Fuction == HRemoteFuctions.BlockShare.ToString())
            {
                if (head.Compress == "None" || head.EnCode == "None")
                {
                    // 关闭之前的窗口
                    if (block_share_window != null && block_share_window.IsVisible)
                    {
                        // A visible earlier share window is closed first, so only one share window
                        // stays open.
                        block_share_window.Close();
                        block_share_window = null;
                    }

                    // 使用自定义窗口
                    block_share_window = new BlockShareWindow
                    {
                        Owner = ParentWindow
                    };
                    // The new window is shown only if the XML data loads successfully.
                    if (await block_share_window.LoadDataFromHuaCodeXml(data, head.GetSecuryName()))
                    {
                        block_share_window.Show();
                    }
                }
            }
            else
            {
                ShowNoHuaCodeSupportDialog();
            }
        }


        /// <summary>
        /// A modal one-button notice centred on screen. Its content text acts as a link: it is
        /// underlined on hover and opened in the browser on click.
        /// </summary>
        public void ShowNoHuaCodeSupportDialog()
        {
            NotifyBox notifyBox = new NotifyBox();
            notifyBox.Mode = NotifyType.OneButtonWithLeft;
            notifyBox.MessageTitle.Content = "您目前的版本可能过低，不能打开\r\n该口令，建议您下载最新版本体验:";
            notifyBox.MessageTitle.Width = 250;
            notifyBox.MessageTitle.SetForegroundKey(BrushKeys.C2);
            notifyBox.MessageTitle.SetResourceReference(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            notifyBox.MessageContent.Width = 250;
            notifyBox.MessageContent.Text = "http://activity.example/html/xb/160809/index.html";
            notifyBox.MessageContent.MouseEnter += (sender, e) =>
            {
                (sender as TextBlock).TextDecorations = System.Windows.TextDecorations.Underline;
            };
            notifyBox.MessageContent.MouseLeave += (sender, e) =>
            {
                (sender as TextBlock).TextDecorations = null;
            };
            notifyBox.MessageContent.MouseDown += (sender, e) =>
            {
                ExplorerHelper.OpenHttp("http://activity.example/html/xb/160809/index.html");
            };
            notifyBox.LeftButton.Content = "了解";
            notifyBox.RightButton.Visibility = Visibility.Collapsed;
            var icon = new WeldalioIcon("DrawingGroup.About");
            icon.SizePattern = IconSizePattern.Style7;
            notifyBox.ImageLabel.Content = icon;
            var win = notifyBox.MakeNotifyWindow(notifyBox, 380, 180, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");
            win.ShowDialog();
        }

        /// <summary>
        /// Same back navigation as CallReturnBack, and it also sets CurrentPageName and tells the
        /// side bar which page is now shown. Afterwards the shared security is restored from
        /// PageSecurityMap, and the page name is replaced by the page's own PageName when it
        /// implements IPageSettable.
        /// </summary>
        void EscReturnFirstTag(KeyEventArgs e)
        {
            if (PageStack.Count <= 1)
            {
                PageStack.Clear();
                KeyboardElfResultCastArgs ee = new KeyboardElfResultCastArgs();
                ee.new_security = new Security("SPECIAL", "06");
                BratenorData.add_cur_to_module_op(B_Actions.G_To_Page, BratenorInputDevice.KeyboardKey, BratenorUserInput.ShortcutKeys);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.FavouritesPage, null);
            }

            if (PageStack.Count > 1)
            {
                var page = PageStack[PageStack.Count - 2];
                LayoutTab.SelectedItem = page;
                Weldalio.Sdk.ModuleModel.ModuleHost.CurrentPageName = page.Name;
                PageStack.Remove(PageStack[PageStack.Count - 1]);
                ConsoleCommands.primary_tab_active_command.command.Execute(page, ParentWindow);
                Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.RaisePageChanged(this, new Weldalio.Sdk.ModuleModel.PageChangedEventArgs { PageName = Weldalio.Sdk.ModuleModel.ModuleHost.CurrentPageName });
                LeftSideBarChangeEventArgs arg = new LeftSideBarChangeEventArgs();
                arg.GoToPageName = ModuleHost.CurrentPageName;
                ConsoleCommands.LeftSideBarChangeCommand.command.Execute(arg, Application.Current.MainWindow);
            }
            Helpers._Security = GetPageSecurityByName(ModuleHost.CurrentPageName);
            var pageSetable = FindWidgetLayoutByName(ModuleHost.CurrentPageName) as IPageSettable;
            if (pageSetable != null)
            {
                ModuleHost.CurrentPageName = pageSetable.PageName;
            }
        }
        /// <summary>
        /// Falls back to the current Helpers._Security when the page has no mapped security.
        /// </summary>
        Security GetPageSecurityByName(string pageName)
        {
            Security sec;
            if (!PageSecurityMap.TryGetValue(FindWidgetLayoutByName(pageName), out sec))
                return Helpers._Security;

            return sec;
        }

        /// <summary>
        /// Returns false when the window consumed Escape, which stops further handling. A
        /// RankControl window with a handler consumes it only when its Tag equals ActivitedFlg.
        /// Other windows run their handler, or are closed when Enable_close_window is set, and
        /// consume Escape only if they were visible. Windows with neither are left alone.
        /// </summary>
        bool SolveCloseWindowLogic(WeldalioWindow window)
        {
            if (window.Content is RankControl && window.EscCloseWindowEvent != null)
            {
                window.EscCloseWindowEvent.Invoke("", new EventArgs());
                if (window.Tag?.ToString() == RankController.ActivitedFlg)
                    return false;
                else
                    return true;
            }
            else
            {
              if (window.EscCloseWindowEvent != null)
              {
                  if (window.IsVisible)
                  {
                      window.EscCloseWindowEvent.Invoke("", new EventArgs());
                      return false;
                  }
                  else
                  {
                      window.EscCloseWindowEvent.Invoke("", new EventArgs());
                  }
              }
              else if (window.Enable_close_window)
              {
                  if (window.IsVisible)
                  {
                      window.Close();
                      return false;
                  }
                  else
                  {
                      window.Close();
                  }
              } 
            }
            
            return true;
        }
        /// <summary>
        /// Walks the main window's owned windows in order, stopping at the first one that consumes
        /// Escape and reactivating the main window. True means no window consumed it. Exceptions
        /// during the walk are swallowed, and the last result is returned.
        /// </summary>
        bool EscCloseWindow(KeyEventArgs e)
        {
            bool is_need_return_firsttag = true;
            try
            {
                foreach (Window window in Application.Current.MainWindow.OwnedWindows)
                {
                    WeldalioWindow custom_window = window as WeldalioWindow;
                    if (custom_window != null)
                    {
                        is_need_return_firsttag = SolveCloseWindowLogic(custom_window);
                        if (!is_need_return_firsttag)
                        {
                            Application.Current.MainWindow.Activate();
                            return is_need_return_firsttag;
                        }
                    }
                }
            }
            catch (Exception) { ; }
            return is_need_return_firsttag;
        }
        /// <summary>
        /// Turns off the cross line in every chart group of the selected page and marks the key
        /// handled; if any was on, it returns false. Otherwise a QuotationPage's sub page gets the
        /// key: false when it handled it, true to let back navigation go ahead.
        /// </summary>
        bool esc_close_history_popup_and_cross_line(KeyEventArgs e)
        {

            foreach (var child in LogicTreeHelpers.FindLogicChildren<IChartGroupGetable>((LayoutTab.SelectedItem as DependencyObject)))
            {
                if (child.CurrentChartGroup.menu_is_show_cross_line)
                {
                    child.CurrentChartGroup.menu_is_show_cross_line = false;
                    (child.CurrentChartGroup as BaseChartGroup)?.ShowMutilPeriodLastDate();
                    e.Handled = true;
                }
            }

            if (e.Handled)
            {
                return false;
            }


            if (LayoutTab.SelectedItem is QuotationPage)
            {
                (LayoutTab.SelectedItem as QuotationPage).SubPage.HandlePreviewKeyDown(1, e);
                if (e.Handled)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        private void data_request()
        {
            // Clears the time-zone data right away, then posts the ranking request to the UI
            // thread.
            time_zone_market_info_service.instance.Clear();
            Dispatcher.BeginInvoke(() =>
            {
                RankingIntergration.do_request_data();
            });
        }

        //only use for hqzh
        private void go_to_stand_along_page(KeyEventArgs e, string selectitem)
        {
            // Matches on the tab item's ToString. If it already contains the page key, it steps
            // back. The information and Iwencai pages swallow the key, and on other pages nothing
            // happens.
            if (LayoutTab.SelectedItem.ToString().Contains(selectitem))
                EscReturnFirstTag(e);
            else if (LayoutTab.SelectedItem.ToString().Equals(@"Product.Voyager.information_page") ||
                LayoutTab.SelectedItem.ToString().Equals(@"Product.Voyager.Iwencai_page"))
            {
                e.Handled = true;
                return;
            }

        }

        public event RoutedEventHandler GlobalToolEvent
        {
            // Exposes the routed tooltip event as a CLR event backed by this element's handler
            // store.
            add { AddHandler(GlobalTipRoutedEvents.ToolTipPopEvent, value); }
            remove { RemoveHandler(GlobalTipRoutedEvents.ToolTipPopEvent, value); }
        }
        #region Creation of layouts

        /// <summary>
        /// 只加载必要界面及创建自选股界面
        /// </summary>
        private void OnLoadedFavoritePage()
        {
            // Only the favourites page is added at start-up. The quotation page follows once
            // favourites has loaded.
            foreach (var page in CreateLayoutCollection())
                LayoutTab.Items.Add(page);

            GotoPage(PageNames.FavouritesPage);
            LayoutTab.SelectedIndex = 0;
        }
        /// <summary>
        /// While the claw is visible, a claw-based page hides and disables its main tab. The pipe
        /// host and the side bar's old tab follow the same flag.
        /// </summary>
        private void OnClawVisibleChanged(bool visible)
        {
            //侧栏老用户需要展开收起老新侧栏
            _sideBar?.ShowOldTab(visible);
            PipeServiceHost.Instance.ClawVisible = visible;

            if (LayoutTab.SelectedItem is FrameworkElement element && element is IClawBasePage main)
            {
                main.MainTab.Visibility = visible ? Visibility.Hidden : Visibility.Visible;
                main.MainTab.IsEnabled = !visible;
            }
        }
        public System.Windows.Controls.ContentControl CreateDefaultLayout()
        {
            // Preloads the adapter config on a pool thread without waiting for it.
            Task.Run(() =>
            {
                //Preload weibo config
                AdapterConfig.GetInstance();
            });

            // Injection and custom page setup run before the first page is built.
            InjectionBusiness();

            CustomPageHelps.InitCustom();

            OnLoadedFavoritePage();

            RecursiveLayouter clawLayout = new RecursiveLayouter();

            // The splitter is painted with T3 while hovered and returns to L2 when the mouse
            // leaves.
            clawLayout.Splitter.MouseEnter += (s, e) =>
            {
                clawLayout.Splitter.SetBackgroundKey(BrushKeys.T3);
            };
            clawLayout.Splitter.MouseLeave += (s, e) =>
            {
                clawLayout.Splitter.SetBackgroundKey(BrushKeys.L2);
            };
            _clawLayouter = clawLayout;
            // The left cell sizes to the side bar, and the right cell takes the remaining star
            // width.
            var clawCells = clawLayout.DivideToChilds(Dock.Left, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            // The splitter column shrinks to 1 pixel, but the splitter stretches with -5 margins
            // on each side, giving an 11-pixel grab area drawn above its neighbours. Its template
            // draws only a 1-pixel border bound to the splitter's Background, inside a transparent
            // grid that still receives mouse hits.
            if (LumiSystemSupport.IsLumiSupportedForCurrentMachine())
            {
                var extra = 5d;
                clawLayout.ActualGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Pixel);
                clawLayout.Splitter.Width = double.NaN;
                clawLayout.Splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                clawLayout.Splitter.VerticalAlignment = VerticalAlignment.Stretch;
                clawLayout.Splitter.Margin = new Thickness(-extra, 0, -extra, 0);

                Panel.SetZIndex(clawLayout.Splitter, 1000);
                clawLayout.ActualGrid.ClipToBounds = false;
                // Use the ControlTemplate class
                ControlTemplate template = new ControlTemplate(typeof(GridSplitter));

                // Prepare the Grid for the visual tree
                FrameworkElementFactory g = new FrameworkElementFactory(typeof(System.Windows.Controls.Grid));
                g.SetValue(Panel.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
                // Add the Border to the Grid
                FrameworkElementFactory b = new FrameworkElementFactory(typeof(Border));
                b.SetValue(Border.WidthProperty, 1.0);
                b.SetValue(Border.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                b.SetValue(Border.VerticalAlignmentProperty, VerticalAlignment.Stretch);
                b.SetBinding(Border.BackgroundProperty, new Binding("Background")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
                });
                g.AppendChild(b);
                // Set the Grid to the visual tree of the template
                template.VisualTree = g;

                // Add the template to the splitter
                clawLayout.Splitter.Template = template;
            }
            // The claw splitter starts hidden and disabled; the side bar's callbacks switch it on.
            clawLayout.Splitter.IsEnabled = false;
            clawLayout.Splitter.Visibility = Visibility.Collapsed;

            // Pages take all spare height on top, and the status bar sits below at 26 pixels.
            var cells = mainLayout.DivideToChilds(Dock.Bottom, new GridLength(100, GridUnitType.Star), new GridLength(status_bar_default_height, GridUnitType.Pixel));
            mainLayout.Splitter.IsEnabled = false;

            clawCells[1].SetContent(mainLayout);


            //Add a left grid to contain the old LeftSideBar and enable the service of new Media-lady

            ClawLayouter layout = new ClawLayouter();
            // Inner split: a left cell handed to the side bar widget, and the tab host on the
            // right.
            var subcells = layout.DivideToChilds(GridLength.Auto, new GridLength(100, GridUnitType.Star));



            StatusBar.MinHeight = status_bar_default_height;

            cells[0].SetContent(layout);
            cells[1].SetContent(StatusBar);
            _layout = layout;
            _layout.OnClawVisibleChanged = OnClawVisibleChanged;
            // Two callbacks toggle the claw splitter and the page splitter. Enabling shows a
            // splitter; disabling hides it only while the other splitter is still visible, so
            // these callbacks never collapse both.
            LeftSideBarWidget lsw = new LeftSideBarWidget(ParentModule, clawLayout.ActualGrid, layout.ActualGrid, subcells[0],
                (bool isEnabled) =>
                {
                    clawLayout.Splitter.IsEnabled = isEnabled;
                    if (isEnabled || layout.Splitter.Visibility == Visibility.Collapsed)
                        clawLayout.Splitter.Visibility = Visibility.Visible;

                    else
                        clawLayout.Splitter.Visibility = Visibility.Collapsed;
                }, (bool isEnabled) =>
                {
                    layout.Splitter.IsEnabled = isEnabled;
                    if (isEnabled || clawLayout.Splitter.Visibility == Visibility.Collapsed)
                        layout.Splitter.Visibility = Visibility.Visible;

                    else
                        layout.Splitter.Visibility = Visibility.Collapsed;
                });

            _sideBar = lsw;
            LeftSideBar.Content = lsw;
            LeftSideBar.HorizontalAlignment = HorizontalAlignment.Left;
            LeftSideBar.BorderThickness = new Thickness(0, 1, 0, 0);
            LeftSideBar.SetBorderBrushKey(BrushKeys.L2);

            clawCells[0].SetContent(LeftSideBar);
            subcells[1].SetContent(LayoutTab);
            layout.Splitter.IsEnabled = false;
            layout.ActualGrid.ColumnDefinitions[0].MinWidth = 0;
            clawLayout.Splitter.MouseDoubleClick += (s, e) =>
            {
                // Double-clicking the claw splitter publishes LeftSideRestore.
                AggregatorInstance.EventAggregator?.Publisher(new LeftSideRestore());
            };

            // Only live drags count: the splitter must hold mouse capture and a previous size must
            // exist. Widths under 40 and zero heights are ignored. Reaching 80% of the claw layout
            // (1200 of 1500 pixels) releases capture and enters full-screen once; narrower widths
            // are saved as LeftSideBarWidth.
            clawLayout.ChildCell_0.SizeChanged += (s, e) =>
            {
                if (clawLayout.Splitter.IsMouseCaptured && !e.PreviousSize.IsEmpty)
                {
                    if (e.NewSize.Width >= 40 && e.NewSize.Height > 0)
                    {
                        lsw.Width = e.NewSize.Width;

                        if (lsw.Width >= clawLayout.ActualWidth * 0.8 && !_isFullScreen)
                        {
                            Mouse.Capture(null);
                            PipeServiceHost.Instance.SendCommandAsync("notify","full_screen");
                            ClawEventHandler(new ClawEvent { FullScreen = true });
                        }
                        else if (lsw.Width < clawLayout.ActualWidth * 0.8)
                        {
                            Weldalio.Sdk.WeldalioFunctionManager.instance.SetValue("LeftSideBarWidth", ((int)e.NewSize.Width).ToString(),true);
                        }
                    }
                }
            };

            // Row index 2 is the status bar row, and it gets the same minimum height.
            mainLayout.ActualGrid.RowDefinitions[2].MinHeight = status_bar_default_height;

            // gridLayer sits over the whole layout at z-index 999 and serves as the dimming
            // overlay.
            Grid main_layout = new Grid();
            main_layout.Children.Add(clawLayout);
            main_layout.Children.Add(gridLayer);
            Panel.SetZIndex(gridLayer, 999);

            // One shared tooltip, collapsed until OnHandleGlobalToolTip opens it, placed in
            // mainLayout's grid.
            GlobalTip = new Weldalio.Sdk.Controls.GlobalToolTip()
            {
                Visibility = Visibility.Collapsed,
            };
            GlobalToolEvent += OnHandleGlobalToolTip;
            mainLayout.ActualGrid.AddChild(GlobalTip, 0, 1, 0, 3);

            ContentControl widget = new ContentControl { Content = main_layout };
            widget.SetDefaultFontConfig();
            return widget;
        }
        public Weldalio.Sdk.Controls.GlobalToolTip GlobalTip { get; set; }
        /// <summary>
        /// Copies placement and offsets from the event before opening. Blurry content gets the
        /// grid's first child as its blur source. A close request only sets IsOpen to false, and
        /// other event args are ignored.
        /// </summary>
        private void OnHandleGlobalToolTip(object obj, RoutedEventArgs e)
        {
            var ea = e as GlobalTipRoutedEventArgs;
            if (ea != null)
            {
                if (ea.IsOpen)
                {
                    //设置placement
                    this.GlobalTip.Placement = ea.Placement;
                    //设置VerticalOffset
                    this.GlobalTip.VerticalOffset = ea.VerticalOffset;
                    //设置HorizontalOffset
                    this.GlobalTip.HorizontalOffset = ea.HorizontalOffset;

                    if (ea.Content is BlurryUserControl buc && mainLayout.ActualGrid.Children.Count > 0)
                    {
                        buc.BlurContainer = mainLayout.ActualGrid.Children[0];
                    }
                    this.GlobalTip.Content = ea.Content;
                    this.GlobalTip.PlacementTarget = ea.PlacementTarget;
                    this.GlobalTip.IsOpen = true;
                }
                else
                {
                    this.GlobalTip.IsOpen = false;
                }
            }
        }

        #region ForTTC ceremony
        //for TTC ceremony
        public void ShowSpliter()
        {
            // ShowSpliter makes the status splitter 4 pixels high and enabled and raises the
            // status minimum to 60. HideSpliter sets it back to 1 pixel, disabled, with the
            // 26-pixel minimum.
            mainLayout.Splitter.Height = 4;
            mainLayout.Splitter.IsEnabled = true;
            StatusBar.MinHeight = 60;
        }
        public void HideSpliter()
        {
            mainLayout.Splitter.Height = 1;
            mainLayout.Splitter.IsEnabled = false;
            StatusBar.MinHeight = status_bar_default_height;
        }
        #endregion

        public ICollection<FrameworkElement> CreateLayoutCollection()
        {
            var added_widgets = new List<FrameworkElement>();

            // Returns a single page, favourites, and makes it the current page. Its Loaded handler
            // then adds the quotation page.
            Logger.Info(string.Format("【{0}】 ctor FavouritesPage start！", BenchMarkManager.Current.stopwatch.ElapsedMilliseconds));

            ModuleHost.CurrentPageName = PageNames.FavouritesPage;
            //for favourite page
            FavouritePage kline2 = new FavouritePage
            {
                Name = PageNames.FavouritesPage
            };
            Logger.Info(string.Format("【{0}】 ctor FavouritesPage finished！", BenchMarkManager.Current.stopwatch.ElapsedMilliseconds));

            //add event loaded for switch page impromoly
            kline2.Loaded += OnLoadedQuotationPage;

            added_widgets.Add(kline2);

            return added_widgets;
        }

        private void OnLoadedQuotationPage(object sender, EventArgs e)
        {
            // Unsubscribes after the first load. At Background priority it then adds a
            // QuotationPage, unless one is already cached, caches it and runs create_page_command.
            FavouritePage fp = sender as FavouritePage;
            if (fp != null)
                fp.Loaded -= OnLoadedQuotationPage;
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                FrameworkElement page = null;
                if (!dic_pagename_to_page.TryGetValue(PageNames.QuotationPage, out page))
                {
                    QuotationPage qpage = new QuotationPage()
                    {
                        Name = PageNames.QuotationPage
                    };
                    LayoutTab.Items.Add(qpage);
                    dic_pagename_to_page[PageNames.QuotationPage] = qpage;
                    ConsoleCommands.create_page_command.command.Execute(PageNames.QuotationPage, Application.Current.MainWindow);
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
            ;
        }
        #endregion

        public override void RemovePage(string name)
        {
            // Only forgets the cache entry; the tab item stays in LayoutTab.
            dic_pagename_to_page.Remove(name);
        }
        public override FrameworkElement FindWidgetLayoutByName(string name)
        {
            // Searches open tabs by Name first, then the cache, and only then creates a known page
            // type, or a CustomPage for names that start with the claw entry prefix. A new page is
            // named, added to the tabs, announced with create_page_command and cached. Unknown
            // names return null without side effects.
            foreach (var layout in LayoutTab.Items)
                if ((layout as FrameworkElement).Name == name)
                    return layout as FrameworkElement;

            FrameworkElement widget_ = null;
            if (dic_pagename_to_page.TryGetValue(name, out widget_))
                return widget_;

            if (name == PageNames.ChineseMarketPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.ChinaMarketPage();
            else if (name == PageNames.QuotationPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.QuotationPage();
            else if (name == PageNames.IwencaiPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.IwencaiTagPages();
            else if (name == PageNames.GlobalMarketPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.GlobalMarketPage();
            else if (name == PageNames.FuturesPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.FuturesPage();
            else if (name == PageNames.OptionPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.OptionPage();
            else if (name == PageNames.InfoPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.InformationPage();
            else if (name == PageNames.DiscoveryPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.DiscoveryPage();
            else if (name == PageNames.test_page)
                widget_ = new UserControl();
            else if (name == PageNames.PriceVolumeDistribution)
                widget_ = new Weldalio.NanoApps.LegacyPages.price_and_volume_distribution_page();
            else if (name == PageNames.TradeDetailPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.transaction_history_page();
            else if (name == PageNames.MultiStockPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.NewMultiStockScreenPage();
            else if (name == PageNames.HkPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.HkPage();
            else if (name == PageNames.UsaPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.UsaPage();
            else if (name == PageNames.UkPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.UKPage();
            else if (name == PageNames.ExpandPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.ExpandPage();
            else if (name == PageNames.CreationPlatformPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.CreationPlatformPage();
            else if (name == PageNames.FinancingPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.FinancingPage();
            else if (name == PageNames.CandleReportPage)
                widget_ = new Weldalio.NanoApps.LegacyPages.CandleReportPage();
            else if (name.StartsWith(WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix))
                { widget_ = new Weldalio.NanoApps.LegacyPages.CustomPage(name);}
            else return null;
            widget_.Name = name;
            LayoutTab.Items.Add(widget_);
            ConsoleCommands.create_page_command.command.Execute(name, Application.Current.MainWindow);
            dic_pagename_to_page[name] = widget_;
            return widget_;
        }

        public override void StartDataFeed()
        {
            // Stores the parent window's handle for the trader. If that window has no HWND yet,
            // WindowInteropHelper gives zero.
            trader_instance.instance.handle_mainwindow = (int)new System.Windows.Interop.WindowInteropHelper(this.ParentWindow).Handle;
        }
        public override void StopDataFeed()
        {

        }
        public override void MarketChanged(string market)
        {

        }
        void go_to_quotation_page(SearchLikeSecurityReplyData reply_data)
        {
            var securities = reply_data.securities;
            // Only the first fuzzy-search match is used; a null or empty list does nothing.
            if (securities != null && securities.Count > 0)
            {
                KeyboardElfResultCastArgs e = new KeyboardElfResultCastArgs();
                e.new_security = securities[0];
                e.from_type = where_from_type.is_from_keyboard;
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(e, ParentWindow);
            }
        }

        /// <summary>
        /// initialize the copydata receiver
        /// </summary>
        private void InitCopyDataReceiver()
        {
            //初始化
            if (TradeCopyDataReceiver.Current.MainWindowHandle == IntPtr.Zero)
            {
                // Runs once, keyed on MainWindowHandle. If the window has no handle yet, it logs
                // and returns, so the next message tries again.
                var hwnd = new WindowInteropHelper(ParentWindow).Handle;
                if (hwnd == IntPtr.Zero)
                {
                    Logger.Error($"{nameof(InitCopyDataReceiver)}:获取主窗口句柄失败");
                    return;
                }

                TradeCopyDataReceiver.Current.CurrentPage = new CurrentPage(this);
                TradeCopyDataReceiver.Current.MainWindowHandle = hwnd;
                // Registers handlers for four message types: hq data, window handle, login data
                // and hq XML. The other types are handled directly in handle_copydata_message.
                TradeCopyDataReceiver.Current.ProtocolProcessor.Register.RegisterProtocol(CPYDATA_HQ_DATA, new CopyHqDataHandler());
                TradeCopyDataReceiver.Current.ProtocolProcessor.Register.RegisterProtocol(CPYDATA_WND_HANDLE, new CopyDataHwndHandler());
                TradeCopyDataReceiver.Current.ProtocolProcessor.Register.RegisterProtocol(CPYDATA_LOGIN_PASS, new CopyDataLoginPass());
                TradeCopyDataReceiver.Current.ProtocolProcessor.Register.RegisterProtocol(CPYDATA_HQ_DATA_XML, new Trade.TradeProtocol.HandleCopyHqDataXml.CopyHqDataXmlHandler());
            }
        }

        /// <summary>
        /// 处理拷贝数据消息(hq数据)
        /// </summary>
        /// <param name="hWndSendMsg">交易端的窗口句柄</param>
        /// <param name="pStruct">拷贝数据</param>
        private void handle_copy_hq_data(int hWndSendMsg, COPYDATASTRUCT_C_SHARP_EX pStruct)
        {
            // Empty payloads are dropped before any receiver setup.
            if (string.IsNullOrEmpty(pStruct.lpData))
                return;

            //初始化
            InitCopyDataReceiver();
            // Wraps the payload with the sender handle and the type, so the receiver's processor
            // can pick the handler registered for it.
            CopyDataMessage message = new CopyDataMessage(hWndSendMsg, CPYDATA_HQ_DATA);
            message.TradeMessage = pStruct.lpData;

            TradeCopyDataReceiver.Current.PushMessageToProccess(message);
        }

        /// <summary>
        /// 处理XML格式的数据
        /// </summary>
        /// <param name="strRawData"></param>
        private void HandleCopyHqDataXml(string strRawData, int hWnd)
        {
            //初始化
            InitCopyDataReceiver();

            CopyDataMessage message = new CopyDataMessage(hWnd, CPYDATA_HQ_DATA_XML);
            message.TradeMessage = strRawData;

            TradeCopyDataReceiver.Current.PushMessageToProccess(message);
        }

        #region CopyData

        /// <summary>
        /// 处理拷贝数据消息
        /// </summary>
        /// <param name="hWnd">交易端的窗口句柄</param>
        /// <param name="type">拷贝数据的类型</param>
        /// <param name="pStruct">拷贝数据</param>
        private void handle_copydata_message(int hWnd, int type, COPYDATASTRUCT_C_SHARP_EX pStruct)
        {
            // Only the low 8 bits choose the type: dwData 0x10C gives 12, the hq XML case. Several
            // types are accepted but do nothing.
            int dwData = (int)pStruct.dwData & CPYDATA_TYPE_MASK;
            switch (dwData)
            {
                case CPYDATA_HQ_DATA://数据的意义是hq数据
                    handle_copy_hq_data(hWnd, pStruct);
                    break;
                case CPYDATA_WND_HANDLE:
                    HandleCopyDataWnd(hWnd, pStruct);
                    break;
                case CPYDATA_LOGIN_PASS:
                    HandleCopyDataLoginPass(hWnd, pStruct);
                    break;
                case CPYDATA_HQ_DATA_XML:

                    HandleCopyHqDataXml(pStruct.lpData, hWnd);
                    break;
                case CPYDATA_EXTERN_DATA_XML:

                    break;
                case CPYDATA_ASK_PASSPORT:

                    break;
                case CPYDATA_XD_CHANGE_USER:
                    {
                        // A user change needs the sender to be a known Xiadan window that still
                        // exists. The page is then called with ["<trade
                        // code>|cmd=xd_change",type].
                        if (GetDataByHandle("Xiadan", hWnd) is null)
                            break;
                        if (!WinApi.IsWindow((IntPtr)hWnd))
                            break;
                        cefWebCenter.instance.CallBackJs(@"[""" + trader_instance.instance.account_trade_code + @"|cmd=xd_change""," + cefWebCenter.instance.type + @"]");
                        break;
                    }
                case CPYDATA_TRANSFER_JSON_DATA:
                    HandleCopyDataTransferJsonData(hWnd, pStruct);
                    break;
                case CPYDATA_SHOW_MINIXD:
                    handle_trade_window_state(pStruct.pre_lpData);
                    break;
                case CPYDATA_GLT_STOCK_CHANGE:

                    break;
                case CPYDATA_READDES:

                    break;
                case CPYDATA_WRITEDES:
                    handle_cpydata_writedes(hWnd, pStruct.lpData);
                    break;
                case CPYDARA_NOTIFY_SYNC_STATE:
                    {
                        string str_ret = pStruct.lpData;
                        if (string.IsNullOrEmpty(str_ret))
                            break;
                        handle_cpydata_notify_sync_state(pStruct.lpData, hWnd);
                    }
                    break;
                case CPYDATA_BRATENOR_WEITUO:
                    {
                        string str_ret = pStruct.lpData;
                        if (string.IsNullOrEmpty(str_ret))
                            break;
                        if (Logger.EnableDebugLog)
                            Logger.Info(str_ret);
                        NewProtocol.DataCenter.PushBratenorC13(str_ret);
                        break;
                    }
            }
        }
        /// <summary>
        /// Only live, known Xiadan senders are accepted. Two exact payloads trigger guest
        /// registration or the bind-phone window. Anything else is parsed as
        /// callbacktype=X&amp;json: for callbacktype=3&amp;{"a":1}, the page receives
        /// ["{\"a\":1}",3].
        /// </summary>
        private void HandleCopyDataTransferJsonData(int hWnd, COPYDATASTRUCT_C_SHARP_EX pStruct)
        {
            if (GetDataByHandle("Xiadan", hWnd) != null)
            {
                if (!WinApi.IsWindow((IntPtr)hWnd))
                    return;
                if (pStruct.lpData == trade_commands.instance.GuestRegister)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                    {
                        Helpers.wechart_reg();
                    }));
                }
                else if (pStruct.lpData == trade_commands.instance.BindPhone)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        // The bind-phone window is 659x494. Its Closed handler is removed before
                        // being added, so it is attached once.
                        WeldalioWindow window = WebWindowControl.OpenWebWindow(WebKeys.BindPhone, trade_commands.instance.BindPhoneUrl, "绑定手机", width: 659, height: 494);
                        if (window == null)
                            return;
                        window.Closed -= trade_commands.OnBindPhondWindowClosed;
                        window.Closed += trade_commands.OnBindPhondWindowClosed;
                        window.SetTitleContentByKey("Trade.BindPhone");
                        window.Show();

                    }), DispatcherPriority.Send);
                }
                else
                {
                    int ApiUrlEndIndex = pStruct.lpData.IndexOf("&");
                    string callbacktypeStr = pStruct.lpData.Substring(0, ApiUrlEndIndex); ;
                    string callbacktype = string.Empty;
                    if (callbacktypeStr.Contains("callbacktype"))
                    {
                        callbacktype = callbacktypeStr.Split('=')[1].ToString();
                    }
                    string jsondata = pStruct.lpData.Substring(ApiUrlEndIndex + 1, pStruct.lpData.Length - ApiUrlEndIndex - 1);
                    // Strips newline and tab characters and the two-character text \t, then
                    // escapes double quotes, so the JSON can be embedded as a string literal.
                    jsondata = Regex.Replace(jsondata, @"\n", "");
                    jsondata = Regex.Replace(jsondata, @"\t", "");
                    jsondata = jsondata.Replace('\t'.ToString(), "");
                    jsondata = jsondata.Replace("\\t", "");
                    jsondata = jsondata.Replace("\"", "\\\"");
                    string param = @"[""" + jsondata + @"""," + callbacktype + @"]";
                    cefWebCenter.instance.CallBackJs(callbacktype, param);
                }
            }
        }

        /// <summary>
        /// 处理拷贝数据消息(登录账号密码)
        /// </summary>
        /// <param name="hWnd">交易端的窗口句柄</param>
        /// <param name="pStruct">拷贝数据</param>
        private void HandleCopyDataLoginPass(int hWnd, COPYDATASTRUCT_C_SHARP_EX pStruct)
        {
            //初始化
            InitCopyDataReceiver();

            // Like the other queued types, it makes sure the receiver is set up and then queues
            // the payload under CPYDATA_LOGIN_PASS.
            CopyDataMessage message = new CopyDataMessage(hWnd, CPYDATA_LOGIN_PASS);
            message.TradeMessage = pStruct.lpData;

            TradeCopyDataReceiver.Current.PushMessageToProccess(message);
        }

        /// <summary>
        /// 处理拷贝数据消息(窗口句柄)
        /// </summary>
        /// <param name="hWnd">交易端的窗口句柄</param>
        /// <param name="pStruct">拷贝数据</param>
        private void HandleCopyDataWnd(int hWnd, COPYDATASTRUCT_C_SHARP_EX pStruct)
        {
            //初始化
            InitCopyDataReceiver();
            CopyDataMessage message = new CopyDataMessage(hWnd, CPYDATA_WND_HANDLE);
            message.TradeMessage = pStruct.lpData;

            TradeCopyDataReceiver.Current.PushMessageToProccess(message);
        }
        #endregion
        private XiaDanHelper.hwndLoginClass GetDataByHandle(string name, int _handle)
        {
            // A linear search of the Xiadan login list by exact exe name and handle; it returns
            // null when nothing matches.
            foreach (var login in XiaDanHelper.list_hWndLogin)
            {
                if (login.ExeName.Equals(name) && login.handle == _handle)
                    return login;
            }
            return null;
        }

        private void handle_cpydata_writedes(int hWnd, string lpData)
        {
            if (string.IsNullOrEmpty(lpData))
                return;
            // Records the sender as the Xiadan handle and refreshes trade points before any
            // parsing, so this happens even when the payload is malformed.
            trader_instance.instance.handle_xiadan = hWnd;
            //取报价数据
            TradePointManager.instance.RefreshDataReply();

            string savepath = null;
            string previous_data = lpData;
            if (string.IsNullOrEmpty(previous_data))
                return;

            // savepath is the text after source= up to two characters before data=, and user_dir
            // is that text up to and including its last backslash. With source= at 0 and data= at
            // 17, savepath uses characters 7 to 14. The data_offset > pre_offset + 9 test keeps
            // that length at least 1.
            int pre_offset = previous_data.IndexOf("source=");
            int data_offset = previous_data.IndexOf("data=");
            int path_split_last_index = previous_data.LastIndexOf("\\");

            if (-1 != pre_offset && data_offset > pre_offset + 9)
            {
                string users_root = AppDomain.CurrentDomain.BaseDirectory + @"users\";
                string user_dir = users_root;
                savepath = user_dir + previous_data.Substring(pre_offset + 7, data_offset - pre_offset - 9);
                user_dir += previous_data.Substring(pre_offset + 7, path_split_last_index - pre_offset - 7 + 1);
                // Both paths must resolve inside users\, so source values with .. segments or
                // rooted paths are rejected before anything is created.
                if (!IsPathInsideFolder(users_root, savepath) || !IsPathInsideFolder(users_root, user_dir))
                    return;
                string real_data = previous_data.Substring(data_offset + 5);

                string key = Codecs.DigestString(COPYDATA_KEY, false);
                try
                {
                    Directory.CreateDirectory(user_dir);
                    using FileStream des_file = File.Open(savepath, FileMode.Create, FileAccess.ReadWrite);

                    int real_byte_len = System.Text.Encoding.Default.GetBytes(real_data).Length;
                    // Output is padded to whole 8-byte blocks, measured in bytes of the default
                    // encoding: 13 bytes become 16, 16 stay 16, and 0 gives 8 because (-1)/8
                    // truncates to 0.
                    int save_real_byte_len = ((real_byte_len - 1) / 8 + 1) * 8;

                    Weldalio.Util.Packet_Des packet_des = new Weldalio.Util.Packet_Des();
                    byte[] real_data_byte = new byte[save_real_byte_len];

                    packet_des.do_des(real_data, ref real_data_byte, real_byte_len, key);
                    des_file.Write(real_data_byte, 0, save_real_byte_len);
                    des_file.Close();
                }
                catch (Exception ex)
                {
                    // Errors while creating, processing or writing the file are shown in a message
                    // box instead of being thrown.
                    System.Windows.MessageBox.Show(ex.ToString());
                }
            }
        }

        internal static bool IsPathInsideFolder(string folder, string path)
        {
            try
            {
                string root = Path.GetFullPath(folder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    root += Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 处理trader通知同步的命令
        /// </summary>
        /// <param name="str_ret">返回的字符串</param>
        /// <param name="hWnd">买卖端的句柄</param>
        private void handle_cpydata_notify_sync_state(string str_ret, int hWnd)
        {
            string strData = string.Format("{0}", str_ret);
            // Each sync_state check is a separate substring test, so one message can trigger
            // several branches. State 2 finishes login, 11 and 12 clear BS support and signing, 9
            // reparses BS account info, and 13 asks the Xiadan window for K-line BS points.
            int state = str_ret.IndexOf("sync_state=2");
            if (-1 != state)
            {
                // Drains the queue into a temporary one, dropping the four zyy commands compared
                // case-insensitively, then puts the rest back in their original order.
                System.Collections.Concurrent.ConcurrentQueue<trader_req_queue> q = new System.Collections.Concurrent.ConcurrentQueue<trader_req_queue>();
                //先过滤数据
                while (trader_instance.instance.m_list_xiadan_queue.TryDequeue(out trader_req_queue req))
                {
                    string strcmd = req.str_cmd;
                    if (string.Compare(strcmd, XD_ZYY_MAIRU, true) == 0
                        || string.Compare(strcmd, XD_ZYY_MAICHU, true) == 0
                        || string.Compare(strcmd, XD_ZYY_TONGBU, true) == 0
                        || string.Compare(strcmd, XD_ZYY_BTNCLICKED, true) == 0
                        )
                    {

                    }
                    else q.Enqueue(req);
                }

                while (q.TryDequeue(out trader_req_queue req))
                {

                    trader_instance.instance.m_list_xiadan_queue.Enqueue(req);
                }

                // The login event fires after the queue is filtered. The login flag is then
                // cleared on the Xiadan entry for this handle, and trade point data is refreshed
                // and cleared.
                trader_instance.instance.do_invoke(EVT_XIADAN_LOGIN, strData);
                trader_instance.instance.is_loging = false;
                XiaDanHelper.hwndLoginClass cc = GetDataByHandle("Xiadan", hWnd);
                if (cc != null)
                {
                    if (cc.is_login)
                        cc.is_login = false;
                }
                TradePointManager.instance.RefreshBTSTrendDataReply();
                TradePointManager.instance.RefreshBTSCandleDataReply();
                TradePointManager.instance.Clear();
            }

            int state2 = str_ret.IndexOf("sync_state=11");
            if (-1 != state2)
            {
                TradePointManager.instance.IsBSSupport = false;
            }
            int state3 = str_ret.IndexOf("sync_state=12");
            if (-1 != state3)
            {
                TradePointManager.instance.IsBSSigned = false;
            }
            int stateBSInit = str_ret.IndexOf("sync_state=9");
            if (-1 != stateBSInit)
            {
                TradePointManager.instance.IsBSSigned = false;
                TradePointManager.instance.ParseBSAccountInfo(str_ret);
                _ = TradePointManager.instance.IsTradeEnable;
            }

            int stateBSDateInit = str_ret.IndexOf("sync_state=13");
            if (-1 != stateBSDateInit)
            {
                TradePointManager.instance.ParseCnadleBSAccountInfo(str_ret);
                // Cached points are cleared unless the message also contains button_clicked=51.
                if (-1 == str_ret.IndexOf("button_clicked=51"))
                    TradePointManager.instance.Clear(true);

                XmlDocument xml_doc = new XmlDocument();
                var zjzh_node = xml_doc.CreateElement("zjzh");
                zjzh_node.InnerText = TradePointManager.instance.CANDLEZJZH;
                string text = null;
                // LatestDate.ini lives in users\<account>\BSData\<candle account>. When it exists
                // and is non-empty, its Unix timestamp becomes the begin date; otherwise the range
                // starts one year ago. The end is always now.
                string bs_lastest_date_savepath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    $"users\\{NewProtocol.CurrentToken.Info.Account}\\BSData\\{TradePointManager.instance.CandleZjzh}"),
                    "LatestDate.ini");
                if (File.Exists(bs_lastest_date_savepath))
                {
                    using (FileStream fs = new FileStream(bs_lastest_date_savepath, FileMode.Open))
                    {
                        using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default))
                        {
                            text = sr.ReadToEnd();
                        }
                    }
                }
                DateTime end = DateTime.Now;
                DateTime begin = DateTime.Now.AddYears(-1);
                if (!string.IsNullOrEmpty(text))
                {
                    long lastest_unix_timestamp = 0;
                    long.TryParse(text, out lastest_unix_timestamp);
                    begin = WeldalioHelper.UnixTimeStampToDateTime(lastest_unix_timestamp);
                }
                // Builds <request encode="1"><cmd>get_kline_bst</cmd><param> holding begindate and
                // enddate as yyyyMMdd, then zjzh and qsid. zjzh is created earlier but appended
                // after the dates, so it follows them.
                XmlElement requestNode = xml_doc.CreateElement("request");
                xml_doc.AppendChild(requestNode);
                var encodeAttr = xml_doc.CreateAttribute("encode");
                encodeAttr.Value = "1";
                requestNode.Attributes.Append(encodeAttr);

                XmlElement cmdNode = xml_doc.CreateElement("cmd");
                cmdNode.InnerText = "get_kline_bst";
                requestNode.AppendChild(cmdNode);

                XmlElement param_node = xml_doc.CreateElement("param");
                requestNode.AppendChild(param_node);

                XmlElement begindate_node = xml_doc.CreateElement("begindate");
                param_node.AppendChild(begindate_node);
                begindate_node.InnerText = begin.ToString("yyyyMMdd");

                XmlElement enddateNode = xml_doc.CreateElement("enddate");
                param_node.AppendChild(enddateNode);
                enddateNode.InnerText = end.ToString("yyyyMMdd");

                param_node.AppendChild(zjzh_node);
                zjzh_node.InnerText = TradePointManager.instance.CANDLEZJZH;

                XmlElement qsid_node = xml_doc.CreateElement("qsid"); //券商id
                param_node.AppendChild(qsid_node);
                qsid_node.InnerText = TradePointManager.instance.CANDLEQSID;

                string requestXml = xml_doc.InnerXml;
                int hHWnd = XiaDanHelper.GetFirstHandle("Xiadan");
                nint localHwnd = new WindowInteropHelper(ParentWindow).Handle;
                Weldalio.Core.Protocols.Logger.Info($"请求k线bs点协议{begin}", true);
                // Sent asynchronously from this window to the first Xiadan handle, with the
                // string's character count as the length.
                IpcHelpers.SendCopyDataAsync(localHwnd, (IntPtr)hHWnd, requestXml, requestXml.Length);
            }
        }

        #region commond paserd method
        private async Task<List<Security>> GetSecuritiesFromXml(XmlNodeList items)
        {
            // A node with a market child adds its market and its stockcode; a node under a
            // stockcode parent adds only a code. With no codes, an empty list is returned without
            // a request. All codes are resolved by one fuzzy request.
            List<string> markest = new List<string>();
            List<string> codes = new List<string>();
            foreach (XmlNode node in items)
            {
                // 判断节点
                XmlNode mNode = node.SelectSingleNode(EXTN_REQUEST_MARKET);
                if (mNode != null)
                {
                    markest.Add(mNode.InnerText);
                    XmlNode code = node.SelectSingleNode("stockcode");
                    codes.Add(code.InnerText);
                }
                else if (node.ParentNode.Name == "stockcode")
                {
                    string value = node.InnerText;
                    codes.Add(value);
                }
            }
            if (codes.Count == 0)
                return new List<Security>();
            var data = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(codes, ""));



            List<Security> list = new List<Security>();

            // When markets were collected, each code is matched by index to a security with that
            // parent market id, with "-1" matching any market, and bad matches are dropped.
            // Otherwise every fuzzy result is returned.
            if (markest.Count > 0)
            {
                for (int i = 0; i < codes.Count; i++)
                {
                    var sec = data.securities.FirstOrDefault(se => ((se.Market.ParentOldId.ToString() == markest[i].ToString() || markest[i] == "-1") && se.Code.ToString() == codes[i]));
                    if (!Weldalio.Core.Security.IsNullOrBad(sec))
                        list.Add(sec);
                }
            }
            else
            {
                list = data.securities;
            }
            return list;
        }
        #endregion

        private async Task InitJiepan()
        {
            // Subscribes to analysis pushes before requesting the info tree.
            BindingRealtimeAnalysisPush(true);

            await NewProtocol.DataCenter.RequestInfoTreeV2("");
        }

        //处理解盘文章推送
        private void BindingRealtimeAnalysisPush(bool bind)
        {
            // Always unsubscribes first, so calling with true twice leaves one subscription, and
            // calling with false removes it.
            PersonalizedPushChannel.Instance.PPCAggragetorEvent.Unsubscribe<RealtimeAnalysisInfo>(OnRealtimeAnalysisPushed);

            if (bind)
            {
                PersonalizedPushChannel.Instance.PPCAggragetorEvent.Subscribe<RealtimeAnalysisInfo>(OnRealtimeAnalysisPushed);
            }
        }
        void OnRealtimeAnalysisPushed(RealtimeAnalysisInfo info)
        {
            // Pushes are handled on the dispatcher; null ones are logged and ignored. The push
            // time, in Unix seconds, is stored in jiepan_lasetest_date_time, and NotifyIncomeFirst
            // gets a popup notification with the title, alert and URL.
            Dispatcher.BeginInvoke(() =>
            {
                if (info == null)
                {
                    Logger.Error("OnRealtimeAnalysisPushed: receive null");
                    return;
                }

                Logger.Info("OnRealtimeAnalysisPushed: receive info");

                jiepan_lasetest_date_time = DateTimeOffset.FromUnixTimeSeconds(info.ProtocolObj.Time).DateTime;

                var notify_data = new NotifyData(NotificationTypes.RealtimeAnalysis, info.Title, info.Alert, info.ProtocolObj.Url, "", "none", "", "", "", "", false);

                NotificationManager.NotifyIncomeFirst?.Invoke(info, new Weldalio.Sdk.NotifyIncomeArgs { data = notify_data, IsPopu = true });
            });
        }
        /// <summary>
        /// Holds year 1, January 1 until the first push arrives.
        /// </summary>
        DateTime jiepan_lasetest_date_time = new DateTime(1, 1, 1);
        #region new stock request
        public void start_thread_to_load_old_data(Weldalio.Sdk.Interface.IKeyboardElf elfwidget)
        {
            // Runs load_old_data on a dedicated thread, with the keyboard elf as its start
            // argument.
            System.Threading.Thread t = new System.Threading.Thread(load_old_data);
            t.Start(elfwidget);
        }

        Weldalio.Sdk.Interface.IKeyboardElf _keyboardElf;
        private void OnLoginSuccess(string[] servertags)
        {
            // Waits for a login whose server tags include "block", then unsubscribes and retries
            // the load with the stored elf.
            if (servertags.Contains("block"))
            {
                DataCenter.Current.LoginSuccessed -= OnLoginSuccess;
                start_thread_to_load_old_data(_keyboardElf);
            }
        }
        async void load_old_data(object keyboardElf)
        {
            try
            {
                // StartDataInit runs whether or not the stock link request succeeded. On failure
                // the elf is kept and the load is retried after the next matching login; otherwise
                // the new stock links are fetched. Errors are only logged.
                bool success = await StockLinkClass.instance.RequestStockLink();
                (keyboardElf as Weldalio.Sdk.Interface.IKeyboardElf).StartDataInit();
                if (!success)
                {
                    _keyboardElf = keyboardElf as Weldalio.Sdk.Interface.IKeyboardElf;
                    DataCenter.Current.LoginSuccessed += OnLoginSuccess;
                    return;
                }
                await NewStockLinkClass.Instance.GetStockLink();
            }
            catch (Exception e)
            {
                Logger.Error("load_old_data error " + e.Message);
            }
        }

        #endregion

        public void HandleGlobalKeyDown(KeyEventArgs e)
        {
            // Global key presses take the same path as the widget's own PreviewKeyDown.
            this.on_key_down(e);
        }
        public void HandleThemeColorChanged()
        {
            // Rebuilds the overlay brush and the shared styles, then updates floating widgets that
            // are visible or are DrawingVisuals. A failing widget is logged and the rest continue.
            // The new theme is sent to the pipe client last.
            gridLayer.Background = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity7);
            LayoutCenterFactory.Instance.GetSingletonCenter<IStyleCenter>().UpdateStylesFromKey();
            CustomPageManager.Instance.CustomWidgetSettingBox.ChangedTheme();
            WeldalioTableHelper.HandleThemeColorChanged();
            foreach (INewThemeColorChangedInterface widget in LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>().GetContentsOfType<INewThemeColorChangedInterface>())
            {
                try
                {
                    if (((widget as UIElement)?.IsVisible == true || widget is System.Windows.Media.DrawingVisual))
                    {
                        widget.HandleThemeColorChanged();
                    }
                }
                catch (Exception e)
                {
                    Logger.Info($"{widget} HandleThemeColorChanged {e.Message}");
                }
            }
            PipeServiceHost.Instance.SendMessageAsync("notify", "theme_change", ClientContextHelper.GetLumiTheme());
        }

        /// <summary>
        /// Dimming overlay over the whole layout. show_grid_layer and hide_grid_layer pair up
        /// through show_grid_layer_count.
        /// </summary>
        public Grid gridLayer = new Grid() { Background = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity7), Visibility = Visibility.Collapsed };
        private ColorAnimation KeyFarmes_Enter;
        private ColorAnimation KeyFarmes_Leave;
        //计数器
        private int show_grid_layer_count = 0;
        public void show_grid_layer()
        {
            // Every call makes the layer visible and increments the count. Only the first caller
            // sets the brush, fading in over 0.5 s when display animation is enabled.
            gridLayer.Visibility = Visibility.Visible;
            if (show_grid_layer_count == 0)
            {
                if (personal_center.instance.GetValue("basic_set/Display/animation") == "true")
                {
                    if (KeyFarmes_Enter == null)
                        KeyFarmes_Enter = new ColorAnimation();

                    KeyFarmes_Enter.From = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity0).Color;
                    KeyFarmes_Enter.To = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity7).Color;
                    KeyFarmes_Enter.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    SolidColorBrush scb = new SolidColorBrush();
                    scb.BeginAnimation(SolidColorBrush.ColorProperty, KeyFarmes_Enter,HandoffBehavior.Compose);
                    gridLayer.Background = scb;
                }
                else
                    gridLayer.Background = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity7);
            }
            show_grid_layer_count++;
        }
        public void hide_grid_layer()
        {
            // Each call decrements the count. The layer hides only when the count reaches zero,
            // and a count below zero is reset to 0. With two shows pending, the first hide leaves
            // the layer visible.
            show_grid_layer_count--;
            if (show_grid_layer_count > 0)
                return;
            else
                show_grid_layer_count = 0;

            if (personal_center.instance.GetValue("basic_set/Display/animation") == "true")
            {
                if (KeyFarmes_Leave == null)
                {
                    // Completed is attached only when the animation is first created, so each
                    // fade-out collapses the layer once.
                    KeyFarmes_Leave = new ColorAnimation();
                    KeyFarmes_Leave.Completed += (s1, e1) =>
                    {
                        gridLayer.Visibility = Visibility.Collapsed;
                    };
                }

                KeyFarmes_Leave.To = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity0).Color;
                KeyFarmes_Leave.From = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity7).Color;
                KeyFarmes_Leave.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                SolidColorBrush scb = new SolidColorBrush();
                scb.BeginAnimation(SolidColorBrush.ColorProperty, KeyFarmes_Leave,HandoffBehavior.Compose);
                gridLayer.Background = scb;
            }
            else
                gridLayer.Visibility = Visibility.Collapsed;
        }

        public override bool TryGetQuotationPageSecurity(out Security quotationPageSecurity)
        {
            // Only a selected QuotationPage supplies its security. Otherwise the output is
            // BadSecurity and the method returns false.
            quotationPageSecurity = Security.BadSecurity;
            if (LayoutTab.SelectedItem is QuotationPage qp)
            {
                quotationPageSecurity = qp.security;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Groups quote fields, an XML document, a period string and extra fields into one value.
        /// </summary>
        internal class FieldRequestData
        {
            internal List<QuoteField> fields;
            internal XmlDocument xml_doc;
            internal string period_str;
            internal List<QuoteField> ex_fields;
        }
    }
}

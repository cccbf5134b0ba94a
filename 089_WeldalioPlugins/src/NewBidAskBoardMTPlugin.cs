/*
 * Shows a security's order book as ask and bid depth in a WPF board, with collapsible ask and bid
 * panels whose collapsed state is saved through personal_center. Depth is shown in list boxes when
 * the level setting is 5 or 10 and in FullSpeedBoard controls for any other value. Each instance
 * records whether its limit-up queue display is on in a static map, and a status callback
 * registered once by the static constructor reports that map. Timers set the trading and auction
 * flags and retry one wencai realtime field, writing the result into the limit analysis labels.
 * The item context menus depend on the security's market.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.Plugin;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using StackPanel = System.Windows.Controls.StackPanel;
using Timer = System.Timers.Timer;
using Control = System.Windows.Controls.Control;
using Newtonsoft.Json.Linq;
using Weldalio.Context.Interface.MCP;
using Weldalio.LayoutManager.Interface;
using Newtonsoft.Json.Serialization;

using Weldalio.Plugin.Interface;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
// ReSharper disable InconsistentNaming

using bid_count_show_type = Weldalio.Sdk.bid_count_show_type;
using IQuickTipInterface = Weldalio.Widgets.BidAskBoard.IQuickTipInterface;
using BidAskBoardContextMenuManager = Weldalio.Widgets.BidAskBoard.BidAskBoardContextMenuManager;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
namespace Weldalio.Plugins;

[PluginGuid("1a0be915-c77e-49e3-983a-5644875f1218")]
public partial class NewBidAskBoardMTPlugin : MTPluginBase<NewBidAskBoardMTOptions, NewBidAskBoardMTGeneralSettings, NewBidAskBoardMTSecureSettings>, ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields, IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable, IFixedWidget, IMultiStockController, IDisposable, IMcpComponentInstance, IMcpGetDataInterface, IClawContext, IMcpCapabilityProvider

{

    #region 自定义变量


    private ISecuritySettable bid_security;          //用来设置买的证券
    private ISecuritySettable ask_security;          //设置卖证券信息


    /// <summary>
    /// Showing the collapsed ask strip re-requests data only on an off-to-on change, when the board
    /// is not marked _stopBrand and the security differs from _lastSecurity. _lastSecurity is
    /// updated on every set and is shared with the bid setter, so collapsing the bid side for the
    /// same security also suppresses this request.
    /// </summary>
    private bool IsAskShinkPanelVisible
    {
        get { return _isAskShinkPanelVisible; }
        set
        {
            if (value && !_isAskShinkPanelVisible && !_stopBrand && Security != null && !Security.Equals(_lastSecurity))
            {
                // is_in_trade is raised before do_request so the request runs as if in trading
                // time.
                is_in_trade = true;
                do_request();
            }
            // Updated even when hiding, so expanding and collapsing again for the same security
            // makes no new request.
            _lastSecurity = Security;
            if (value)
            {
                ask_panel.Visibility = Visibility.Hidden;
                ShirinkPanel.Visibility = Visibility.Visible;
                // The collapsed state is stored as the string "TRUE" or "FALSE" under the ask key
                // in personal_center.
                personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "TRUE");
            }
            else
            {
                ShirinkPanel.Visibility = Visibility.Hidden;
                personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "FALSE");
                ask_panel.Visibility = Visibility.Visible;
                ask_LeftImage.Visibility = Visibility.Visible;
            }
            // The backing field is set before RefreshDelegateQueueByCache runs, so the refresh
            // sees the new state.
            _isAskShinkPanelVisible = value;
            RefreshDelegateQueueByCache();
        }
    }

    /// <summary>
    /// Bid-side counterpart of the ask setter, except that it ignores _stopBrand and does not
    /// refresh the delegate queue.
    /// </summary>
    private bool IsBidShinkPanelVisible
    {
        get { return _isBidShinkPanelVisible; }
        set
        {
            if (value && !_isBidShinkPanelVisible && Security != null && !Security.Equals(_lastSecurity))
            {
                is_in_trade = true;
                do_request();
            }
            _lastSecurity = Security;
            if (value)
            {
                bid_panel.Visibility = Visibility.Hidden;
                BidShirinkPanel.Visibility = Visibility.Visible;
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE");
            }
            else
            {
                BidShirinkPanel.Visibility = Visibility.Hidden;
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE");
                bid_panel.Visibility = Visibility.Visible;
                bid_LeftImage.Visibility = Visibility.Visible;
            }
            _isBidShinkPanelVisible = value;
        }
    }

    private double preClose;                   //是上一个交易日的收盘价  
    internal string _key;
    // ReSharper restore NotAccessedField.Local

    private Dictionary<Field, object> lastedCache = new Dictionary<Field, object>();
    private readonly StackPanel main_panel;

    private readonly DockPanel ask_panel; //卖的面板
    private readonly DockPanel bid_panel; //买的面板

    private readonly DockPanel ShirinkPanel; //卖的面板
    private readonly DockPanel BidShirinkPanel; //买的面板

    /// <summary>
    /// The two full-depth boards replace the list boxes whenever ResetItemsShow gets a value other
    /// than 5 or 10, such as the 500 passed by the full-depth menu item.
    /// </summary>
    private readonly FullSpeedBoard fullSpeedAsk = new FullSpeedBoard { Name = "FullSpeedBoardAsk" };
    private readonly FullSpeedBoard fullSpeedBid = new FullSpeedBoard { Name = "FullSpeedBoardBid" };
    private ListBox ask_list_box;      //上方的卖价
    private ListBox bid_list_box;      //下方买价
    private readonly Label Shrink_LeftImage;
    private readonly Label BidShrink_LeftImage;
    private readonly DockPanel commission_line;
    private readonly Label ask_LeftImage;
    private readonly Label bid_LeftImage;
    private readonly Label Level2CountLab;
    private readonly DockPanel Level2Dock;
    private readonly Button WTMXBtn;
    private readonly Dictionary<Field, new_label_with_layout> map_id_to_label_struct;
    private readonly Dictionary<Field, BidAskSignPanel> map_id_to_sign_panel;
    private readonly Dictionary<Field, Label> map_id_to_rectanges;

    readonly MenuItem DetailMenuItem = new();
    readonly MenuItem ShowDelegateQueueItem = new();
    readonly MenuItem show_money_item = new();
    readonly MenuItem five_count_item = new();
    readonly MenuItem ten_count_item = new();
    readonly MenuItem n_count_item = new();
    readonly MenuItem full_price_item = new();

    /// <summary>
    /// Maps each depth mode to the icon shown in Level2CountLab once the matching menu item is
    /// chosen.
    /// </summary>
    readonly Dictionary<ShowCountMode, WeldalioIcon> WeldalioIcons = new()
    {
        { ShowCountMode.Five, new WeldalioIcon("DrawingGroup.FiveCountDrawBoard") },
        { ShowCountMode.Ten, new WeldalioIcon("DrawingGroup.TenCountDrawBoard") },
        { ShowCountMode.Full, new WeldalioIcon("DrawingGroup.NCountDrawBoard") }
    };

    /// <summary>
    /// 充当左侧图标的内层交易切换按钮
    /// </summary>
    private WeldalioIcon InnerTradeSwitch;

    /// <summary>
    /// 争对问财的Timer
    /// </summary>
    private readonly Timer _iwencai_timer = new();
    /// <summary>
    /// Counts every tick of the wencai retry timer; with time_try_count it decides which ticks send
    /// a request.
    /// </summary>
    private int retry_cout = 0;
    /// <summary>
    /// Starts at 3 and becomes 5 once a request has run at tick five or later, or has run with no
    /// fields left unanswered.
    /// </summary>
    private int time_try_count = 3;

    /// <summary>
    /// 查询是否在交易时间段
    /// </summary>
    private readonly Timer _timer = new();

    /// <summary>
    /// 查询是否在竞价时间段
    /// </summary>
    private readonly Timer _timer_Result = new();

    private readonly Timer _timer_delegate = new();

    /// <summary>
    /// Security seen by the last ask or bid collapse change; compared there to avoid repeat
    /// requests.
    /// </summary>
    private Security _lastSecurity = null;

    private bool _isAskShinkPanelVisible = false;

    private bool _isBidShinkPanelVisible = false;

    /// <summary>
    /// Shared menu manager; it builds the option and Beijing bond context menus on first need.
    /// </summary>
    private BidAskBoardContextMenuManager BoardMenuManager { get; } = BidAskBoardContextMenuManager.Instance;


    private Widget bid_Widget; //控件
    private Widget ask_Widget; //控件

    private static readonly string _suspensionRelpyUrl = "https://apigate.quotes.example/d/hq/suspension/get?code=";
    private SuspensionReplyDataModel _suspensionReplyData;

    private Widget BiddingWidget { get; set; }


    #endregion

    #region 构造函数

    private System.Windows.Controls.ContextMenu BidContextMenu { get; set; }
    private System.Windows.Controls.ContextMenu AskContextMenu { get; set; }
    private System.Windows.Controls.ContextMenu OptionBidContextMenu { get; set; }
    private System.Windows.Controls.ContextMenu OptionAskContextMenu { get; set; }

    private System.Windows.Controls.ContextMenu BeiJingBondsBidContextMenu { get; set; }
    private System.Windows.Controls.ContextMenu BeiJingBondsAskContextMenu { get; set; }
    internal System.Windows.Controls.ListBox CurrentListBox { get; set; }
    // ReSharper restore UnusedMember.Local

    private static Dictionary<string, bool> _mapLimitupStatus = new Dictionary<string, bool>();

    /// <summary>
    /// Set to true by _timer and by the collapse setters; no shown code clears it.
    /// </summary>
    private bool is_in_trade;
    //以下用来控制 "无需托管"提示的显隐
    private bool is_in_Result;
    private string StopBrandStr;

    private bool _isDraging = false;

    private BidQuickTip QuickTip { get; set; }


    #region 争对行情计算的字段
    private Dictionary<LimitAnalysisType, TradingAnalysis> _limitUpAnalysis;
    private Dictionary<LimitAnalysisType, TradingAnalysis> _limitDownAnalysis;
    private Dictionary<LimitSuspenAnalysisType, TradingAnalysis> _limitSuspenAnalysis;
    #endregion

    /// <summary>
    /// 增加到最上层mainStackPanel 里面来，用于下方折叠变化的刷新
    /// </summary>
    private StackPanel _mainStackPanel;
    /// <summary>
    /// 左下流出折叠条Label集合，用于设置宽度
    /// </summary>
    private List<Label> _shrinkLabels;

    /// <summary>
    /// When true, collapsing the ask panel does not trigger do_request.
    /// </summary>
    private bool _stopBrand = false;

    #region 委托队列

    private Security _security;
    private DateTime _CurTime;
    private Security _stopBrandSecurity;//停牌
    private DelegateInfo _delegateInfo;//涨停封单信息
    private DelegateInfoViewModel _delegateInfoModel;
    private QueueDisplay _queue;//查看更多队列
    private TextBlock _tip; //数据单位提示
    private QueueDisplayModel _queueModel;
    private bool _isTaskRunning = false;
    private double _curLimitUp = 0;
    #endregion

    #endregion


    private Field retry_iwencai_field;

    /// <summary>
    /// Five price/volume pairs per side plus the change and limit-state fields this board
    /// subscribes to.
    /// </summary>
    private readonly List<QuoteField> list_current_fields = new()
    {
        QuoteFields.ask_price_1 ,QuoteFields.ask_count_1 ,QuoteFields.ask_price_2 ,QuoteFields.ask_count_2 ,QuoteFields.ask_price_3 ,QuoteFields.ask_count_3 ,QuoteFields.ask_price_4 ,QuoteFields.ask_count_4 ,QuoteFields.ask_price_5 ,QuoteFields.ask_count_5 ,
        QuoteFields.bid_price_1 ,QuoteFields.bid_count_1 ,QuoteFields.bid_price_2 ,QuoteFields.bid_count_2 ,QuoteFields.bid_price_3 ,QuoteFields.bid_count_3 ,QuoteFields.bid_price_4 ,QuoteFields.bid_count_4 ,QuoteFields.bid_price_5 ,QuoteFields.bid_count_5 ,
        QuoteFields.rise_percentage,QuoteFields.RiseLimitState
    };

    // ReSharper restore RedundantDefaultMemberInitializer

    private readonly Polygon ask_line;
    private readonly Polygon bid_line;

    private object _syc = new object();
    private Visibility _headerVisibility = Visibility.Collapsed;
    private DataPushJob FivePushJob = null;

    private readonly Weldalio.Widgets.FiveHundredCaches cache = new FiveHundredCaches();
    #region 执行引擎类

    private readonly List<DataPushJob> push_jobs = new List<DataPushJob>();

    #endregion

    private bool _disposed;
    // ReSharper restore UnusedMember.Global

    #region 储存行情数据

    //价格和数量
    // R Element2
    private Dictionary<double, double> map_buy_price_to_volume = new Dictionary<double, double>();
    // R Element3
    private Dictionary<double, double> map_sell_price_to_volume = new Dictionary<double, double>();

    private Dictionary<int, double> map_buy_index_to_diff = new Dictionary<int, double>();
    private Dictionary<int, double> map_sell_index_to_diff = new Dictionary<int, double>();

    #endregion

    // ReSharper disable UnusedMember.Global
    #region 变量作用隔离

    private readonly string _limitUpIndicator = "limitUpRate";
    private readonly string _limitDownIndicator = "limitDownRate";
    private readonly Dictionary<string, string> _sourceIdDic = new Dictionary<string, string>
    {
        {"blkpic☆企业价值67","dsd9aa2"},
        {"blkpic☆研发费用72","df3d4e7"}
    };
    private string _componentId;

    // ReSharper restore UnusedMember.Global
    #endregion

    public GridLength DefaultHeight => new GridLength(Director.DefaultSize.Height, GridUnitType.Pixel);

    public GridLength DefaultWidth => new GridLength(Director.DefaultSize.Width, GridUnitType.Pixel);

    #region 是否显示委托队列
    /// <summary>
    /// Stored in the general settings and saved at once; the setter also writes the value into the
    /// static map under this plugin's guid, so the global status counts this instance.
    /// </summary>
    public bool ShowDelegateQueue
    {
        get { return MTOptions.GeneralSettings.ShowDelegateQueue; }
        set
        {
            MTOptions.GeneralSettings.ShowDelegateQueue = value;
            SaveSettings();
            UpdateOrAddLimitupQueue(this.PluginGuid, value);
        }
    }
    /// <summary>
    /// Defaults to false.
    /// </summary>
    public bool IsMultiStock { get; set; } = false;
    #endregion

    public override bool isLogicSealMember { get; set; }

    #region 是否交易默认显示金额
    /// <summary>
    /// Also chooses between money summary and total count display when SetFields runs.
    /// </summary>
    public bool ShowMoney
    {
        get { return MTOptions.GeneralSettings.ShowMoney; }
        set { MTOptions.GeneralSettings.ShowMoney = value; SaveSettings(); }
    }
    #endregion

    #region 是否直接展示更多队列详情
    public bool ShowQueueDetailsKey
    {
        get { return MTOptions.GeneralSettings.ShowQueueDetailsKey; }
        set { MTOptions.GeneralSettings.ShowQueueDetailsKey = value; SaveSettings(); }
    }
    #endregion

    #region 买卖档位
    /// <summary>
    /// Persisted depth mode; the level menu handlers set it before calling ResetItemsShow.
    /// </summary>
    public ShowCountMode ShowCount
    {
        get { return MTOptions.GeneralSettings.ShowCount; }
        set { MTOptions.GeneralSettings.ShowCount = value; SaveSettings(); }
    }
    #endregion

    // ReSharper restore UnusedMember.Global
    private static void RemoveLimitupQueue(string guid)
    {
        // Dictionary.Remove does nothing when the guid is absent.
        _mapLimitupStatus.Remove(guid);
    }

    private static void UpdateOrAddLimitupQueue(string guid, bool status)
    {
        // The indexer adds a new guid or overwrites the stored status.
        _mapLimitupStatus[guid] = status;
    }

    /// <summary>
    /// Yields exactly one string: "开" if any instance in the map has the queue on, otherwise "关".
    /// For example, two boards with true and false give "开", and an empty map gives "关".
    /// </summary>
    private static IEnumerator<string> GetLimitupQueueStatus()
    {
        if (_mapLimitupStatus.Values.Any(it => it))
            yield return "开";
        else
            yield return "关";
    }

    /// <summary>
    /// Runs once before first use of the type, so the limit-up queue status is registered only once
    /// whatever the number of boards.
    /// </summary>
    static NewBidAskBoardMTPlugin()
    {
        BratenorData.RegistGlobalStatus(new BratenorData.GlobalStatus { func = GetLimitupQueueStatus, statusNameList = new List<string> { "个股", "L2涨停委托队列" } });
    }
    // ReSharper restore UnusedMember.Global
    private void NewBidAskBoardMTPlugin_Unloaded(object sender, RoutedEventArgs e)
    {
        _queueModel.Reset();
    }

    /// <summary>
    /// With 5 or 10 the list boxes are shown: bid keeps its first value items and ask keeps its
    /// last value items. For 10 items and value 5, bid items 0 to 4 are visible and ask items up to
    /// index 10 - 5 - 1 = 4 are collapsed, leaving 5 to 9. The ask list is indexed by the bid
    /// list's count, so both need the same number of items.
    /// </summary>
    public void ResetItemsShow(int value)
    {
        if (value == 5 || value == 10)
        {
            ask_list_box.Visibility = Visibility.Visible;
            bid_list_box.Visibility = Visibility.Visible;
            fullSpeedAsk.Visibility = Visibility.Collapsed;
            fullSpeedBid.Visibility = Visibility.Collapsed;
            for (int i = 0; i < bid_list_box.Items.Count; i++)
            {
                (bid_list_box.Items[i] as ListBoxItem).Visibility = i > value - 1 ? Visibility.Collapsed : Visibility.Visible;
                (ask_list_box.Items[i] as ListBoxItem).Visibility = i <= bid_list_box.Items.Count - value - 1 ? Visibility.Collapsed : Visibility.Visible;
            }
            // Height comes from the first visible item that has been laid out. An item height of
            // 20 with value 5 gives 20 * 5 + 2 = 102; if no item has a measured height yet, the
            // heights stay as they were.
            foreach (var item in bid_list_box.Items)
            {
                var obj = item as ListBoxItem;
                if (obj.IsVisible && obj.ActualHeight > 0)
                {
                    bid_list_box.Height = obj.ActualHeight * value + 2;
                    ask_list_box.Height = obj.ActualHeight * value + 2;
                    break;
                }
            }
        }
        else
        {
            ask_list_box.Visibility = Visibility.Collapsed;
            bid_list_box.Visibility = Visibility.Collapsed;
            fullSpeedAsk.Visibility = Visibility.Visible;
            fullSpeedBid.Visibility = Visibility.Visible;
        }
        // The title is refreshed after every mode change, including the full-depth branch.
        SetTitle();
    }

    /// <summary>
    /// The quick tip is set up on first request with this board as its owner and reused afterwards.
    /// </summary>
    public BidQuickTip GetQuickTip()
    {
        if (!QuickTip.IsInitialed)
            QuickTip.Initial(this);
        return QuickTip;
    }

    // ReSharper restore UnusedMember.Local

    // ReSharper restore UnassignedField.Global
    public new void SetFields(string Key)
    {
        // Font size is set before the layout is built. The key "level2" selects the Level-2 layout
        // and any other key the default one, then ShowMoney picks the count display type.
        InitLabelFontSize(FontKeys.Smaller);
        _key = Key;
        if (_key == "level2")
        {
            InitLevel2layout();
        }
        else
        {
            InitLDefaultlayout();
        }

        SetShowType(ShowMoney ? bid_count_show_type.money_summary : bid_count_show_type.total_count);
    }

    // ReSharper restore UnassignedField.Global


    #region 涨跌停

    private async void TimerIwencaiDoTryEventHandler(object sender, ElapsedEventArgs e)
    {
        // Each tick increments the counter, and a request is sent only when the counter is at
        // least time_try_count and a multiple of it. With 3, requests go out at ticks 3, 6, 9;
        // once widened to 5 they go out at 10, 15, and so on.
        retry_cout++;
        if (retry_cout < time_try_count) return;
        if (time_try_count > 1 && retry_cout % time_try_count != 0) return;

        try
        {
            // Asks for the single stored field on _security alone; the reply is wrapped so the
            // answered data and the unanswered fields can be read separately.
            var wencaiRealtimeReplyV2s = await NewProtocol.DataCenter.RequestWencaiRealtime(new List<Security> { _security }, new List<IwencaiField>() { retry_iwencai_field as IwencaiField });
            var wencai_data = new WencaiRealtimeReplyData(wencaiRealtimeReplyV2s, null);
            var wencai_data_in_trade = wencai_data.data.FirstOrDefault();

            // An empty reply puts "--" in the limit-up analysis label and skips the interval
            // change.
            if (wencai_data.data.Count == 0)
            {
                Dispatcher.Invoke(new Action(() => { LimitUpAnalysis[LimitAnalysisType.LimitAnalysis].Content = "--"; }));
                return;
            }
            try
            {
                // The interval widens to every fifth tick once five ticks have passed or every
                // requested field came back.
                if (retry_cout >= 5 || wencai_data.notReplyedFields.Count == 0)
                {
                    if (time_try_count != 5)
                        time_try_count = 5;
                }

                // Takes the first reply entry whose key is a wencai field; its key text decides
                // which label gets the value.
                var upperResult = wencai_data_in_trade.Value.FirstOrDefault(q => q.Key is IwencaiField);

                // Label updates are marshalled to the board's dispatcher, since the handler runs
                // on a timer callback.
                Dispatcher.Invoke(new Action(() =>
                {
                    // A key name containing "涨停原因类别" fills the limit-up label; any other key fills
                    // the limit-down label.
                    if (upperResult.Key.ToString().Contains("涨停原因类别"))
                    {
                        LimitUpAnalysis[LimitAnalysisType.LimitAnalysis].Content = upperResult.Value.ToString();
                    }
                    else
                    {
                        LimitDownAnalysis[LimitAnalysisType.LimitAnalysis].Content = upperResult.Value.ToString();
                    }
                }));
            }
            catch (Exception ex)
            {
                // The inner catch tags its report with a separate message so failures while
                // reading the reply can be told apart from request failures.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(NewBidAskBoardMTPlugin),
                    Business = "TimerIwencaiDoTryEventHandler",
                    Message = "内层异常"
                }, ex);
            }
        }
        catch (Exception ex)
        {
            // The handler is async void, so this outer catch keeps request exceptions from
            // escaping the timer callback.
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
            {
                WidgetName = nameof(NewBidAskBoardMTPlugin),
                Business = "TimerIwencaiDoTryEventHandler"
            }, ex);
        }
    }

    /// <summary>
    /// Only raises the flag; no shown code resets it when trading time ends.
    /// </summary>
    private void _timer_elapsed(object sender, ElapsedEventArgs e)
    {
        is_in_trade = true;
    }

    /// <summary>
    /// Same as the trading flag, but for the auction period; nothing here clears it.
    /// </summary>
    private void _timer_Result_elapsed(object sender, ElapsedEventArgs e)
    {
        is_in_Result = true;
    }

    /// <summary>
    /// 设置买卖Item的右键菜单
    /// </summary>
    private void SetContextMenuVisibility()
    {
        // Nothing to attach until both list boxes exist.
        if (ask_list_box == null || bid_list_box == null) return;
        Visibility visibility = Visibility.Visible;
        // Visibility starts visible and is collapsed when the L2 menu is shielded or when a
        // B-share is shown without B-share trading support.
        if (ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.L2_menu))
        {
            visibility = Visibility.Collapsed;
        }
        if (Security.Market.IsOneOfStockB() && !trade_commands.instance.IsSupportMarketB)
        {
            visibility = Visibility.Collapsed;
        }
        //期权的时候
        if (Security.Market.IsOption())
        {
            // Financial options with option trading support get their own menus built once and
            // reused, and are forced visible even if an earlier check collapsed them. Other
            // options are always collapsed.
            if (trade_commands.instance.IsSupportOption && Security.Market.IsFinancialOption())
            {
                OptionAskContextMenu ??= BoardMenuManager.CreateOptionContextMenu(ask_list_box);
                OptionBidContextMenu ??= BoardMenuManager.CreateOptionContextMenu(bid_list_box);
                ask_list_box.ContextMenu = OptionAskContextMenu;
                bid_list_box.ContextMenu = OptionBidContextMenu;
                visibility = Visibility.Visible;
            }
            else
            {
                visibility = Visibility.Collapsed;
            }
        }
        else if (SecurityToBlock.instance.IsBeiJingBonds(Security))
        {
            // Beijing bonds always get their own menus and are forced visible, overriding the
            // shield and B-share checks.
            BeiJingBondsAskContextMenu ??= BoardMenuManager.CreateBJBondsContextMenu(ask_list_box);
            BeiJingBondsBidContextMenu ??= BoardMenuManager.CreateBJBondsContextMenu(bid_list_box);
            ask_list_box.ContextMenu = BeiJingBondsAskContextMenu;
            bid_list_box.ContextMenu = BeiJingBondsBidContextMenu;
            visibility = Visibility.Visible;
        }
        else
        {
            // All other securities use the default menus, which may still be null; the null checks
            // below cover that.
            ask_list_box.ContextMenu = AskContextMenu;
            bid_list_box.ContextMenu = BidContextMenu;
        }
        if (ask_list_box?.ContextMenu != null)
        {
            ask_list_box.ContextMenu.Visibility = visibility;
            // Any open menu is closed so a menu swap never leaves a stale one showing.
            ask_list_box.ContextMenu.IsOpen = false;
        }
        if (bid_list_box?.ContextMenu != null)
        {
            bid_list_box.ContextMenu.Visibility = visibility;
            bid_list_box.ContextMenu.IsOpen = false;
        }
    }

    /// <summary>
    /// Adds the shared money toggle item to the given menu. Its click handler flips IsChecked
    /// itself, then saves ShowMoney and redraws through RefreshByMoneyHandle.
    /// </summary>
    private void CreateNormalContextMenu(System.Windows.Controls.ContextMenu contextMenu)
    {
        contextMenu.Items.Add(show_money_item);
        ((Control)show_money_item).SetResourceReference(HeaderedItemsControl.HeaderProperty,"BidAskBoard.ShowType");
        show_money_item.Click += new RoutedEventHandler((sender, e) =>
        {
            var checked_ = !show_money_item.IsChecked;
            show_money_item.IsChecked = checked_;
            ShowMoney = checked_;
            RefreshByMoneyHandle();
        });
    }
    /// <summary>
    /// Builds the depth menu whose three items act as a radio group: each handler returns early if
    /// its item is already checked, otherwise it logs the action, saves ShowCount, sets the checks,
    /// resizes the lists and restarts the data feed for the new depth.
    /// </summary>
    private System.Windows.Controls.ContextMenu CreateLevel2CountContextMenu()
    {
        var contextMenu = new System.Windows.Controls.ContextMenu();
        contextMenu.Items.Add(five_count_item);
        contextMenu.Items.Add(ten_count_item);
        contextMenu.Items.Add(n_count_item);
        ((Control)five_count_item).SetResourceReference(HeaderedItemsControl.HeaderProperty, "BidAskBoard.FiveCount");
        ((Control)ten_count_item).SetResourceReference(HeaderedItemsControl.HeaderProperty,"BidAskBoard.TenCount");
        ((Control)n_count_item).SetResourceReference(HeaderedItemsControl.HeaderProperty,"BidAskBoard.NCount");
        five_count_item.Click += new RoutedEventHandler((sender, e) =>
        {
            if (five_count_item.IsChecked)
                return;
            WeldalioBratenor.Current.SendActionNew(25171, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "盘口", "买卖档位", "设置", "5档");
            ShowCount = ShowCountMode.Five;
            five_count_item.IsChecked = true;
            ten_count_item.IsChecked = false;
            n_count_item.IsChecked = false;
            ResetItemsShow(5);
            // Only the five-level choice also resets the delegate queue.
            ResetDelegateQueue(false);
            base.RestartDataFeed();
            Level2CountLab.Content = WeldalioIcons[ShowCountMode.Five];
        });
        ten_count_item.Click += new RoutedEventHandler((sender, e) =>
        {
            if (ten_count_item.IsChecked)
                return;
            WeldalioBratenor.Current.SendActionNew(25171, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "盘口", "买卖档位", "设置", "10档");
            ShowCount = ShowCountMode.Ten;
            five_count_item.IsChecked = false;
            ten_count_item.IsChecked = true;
            n_count_item.IsChecked = false;
            ResetItemsShow(10);
            base.RestartDataFeed();
            Level2CountLab.Content = WeldalioIcons[ShowCountMode.Ten];
        });
        n_count_item.Click += new RoutedEventHandler((sender, e) =>
        {
            if (n_count_item.IsChecked)
                return;
            WeldalioBratenor.Current.SendActionNew(25171, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "盘口", "买卖档位", "设置", "盘口");
            ShowCount = ShowCountMode.Full;
            five_count_item.IsChecked = false;
            ten_count_item.IsChecked = false;
            n_count_item.IsChecked = true;
            // 500 is not 5 or 10, so ResetItemsShow switches to the full-depth boards.
            ResetItemsShow(500);
            base.RestartDataFeed();
            Level2CountLab.Content = WeldalioIcons[ShowCountMode.Full];
        });
        return contextMenu;
    }

    #endregion

}

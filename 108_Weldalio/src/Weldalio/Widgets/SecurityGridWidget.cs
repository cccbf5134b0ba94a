/*
 * Holds the state, events and shared context-menu items of a data-grid widget for securities,
 * along with a few members with behaviour. When Logger.EnableDebugLog is on, InitVisualTemplate
 * and ArrangeOverride both use the single BenchMarkManager.Current.PerformanceStopwatch.
 * InitVisualTemplate restarts it and logs the starting reading. ArrangeOverride starts it only if
 * it is stopped, then logs how long the base arrange pass took. RadioList is worked out again each
 * time it is read. The static MenuItem and ContextMenu fields are built once, when the type is
 * initialised, and every instance shares them.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Collections;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using System.Linq;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Plugin;
using Weldalio.Context;
using Weldalio.UI;
using Weldalio.UI.Controls;
using PrefabComponent.Business;
using PrefabComponent;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Table.BaseModel;
using Weldalio.Resource.Cursors;
using Weldalio.Sdk.ApmReport;
using System.Windows.Threading;
using Weldalio.Context.Interface.MCP;
using System.Text.Json.Nodes;
// The grid takes the context's forms (Securities, Fields, Block, Index), as its members are named, as its other pieces.
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;
using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using MiniAppDelegate = Weldalio.Sdk.MiniAppDelegate;
using CheckSettingControl = Weldalio.CompositeControl.CheckSettingControl;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable,
         IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow,
        ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus,
		ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface, ISealedContainerInterface, IClawContext
    {
        public event UpdateSecurityLabelHandle UpdateSecurityLabel;
		public event MiniAppDelegate MiniAppEvent;
        public event UpdateAverageHandle UpdateAvgHandle;
        public event AiSimilartyCollapsedDelegate AiSimilartyCollapsedEvent;
        public event futures_handler after_getting_futures;
        public event SendSecurityInfoMessage SendProcessMessage;
        public event ScrollValueChanged VScrollValueChanged;
        public event OptionHorScrollMoved OptionHScrollMoved;
        public event SecuritiesChangedDelegate securities_changed;
        private int step_count;
        /// <summary>
        /// Being readonly, this can be assigned only in its declaration or in a constructor, so it
        /// cannot change after the widget is built.
        /// </summary>
        private readonly int system_step_count;
        // 滚动条最小值
        public int visible_begin;
        /// <summary>
        /// These counters are public fields, so any caller can overwrite them directly and no
        /// change notification is raised.
        /// </summary>
        public int currentRowsCount;
        public int total_count;

        protected ScrollBar horizontal_bar;
        protected bool is_has_index;
        private ScrollViewer scrollView = null;
        private ScrollBar hScrollBar = null;
        protected bool baseIsFuturesSmallWindowMiniSimple;

        private SelfStockShowType _currentSelfStockShowType = SelfStockShowType.Default;
        private WeldalioIconButton _cefChartBtn = null;
        private bool _IsEnableColumnVisual = false;
        /// <summary>
        /// The getter returns true whatever is assigned, and the setter ignores its value, so
        /// setting this property has no effect.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// With debug logging off, this only forwards to the base arrange. With it on, it brackets
        /// the same call between two stopwatch readings and returns the base result unchanged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Logger.EnableDebugLog)
            {
                // Start is only called when the stopwatch is not running, so a stopped
                // stopwatch is started before the first read and the cost below is measured.
                if (!BenchMarkManager.Current.PerformanceStopwatch.IsRunning)
                {
                    BenchMarkManager.Current.PerformanceStopwatch.Start();
                }
                // The first reading is taken just before the base call, so the cost covers only
                // this widget's arrange pass. For example, t0 = 1200 and t1 = 1215 log
                // "ArrangeCost:15ms".
                var t0 = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds;
                var result = base.ArrangeOverride(finalSize);

                var t1 = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds;
                var cost = t1 - t0;
                Logger.PerformanceOutput(string.Format("SecurityGridWidget ArrangeCost:{0}ms", cost));
                return result;
            }
            return base.ArrangeOverride(finalSize);
        }
        /// <summary>
        /// This is a plain pass-through to _followcode with no check, so null or a repeated value
        /// is stored as given.
        /// </summary>
        public Security followcode
        {
            get { return _followcode; }
            set { _followcode = value; }
        }
        public RealtimeReplyData StockPoolData { get; set; }

        public IOverlapManager OverlapHandler { get; set; }

        #region 列可视性
        private Sdk.KeyboardElfResultCastArgs tempArgs;//精灵传进来的参数
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread it belongs to, so its handler can
        /// touch grid columns without marshalling.
        /// </summary>
        private DispatcherTimer ColumnsCreateTimer;
        private bool ColumnDisplayIndexChangedStop;
        private DataGridColumn DragedColumn;//正在拖动的那个column
        private Control DataGridIndicator = null;//拖动时的指示线
        private Popup _Dragedpopup = null;
        private bool _isColumnSizeChange = false;

        #endregion

        private bool isMessageBoxControlShow = false;
        #region ISecurityGridConfigurable members
        private bool isScrollBarDownFirstChange = true;
        private DataGridColumnHeader sort_column_header = null;
        private int _curStoreblockid = 0;
        public bool is_head_modifed;
        private Label restore_head;
        private Label restore_combo;
        private ContextMenu DropContextMenu = null;
        private MenuItem add_stock_menu_item;
        private MenuItem check_number_item;
        private MenuItem check_color_item;
        private MenuItem modify_scheme_menu_item;
        private MenuItem SyncWatchlistNowMenu;
        private TextBlock name_restore_head_text = new TextBlock();
        /// <summary>
        /// Because these two are static, there is one value for every SecurityGridWidget in the
        /// process, and the instance that assigned last is the one all of them see.
        /// </summary>
        private static ContextMenu LocalStrategyHeader_menu = null;
        private static SecurityGridWidget _headerMenuTarge = null;
        private MenuItem _modifySchemeItem;
        private MenuItem _synCronousFavoriteHeader;      
        private MenuItem _switchFavoriteHeader;
        /// <summary>
        /// This static initializer runs once, at type initialisation, before any instance exists.
        /// That is why the click handler passed here has to be static.
        /// </summary>
        private static CheckSettingControl m_check_Item = CreateCheckSettingControl(AriaResourceToString.GetString("STR_CLOSE"), ManageMenu_CheckSetting_Clicked);
        /// <summary>
        /// The headers of these shared items are resolved from resources once, at type
        /// initialisation, so their text is fixed from then on unless it is reassigned elsewhere.
        /// </summary>
        private static MenuItem set_top_item = new MenuItem() { Header = AriaResourceToString.GetString("STRING_SET_TOP") };
        private static MenuItem set_down_item = new MenuItem() { Header = AriaResourceToString.GetString("STRING_PUT_DOWN") };
        private static MenuItem stock_warning_item = new MenuItem() { Header = AriaResourceToString.GetString("STRING_CREATE_WARNING") };
        private static MenuItem multi_stock_page = new MenuItem() { Header = AriaResourceToString.GetString("STR_START_MULTI_STOCK") };
        private static MenuItem StockBlockMenu = new MenuItem() { Header = AriaResourceToString.GetString("STR_STOCKBLOCK") };
        private static MenuItem StockDelMenu = new MenuItem() { Header = AriaResourceToString.GetString("STR_DELBLOCK") };
        /// <summary>
        /// Unlike its neighbours, this header is a literal string and does not go through
        /// AriaResourceToString.
        /// </summary>
        private static MenuItem ShareStockBlockMenu = new MenuItem() { Header = "共享板块" };

        private static MenuItem ReplaceMenu = new MenuItem() { Header = AriaResourceToString.GetString("STR_REPLACE") };
        private static MenuItem RemoveFromBlocksMenu = new MenuItem() { Header = AriaResourceToString.GetString("STR_REMOVEFROMBLOCK") };
        private static MenuItem RemoveFromCurrentBlocksMenu = new MenuItem() { Header = AriaResourceToString.GetString("STR_REMOVE_CURRENTBOARD") };
        private static ContextMenu GridMiniAppMenu = null;
        /// <summary>
        /// All three fields declared in this statement start as null and must be assigned before
        /// use.
        /// </summary>
        private static MenuItem QuamevikOrder = null, QuamevikReqForQuote = null, QuamevikQryForQuote = null;//期权迷你应用处理订单响应行情请求，暂时只判断ory不判断我的目标
        private static MenuItem AddToMyFavouriteMenu = new MenuItem() { Header = AriaResourceToString.GetString("STRING_ADD_MY_FAVORITE") };//右键菜单中加入我的自选菜单项
        private static MenuItem AddToMyFavouriteMiniMenu = new MenuItem() { Header = AriaResourceToString.GetString("STRING_ADD_MY_FAVORITE") };//迷你应用菜单中加入我的自选菜单项
        private static MenuItem DeleteMyFavouriteMenu = new MenuItem() { Header = AriaResourceToString.GetString("STRING_REMOVE_MY_FAVORITE") };//右键菜单中从我的自选删除菜单项
        private static MenuItem DeleteMyFavouriteMiniMenu = new MenuItem() { Header = AriaResourceToString.GetString("STRING_REMOVE_MY_FAVORITE") };//迷你应用菜单中从我的自选删除菜单项
        private static MenuItem ShareStockBlockMiniMenu = new MenuItem() { Header = AriaResourceToString.GetString("STR_SHAREBLOCK_AND_COPY") };

        /// <summary>
        /// Headerheight_NoVisual, at 46, is exactly twice the default header height of 23.
        /// </summary>
        private const double defualtHeaderheight = 23d;
        private const double Headerheight_NoVisual = 46d;
        private double preActualHeight = 0;
        #endregion

        /// <summary>
        /// Keeping the DispatcherOperation returned when work is queued lets a pending operation be
        /// inspected or aborted before another is queued.
        /// </summary>
        private DispatcherOperation HandleUpdateLayoutRowsDispatcher;

        protected DataGridCell precell;
        private bool UnNeedSelectedChanged = false;
        public bool is_set_main_focus_control = false;
        public bool is_set_secondary_focus_control = false;
        public bool IsNoSelectedChanged;
        /*------解决期权定位右侧表格的问题 start处------*/
        private bool _isLocateOptionColumn;//期权中定位左边表格的列代码
        private bool _isLocateQuamevikForOption;//期权中定位左边表格的标的期货的代码，包括期货表格或者小窗(行是期化)

        private ExcludeOption excludeOption;
        private List<string> excludeCodes;
        private ExcludeBlockIds excludeBlockIds;

        private List<Security> _excludeSecurities;
        /*------解决期权定位右侧表格的问题 end处------*/


        // 控制持有股票代码列表时判定是否有变化使用；
        private bool IsOnEditMode = false;
        private TimeRecord _timeRecord;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless a SynchronizingObject
        /// is set, so handlers that touch WPF elements must marshal to the dispatcher. These three
        /// timers differ from the DispatcherTimer above in this way.
        /// </summary>
        private System.Timers.Timer _timer;
        private System.Timers.Timer _bktimer;
        private System.Timers.Timer _requestOptionArgTimer;
        private GridCache cache;
        private ICollection<Security> _securities;
        /// <summary>
        /// This callback receives a batch of cell changes plus a flag, which allows several cell
        /// updates to be pushed to the UI in one call.
        /// </summary>
        private Action<List<CellChangeData>, bool> push_ui_cellchanged;
        public bool isNew = false;
        private int tempid = 0;


        private DispatcherOperation PushUIOperation;


        /// <summary>
        /// The array starts with length 1 and its single slot null. Code reading it before
        /// reassignment sees one null entry, not an empty array.
        /// </summary>
        public IDDtos[] head_list = new IDDtos[1];        //代表表格列头,对应数据,数据源写死了的改成动态获取的
        #region 访问控制、权限
        /// <summary>
        /// This stays null until assigned, so any read must expect null before the fields are set.
        /// </summary>
        protected Field[] _fields_array;  //代表表格列数据,数据源写死了的改成动态获取的
        #endregion
        public bool is_need_request_after_repeat_keydown = false;
        public QuoteField defaultFiled;
        private bool is_industry_in_quotion_page = false;
        private bool is_support_head_setting = false;//是否支持列表列头的设置
        private bool is_auto_set_head_list = false;//双击时是否锁定模式用到


        private bool is_futures_stock_link = false;
        private bool is_second_futures_stock_link = false;      //二个表格之间的联动
        private bool isCastIndexStock = false;
        private bool is_MainContractorKind = false;//期货中是否支持主力合约的模式选择
        private bool is_MainContractorList = false;//是否显示主力合约
        private bool is_new_three_self = false;       //new_three_self模块new_three支持自选的设置
        private bool is_new_three_new = false;       //new_three模块是否可以请lowswap新3板数据来判断显示内容
        private bool is_new_three_add = false;
        private bool is_quamevik_for_option = false;
        private bool is_calloption = false;
        private bool is_putoption = false;
        private bool is_optionexeprice = false;
        private bool is_in_quotation_page = false;
        private bool is_float_horizontal_scrollbar = false;//是否需要浮动滚动条
        private bool _isCompressRowHeight = false;//是否需要压缩行高，给新版首页用
        private bool is_futures_mutiples_page = false;

        private bool is_futures_main = false;

        private bool is_block_custom_sorting = false;

        private bool is_cell_add_security = false;

        private bool is_local_strategy_mode = false;

        private bool is_support_local_strategy_head_setting = false;

        private bool is_market_custom_sorting = false;

        private bool is_strategy_mode = false;//策略模式

        //增加美股自定义排序(市场没有板块概念，跟原来的逻辑不一样，新判断用)
        private bool is_uk_market = false;

        private bool is_option_second = false;//是否支持期权链二级页面

        private bool is_support_sort_settting = false;
        private bool is_support_reselect_security = false;//是否是支持多股同列

        #region ILocalSecuritiesSettable Members
        private weldalio_function _weldalio_func;
        /// <summary>
        /// This starts as an empty list rather than null, so it can be iterated before any local
        /// securities are supplied.
        /// </summary>
        private List<Security> _local_securities = new List<Security>();
        private int _GetVisibleBegin;
        private SortArgs _GetSortArgs;

        private RowDragDropBehavior Dragbehavor = null;
        #endregion
        /// <summary>
        /// With debug logging on, Restart zeroes and starts the shared stopwatch, so the value
        /// logged right after is close to 0ms. Later ArrangeOverride readings then find it running
        /// and do not start it again.
        /// </summary>
        protected override void InitVisualTemplate()
        {
            if (Logger.EnableDebugLog)
            {
                BenchMarkManager.Current.PerformanceStopwatch.Restart();
                long elpasedMilliseconds = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds;
                Logger.PerformanceOutput(string.Format("SecurityGridWidget InitVisualTemplate_Start:{0}ms", elpasedMilliseconds));
            }
        }

        /// <summary>
        /// Each instance gets its own tip, created closed and disabled, so it shows nothing until
        /// code opens and enables it.
        /// </summary>
        public Weldalio.UI.Controls.MildTip SecurityGridTip = new Weldalio.UI.Controls.MildTip() { IsOpen = false, IsEnabled = false };
        private List<IDDtos> columChild;

        /// <summary>
        /// A fixed row count of 0 and a height of 0 are the defaults, meaning no fixed rows until
        /// they are set.
        /// </summary>
        private int _FixedRowCount = 0;
        private double _FixedRowHeight = 0;

        //组件ID 作为当前类的类标识
        private string _componentId;

        private bool isNeed_get_board_type = false;

        /// <summary>
        /// Every read walks the whole visual tree under data_grid and materialises the CheckBox
        /// descendants into a new list. Repeated reads therefore repeat the walk, and changing the
        /// returned list does not affect the grid.
        /// </summary>
        private List<CheckBox> RadioList
        {
            get
            {
                if (NeedListRadio)
                    return VirtualTreeHelpers.FindVisualChildren<CheckBox>(this.data_grid).ToList();
                // When NeedListRadio is false, a fresh empty list is returned rather than null, so
                // callers can iterate without a null check.
                return new List<CheckBox>();
            }
        }

        private int _requestTimeIndex = 0;
    }
}

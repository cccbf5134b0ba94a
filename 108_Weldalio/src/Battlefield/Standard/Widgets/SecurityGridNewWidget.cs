/*
 * Holds the state of a WPF grid widget that works with securities: events it raises to its hosts,
 * per-instance flags and UI element references, and static members that every instance shares,
 * such as context menus, a field-to-format table and URL templates. Most members here are plain
 * storage, and the property wrappers pass their backing fields straight through, with no
 * validation and no copying. The static constructor runs once, when the type is first used, and
 * links the converter's rise and fall flash colours to theme changes. ParentWindow looks up the
 * hosting window on every access and can return null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using System.Web.UI;
using System.Web.Script.Serialization;
using Battlefield.Standard.Deliver;
using Weldalio;
using Weldalio.Nano;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;
using Weldalio.Sdk.Controls;
using KeyboardElf;
using Microsoft.Scripting;
using Battlefield.Engine;
using Weldalio.Sdk.WebIntegration;
using System.Threading;
using System.Windows.Interop;
using System.Drawing;
using Battlefield.Standard.Widgets;
using Weldalio.UI;
using IronPython.Modules;
using System.Windows.Threading;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget,
        ISecuritiesSettable,
        IFieldsSettable,
        ISecurityCastable,
        IBlockSettable,
        INewSecuritySettable,
        ISpecialTemp,
        ISecurityGridConfigurable,
        IMarketSupportable,
        IFunctionSettable,
        ILocalSecuritiesSettable,
        IFavoriteSchemeSettable,
        IBoardTypeSettable,
        IBoardTypeSettable2,
        IBelongsLocation,
        IConstituentStock,
        IGridConf,
        IMiniAppConfig,
        ISecondCastGroup,
        IIndexSettable,
        IScollToSpecifyIndex,
        IMainAndFollow,
        ISecuritySearchConfig,
        ISetStockPoolDataSettable,
        IShanghaiFuturesGettabe,
        IChangeCodeNotify,
        ILocalDataSettable,
        INotSupportSortFieldsSettable,
        IMarketChanged,
        System.Windows.IWeakEventListener,
        IPythonGroupEventHandleAble
    {
        private int step_count;
        /// <summary>
        /// Read once per instance when the widget is constructed. Because the field is readonly, a
        /// change to the system wheel-scroll setting made after the widget exists does not reach
        /// this widget.
        /// </summary>
        private readonly int system_step_count = SystemParameters.WheelScrollLines;

        public event UpdateSecurityLabelHandle UpdateSecurityLabel;
        public event MiniAppDelegate MiniAppEvent;
        public event UpdateAverageHandle UpdateAvgHandle;
        public event AiSimilartyCollapsedDelegate AiSimilartyCollapsedEvent;
        public event futures_handler after_getting_futures;
        public event SendSecurityInfoMessage SendProcessMessage;
        public event ScrollValueChanged VScrollValueChanged;
        public event HorScrollMoved HScrollMoved;

        public int visible_begin;
        public int total_count;

        #region 横向滚动条

        private System.Windows.Controls.Primitives.ScrollBar horizontal_bar;
        #endregion

        private bool is_has_index;

        private Weldalio.Widgets.SecuritySearch security_search;
        private System.Collections.Generic.List<System.Windows.Controls.CheckBox> list_radio;
        #region 私有变量
        /// <summary>
        /// Starts as All: the whole favourites list, unfiltered.
        /// </summary>
        private SelfStockShowType _currentSelfStockShowType = SelfStockShowType.All;
        /// <summary>
        /// This public field is the same storage that the followcode property wraps, so writing
        /// through either one changes both.
        /// </summary>
        public Weldalio.Core.Security _followcode;
        /// <summary>
        /// 保存行情自选股初始数据
        /// </summary>
        private RealtimeReplyData _StockPoolData = new RealtimeReplyData();
        /// <summary>
        /// 是否启用表头动态化显示
        /// </summary>
        private bool _IsEnableColumnVisual;
        #endregion
        #region 公共属性
        /// <summary>
        /// A pass-through with no logic: getting or setting it is identical to reading or writing
        /// _followcode directly. A null value is accepted.
        /// </summary>
        public Weldalio.Core.Security followcode
        {
            get { return _followcode; }
            set { _followcode = value; }
        }

        /// <summary>
        /// Static, so every grid instance shares one table, and the public setter can swap it for
        /// all of them at once. The initializer uses index assignment, so a repeated key overwrites
        /// the earlier entry instead of throwing. The keys are freshly created QuoteField objects,
        /// so a lookup with another QuoteField finds an entry only if Field's equality compares by
        /// field id rather than by reference. The table has ten entries, each mapping to Date,
        /// Time, DateTime or Default.
        /// </summary>
        public static Dictionary<Field, CodeFieldFormat> CodeFieldDic { get; set; } = new Dictionary<Field, CodeFieldFormat>
        {
            [new QuoteField(900000u, "", FieldDataType.String)] = CodeFieldFormat.Date,
            [new QuoteField(900001u, "", FieldDataType.String)] = CodeFieldFormat.Default,
            [new QuoteField(900002u, "", FieldDataType.String)] = CodeFieldFormat.Default,
            [new QuoteField(900007u, "", FieldDataType.String)] = CodeFieldFormat.Time,
            [new QuoteField(900003u, "", FieldDataType.String)] = CodeFieldFormat.DateTime,
            [new QuoteField(900005u, "", FieldDataType.String)] = CodeFieldFormat.Date,
            [new QuoteField(900006u, "", FieldDataType.String)] = CodeFieldFormat.Default,
            [new QuoteField(900010u, "", FieldDataType.String)] = CodeFieldFormat.Date,
            [new QuoteField(900014u, "", FieldDataType.String)] = CodeFieldFormat.Default,
            [new QuoteField(900111u, "", FieldDataType.String)] = CodeFieldFormat.Default
        };
        /// <summary>
        /// Runs once per AppDomain, before the type is first used. The handler it adds to the
        /// static ThemeColorChanged event is never removed, so it lives as long as the process. The
        /// constructor does not set the colours itself; they are refreshed only when the event
        /// fires.
        /// </summary>
        static SecurityGridNewWidget()
        {
            Weldalio.UI.Theme.ThemeColorChanged += (sender, e) =>
            {
                // Both converter colours are read again from the current theme resources on each
                // theme change, so flashing cells follow the new palette.
                background_color_converter.m_color_ascend = Weldalio.UI.Theme.ResourceColor("PalleteColor.Rise.Flash");
                background_color_converter.m_color_decend = Weldalio.UI.Theme.ResourceColor("PalleteColor.Fall.Flash");
            };
        }
        /// <summary>
        /// Starts as an empty RealtimeReplyData, so it is non-null until a caller assigns null,
        /// which the setter allows without any check.
        /// </summary>
        public RealtimeReplyData StockPoolData
        {
            get { return _StockPoolData; }
            set { _StockPoolData = value; }
        }

        /// <summary>
        /// Returns and replaces the _localData dictionary instance itself, so a caller that edits
        /// the returned dictionary changes the widget's data directly.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, Object>> LocalData { get { return _localData; } set { _localData = value; } }
        #endregion
        private KeyboardElfResultCastArgs tempArgs;//用于切换下一个组件成功后调用

        System.Windows.Threading.DispatcherTimer ColumnsCreateTimer;
        private bool ColumnDisplayIndexChangedStop = true;

        private System.Windows.Controls.DataGridColumn DragedColumn;
        private System.Windows.Controls.Control DataGridIndicator;
        private System.Windows.Controls.Primitives.Popup _Dragedpopup;
        private bool isMessageBoxControlShow;
        private bool _IsBindHotPageMouseDown;
        private bool isScrollBarDownFirstChange;
        private System.Windows.Controls.Primitives.DataGridColumnHeader sort_column_header;
        private static readonly string ModifySchemeStr = "编辑表头项";
        private static readonly string ModifyBlockSameColSchemeStr = "(板块同列)";
        private static readonly string list_head_key = "list_head_key";
        public bool is_head_modifed;
        private System.Windows.Controls.WebBrowser m_browser;
        private System.Windows.Controls.Image ie6_image;
        private System.Windows.Controls.TextBlock restore_head_text;
        private System.Windows.Controls.Label restore_combo;
        private System.Windows.Controls.ContextMenu DropContextMenu;
        private System.Windows.Controls.MenuItem add_stock_menu_item;
        private System.Windows.Controls.MenuItem check_item;
        private System.Windows.Controls.MenuItem modify_scheme_menu_item;
        private System.Windows.Controls.TextBlock name_restore_head_text;
        private System.Windows.Controls.Label lb_search;
        private Weldalio.Sdk.Controls.TopMostPopup popup_search;

        #region 设置弹出界面

        #region 右击表头的菜单和处理方法

        /// <summary>
        /// Both fields are static, so all grids share a single header menu. The target field holds
        /// at most one widget at a time and keeps that instance reachable until it is overwritten.
        /// </summary>
        private static System.Windows.Controls.ContextMenu Header_menu;
        private static SecurityGridNewWidget Header_menu_targe;

        private static System.Windows.Controls.MenuItem modifySchemeItem;
        private static System.Windows.Controls.MenuItem SynCronousFavoriteHeader;

        private System.Windows.Media.Animation.DoubleAnimation ShowSearchAnimation;

        #endregion
        #endregion

        #region 添加比较方法
        private static double default_width = 0.0;
        /// <summary>
        /// These menu items are static, so one set is shared by every grid instance and not rebuilt
        /// for each one.
        /// </summary>
        static Weldalio.Sdk.CheckSettingControl m_check_Item;
        static System.Windows.Controls.MenuItem set_top_item; //保存设置置顶菜单项
        static System.Windows.Controls.MenuItem set_down_item; //保存取消置顶菜单项

        //添加到分析器
        static System.Windows.Controls.MenuItem stock_warning_item;

        //多股同列菜单
        static System.Windows.Controls.MenuItem multi_stock_page;

        static System.Windows.Controls.MenuItem StockBlockMenu;//添加所选证券到自定义板块菜单
        //执行删除操作分两种 一种是顶掉自选股移除该证券 一种是统一的批量移除证券
        static System.Windows.Controls.MenuItem StockDelMenu;
        static System.Windows.Controls.MenuItem ShareStockBlockMenu;//加入志趣个股菜单


        #endregion

        #region 选中所选择的证券
        /// <summary>
        /// Created eagerly when the type is initialized. GridMiniAppMenu, by contrast, stays null
        /// until something assigns it.
        /// </summary>
        private static System.Windows.Controls.ContextMenu GridNormalMenu = new System.Windows.Controls.ContextMenu();//右键菜单

        //电脑迷你版加入自选股菜单,取消自选股菜单
        private static System.Windows.Controls.ContextMenu GridMiniAppMenu;

        /// <summary>
        /// 我的自选股增删菜单
        /// </summary>
        static System.Windows.Controls.MenuItem AddToMyFavouriteMenu;
        static System.Windows.Controls.MenuItem AddToMyFavouriteMiniMenu;
        static System.Windows.Controls.MenuItem DeleteMyFavouriteMenu;
        static System.Windows.Controls.MenuItem DeleteMyFavouriteMiniMenu = null;
        static System.Windows.Controls.MenuItem ShareStockBlockMiniMenu;//加入志趣个股菜单
        #endregion

        #region 版面交互

        /// <summary>
        /// Starts at 0.0, so the first height compared against it counts as different.
        /// </summary>
        private double preActualHeight = 0.0;


        System.Windows.Controls.Primitives.Popup mini_trend_pop;
        /// <summary>
        /// 轮动图的弹出框
        /// </summary>
        private WeldalioPopUp _source_popup;
        /// <summary>
        /// Captured once, with DateTime.Now (local time), when the type's static fields are
        /// initialized, and shared by all instances.
        /// </summary>
        private static DateTime gcTime = System.DateTime.Now;
        private System.Windows.Controls.Primitives.Popup _extrend_cell_popup;
        private Weldalio.Sdk.WebIntegration.CefWinformBrowser pop_browser_control;
        private System.Windows.Controls.DataGridCell precell;


        #endregion

        #region 代码输入框

        private Weldalio.UI.Controls.WeldalioWindow window;

        #endregion

        #region IConstituentStock Members

        private Weldalio.Sdk.ModuleModel.Widget mini_trend_chart_group = null;

        #endregion

        private bool IsInternaleApiSet;
        public System.Windows.Controls.Border _source_border;
        private bool UnNeedSelectedChanged;
        public bool _is_belongs_location;
        public bool is_set_main_focus_control;
        public bool is_set_secondary_focus_control;
        public bool IsNoSelectedChanged;

        #region 二级公墓逻辑

        private bool _isLocateOptionColumn = false;
        private bool _isLocateQuamevikForOption = false;

        /// <summary>
        /// Each list starts empty rather than null, so it can be enumerated or added to before
        /// anything fills it.
        /// </summary>
        List<Security> list_sh_xiaogongmu = new List<Security>();
        List<Security> list_sz_xiaogongmu = new List<Security>();
        List<Security> list_jigouxiaogongmu = new List<Security>();

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so any
        /// handler that touches WPF elements has to marshal through the Dispatcher.
        /// </summary>
        private System.Timers.Timer _timer;
        private System.Timers.Timer _bktimer;


        #endregion

        #region  期权到期特别行权品种，消息来了之后回发期权查询组件请求
        /// <summary>
        /// Like the timers above, this one fires off the UI thread.
        /// </summary>
        private System.Timers.Timer _requestOptionArgTimer;
        #endregion

        #region 对这个收藏和初始化时间进行优化


        private GridCache cache;
        #endregion

        #region INewSecuritySettable Members

        public System.Collections.Generic.ICollection<Security> _securities = null;
        private System.Action<List<CellChangeData>, bool> push_ui_cellchanged;

        public bool isNew;
        /// <summary>
        /// Format templates for string.Format. In CreateUrl, {0} is the user id, {1} the index id,
        /// {2} the code list and {3} the action, so a call must supply at least four arguments or
        /// string.Format throws FormatException. The fields are static but not readonly, so they
        /// can be reassigned for every instance at once.
        /// </summary>
        private static string CreateUrl = "http://zdyzs.example/api/?reqtype=1&action={3}&userid={0}&indexid={1}&codelist={2}";
        /// <summary>
        /// Also takes four arguments: {0} user id, {1} index id, {2} data type and {3} the temp
        /// value.
        /// </summary>
        private static string QueryUrl = "http://zdyzs.example/api/?reqtype=2&userid={0}&indexid={1}&version=0&datetime=0(0-0)&version=0&rettype=4&datatype={2}&temp={3}";
        public int tempid = 0;
        private bool isHasCheckTable;
        private bool isHasCreateTable;

        #endregion

        /// <summary>
        /// Null until an operation has been queued on the Dispatcher. Holding it lets the pending
        /// push be checked or aborted before another one is queued.
        /// </summary>
        System.Windows.Threading.DispatcherOperation PushUIOperation = null;

        #region 表头定制结构改变
        public Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition[] head_list;
        private Field[] _fields_array;
        public bool is_need_request_after_repeat_keydown = false;//判断打开证券板块的时候 是否需要发送请求
        public Security _security;
        private bool _EnableBindSelfStockChangedHandle = true;
        private bool _EnableBindBlockStockChangedHandle = true;
        public QuoteField defaultFiled = null;//自选股的增删改查默认排序字段
        public Weldalio.Core.Block _block;
        #endregion

        #region 功能号调用
        /// <summary>
        /// 判断是否是迷你版
        /// </summary>
        private bool _is_mini_app;
        /// <summary>
        /// 判断是否 是迷你版叠加轮动图
        /// </summary>
        private bool is_show_mini_trend = false;
        /// <summary>
        /// 用于做主力合约数据 当在行情大列表中添加期指行业代码的时候 如果配置了is_futures_main ，会将添加的行业名称显示中文
        /// </summary>
        private bool is_industry_in_quotion_page = false;


        //用于判断是否显示轮动图表头设置  由fromOpen组件设置为false
        public bool is_support_head_setting = true;

        //用于判断是否自动选择表头中第10项，用于以前模板兼容性
        private bool is_auto_set_head_list = true;
        private bool is_futures_stock_link = false;
        private bool is_second_futures_stock_link = false;//是否为第二级期指联动 大数据分析只响应二级期指联动和个股关联 时使用

        private bool is_MainContractorKind = false;//是否需要特别化处理为主力合约和连续合约
        private bool is_new_three_self = false; // 是否为新三版的沪A
        private bool is_new_three_new = false; // 是否为新三版的新股
        private bool is_new_three_add = false;
        private bool is_sh_bond = false;//是否为沪债券
        private bool is_sz_bond = false;//是否为深债券
        private bool is_quamevik_for_option = false;//是否期权对应期货价格
        private bool is_calloption = false;
        private bool is_putoption = false;//判断问涨涨跌路是否可见
        private bool is_optionexeprice = false;//是否为期权合约的行权价并转到对应合约的期权数据界面
        private bool is_in_quotation_page = false;
        private bool is_Cast_topper_parent_layout = false;
        private bool is_float_horizontal_scrollbar = false;
        private bool is_futures_mutiples_page = false;//是否为期货多合约界面

        /// <summary>
        /// 是否为期货股票板块联动 选择期货板块的时候也响应股票的期指联动功能，即：单次添加全页的时候也能添加联动
        /// </summary>
        private bool is_futures_main;

        /// <summary>
        /// 是否通过NewBlcok响应功能号进来的 如果通过功能号进来的页面就不会响应联动消息不会被干扰
        /// </summary>
        private bool is_block_custom_sorting;

        /// <summary>
        /// 是否通过NewMarket响应功能号进来的 如果通过功能号进来的页面就不会响应联动消息不会被干扰
        /// </summary>
        private bool is_market_custom_sorting;


        /// <summary>
        /// 是否作为定制化总控制面板的战略模式面板 在模板认为战略模式这个页面是联动面板 必须旋转消息
        /// 响应逻辑必须在 没有选中行选中第一行模式时 不能发送当期期指消息必须发送下一行的期指消息（当前期指消息与发送）
        /// </summary>
        private bool is_strategy_mode = false;

        //端口统一编程 标志居左 是否为国外市场  需要在表处理特殊逻辑（国外市场）
        private bool is_uk_market = false;
        /// <summary>
        ///  判断值是否是副图的标志
        /// </summary>
        private bool is_option_second = false;
        #endregion

        #region IFunctionSettable Members
        private Weldalio.Sdk.ModuleModel.weldalio_function _weldalio_func;
        #endregion

        #region ILocalSecuritiesSettable Members
        private List<Security> _local_securities;
        /// <summary>
        /// Starts at -1, which lies outside every zero-based position, so a reader can tell that no
        /// index has been stored yet.
        /// </summary>
        private int _index = -1;
        /// <summary>
        /// Null until set, so readers must check for null before using Item1 or Item2.
        /// </summary>
        private Tuple<bool, bool> _MainAndFollow = null;
        private int _GetVisibleBegin = 0;
        private SortArgs _GetSortArgs = null;
        #endregion

        #region IBoardTypeSettable
        /// <summary>
        /// Defaults to security until a board type is assigned through the board-type interfaces.
        /// </summary>
        public board_type m_board_type = board_type.security;
        #endregion

        #region 设置拖拽的行为,接管对列的拖拽行为
        private RowDragDropBehavior Dragbehavor;
        /// <summary>
        /// Starts true, so the board type is fetched at least once.
        /// </summary>
        private bool isNeed_get_board_type = true;
        private List<RelatedQuotationDefinition> columChild = new List<RelatedQuotationDefinition> { };
        #endregion

        /// <summary>
        /// Given in WPF device-independent units. Because it is a const, its value is built into
        /// each use site at compile time.
        /// </summary>
        private const double default_column_width = 100d;

        #region 本地数据
        /// <summary>
        /// Stores and returns the caller's list as-is, with no copy, so later edits to that list by
        /// the caller are visible to the widget.
        /// </summary>
        public List<Field> NotSupportSortFields
        {
            set
            {
                _NotSupportSortFields = value;
            }
            get
            {
                return _NotSupportSortFields;
            }

        }
        #endregion



        /// <summary>
        /// Returns null when the grid is not hosted in a window, or when the hosting window is not
        /// a WeldalioWindow. Callers must check for null before using it.
        /// </summary>
        public Weldalio.UI.Controls.WeldalioWindow ParentWindow
        {
            get
            {
                // Evaluated on every access with no caching, so the result follows the widget if
                // it is re-parented into another window. The as cast gives null for any other
                // window type.
                return System.Windows.Window.GetWindow(this) as Weldalio.UI.Controls.WeldalioWindow;
            }
        }

    }
}

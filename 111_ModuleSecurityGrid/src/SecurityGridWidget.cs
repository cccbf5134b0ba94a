/*
 * Holds the state of a WPF security grid widget that implements many capability interfaces: the
 * data subscription and requestor handles, paging counters, column-drag and popup state, timers,
 * behaviour flags and events for listeners. The only logic here is the static constructor, which
 * ties the flash background colours to theme changes, two pass-through properties and one index
 * getter. Most fields are private, but several are public (the follow code, securities, head list
 * and focus flags), so any caller can read or overwrite them directly.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.Sdk.WebIntegration;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Module.EarningsEstimate;
using System.Windows.Interactivity;
using Module.Widgets;
using Weldalio.UI.Controls;
using Weldalio.Core;
namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow,  ISecuritySearchConfig, ISetStockPoolDataSettable,IShanghaiFuturesGettabe
    {
        #region Data members
        /// <summary>
        /// 订阅器
        /// </summary>
        private GenericSubscriptor data_subscriptor;
        /// <summary>
        /// 每页展示的行数
        /// </summary>
        private int step_count;

        /// <summary>
        /// 内外系统统一显示的行数
        /// </summary>
        private readonly int system_step_count;

        /// <summary>
        /// Public and starting at 0, so external code can read or move this counter without going
        /// through the widget.
        /// </summary>
        public int visible_begin;

        public int total_count;

        private System.Windows.Controls.Primitives.ScrollBar horizontal_bar;

        private bool is_has_index;

        private SecuritySearch security_search;

        private List<CheckBox> list_radio;
        #endregion
        #region Property bag

        /// <summary>
        /// 左右联动
        /// </summary>
        public   Security _followcode;

        /// <summary>
        /// Reads and writes the public field _followcode with no extra logic, so assigning through
        /// the property or the field has the same effect.
        /// </summary>
        public  Security followcode {
            get
            {
                return _followcode;
            }
            set
            {
                _followcode = value;
            }
        }

        private Weldalio.Sdk.Quotes.RealtimeReplyData _StockPoolData;

        /// <summary>
        /// A plain wrapper over _StockPoolData: no validation or notification runs, and the value
        /// stays null until something assigns it.
        /// </summary>
        public Weldalio.Sdk.Quotes.RealtimeReplyData StockPoolData
        {
            get
            {
                return _StockPoolData;
            }
            set
            {
                _StockPoolData = value;
            }
        }

        private KeyboardElfResultCastArgs tempArgs;
        #endregion
        #region
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread, so its handlers can touch grid
        /// columns without marshalling.
        /// </summary>
        private DispatcherTimer ColumnsCreateTimer;
        /// <summary>
        /// 管控列结束处理
        /// </summary>
        private bool ColumnDisplayIndexChangedStop = false;
        /// <summary>
        /// 当前拖动列
        /// </summary>
        private DataGridColumn DragedColumn;
        /// <summary>
        /// Null until assigned, so code that reads it before the indicator exists must handle null.
        /// </summary>
        private Control DataGridIndicator = null;
        /// <summary>
        /// 拖动效果层
        /// </summary>
        private System.Windows.Controls.Primitives.Popup _Dragedpopup;
        #endregion
        #region
        /// <summary>
        /// 滚动条是否第一次触发事件
        /// </summary>
        private bool isScrollBarDownFirstChange = false;
        #endregion
        #region
        /// <summary>
        /// Fully qualified, as are the ScrollBar and Popup fields above, which makes the Primitives
        /// type explicit even with many control namespaces imported.
        /// </summary>
        System.Windows.Controls.Primitives.DataGridColumnHeader sort_column_header;
        #endregion
        #region
        /// <summary>
        /// Label text for the header menu; the second string is a parenthesised suffix that can be
        /// appended to it.
        /// </summary>
        private static readonly string ModifySchemeStr = "编辑表头项";
        private static readonly string ModifyBlockSameColSchemeStr = "(板块同列)";
        #endregion
        #region
        /// <summary>
        /// The key's value is its own name, so lookups by either spelling agree.
        /// </summary>
        private static readonly string list_head_key = "list_head_key";
        public bool is_head_modifed;
        #endregion
        #region
        private System.Windows.Controls.WebBrowser m_browser;
        Image ie6_image;
        TextBlock restore_head_text;
        System.Windows.Controls.Label restore_combo;
        TextBlock name_restore_head_text;
        /// <summary>
        /// Static, so every widget shares a single header menu and its two scheme items.
        /// </summary>
        static ContextMenu Header_menu;
        /// <summary>
        /// One static slot shared by all widgets, so it can refer to at most one widget at a time.
        /// </summary>
        static SecurityGridWidget Header_menu_targe;
        static MenuItem modifySchemeItem;
        static MenuItem modifySchemeItem2;
        /// <summary>
        /// Static and starting at 0, so a value stored by one widget is seen by all later
        /// instances.
        /// </summary>
        private static double default_width = 0;
        #endregion
        #region
        CheckSettingControl m_check_Item;
        #endregion
        #region
        double preActualHeight;
        private Popup mini_trend_pop;
        private CefWinformBrowser pop_browser_control;
        DataGridCell precell;
        private WeldalioWindow window;
        /// <summary>
        /// Both popup timers tick on the dispatcher thread, which lets their handlers open or close
        /// the popups directly.
        /// </summary>
        DispatcherTimer mini_trend_popup_timer;
        DispatcherTimer PopName_popup_timer;
        #endregion
        #region
        private Widget mini_trend_chart_group;
        public Border _source_border;
        #endregion
        #region 
        private bool UnNeedSelectedChanged = false;
        #endregion
        #region
        public bool _is_belongs_location;
        public bool is_set_main_focus_control;
        public bool is_set_secondary_focus_control;
        public bool IsNoSelectedChanged;
        #endregion
        #region
        /// <summary>
        /// A field-like event is null while nothing is subscribed, so this and the other events
        /// here need a null check before they are raised.
        /// </summary>
        public event UpdateSecurityLabelHandle UpdateSecurityLabel;
        #endregion
        #region
        public event MiniAppDelegate MiniAppEvent;
        #endregion
        #region

        public bool is_need_request_after_repeat_keydown;

        #endregion
        #region
        public event UpdateAverageHandle UpdateAvgHandle;
        #endregion
        #region
        public event AiSimilartyCollapsedDelegate AiSimilartyCollapsedEvent;
        #endregion

        #region 
        /// <summary>
        /// All three start null and are only usable once assigned.
        /// </summary>
        private Requestor security_list_requestor, goto_security_list_requestor, dpfx_requestor;
        #endregion

        #region 
        /// <summary>
        /// Fully qualified because System.Timers is imported too, and an unqualified Timer would be
        /// ambiguous. Callbacks of System.Threading.Timer run on thread-pool threads, so any UI
        /// change they make must go through the dispatcher.
        /// </summary>
        private System.Threading.Timer _timer;
        private System.Threading.Timer _bktimer;
        #endregion
        #region
        GridCache cache;
        #endregion
        #region 单股沪深京A股
        /// <summary>
        /// 具体某只股的行情请求
        /// </summary>
        private Requestor data_requestor;

        #endregion

        #region
        /// <summary>
        /// 问财界面请求器
        /// </summary>
        private Requestor iwencai_requestor;

        #endregion

        #region
        public ICollection<Security> _securities;
        #endregion
        #region
        /// <summary>
        /// Takes a batch of cell changes as one list; it stays null until a handler is assigned.
        /// </summary>
        private Action<List<CellChangeData>> push_ui_cellchanged;
        #endregion
        #region
        public bool isNew = false;
        #endregion

        #region     创建关系链
        /// <summary>
        /// Composite format placeholders follow argument order rather than position in the query:
        /// {0} user id, {1} indicator id, {2} code list, and {3} the action, which appears first in
        /// the string.
        /// </summary>
        private static string CreateUrl = "http://indicators.example/custom/?reqtype=1&action={3}&userid={0}&indexid={1}&codelist={2}";
        #endregion
        #region     查询关系链指标
        /// <summary>
        /// Format arguments are {0} user id, {1} indicator id, {2} data type and {3} the temp
        /// value; the remaining query values are fixed.
        /// </summary>
        private static string QueryUrl = "http://indicators.example/custom/?reqtype=2&userid={0}&indexid={1}&version=0&datetime=0(0-0)&version=0&rettype=4&datatype={2}&temp={3}";
        #endregion

        #region
        private Requestor base_requestor, custom_requestor;
        #endregion
        #region
        public int tempid;
        #endregion
        #region
        /// <summary>
        /// Runs once per type, before first use. The subscription is static, so each theme colour
        /// change rewrites the shared converter's rise and fall colours from the Color.FlashRise
        /// and Color.FlashFall resources, which affects every grid at once.
        /// </summary>
        static SecurityGridWidget()
        {

            Theme.ThemeColorChanged += (sender, e) =>
            {
                background_color_converter.m_color_ascend = Theme.ResourceColor("Color.FlashRise");
                background_color_converter.m_color_decend = Theme.ResourceColor("Color.FlashFall");
            };
        }
        #endregion
        #region
        /// <summary>
        /// Both flags start false and are declared together.
        /// </summary>
        private bool isHasCheckTable = false, isHasCreateTable = false;
        #endregion
        #region 指定列表头
        public RelatedQuotationDefinition[] head_list;
        #endregion
        #region 栏目显示列
        /// <summary>
        /// 栏目显示列
        /// </summary>
        private Field[] _fields_array;
        #endregion

        #region
        public Security _security;
        #endregion
        #region 默认指标

        /// <summary>
        /// 默认指标
        /// </summary>
        public QuoteField defaultFiled;
        #endregion

        #region 当栏目显示的时候 条件选股 曾传了block
        public Block _block;
        #endregion
        #region
        /// <summary>
        /// 是否需要底层自动管理表头
        /// </summary>
        private bool _is_mini_app = false;
        #endregion

        #region 是否显示分时走势
        /// <summary>
        /// Unlike the other flags in this class, this one starts true, so the mini trend stays
        /// enabled until something clears it.
        /// </summary>
        private bool is_show_mini_trend = true;
        #endregion
        #region is_industry_in_quotion_page
        private bool is_industry_in_quotion_page = false;

        #endregion

        #region 是否支持最优表头设置
        private bool is_support_head_setting = false;
        #endregion
        #region 是否自动设置表头
        private bool is_auto_set_head_list;
        #endregion
        #region 是否进行 股指期货的跟原股指数的联动
        /// <summary>
        /// 是否进行 股指期货的跟原股指数的联动
        /// </summary>
        private bool is_futures_stock_link;
        #endregion
        #region 是否进行 沪深300股指期货的跟原沪深300股指数的联动
        /// <summary>
        /// 是否进行 沪深300股指期货的跟原沪深300股指数的联动
        /// </summary>
        private bool is_second_futures_stock_link;
        #endregion
        #region 是否进行 沪深300股指期货的跟原沪深300股指数的联动 从沪深300指数 再联动股指期货
        /// <summary>
        /// 是否进行 沪深300股指期货的跟原沪深300股指数的联动 从沪深300指数 再联动股指期货
        /// </summary>
        private bool is_second_futures_dp_fx;
        #endregion

        #region
        private bool is_main_contract;
        #endregion

        #region 是否是行情界面标记
        private bool is_in_quotation_page;
        #endregion

        #region 重构判断参照 判定容器成局部还是整体 此布尔可用于处理涉及此类的差异行为
        private bool is_Cast_topper_parent_layout;
        #endregion

        /// <summary>
        /// 是否浮动滚动条 用于处理 在强弱分析器 使得指标视图可以无端触发 还有点击 序列首位按键的排护
        /// </summary>
        private bool is_float_horizontal_scrollbar = false;
        #region 是否期货联动股指
        private bool is_futures_mutiples_page;
        #endregion
        #region 是否具备 板块个股的排序标记 
        private bool is_block_custom_sorting = false;
        #endregion

        #region 是否具备市场排序标记
        private bool is_market_custom_sorting = false;
        #endregion
        /// <summary>
        /// 表头右键菜单切入的函数
        /// </summary>
        weldalio_function _weldalio_func;
        #region
        /// <summary>
        /// 用于本地自选股设置 ILocalSecuritiesSettable
        /// </summary>
        List<Security> _local_securities;
        #endregion
        #region 外部index 用于滚动定位
        private int _index;
        #endregion
        #region 存储 主次组件 序列关注与还是涨跌前50序列
        /// <summary>
        /// Tuple is immutable, so changing either flag means assigning a new pair; both start
        /// false.
        /// </summary>
        private Tuple<bool, bool> _MainAndFollow = new Tuple<bool, bool>(false, false);
        #endregion
        #region IScollToSpecifyIndex

        /// <summary>
        /// Depends on fields_array having a first element and returns that element's symbol.
        /// </summary>
        public string indexid
        {
            get
            {
                return fields_array[0].symbol;
            }
        }
        #endregion
        #region

        private int _GetVisibleBegin;
        #endregion
        #region
        sort_args<Field> _GetSortArgs;
        #endregion
        #region

        /// <summary>
        /// Defaults to the industry board until something sets another type.
        /// </summary>
        public board_type m_board_type = board_type.industry_board;

        #endregion

        #region
        RowDragDropBehavior Dragbehavor;
        #endregion
        #region

        private Requestor jinrong_futures_requestor;
        private Subscriptor jinrong_futures_subscriptor;
        private bool isNeed_get_board_type;
        #endregion

        #region

        /// <summary>
        /// Like the other events, it stays null until a listener subscribes.
        /// </summary>
        public event futures_handler after_getting_futures;
        #endregion
    }
}

/*
 * Declares the state of a WPF user control that also implements IWeakEventListener, so that
 * WeakEventManager can deliver events to it through ReceiveWeakEvent without the event source
 * keeping it alive. The fields cover the UI elements, four System.Timers timers and one dispatcher
 * timer, the current and previous security, and collections of prices, volumes and trades. Only
 * the two rectangles and the popup are created here; every other reference starts as null, and
 * every number, flag and date starts at its default value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using Weldalio.Sdk.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.TransactionDetails
{
    public partial class BigTradeAnlysis : UserControl, System.Windows.IWeakEventListener
    {
        private Label lb;
        private Button btn_cal;
        private Button btn_clear;
        private Button btn_reset_push;
        private NumberOnlyTextBox tb1;

        private Label cb;


        /// <summary>
        /// The field is public, so code outside the control can replace the chart.
        /// </summary>
        public Widget m_chart;          

        private TextBlock tb_total;
        private TextBlock tb_total_right;

        DatePicker picker;

        DoubleSlider slider;

        /// <summary>
        /// Starts as false, so time filtering is off until it is set.
        /// </summary>
        private bool _is_filter_time;

        private bool _is_to_end_when_push; // 是否强制到最新的推送
        private bool _is_watch_scroll_change;

        /// <summary>
        /// Both dates are DateTime.MinValue until they are assigned.
        /// </summary>
        private DateTime end_time;
        private DateTime start_time;

        private Run run;
        private Hyperlink hyper_link;

        private List<DockPanel> list_labei;

        private Button lb_right_image;

        private BreakingStocks break_stocks;
        /// <summary>
        /// These field initializers run before any constructor body, so both rectangles are never
        /// null, unlike the other element fields.
        /// </summary>
        private Rectangle rec_rise = new Rectangle();
        private Rectangle rec_fall = new Rectangle();

        private DockPanel panel_bottom_button;    // 面板的底部部分          

        private Border border_top; 
        private Border br_total;
        private Border br_expand;

        private FrameworkElement shared_button;

        private List<Requestor> list_req;
        private double _uplimit_price;
        private double _lowerlimit_price;
        private double _prev_close_price;

        /// <summary>
        /// By default, System.Timers.Timer raises Elapsed on thread-pool threads unless a
        /// SynchronizingObject is set. Handlers must therefore go through the Dispatcher before
        /// they touch any WPF element.
        /// </summary>
        private System.Timers.Timer m_timer; //刷新时间 控制一直执行的订阅推送
        private System.Timers.Timer m_timer_fresh; // 刷新界面 and 出显示框
        private System.Timers.Timer m_timer_time_out;
        private System.Timers.Timer m_timer_queset_ad;

        //记录上一次的证券
        private Security last_security;
        private DateTime last_datetime;
        private double last_limit;
        /// <summary>
        /// Both indexes start at 0, so they point at the first item until they are assigned.
        /// </summary>
        private int last_sel_index;
        private int cur_index;

        private List<Security> list_all_code;

        private TextBox tb_security;
        private Security _security;
        DataGrid data_grid;

        ObservableCollection<BigTradeTableClass> list_data;

        private ContextMenu DisplayMenu;

        WeldalioIconConst shared_image;

        /// <summary>
        /// Popup is a DispatcherObject, so it belongs to the thread that constructs this control.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup m_popup = new System.Windows.Controls.Primitives.Popup();
        public TextBlock m_tip_text_block;
        /// <summary>
        /// Unlike the System.Timers timers, a DispatcherTimer ticks on the UI thread.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_tip_timer;

        private string Function;

        private Label HuaCodeTipLabel;

        private WeldalioIcon about;
        private Button menu_button;

        public Weldalio.Sdk.ModuleModel.ViewableModule _ParentModule;

        #region 数据参考的变量
        /// <summary>
        /// Keys stay sorted by price in ascending order, and lookups use binary search. Adding a
        /// price that is already present throws ArgumentException.
        /// </summary>
        SortedList<double, data_struct> dic_index_to_price_volume; // 存储每个价格分别的买卖盈

        long newest_datetime; // 最新的时间点
        /// <summary>
        /// This array has a fixed length once it is allocated and must be reallocated to grow.
        /// </summary>
        every_trade_struct[] list_every_trade; // 存储逐笔的

        List<Field> request_fileds;
        Subscriptor data_subscriptor;
        #endregion

        double trade_on_upper_limit; // 买的成交量占比超过这个 变成红色
        double trade_on_lowwer_limit;
        double big_trade_on_upper_limit; // 买的成交量占比超过这个 变成红色
        double big_trade_on_lowwer_limit;

        // 记录总的界面上显示的数据 然后有个方法用于显示全部 和 显示大单 也可以考虑隐藏 flag(也可以 hidden 现在的做法)
        List<per_trade_data_struct> list_all_trade_data; // 全部 数据
        List<per_trade_data_struct> list_show_data; //等用于 显示数据


        double price_1_101, price_1_102, price_1_103, price_1_104, price_1_105, price_1_106, price_1_107, price_1_108, price_1_109; 
        double price_1_099, price_1_098, price_1_097, price_1_096, price_1_095, price_1_094, price_1_093, price_1_092, price_1_091; 

        double limit;

        double total_Sel; // 总的货流的 数量
        double total_buy;

        #region 资金流的计算分析
        List<struct_time_to_value> dic_time_to_money;

        #endregion
        public TextBox main_textbox;
        public Field[] list_fields;
        public WeldalioWindow parent_window;
        #region 新增了订阅添加修改

        private string security_name;
        private Label no_resule_label;
        /// <summary>
        /// Lookups depend on how Security implements Equals and GetHashCode.
        /// </summary>
        private Dictionary<Security, string> dic_sec_to_name;


        /// <summary>
        /// String keys are compared ordinally and are case-sensitive by default.
        /// </summary>
        private Dictionary<string, double> dic_code_to_total_buy;
        private Dictionary<string, double> dic_code_to_total_sell;
        #endregion

        #region 当前界面的增加UI的修改
        private Label tip_lab; //的提示
        private TopMostPopup pop_up; //的提示
        private ListBox option_listbox;
        #endregion
        /// <summary>
        /// 新的底部 表示说明的sth
        /// </summary>
        private DockPanel panel_beizhu;
        private TextBlock tb_title;
        private TextBlock tb_btn;
    }
}

/*
 * Declares the per-instance state of a WPF user control that also takes part in theme color
 * changes through the interface it implements. The state covers its child controls, four
 * System.Timers timers and a dispatcher timer, the current and last security with their time and
 * limit values, and the trade buffers and running totals. No logic lives in these declarations.
 * The other parts of the partial class read and write these fields, so any field added here is
 * shared by all of them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.Widgets
{
    public partial class NewBigTradeAnlysis : UserControl, Weldalio.UI.INewThemeColorChangedInterface
    {
        private Label lb;
        private Button btn_cal;
        private Button btn_clear;
        private Button btn_reset_push;
        private Weldalio.Sdk.NumberOnlyTextBox tb1;
        private Weldalio.Sdk.NumberOnlyTextBox tb2;
        public Weldalio.Sdk.ModuleModel.Widget m_chart;
        private DatePicker picker;
        private TextBlock label_date;
        private Weldalio.Sdk.Controls.DoubleSlider slider;
        private bool _is_filter_time;
        private bool _is_to_end_when_push;
        private bool _is_watch_scroll_change;
        private DateTime end_time;
#pragma warning disable CS0649
        /// <summary>
        /// If no code assigns start_time, it holds default(DateTime), that is DateTime.MinValue.
        /// </summary>
        private DateTime start_time;

        private System.Windows.Documents.Run run;
        private System.Windows.Documents.Hyperlink hyper_link;
        private List<DockPanel> list_labei;
        private System.Windows.Controls.Button lb_right_image;
        private Weldalio.Sdk.BreakingStocks break_stocks;
        private System.Windows.Shapes.Rectangle rec_rise;
        private System.Windows.Shapes.Rectangle rec_fall;
        private DockPanel panel_bottom_button;
        private Border border_top;
        private Border br_total;
        private Border br_expand;
        private TextBlock tb_state;
        private DockPanel total_anlysis;
        private TextBlock tb_buy;
        private TextBlock tb_sell;
        private TextBlock tb_jmr;
        private TextBlock tb_0_10;
        private TextBlock tb_10_30;
        private TextBlock tb_30_100;
        private TextBlock tb_100;
        private Weldalio.Sdk.Controls.NomalBtn btn_makert;
        private System.Windows.Shapes.Rectangle sep;
        private bool is_delay_request;
        private List<Weldalio.Core.Field> _l2fields;
        private TextBlock tb;
        private FrameworkElement shared_button;
        private double _uplimit_price;
        private double _lowerlimit_price;
        private double _prev_close_price;
        /// <summary>
        /// Elapsed handlers of these System.Timers.Timer instances run on a thread-pool thread
        /// unless a SynchronizingObject is set, so any change to the controls above has to be
        /// marshalled through the Dispatcher.
        /// </summary>
        private System.Timers.Timer m_timer;
        private System.Timers.Timer m_timer_fresh;
        private System.Timers.Timer m_timer_time_out;
        private System.Timers.Timer m_timer_queset_ad;
        private Weldalio.Core.Security last_security;
        private DateTime last_datetime;
        private double last_limit_start;
        private double last_limit_end;
        private int cur_index;
        private List<Weldalio.Core.Security> list_all_code;
        private System.Windows.Controls.TextBox tb_security;
        private Weldalio.Core.Security _security;
        private DataGrid data_grid;
        /// <summary>
        /// Adding or removing rows in this ObservableCollection raises collection-change
        /// notifications that a bound DataGrid picks up, and WPF expects such changes on the UI
        /// thread by default.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<BigTradeTableClass> list_data;
        private ContextMenu DisplayMenu;
        private Weldalio.UI.Controls.WeldalioIconConst shared_image;
        Popup m_popup;
        public TextBlock m_tip_text_block;
        /// <summary>
        /// Unlike the timers above, a DispatcherTimer raises Tick on the dispatcher thread, so its
        /// handler may touch m_popup and m_tip_text_block directly.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_tip_timer;
        private string Function;
        private Label HuaCodeTipLabel;
        private Weldalio.UI.Controls.WeldalioIcon about;
        private Button menu_button;
        public Weldalio.Sdk.ModuleModel.ViewableModule _ParentModule;

        /// <summary>
        /// SortedList keeps its price keys in ascending order and throws on Add with a key already
        /// present, so once a price is stored it has to be updated through the indexer. Double keys
        /// match only on exact equality.
        /// </summary>
        private SortedList<double, data_struct> dic_index_to_price_volume;
        long newest_datetime;

        /// <summary>
        /// Both order-count maps use int keys, so a price has to be turned into an integer before
        /// lookup, and two prices that convert to the same integer share one entry.
        /// </summary>
        System.Collections.Generic.Dictionary<int, int> DicBuyOrderToCount;//对应价格--订单数
        System.Collections.Generic.Dictionary<int, int> DicSellOrderToCount;//对应价格--订单数
        every_trade_struct[] list_every_trade;
        private List<Weldalio.Core.QuoteField> request_fileds;
        private List<Weldalio.Core.Protocols.DataPushJob> HistoryPushJob;
        double trade_on_upper_limit;//成交涨停价
        double trade_on_lowwer_limit;//成交跌停价
        double big_trade_on_upper_limit;//大单成交涨停价
        double big_trade_on_lowwer_limit;//大单成交跌停价
        /// <summary>
        /// Declared without an initializer, so it stays null until assigned, whereas list_show_data
        /// below starts as an empty list.
        /// </summary>
        List<per_trade_data_struct> list_all_trade_data;//所有的数据
        List<per_trade_data_struct> list_show_data = new List<per_trade_data_struct>();//展示出来的数据
        //对应接近涨停价1.1%， 1.2%， 1.3%， 1.4%， 1.5%， 1.6%， 1.7%， 1.8%， 1.9%， 小于接近涨停1.1%， 1.2%， 1.3%， 1.4%， 1.5%， 1.6%， 1.7%， 1.8%， 1.9%
        double price_1_101 = 0;//涨 9%
        /// <summary>
        /// Every threshold price in this block starts at zero and reads as zero until it is
        /// assigned.
        /// </summary>
        double price_1_102 = 0;//涨8%
        double price_1_103 = 0;//涨7%
        double price_1_104 = 0;//涨6%
        double price_1_105 = 0;//涨5%
        double price_1_106 = 0;//涨4%
        double price_1_107 = 0;//涨3%
        double price_1_108 = 0;//涨2%
        double price_1_109 = 0;//涨1%
        double price_1_099 = 0;//跌 9%
        double price_1_098 = 0;//跌8%
        double price_1_097 = 0;//跌7%
        double price_1_096 = 0;//跌6%
        double price_1_095 = 0;//跌5%
        double price_1_094 = 0;//跌4%
        double price_1_093 = 0;//跌3%
        double price_1_092 = 0;//跌2%
        double price_1_091 = 0;//跌1%
        private double total_0_10 = 0;
        private double total_10_30 = 0;
        private double total_30_100 = 0;
        private double total_100 = 0;

        private double limit_start = 0;
        private double limit_end = 0;

        private double total_Sel = 0;
        private double total_buy = 0;
        private double total_bdSel = 0;
        private double total_bdbuy = 0;
        List<struct_time_to_value> dic_time_to_money;
        public System.Windows.Controls.TextBox main_textbox;
        public Weldalio.Core.QuoteField[] list_fields;

        public Weldalio.UI.Controls.WeldalioWindow parent_window;
        private string security_name;
        private System.Windows.Controls.Label no_resule_label;
        System.Windows.Controls.Label tip_lab;
        private Weldalio.Sdk.Controls.TopMostPopup pop_up;
        private System.Windows.Controls.ListBox option_listbox;

        private DockPanel panel_beizhu;
        private TextBlock tb_title;
        private TextBlock tb_btn;
        private string str_date;
    }
}

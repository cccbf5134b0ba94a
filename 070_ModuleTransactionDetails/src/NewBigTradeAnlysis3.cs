/*
 * Holds the state of a WPF user control that analyses trades for one security and listens for weak
 * events through IWeakEventListener. That state covers its controls (amount boxes, buttons, date
 * picker, slider, data grid, popups), four background timers, requestors and a subscriptor, price
 * fields, and running buy, sell and size-band totals. Its one method, set_function, lets outside
 * code drive the control. It loads the security and the first amount box, then raises the
 * calculate button's Click, so the result comes from the same path as a user's click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;

using Label = System.Windows.Controls.Label;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis3 : UserControl, System.Windows.IWeakEventListener
    {
        #region 外部事件
        public event Weldalio.New.RafatorCenter.OnSuperCashMarketReply market_cash_reply;
        #endregion

		#region 外部需要获取的方法和字段
        public TextBox main_textbox;
        public Field[] list_fields;
        public WeldalioWindow parent_window;
        string security_name;
        private Label no_resule_label;
        private TextBlock tb_title, tb_btn;
        private Label tip_lab;
        private Label lb;
        private Button btn_cal;
        private Button btn_clear;
        
        private Button btn_reset_push;
        NumberOnlyTextBox tb1, tb2;

        private TopMostPopup pop_up;
        private ListBox option_listbox;
        public Weldalio.Sdk.ModuleModel.Widget m_chart;


        DatePicker picker;
        TextBlock label_date;
        string str_date;
        private DockPanel panel_beizhu;
        DoubleSlider slider;

		
        private bool _is_filter_time = false;
        private bool _is_to_end_when_push = true; /// 放大时是否需要重置到末尾而不是继续保持低位置
        private bool _is_watch_scroll_change = false; /// 是否需要监听滚动条的改变
		
        DateTime end_time, start_time;
        Run run;
        Hyperlink hyper_link;
        List<DockPanel> list_labei;
        private Button lb_right_image;
        BreakingStocks break_stocks;
        Rectangle rec_rise, rec_fall;
        DockPanel panel_bottom_button;
        DockPanel panel_slider;
        bool is_first_loaded, is_delay_request;
        Border border_top;


        Border br_total, br_expand;
        TextBlock tb_state;
        DockPanel total_anlysis;

        TextBlock tb_buy, tb_sell, tb_jmr, tb_0_10, tb_10_30, tb_30_100, tb_100;
        NomalBtn btn_makert;



        List<Field> _l2fields;

        TextBlock tb;
        FrameworkElement shared_button;

        /// <summary>
        /// Starts as an empty list rather than null, so it can be added to or enumerated before any
        /// request exists.
        /// </summary>
        List<Requestor> list_req = new List<Requestor>();
        double _uplimit_price;
        double _lowerlimit_price;
        double _prev_close_price;

        /// <summary>
        /// These System.Timers.Timer fields raise Elapsed on a thread-pool thread, not the UI
        /// thread. Any control touched from their handlers must therefore go through the
        /// Dispatcher, unlike m_tip_timer, which is a DispatcherTimer and ticks on the UI thread.
        /// </summary>
        System.Timers.Timer m_timer;


        System.Timers.Timer m_timer_fresh;
         
        System.Timers.Timer m_timer_time_out;

		System.Timers.Timer m_timer_queset_ad;

        Security last_security;
        DateTime last_datetime;
        double last_limit_start, last_limit_end;
        int cur_index;
        List<Security> list_all_code;
        TextBox tb_security;
        Security _security;
        #region 测试用的东西

        DataGrid data_grid;
        ObservableCollection<BigTradeTableClass> list_data;
        ContextMenu DisplayMenu;
        WeldalioIconConst shared_image;
        Popup m_popup;
		public TextBlock m_tip_text_block;
		DispatcherTimer m_tip_timer;
		string Function;
        #endregion


        #region 提示
        Label HuaCodeTipLabel;
        WeldalioIcon about;
        Button menu_button;
        public ViewableModule _ParentModule;
        
        #endregion

// 后来请求的

        SortedList<double, data_struct> dic_index_to_price_volume;

        /// <summary>
        /// Zero until a newer value is stored.
        /// </summary>
        long newest_datetime = 0;

        every_trade_struct[] list_every_trade;

		List<Field> request_fileds = new List<Field>();
		
		Weldalio.Sdk.Subscriptor data_subscriptor;

        
		double trade_on_upper_limit;

		double trade_on_lowwer_limit;

		double big_trade_on_upper_limit;

		double big_trade_on_lowwer_limit;

        List<per_trade_data_struct> list_all_trade_data = new List<per_trade_data_struct>();

        List<per_trade_data_struct> list_show_data = new List<per_trade_data_struct>();

        /// <summary>
        /// Eighteen fields, price_1_101 to price_1_109 and price_1_099 to price_1_091 (there is no
        /// 100), all starting at 0.0.
        /// </summary>
        double price_1_101 = 0.0;
        double price_1_102 = 0.0;
        double price_1_103 = 0.0;
        double price_1_104 = 0.0;
        double price_1_105 = 0.0;
        double price_1_106 = 0.0;
        double price_1_107 = 0.0;
        double price_1_108 = 0.0;
        double price_1_109 = 0.0;
        double price_1_099 = 0.0;
        double price_1_098 = 0.0;
        double price_1_097 = 0.0;
        double price_1_096 = 0.0;
        double price_1_095 = 0.0;
        double price_1_094 = 0.0;
        double price_1_093 = 0.0;
        double price_1_092 = 0.0;
        double price_1_091 = 0.0;

        /// <summary>
        /// The four band totals and the four buy and sell totals below all start at 0.0.
        /// </summary>
        double total_0_10 = 0.0;
        double total_10_30 = 0.0;
        double total_30_100 = 0.0;
        double total_100 = 0.0;

        double limit_start;
        double limit_end;

        double total_Sel = 0.0;
        double total_buy = 0.0;
        double total_bdSel = 0.0;
        double total_bdbuy = 0.0;

        /// <summary>
        /// A list rather than a dictionary, so entries with the same time can coexist and stay in
        /// insertion order.
        /// </summary>
        List<struct_time_to_value> dic_time_to_money = new List<struct_time_to_value>();

        double cb_money = 0.0;

        #endregion

        /// <summary>
        /// Another screen's call (IOperationFunction, through BigTradeAnalysis3Widget): the analysis of the
        /// security for trades of at least money (the lower bound the first box holds), calculated as the
        /// calculate button does.
        /// </summary>
        public void set_function(Security security, double money)
        {
            // Both the security and the amount are set before the click is raised, so the click
            // handler reads the new values rather than the previous ones.
            this.security = security;
            // ToString uses the current culture, so 12.5 becomes "12,5" under a culture whose
            // decimal separator is a comma.
            tb1.Text = money.ToString();
            // RaiseEvent runs the Click handlers synchronously on the calling thread, so this
            // method must be called on the UI thread, and it returns only after those handlers
            // finish.
            btn_cal.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }
    }
}

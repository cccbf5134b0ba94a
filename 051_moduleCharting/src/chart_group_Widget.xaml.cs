/*
 * Hosts a group of stacked chart widgets for one security: it routes keyboard, mouse and wheel
 * input to the charts, zooms them, and keeps a floating summary box of values in step with the
 * pointer. The constructor wires the input handlers once. When a dock grid is assigned, key and
 * mouse events that arrive over the floating box are forwarded to the same handlers the charts
 * use. UpdateFloatWindow grows or trims the box's rows to match each reply list and then fills
 * them in order. In history-trend mode, mouse entry and page keys leave this widget and open the
 * quotation page at the stored history date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.Charting
{
	public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IWeekEventListenerNode
	{
		/// <summary>
		/// Backing field for dock_grid; the setter keeps it in step with summary_box._dock_grid and
		/// moves the input handlers when it changes.
		/// </summary>
		private Grid _dock_grid = null;
		private bool _is_candle_key_down_left_or_right;
		public Point pre_point;
		public Point last_position;
		private DateTime candle_date_time;
		private Point _k_line_mouse_move_point;
		private bool is_need_rest_float_window;
		public ChartWidget chart_which_has_summary_reporter;
		private DockPanel nofity_dp;
		private bool is_nofity_lb_show;
		private MenuItem StockBlockMenu;
		private MenuItem SuperTrade;
		private Widget danmaku_widget;
		private DanmakuView m_danmaku_view;
		private TextBlock m_tip_text_block;
		private bool is_expanding_indicator;
		private bool is_setting_btn_state;
		private ChartWidget _trend_navi;
		private ChartWidget _candle_navi;
		/// <summary>
		/// Chart family currently shown; on_key_down checks it for the time and second families
		/// before it changes the multi-trend count on Up and Down.
		/// </summary>
		public chart_family _family;
		private TitleBarConfig title_trend_config;
		private bool _foucs_return_to_chart_group;
		private bool _is_Candle_db_click;
		private bool _show_unusual_button;
		private bool _IsEnableDoubleClick;
		private object m_status_bar_Widget;
		private WeldalioWindow _history_window;
		protected bool _is_history_trend;
		protected bool _is_history_lastest_day;
		private Widget trend_chart_group;
		private HistorySuperTraderPage _history;
		private WidgetContainer _history_tab;
		private Requestor _code_name_requestor;
		private bool _is_can_be_focus;
		public delegate_add_mulity_trend add_mulity_trend;
		public bool is_in_quotation;
		public bool _is_quotation_chart_group;
		private FloatSuperTrade superTrade;
		private bool _is_can_move_float;
		private delegate_change_trend_candle _change_trend_candle;
		private delegate_move_cross _event_move_cross;
		private delegate_show_hide_cross _event_show_hide_cross;
		private bool can_location;
		private bool _IsDataFromSuperTradeCache;
		private DateTime _CurTime;
		private bool is_setting_period_combobox;

		/// <summary>
		/// Setting this first unhooks both handlers from the previous grid, so re-assigning the
		/// same or a new grid never subscribes twice.
		/// </summary>
		public Grid dock_grid
		{
			get
			{
				return this._dock_grid;
			}
			set
			{
				if (this._dock_grid != null)
				{
					this._dock_grid.PreviewKeyDown -= this.dock_grid_PreviewKeyDown;
					this._dock_grid.MouseMove -= this.dock_grid_MouseMove;
				}
				// The floating box receives the same grid reference before the handlers are
				// attached.
				this.summary_box._dock_grid = value;
				this._dock_grid = value;
				// The handlers move from the old grid to the new one. The grid must not be null,
				// because value is dereferenced without a check.
				value.PreviewKeyDown += this.dock_grid_PreviewKeyDown;
				value.MouseMove += this.dock_grid_MouseMove;
			}
		}

		/// <summary>
		/// Forwards a key only while the floating box can be moved and the pointer is over it;
		/// otherwise the charts' own KeyDown path handles the key.
		/// </summary>
		private void dock_grid_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (this.is_can_move_float && this.summary_box.IsMouseOver)
			{
				this.on_key_down(sender, e);
			}
		}

		/// <summary>
		/// Same gating as the key handler: mouse moves over a movable floating box are replayed
		/// through on_mouse_move, so the cursor still tracks the charts beneath it.
		/// </summary>
		private void dock_grid_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.is_can_move_float && this.summary_box.IsMouseOver)
			{
				this.on_mouse_move(sender, e);
				// Every child of chart_grid is cast to ChartWidget here, so the grid must hold
				// only chart widgets.
				foreach (ChartWidget chart in this.chart_grid.Children)
				{
					if (chart.IsVisible)
					{
						extention.isChartMouseOver(chart);
					}
				}
			}
		}

		/// <summary>
		/// Returns true for every manager type, but it acts only on the theme and language manager.
		/// </summary>
		public bool ForwardWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(ThemeLanguageEventManager))
			{
				// The history window is a separate window, so it does not inherit this widget's
				// resources; they are copied across on each theme or language change.
				if (this._history_window != null)
				{
					this._history_window.Resources = this.Resources;
				}
			}
			return true;
		}

		public Grid root_grid = new Grid();
		/// <summary>
		/// Key and value pairs shown in the floating box, one row per pair, kept in reply order.
		/// </summary>
		private List<KeyValuePair<string, summary_value>> summary_dictionary = new List<KeyValuePair<string, summary_value>>();
		/// <summary>
		/// Nested lookup from an integer key to name and value strings for average-line settings.
		/// </summary>
		private Dictionary<int, Dictionary<string, string>> dic_average_xml_data = new Dictionary<int, Dictionary<string, string>>();
		/// <summary>
		/// The floating summary box; its ItemsPanel holds one two-label DockPanel per summary row.
		/// </summary>
		private float_box summary_box = new float_box();
		protected DockPanel title_dock_panel = new DockPanel() { Margin = new Thickness(8, 0, 0, 0) };
		protected DockPanel title_ma_panel = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(12, 0, 0, 0) };
		public Grid title_dock_over_lap = new Grid();
		public chart_grid_mask grid_mask = new chart_grid_mask();
		protected Label r_k_name_lab = new Label() { Padding = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
		protected Label security_name_lab = new Label() { Margin = new Thickness(12, 0, 0, 0), Padding = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
		private BrushConverter conv = new BrushConverter();
		private BrushConverter con = new BrushConverter();
		private ScalableDockPanel toggle_panel = new ScalableDockPanel() { LastChildFill = false, Margin = new Thickness(3) };
		private DockPanel root_panel = new DockPanel() { LastChildFill = true };
		public Grid chart_grid = new Grid();
		public Grid parent_chart_grid = new Grid();
		public string security_name = "";
		/// <summary>
		/// Starts as the bad_value sentinel until a real security is set.
		/// </summary>
		private Security _security = Security.bad_value;
		private bool first_init = true;
		private DockPanel danmaku_panel = new DockPanel();
		private MenuItem averige_item = new MenuItem();
		private MenuItem hide_averige_item = new MenuItem();
		private IconToggleButton danmmaku_button = new IconToggleButton() { Text = "弹幕开" };
		public WeldalioComboBox right_combo = new WeldalioComboBox() { VerticalContentAlignment = VerticalAlignment.Center };
		private DispatcherTimer m_tip_timer = new DispatcherTimer();
		private Popup m_tip_popup = new Popup();
		/// <summary>
		/// Maps pack type names to labels. It has the same keys as key_to_display_name, but some
		/// values differ, so the two dictionaries are not interchangeable.
		/// </summary>
		private Dictionary<string, string> key_to_pack_name = new Dictionary<string, string>()
		{
			{ "TrendAndMaPack", "分时" },
			{ "VolumePack", "成交量" },
			{ "YestodayVolumePack", "成交对比" },
			{ "BeatPack", "跳动量" },
			{ "BigTradePack", "大单资金" },
			{ "MacdPack", "MACD" },
			{ "KdjPack", "KDJ" },
			{ "PositionPack", "position" },
			{ "RsiPack", "RSI" },
			{ "candle_amount_pack", "成交额" },
			{ "CandleAsiPack", "ASI" },
			{ "CandlePack", "K线" },
			{ "candle_volume_pack", "成交量" },
			{ "CandleOBV_Pack", "OBV" },
			{ "CandleCapitalWarehousePack", "资金仓位" },
			{ "CandleFundBarginHuntingPack", "资金抄底" },
			{ "CandleLgtPositionPack", "陆股通持股" },
			{ "CandleLgtMoneyPack", "陆股通资金" },
			{ "CandleMacdPack", "MACD" },
			{ "CandleKdjPack", "KDJ" },
			{ "CandleRsiPack", "RSI" },
			{ "CandleBiasPack", "BIAS" },
			{ "CandleExpmaPack", "EXPMA" },
			{ "CandleMainPack", "主力" },
			{ "CandleWrPack", "WR" },
			{ "CandleVrPack", "VR" },
			{ "CandleCciPack", "CCI" },
			{ "CandleDkxPack", "多空线" },
			{ "CandleDmiPack", "DMI" },
			{ "CandlePositionPack", "持仓量" },
			{ "TradeTrendAndMaPack", "分时" },
			{ "TradeVolumePack", "成交量" },
			{ "offshore_funds_pack", "强弱评级" },
			{ "StrengthPack", "强弱评级" },
			{ "InvestPack", "投资风向" },
			{ "CandleRZRQPack", "RZRQ" },
			{ "CandleFunctionPack", "Function" }
		};
		/// <summary>
		/// Display-name counterpart of key_to_pack_name, used where the label is shown to the user.
		/// </summary>
		private Dictionary<string, string> key_to_display_name = new Dictionary<string, string>()
		{
			{ "TrendAndMaPack", "分时" },
			{ "VolumePack", "成交量" },
			{ "YestodayVolumePack", "成交对比" },
			{ "BeatPack", "跳动量" },
			{ "BigTradePack", "大单资金" },
			{ "MacdPack", "MACD" },
			{ "KdjPack", "KDJ" },
			{ "PositionPack", "持仓量" },
			{ "RsiPack", "RSI" },
			{ "candle_amount_pack", "成交额" },
			{ "CandleAsiPack", "ASI" },
			{ "CandlePack", "K线" },
			{ "candle_volume_pack", "成交量" },
			{ "CandleOBV_Pack", "OBV" },
			{ "CandleCapitalWarehousePack", "资金仓位" },
			{ "CandleFundBarginHuntingPack", "资金抄底" },
			{ "CandleLgtPositionPack", "陆股通持股" },
			{ "CandleLgtMoneyPack", "陆股通资金" },
			{ "CandleMacdPack", "MACD" },
			{ "CandleKdjPack", "KDJ" },
			{ "CandleRsiPack", "RSI" },
			{ "CandleBiasPack", "BIAS" },
			{ "CandleExpmaPack", "EXPMA" },
			{ "CandleMainPack", "主力" },
			{ "CandleWrPack", "W&R" },
			{ "CandleVrPack", "VR" },
			{ "CandleCciPack", "CCI" },
			{ "CandleDkxPack", "多空线" },
			{ "CandleDmiPack", "DMI" },
			{ "CandlePositionPack", "持仓量" },
			{ "TradeTrendAndMaPack", "分时" },
			{ "TradeVolumePack", "成交量" },
			{ "offshore_funds_pack", "强弱评级" },
			{ "StrengthPack", "强弱评级" },
			{ "InvestPack", "投资风向" },
			{ "CandleRZRQPack", "融资融券" },
			{ "CandleFunctionPack", "公式编辑" }
		};

		//分时K混搭控件字典，key:button value:控件
		private Dictionary<ToggleButton, ChartWidget> dic_Button_to_ChartNavi = new Dictionary<ToggleButton, ChartWidget>();
		//按钮list
		private List<IconToggleButton> list_toggle = new List<IconToggleButton>();
		//点击分时和K线对应的按钮list
		private List<IconToggleButton> list_all_main_toggle_btn = new List<IconToggleButton>();
		//指标的按钮list
		private List<IconToggleButton> list_all_not_main_toggle_btn = new List<IconToggleButton>();
		//最多多少个加号打开控件
		private int max_open_toggle_button_count = 10;
		//按钮所属组
		public int group_id = -1;
		/// <summary>
		/// Two separate first-time flags: one for general setup and one for the chart family,
		/// starting false and true respectively.
		/// </summary>
		private bool is_first_init = false;
		private bool is_first_init_family = true;
		public List<string> indicatorFunctionKeys = new List<string>();
		private ComboBox IndexSetCombox = new ComboBox() { Focusable = false };
		private string _y_axis_style = string.Empty;
		private bool _is_have_cross_line = true;
		private Period _module_period = Periods.day;
		protected DateTime _history_trend_date = DateTime.Today;
		/// <summary>
		/// Index 0 is Sunday, which matches the numeric values of DayOfWeek, so (int)date.DayOfWeek
		/// can index this array directly.
		/// </summary>
		private string[] weekdays = new string[] { "星期天", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
		private string HistoryInfo = string.Empty;
		private DockPanel history_dock_panel = new DockPanel();
		private bool _is_sizechanged_request = true;
		/// <summary>
		/// Two MARKETPREVIEW values of this style stop UpdateFloatWindow early, and
		/// MARKETPREVIEW_ZQDC_K also blocks the box from being shown.
		/// </summary>
		private ChartGroupType _chart_style_type = ChartGroupType.NORMAL;
		private string _page_name = string.Empty;

        /// <summary>
        /// Starts with no related security type and wires all input handlers here, so they are
        /// attached once for the widget's lifetime.
        /// </summary>
        public chart_group_Widget(ViewableModule parent_module) : base(parent_module)
        {
            this.releted_type = security_releted_type.NONE;
            this.r_k_name_lab.SetFontSizeKey("FontSize.Smallest");
            this.r_k_name_lab.SetForegroundKey("Brush.SecurityName");
            this.security_name_lab.SetFontSizeKey("FontSize.Smallest");
            this.chart_grid.MouseMove += new MouseEventHandler(this.on_mouse_move);
            this.chart_grid.MouseLeave += new MouseEventHandler(this.on_mouse_leave);
            // The time axis display is set on Loaded, after layout has produced real sizes.
            this.Loaded += (sender, e) =>
            {
                this.auto_set_the_time_axis_display();
            };

            this.PreviewMouseWheel += (sender, e) =>
            {
                this.on_mouse_wheel(sender, e);
            };
            // Each visible chart takes focus in turn, so the last visible child in chart_grid ends
            // up with keyboard focus.
            this.MouseDown += (sender, e) =>
            {
                foreach (ChartWidget chart in this.chart_grid.Children)
                {
                    if (chart.IsVisible)
                    {
                        chart.Focusable = true;
                        chart.Focus();
                    }
                }
                FocusState.is_form_list = false;
            };

            // A left click turns the cross line on and refreshes the floating box, unless cross
            // lines are disabled for this group.
            this.MouseLeftButtonDown += (sender, e) =>
            {
                if (!this._is_have_cross_line)
                {
                    return;
                }
                this.menu_is_show_cross_line = true;
                this.to_update_float_window();
            };

            this.KeyDown += this.on_key_down;
            // The tip timer is one-shot: each tick closes the popup and stops the timer, so it
            // must be restarted to show the next tip.
            m_tip_timer.Tick += (sender1, e1) =>
            {
                m_tip_popup.IsOpen = false;
                m_tip_timer.Stop();
            };

            // In history-trend mode, just moving the pointer into the widget navigates to the
            // quotation page, passing the history date as location_time.
            this.MouseEnter += (sender, e) =>
            {
                if (!this.is_history_trend)
                {
                    return;
                }
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                args.new_security = new Security("SPECIAL", "CANDLE");
                args.from_type = where_from_type.kChart;
                args.extra_params = new Dictionary<string, object>();
                args.extra_params.Add("location_time", this.history_trend_date);
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
            };

            // When the box cannot be dragged, hovering over it makes it jump between a fixed left
            // margin of 58 and the right side. For example, with ActualWidth 800 and a box 150
            // wide, left becomes 800-58-150=592 and top 40. A box narrower than 30 is treated as
            // 160 wide, giving 582.
            summary_box.MouseEnter += (sender, e) =>
            {
                if (!this.is_can_move_float)
                {
                    double left = 0, top = 0;
                    double rightspace = 40, topspace = 58;
                    // The box's current left margin decides the side: at 58 it moves right, and
                    // anywhere else it returns to 58.
                    if (summary_box.Margin.Left == topspace)
                    {
                        left = this.ActualWidth - topspace - (summary_box.ActualWidth < 30 ? 160 : summary_box.ActualWidth);
                        top = rightspace;
                        summary_box.Margin = new Thickness(left, top, 0, 0);
                    }
                    else
                    {
                        left = topspace;
                        top = rightspace;
                        summary_box.Margin = new Thickness(left, top, 0, 0);
                    }
                }
            };
        }

        /// <summary>
        /// 根据Field type 更新floatwindow
        /// </summary>
        /// <param name="ReplyDic"></param>
        private void UpdateFloatWindow(List<KeyValuePair<string, summary_value>> ReplyDic)
        {
            int _this_time_count = this.summary_box.ItemsPanel.Children.Count;
            // Exits without touching rows when a movable box gets an empty reply or the style is
            // one of two market-preview types. The box is hidden only if it already has no rows;
            // otherwise the old rows keep their previous text.
            if ((this.is_can_move_float && ReplyDic.Count <= 0) ||
                this._chart_style_type == ChartGroupType.MARKETPREVIEW_ZQDC_HJQH ||
                this._chart_style_type == ChartGroupType.MARKETPREVIEW_ZQDC_K)
            {
                //标记悬浮窗不可用
                if (_this_time_count == 0)
                {
                    this.summary_box.Visibility = Visibility.Hidden;
                }
                return;
            }
            // Resizes rows to the reply length. For example, 3 rows and 5 pairs add 5-3=2 rows,
            // while 5 rows and 2 pairs remove the last 3.
            if (this.summary_box.ItemsPanel.Children.Count < ReplyDic.Count)
            {
                for (int i = 0; i < ReplyDic.Count - _this_time_count; i++)
                {
                    var dp = new DockPanel() { LastChildFill = true, Height = 22 };
                    var label_first = new Label() { Width = 48, HorizontalContentAlignment = HorizontalAlignment.Left };
                    DockPanel.SetDock(label_first, Dock.Left);

                    var label_seconed = new Label() { Width = 100, HorizontalContentAlignment = HorizontalAlignment.Right };

                    // With double-click enabled the rows are more compact: labels 40 and 77 wide,
                    // font 12, height 19 instead of 48, 100 and 22.
                    if (this.IsEnableDoubleClick)
                    {
                        label_first.Width = 40;
                        label_seconed.Width = 77;
                        label_first.FontSize = 12;
                        label_seconed.FontSize = 12;
                        dp.Height = 19;
                    }
                    DockPanel.SetDock(label_seconed, Dock.Right);
                    dp.Children.Add(label_first);
                    dp.Children.Add(label_seconed);
                    this.summary_box.ItemsPanel.Children.Add(dp);
                }
            }
            else
            {
                while (this.summary_box.ItemsPanel.Children.Count > 0 && (this.summary_box.ItemsPanel.Children.Count > ReplyDic.Count))
                {
                    this.summary_box.ItemsPanel.Children.RemoveAt(this.summary_box.ItemsPanel.Children.Count - 1);
                }
            }
            // A non-movable box with no rows is hidden. The box is shown only with the cross line
            // on, no location pending, the pointer inside the chart grid and a style other than
            // MARKETPREVIEW_ZQDC_K; in any other case its visibility stays as it was.
            if (this.summary_box.ItemsPanel.Children.Count == 0)
            {
                if (!this.is_can_move_float)
                {
                    this.summary_box.Visibility = Visibility.Hidden;
                }
            }
            else if (this.menu_is_show_cross_line && !can_location && !this.is_out_of_chart_grid(true) && this.chart_style_type != ChartGroupType.MARKETPREVIEW_ZQDC_K)
            {
                this.summary_box.Visibility = Visibility.Visible;
            }

            // Rows now equal the pair count, so index i_k always matches a row; the first label
            // gets the key and the second gets the value and its brush key.
            int i_k = 0;
            foreach (var kvp in ReplyDic)
            {
                UIElement item = this.summary_box.ItemsPanel.Children[i_k];
                ((item as DockPanel).Children[0] as Label).Content = kvp.Key;
                ((item as DockPanel).Children[1] as Label).Content = kvp.Value.string_value;
                ((item as DockPanel).Children[1] as Label).SetForegroundKey(kvp.Value.foreground_resource_key);
                i_k++;
            }
            this.summary_box.Focusable = false;
        }

        /// <summary>
        /// Returns the time of the last entry in the first trade-trend pack whose cache is
        /// non-empty, or default(DateTime) when no such pack exists.
        /// </summary>
        private DateTime get_latest_sel_date()
        {
            foreach (ChartWidget item in this.chart_grid.Children)
            {
                SecuritySeriesPack pack = item.series_pack;
                if (pack is TradeTrendAndMaPack)
                {
                    TradeHistoryReplyData DataFromSuperTradeCache = (pack as TradeTrendAndMaPack).group_trend_data_cache_dic;
                    if (DataFromSuperTradeCache != null && DataFromSuperTradeCache.data.Count > 0)
                    {
                        return DataFromSuperTradeCache.data.Last().Item1;
                    }
                }
            }
            return new DateTime();
        }
        /// <summary>
        /// Builds the date text under the mouse for zoom anchoring from the first visible chart
        /// under the pointer whose slider label is non-empty. Exceptions are swallowed and return
        /// an empty string.
        /// </summary>
        private string get_cur_sel_date_by_slider_x()
        {
            try
            {
                foreach (ChartWidget item in this.chart_grid.Children)
                {

                    if (item.IsVisible && item.IsMouseOver)
                    {
                        string head = "";
                        SecuritySeriesPack pack = item.series_pack;
                        if (pack is CandleBasePack)
                        {
                            // For candle periods within one day, the slider text is prefixed with
                            // the year taken from the mouse X position and a dash, since the label
                            // alone lacks the year.
                            if (!pack.candle_period.IsOverDay)
                            {
                                Point pos_grid_mask = Mouse.GetPosition(this.grid_mask);
                                if ((pack as CandleBasePack) != null)
                                    head = (pack as CandleBasePack).ConvertMouseXToDateTime(pos_grid_mask.X).Year.ToString() + "-";
                            }
                        }

                        if (!string.IsNullOrEmpty(this.grid_mask.slider_x.Text))
                        {
                            return head + this.grid_mask.slider_x.Text.ToString();
                        }
                    }
                }
            }
            catch (Exception) { }
            return "";
        }

        /// <summary>
        /// Type codes: 0 zooms every zoomable descendant in, 1 zooms out, 2 restarts the data feed,
        /// and any other value does nothing.
        /// </summary>
        private void on_candle_key_down_deal(int type)
        {
            if (type == 0)//zoomin
            {
                foreach (IZoomable child in Helpers.find_visual_children<IZoomable>(this))
                {
                    child.zoom_in(this.menu_is_show_cross_line, this.get_cur_sel_date_by_slider_x());
                }
            }
            else if (type == 1)//zoomout
            {
                foreach (IZoomable child in Helpers.find_visual_children<IZoomable>(this))
                {
                    child.zoom_out(this.menu_is_show_cross_line, this.get_cur_sel_date_by_slider_x());
                }
            }
            else if (type == 2)//refresh
            {
                this.StartDataFeed();
            }

        }

        /// <summary>
        /// 键盘切换按钮，Q或者B切换成功交易按钮，current-Q-B-Q-B....
        /// </summary>
        private void on_key_down(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The event is marked handled while the global market page is shown, yet the key is
            // still processed below.
            if (ModuleHost.Current.Product.MainWidget.IsPageShow(PageNames.GlobalMarketPage))
            {
                e.Handled = true;
            }

            if (e.Key == System.Windows.Input.Key.Up)
            {
                // For time and second charts, Up passes 1 with the reduce button to
                // add_mulity_trend before zooming in. The chart found by name is used without a
                // null check.
                if (this._family == chart_family.TimeChart || this._family == chart_family.SecondChart)
                {
                    var trend_chart = this.find_chart("分时");
                    if (trend_chart.IsVisible)
                    {
                        var trend = trend_chart as ChartWidget;
                        if (trend.series_pack is TrendAndMaPack)
                        {
                            (trend.series_pack as TrendAndMaPack).add_mulity_trend(1, trend.core_chart.reduce_button);
                        }
                        else if (trend.series_pack is TradeTrendAndMaPack)
                        {
                            (trend.series_pack as TradeTrendAndMaPack).add_mulity_trend(1, trend.core_chart.reduce_button);
                        }
                    }
                }

                // Zoom passes the cross-line state and the date under the mouse, so each zoomable
                // child can anchor on the selected bar.
                foreach (IZoomable child in Helpers.find_visual_children<IZoomable>(this))
                {
                    child.zoom_in(this.menu_is_show_cross_line, this.get_cur_sel_date_by_slider_x());
                }
                this.update_y_value_candle_float_window();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Down)
            {

                if (this._family == chart_family.TimeChart || this._family == chart_family.SecondChart)
                {
                    var trend_chart = this.find_chart("分时");
                    if (trend_chart.IsVisible)
                    {
                        var trend = trend_chart as ChartWidget;
                        if (trend.series_pack is TrendAndMaPack)
                        {
                            (trend.series_pack as TrendAndMaPack).add_mulity_trend(0, trend.core_chart.add_button);
                        }
                        else if (trend.series_pack is TradeTrendAndMaPack)
                        {
                            (trend.series_pack as TradeTrendAndMaPack).add_mulity_trend(0, trend.core_chart.add_button);
                        }
                    }
                }

                // Down sets the group manager's float-window lock before zooming out, which Up
                // does not do.
                ChartGroupManager.get_instance().lock_float_window_update = true;
                foreach (IZoomable child in Helpers.find_visual_children<IZoomable>(this))
                {
                    child.zoom_out(this.menu_is_show_cross_line,this.get_cur_sel_date_by_slider_x());
                }
                this.update_y_value_candle_float_window();
                e.Handled = true;
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                this.handle_LeftRight_key_down(sender, e);
            }
            else if (e.IsKeyPack(Key.Q,ModifierKeys.Control)
                || e.IsKeyPack(Key.B,ModifierKeys.Control))
            {
                var key = e.Key == Key.Q ? 1 : 2;
                if (this.right_combo.SelectedIndex == 0)
                {
                    this.right_combo.SelectedIndex = key;
                }
                else if (this.right_combo.SelectedIndex == 1)
                {
                    this.right_combo.SelectedIndex = key == 1 ? 0 : 2;
                }
                else
                {
                    this.right_combo.SelectedIndex = key == 2 ? 0 : 1;
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Next || e.Key == Key.Prior)
            {
                // Page Up and Page Down in history-trend mode navigate to the quotation page with
                // the history date and the pressed key; in other modes they do nothing.
                if (this.is_history_trend)
                {
                    KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                    args.new_security = new Security("SPECIAL", "CANDLE");
                    args.from_type = where_from_type.kChart;
                    args.extra_params = new Dictionary<string, object>();
                    args.extra_params.Add("location_time", this.history_trend_date);
                    args.extra_params.Add("Key", e.Key);
                    ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                }
            }

        }
    }
}

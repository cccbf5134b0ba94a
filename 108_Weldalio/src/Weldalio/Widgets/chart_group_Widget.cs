/*
 * Hosts a group of ChartWidget charts in chart_grid and keeps a floating summary box of name and
 * value rows on top of them. The box is refreshed from reply lists by UpdateFloatWindow, and it
 * can receive keys and mouse moves from an outside dock grid while it is movable and under the
 * pointer. The constructor builds the layout first and then wires mouse, keyboard, visibility and
 * theme events. On load it also subscribes to futures position and resting notifications, but only
 * for a futures trend chart on the index-futures page. Zoom keys reach every IZoomable visual
 * child, and the hovered date from the slider label goes with them.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Weldalio.Core;
using System.Windows.Interop;
using System.Xml.Linq;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets 
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
    {

        /// <summary>
        /// The floating summary panel. UpdateFloatWindow adds or removes its rows, the dock_grid
        /// setter gives it the same grid, and the constructor sets its z-index to 100 so it draws
        /// above the charts.
        /// </summary>
        private chart_group_Widget.float_box summary_box = new chart_group_Widget.float_box();

        /// <summary>
        /// 设置停靠dock_grid.
        /// </summary>
        private System.Windows.Controls.Grid _dock_grid;
        public System.Windows.Controls.Grid dock_grid
        {
            get { return _dock_grid; }
            set
            {
                if (_dock_grid != null)
                {
                    _dock_grid.PreviewKeyDown -= dock_grid_PreviewKeyDown;
                    _dock_grid.MouseMove -= dock_grid_MouseMove;
                }
                // The box is handed the new grid before the widget's own field is set, so the box
                // and the widget always refer to the same panel.
                summary_box._dock_grid = value;
                _dock_grid = value;
                // These handlers act only while the summary box is movable and under the mouse, so
                // keys and drags reach the box instead of the charts. Each assignment adds
                // handlers to the new grid after removing them from the old one.
                value.PreviewKeyDown += dock_grid_PreviewKeyDown;
                value.MouseMove += dock_grid_MouseMove;
            }
        }

        /// <summary>
        /// Outside that case this handler does nothing, and keys are left to the widget's own
        /// KeyDown handler wired in the constructor.
        /// </summary>
        void dock_grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.is_can_move_float && this.summary_box.IsMouseOver)
                this.on_key_down(sender, e);
        }

        /// <summary>
        /// After the move is forwarded, isChartMouseOver is called on each visible chart, so the
        /// charts beneath the box are still updated while the pointer is over the box. The foreach
        /// casts every child of chart_grid to ChartWidget, so the grid must hold only charts.
        /// </summary>
        void dock_grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this.is_can_move_float || !this.summary_box.IsMouseOver)
                return;
            this.on_mouse_move(sender, e);
            foreach (ChartWidget child in this.chart_grid.Children)
            {
                if (child.IsVisible)
                    child.isChartMouseOver();
            }
        }

        #region zoomableimp
        bool _is_candle_key_down_left_or_right;
        public Point pre_point;
        public Point last_position;
        DateTime candle_date_time;
        Point _k_line_mouse_move_point;
        bool is_need_rest_float_window = false;

        public ChartWidget chart_which_has_summary_reporter = null;
        bool is_qzx_muauly_close = false;
        DockPanel nofity_dp ;

        bool is_nofity_lb_show ;


        MenuItem StockBlockMenu;
        MenuItem SuperTrade;
        MenuItem AddToFavoriteMenu;
        MenuItem RemoveFromFavouriteMenu;
        MenuItem item_average_setting;
        MenuItem limit_up_item;
        MenuItem acution_item;
        MenuItem item_kxyd;
        MenuItem item_chu_quan_item;
        MenuItem item_position;
        ContextMenu ChartGroupContextMenu;

        public bool IsKCBTrading=false;

        /// <summary>
        /// Weak-event callback. A language change copies this widget's resources onto the history
        /// window, if it exists. A colour change refreshes every main series of the candle chart
        /// and then the grid mask. It returns true for every manager type. The candle chart's
        /// series_pack must be a CandlePack, or the cast gives null.
        /// </summary>
        public bool ForwardWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ThemeLanguageEventManager))
            {
                if(_history_window!=null)
                    ((FrameworkElement)_history_window).Resources = this.Resources;
            }

            if (managerType == typeof(ThemeColorEventMananger))
            {
                if (this._candle_navi != null)
                {
                    foreach (var item in (_candle_navi.series_pack as CandlePack).AllMainSerise)
                    {
                        item.DoThemeColorChanged();
                    }
                }
                grid_mask.HandleThemeColorChanged();
            }

            return true;
        }
        Widget danmaku_widget;
        public DanmakuView m_danmaku_view;

        bool only_set_danmaku_button;
        ContextMenu Right_contextMenu;
        TextBlock m_tip_text_block;
        bool is_aotu_checked;
        bool is_autoselect;
        FuncEditor _funcEditor;
        WeldalioWindow module_window;
        #region [网格收缩/展开]

        bool is_expanding_indicator;

        bool is_setting_btn_state;

        bool is_first_init;

        #endregion

        #region [相对/绝对设置]

        ChartWidget _trend_navi;
        ChartWidget _candle_navi;
        public chart_family _family;

        DispatcherTimer m_resize_timer;

        /// <summary>
        /// Always reads true, and the setter ignores any value assigned.
        /// </summary>
        public override bool isLogicSealMember { get { return true; } set { } }

        #endregion

        TitleBarConfig title_trend_config;
        #region common_util
        
        bool _foucs_return_to_chart_group = false; //鼠标回到当前组合图，获取焦点
        bool _is_Candle_db_click;
        bool _show_unusual_button;
        bool _IsEnableDoubleClick;
        #endregion
        object m_status_bar_Widget;
        WeldalioWindow _history_window;
        protected bool _is_history_trend;
        protected bool _is_history_lastest_day;

        Widget trend_chart_group;

        #region lcdp
        HistorySuperTraderPage _history;
        WidgetContainer _history_tab;

        bool _is_can_be_focus;
        public delegate_add_mulity_trend add_mulity_trend;

        /// <summary>
        /// 是否在快照
        /// </summary>
        public bool is_in_quotation = false;
        FloatSuperTrade superTrade;

        #endregion

        public bool _is_quotation_chart_group = false;
        /// <summary>
        /// 是否允许对浮框进行位置上的更改
        /// </summary>
        bool _is_can_move_float = false;

        #region 替换K线
        private delegate_change_trend_candle _change_trend_candle;
        #endregion

        bool _is_sizechanged_request = true;
        delegate_move_cross _event_move_cross;
        delegate_show_hide_cross _event_show_hide_cross;
        bool can_location = false;
        bool _IsDataFromSuperTradeCache;
        DateTime _CurTime;
        ProductTypes _currenttype;
        bool is_setting_period_combobox;

        private ChartGroupType _chart_style_type = ChartGroupType.candle_chart;
        private string _page_name = string.Empty;
        public Grid root_grid = new Grid();
        /// <summary>
        /// A list of pairs, not a dictionary, so keys keep their order and may repeat.
        /// UpdateFloatWindow fills the box rows in this same order.
        /// </summary>
        List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_dictionary = new List<KeyValuePair<string, summary_value>>();
        Dictionary<int, Dictionary<string, string>> dic_average_xml_data = new Dictionary<int, Dictionary<string, string>>();

        #region [网格区域的浮动框]
        
        /// <summary>
        /// These boxes are not hit-test visible, so mouse clicks and moves pass through them to the
        /// chart beneath.
        /// </summary>
        ShowBox longPositionBox = new ShowBox() { IsHitTestVisible = false };
        ShowBox shortPositionBox = new ShowBox() { IsHitTestVisible = false }; 
        List<ShowBox> restingBoxList = new List<ShowBox>();

        protected DockPanel title_dock_panel = new DockPanel() { Margin = new Thickness(8, 0, 0, 0) };
        protected DockPanel title_ma_panel = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(12, 0, 0, 0) };
        public Grid title_dock_over_lap = new Grid();
        public chart_grid_mask grid_mask = new chart_grid_mask();
        public ChartQuamevikPosMask quamevikPosMask = new ChartQuamevikPosMask();
        protected Label r_k_name_lab = new Label() { Padding = ThickNessHelper.zero, VerticalContentAlignment = VerticalAlignment.Center };
        protected Label security_name_lab = new Label() { Margin = new Thickness(12, 0, 0, 0), Padding = ThickNessHelper.zero, VerticalContentAlignment = VerticalAlignment.Center };

        DockPanel danmaku_panel = new DockPanel();

        MenuItem averige_item = new WeldalioMenuItem();

        MenuItem hide_averige_item = new WeldalioMenuItem();
        MenuItem item_overlap = new Weldalio.Sdk.WeldalioMenuItem();
        private SliderCheckBox danmmaku_button = new SliderCheckBox();

        #endregion

        
        /// <summary>
        /// Acts as a one-shot delay: on its first tick it closes the tip popup and stops itself.
        /// </summary>
        System.Windows.Threading.DispatcherTimer m_tip_timer=new System.Windows.Threading.DispatcherTimer();
        System.Windows.Controls.Primitives.Popup m_tip_popup=new System.Windows.Controls.Primitives.Popup();//鼠标提示popup
        Dictionary<System.Windows.Controls.Primitives.ToggleButton, ChartWidget> dic_Button_to_ChartNavi = new Dictionary<System.Windows.Controls.Primitives.ToggleButton, ChartWidget>();

        #region  chart_series_seting

        List<Weldalio.Sdk.IconToggleButton> list_toggle = new List<IconToggleButton>();
        ScalableDockPanel toggle_panel = new ScalableDockPanel()//主指标与副指标切换面板
        {
            LastChildFill = false,
            Margin = new Thickness(3)
        };

        System.Collections.Generic.List<IconToggleButton> list_all_main_toggle_btn = new List<IconToggleButton>();
        System.Collections.Generic.List<IconToggleButton> list_all_not_main_toggle_btn = new List<IconToggleButton>();
        int max_open_toggle_button_count = 10;
        #endregion

        #region [组合图显示窗口]

        DockPanel root_panel = new DockPanel() { LastChildFill = true };
        public Grid chart_grid = new Grid();
        public Grid parent_chart_grid = new Grid();

        BrushConverter conv = new BrushConverter();
        BrushConverter con = new BrushConverter();
        #endregion

        /// <summary>
        /// 组合图ID.
        /// </summary>
        public int group_id = -1;

        #region [参数]

        public string security_name = "";
        /// <summary>
        /// Starts as Security.BadSecurity rather than null, so code that reads it before a security
        /// is set gets that placeholder instead of a null.
        /// </summary>
        private Security _security = Security.BadSecurity;
        bool first_init = true;
        #endregion [end param]

        #region  indicator_toggle_button_related_util

        bool is_first_init_family = true;

        #endregion

        public List<string> indicatorFunctionKeys = new List<string>();
        List<string> list_system_packname = new List<string>() {
            indictorskeys.TrendAndMaPack,indictorskeys.PositionPack,indictorskeys.VolumePack,indictorskeys.MacdPack,indictorskeys.KdjPack,indictorskeys.RsiPack,indictorskeys.BeatPack
            ,indictorskeys.FutureQZXVolumePack,indictorskeys.YestodayVolumePack,indictorskeys.CandleCFQSet
            ,indictorskeys.CandlePack,indictorskeys.candle_volume_pack,indictorskeys.candle_amount_pack
            ,indictorskeys.CandleMaPack,indictorskeys.CandleMacdPack,indictorskeys.CandleKdjPack,indictorskeys.CandleBollPack,indictorskeys.Candle9ZhuanPack
            ,indictorskeys.CandleBbiPack,indictorskeys.CandleDkxPack,indictorskeys.CandleFundBarginHuntingPack
            ,indictorskeys.CandleCapitalWarehousePack,indictorskeys.CandleLgtMoneyPack,indictorskeys.CandleLgtPositionPack,indictorskeys.CandlePositionPack
            ,indictorskeys.CandleRZRQPack,indictorskeys.CandleMainPack,indictorskeys.CandleRsiPack,indictorskeys.CandleBiasPack,indictorskeys.CandleExpmaPack
            ,indictorskeys.CandleWrPack,indictorskeys.CandleAsiPack,indictorskeys.CandleVrPack,indictorskeys.CandleCciPack,indictorskeys.CandleEnePack
            ,indictorskeys.CandleDmiPack,indictorskeys.CandleOBV_Pack,indictorskeys.CandleFutureQZXPack
        };// 内置指标包名称集合
        /// <summary>
        /// Focusable is false, so clicking this combo box does not take keyboard focus away from
        /// the charts.
        /// </summary>
        ComboBox IndexSetCombox = new ComboBox() { Focusable = false };


        #region [报盘属性变化]

        string _y_axis_style = string.Empty;


        bool _is_have_cross_line = true;

        #endregion


        /// <summary>
        /// Defaults are a day period and today's date for the history trend. Both apply until they
        /// are set from outside.
        /// </summary>
        Period _module_period = Periods.day;
        protected DateTime _history_trend_date = DateTime.Today;
        #region [分时历史]

        /// <summary>
        /// Sunday comes first, the same order as System.DayOfWeek, so an (int)DayOfWeek value picks
        /// the matching name.
        /// </summary>
        private string[] weekdays = new string[7] { "星期天", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
        string HistoryInfo = string.Empty;
        DockPanel history_dock_panel = new DockPanel();
        #endregion



        #endregion//

        /// <summary>
        /// The layout is created and assigned to Content before any handler is attached, because
        /// the later handlers use chart_grid, summary_box and grid_mask, which that layout
        /// contains.
        /// </summary>
        public chart_group_Widget(ViewableModule parent_module) : base(parent_module)
        {
            this.Content = CreateDefaultLayout();
            BaseDotNetControlInstance.instance.AddCount("chart_group_Widget");
            releted_type = security_releted_type.absolute;
            ControlExtension.SetFontSizeKey(r_k_name_lab, FontKeys.Smallest);
            ContentControlExtension.SetForegroundKey(r_k_name_lab, BrushKeys.SecurityName);
            ControlExtension.SetFontSizeKey(security_name_lab, FontKeys.Smallest);
            chart_grid.MouseMove += on_mouse_move;
            chart_grid.MouseLeave += on_mouse_leave;
            ThemeColorEventMananger.AddListener(Theme.current, this);
            // WPF can raise Loaded more than once, for example when the widget is taken out of the
            // visual tree and put back. Each handler is removed before it is added, so a reload
            // never subscribes it twice.
            this.Loaded += (sender, e) =>
            {
                auto_set_the_time_axis_display();
                if (_currenttype == ProductTypes.Future && page_name == QuotationLayoutKeys.IndexFuture && family == chart_family.trend)
                {
                    FutureOrderHelper.PositionNotify -= MovePositionLine;
                    FutureOrderHelper.RestingNotify -= MoveRestingLine;
                    FutureOrderHelper.PositionNotify += MovePositionLine;
                    FutureOrderHelper.RestingNotify += MoveRestingLine;
                    quamevikPosMask.RelocatePositionRestingLine -= RequestPositionAndResting;
                    quamevikPosMask.RelocatePositionRestingLine += RequestPositionAndResting;
                }
            };
            // Both position boxes share one size handler.
            longPositionBox.SizeChanged += ShowBox_SizeChanged;
            shortPositionBox.SizeChanged += ShowBox_SizeChanged;
            // PreviewMouseWheel tunnels down the tree, so the widget handles the wheel before any
            // chart inside it sees the event.
            this.PreviewMouseWheel += (sender, e) =>
            {
                on_mouse_wheel(sender, e);
            };
            // Each visible chart is made focusable and focused in child order. Only the last
            // visible chart keeps keyboard focus.
            this.MouseDown += (sender, e) =>
            {
                foreach (ChartWidget child in chart_grid.Children)
                {
                    if (child.IsVisible)
                    {
                        child.Focusable = true;
                        child.Focus();
                    }
                }
                FocusState.is_form_list = false;
            };
            // Left clicks switch the cross line on and refresh the float window, but only when
            // cross lines are enabled for this group.
            this.MouseLeftButtonDown += (sender, e) =>
            {
                if (!_is_have_cross_line)
                    return;
                menu_is_show_cross_line = true;
                to_update_float_window();
            };
            this.KeyDown += on_key_down;
            m_tip_timer.Tick += (sender1, e1) =>
            {
                m_tip_popup.IsOpen = false;
                m_tip_timer.Stop();
            };
            // When showing a history trend, merely entering the widget navigates to the quotation
            // page. The target date is passed as location_time in extra_params.
            this.MouseEnter += (sender, e) =>
            {
                if (!is_history_trend)
                    return;
                Dictionary<string, object> extra = new Dictionary<string, object>();
                extra.Add("location_time", history_trend_date);
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs()
                {
                    new_security = new Security("SPECIAL", "CANDLE"),
                    from_type = where_from_type.history_trend,
                    extra_params = extra
                };
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
            };
            // A fixed box jumps away from the pointer between two spots. Take a widget 800 wide
            // and a box 150 wide at left 58: the new left is 800 − 58 − 150 = 592. If the box is
            // narrower than 30, 160 is used instead, giving 582. The next entry finds left is not
            // 58, so the box moves back to 58. Top is always 40.
            summary_box.MouseEnter += (sender, e) =>
            {
                if (is_can_move_float)
                    return;
                double left;
                double top = 40;
                double default_left = 58;
                if (summary_box.Margin.Left == default_left)
                    left = this.ActualWidth - default_left - (summary_box.ActualWidth < 30 ? 160 : summary_box.ActualWidth);
                else
                    left = default_left;
                summary_box.Margin = new Thickness(left, top, 0, 0);
            };
            // Becoming visible requests position and resting data again. Becoming hidden stops
            // that feed only under the same futures, index-future page and trend conditions used
            // on load.
            this.IsVisibleChanged += (sender, e) =>
            {
                if (this.IsVisible)
                {
                    RequestPositionAndResting();
                    return;
                }
                if (_currenttype == ProductTypes.Future && page_name == QuotationLayoutKeys.IndexFuture && family == chart_family.trend)
                    FutureOrderHelper.StopPositionAndResting();
            };
            Panel.SetZIndex(summary_box, 100);
        }

        /// <summary>
        /// Rows are reused. When the reply is empty and the box is movable, or the style is
        /// custom_group or mini_trend, nothing is rebuilt, and the box is hidden only if it had no
        /// rows. Otherwise rows are appended or trimmed from the end to match the reply. With 3
        /// rows and 5 pairs, 2 rows are added; with 1 pair, 2 are removed. Each pair then fills its
        /// row in order.
        /// </summary>
        private void UpdateFloatWindow(List<KeyValuePair<string, summary_value>> ReplyDic)
        {
            int old_count = summary_box.ItemsPanel.Children.Count;
            if ((is_can_move_float && ReplyDic.Count <= 0) || _chart_style_type == ChartGroupType.custom_group || _chart_style_type == ChartGroupType.mini_trend)
            {
                if (old_count == 0)
                    summary_box.Visibility = Visibility.Hidden;
                return;
            }

            if (summary_box.ItemsPanel.Children.Count < ReplyDic.Count)
            {
                for (int i = 0; i < ReplyDic.Count - old_count; i++)
                {
                    // Row layout: child 0 is the left-docked name (48 wide) and child 1 is the
                    // right-docked value (100 wide). The fill loop below reads the children by
                    // these indexes.
                    DockPanel line = new DockPanel() { LastChildFill = true };
                    TextBlock name_text = new TextBlock() { TextAlignment = TextAlignment.Left, Width = 48, Margin = new Thickness(1) };
                    TextBlockExtension.SetFontSizeKey(name_text, FontKeys.Smallest);
                    DockPanel.SetDock(name_text, Dock.Left);
                    TextBlock value_text = new TextBlock() { TextAlignment = TextAlignment.Right, Width = 100, Margin = new Thickness(1) };
                    TextBlockExtension.SetFontSizeKey(value_text, FontKeys.Smallest);
                    DockPanel.SetDock(value_text, Dock.Right);
                    line.Children.Add(name_text);
                    line.Children.Add(value_text);
                    summary_box.ItemsPanel.Children.Add(line);
                }
            }

            while (summary_box.ItemsPanel.Children.Count > 0 && summary_box.ItemsPanel.Children.Count > ReplyDic.Count)
                summary_box.ItemsPanel.Children.RemoveAt(summary_box.ItemsPanel.Children.Count - 1);

            // With no rows, the box is hidden only when it is fixed. It becomes visible only when
            // the cross line is on, can_location is false, the pointer is inside the chart grid
            // and the style is not mini_trend. In all other cases its visibility stays as it was.
            if (summary_box.ItemsPanel.Children.Count == 0)
            {
                if (!is_can_move_float)
                    summary_box.Visibility = Visibility.Hidden;
            }
            else if (menu_is_show_cross_line && !can_location && !is_out_of_chart_grid(true) && chart_style_type != ChartGroupType.mini_trend)
            {
                summary_box.Visibility = Visibility.Visible;
            }

            int row = 0;
            foreach (KeyValuePair<string, summary_value> pair in ReplyDic)
            {
                DockPanel line = summary_box.ItemsPanel.Children[row] as DockPanel;
                (line.Children[0] as TextBlock).Text = Helpers.GetCNString2LanguageString(pair.Key);
                TextBlock value_text = line.Children[1] as TextBlock;
                value_text.Text = pair.Value.string_value;
                TextBlockExtension.SetForegroundKey(value_text, pair.Value.foreground_resource_key);
                row++;
            }
            summary_box.Focusable = false;
        }

        /// <summary>
        /// Checks charts in child order and returns the date of the last cached entry from the
        /// first TradeTrendAndMaPack whose cache is not empty. If no chart qualifies, it returns
        /// DateTime.MinValue.
        /// </summary>
        private DateTime get_latest_sel_date()
        {
            foreach (ChartWidget chart in chart_grid.Children)
            {
                SecuritySeriesPack pack = chart.series_pack;
                if (pack is TradeTrendAndMaPack)
                {
                    TradeHistoryReplyData cache = (pack as TradeTrendAndMaPack).group_trend_data_cache_dic;
                    if (cache != null && cache.data.Count > 0)
                        return cache.data.Last().date_time;
                }
            }
            return default(DateTime);
        }

        /// <summary>
        /// Returns the slider label text of the visible chart under the mouse. For a candle chart
        /// whose period does not span days, the year from the mouse X position and a hyphen are put
        /// in front. If the label is empty, the search goes on to the next chart. Any exception, or
        /// no match, gives an empty string.
        /// </summary>
        private string get_cur_sel_date_by_slider_x()
        {
            try
            {
                foreach (ChartWidget chart in chart_grid.Children)
                {
                    if (chart.IsVisible && chart.IsMouseOver)
                    {
                        string year_prefix = "";
                        SecuritySeriesPack pack = chart.series_pack;
                        if (pack is CandleBasePack && !pack.candle_period.IsOverDay)
                        {
                            Point position = Mouse.GetPosition(grid_mask);
                            year_prefix = (pack as CandleBasePack).ConvertMouseXToDateTime(position.X).Year.ToString() + "-";
                        }
                        if (!string.IsNullOrEmpty(grid_mask.slider_x.Text))
                            return year_prefix + grid_mask.slider_x.Text;
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// 0 zooms in and 1 zooms out on every IZoomable visual descendant, passing the cross-line
        /// state and the hovered date, which may be empty. 2 restarts the data feed. Any other
        /// value does nothing.
        /// </summary>
        private void on_candle_key_down_deal(int type)
        {
            if (type == 0)
            {
                foreach (IZoomable zoomable in Helpers.find_visual_children<IZoomable>(this))
                    zoomable.zoom_in(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
            }
            else if (type == 1)
            {
                foreach (IZoomable zoomable in Helpers.find_visual_children<IZoomable>(this))
                    zoomable.zoom_out(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
            }
            else if (type == 2)
            {
                StartDataFeed();
            }
        }
    }
}

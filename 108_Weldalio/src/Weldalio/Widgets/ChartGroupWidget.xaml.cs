using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.CompositeControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Core;
using System.Windows.Automation;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core.Common;
using System.Collections.Concurrent;
using Weldalio.Api.Quotes;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Interface;
using System.Windows.Input.Manipulations;
using Weldalio.DataVisualization;
using System.Windows.Threading;
using Weldalio.Sdk.Tip;
using Weldalio.Common;
using System.Xml.Serialization;
using Newtonsoft.Json;
#if NETFRAMEWORK || DEBUG && !NETCOREAPP3_1
#endif

namespace Weldalio.Widgets {
    public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed, ICancelDrawWarnLine, INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig, IUSATradingStateSettable, ITempChartGroupForMultiPeriod {

        public Grid root_grid;

        #region 走势摘要数据
        // 用于展示图上浮动走势摘要的
        private List<KeyValuePair<string, summary_value>> summary_dictionary = new List<KeyValuePair<string, summary_value>>();
        private Dictionary<int, Dictionary<string, string>> dic_average_xml_data = new Dictionary<int, Dictionary<string, string>>();
        #endregion

        float_box summary_box;

       

        PosShowBox longPositionBox;
        PosShowBox shortPositionBox;
        List<PosShowBox> restingBoxList;
        List<PosShowBox> stopBoxList;

        public override bool isLogicSealMember {
            get { return true; }
            set { }
        }

        public Grid dock_grid {
            get { return _dock_grid; }
            set {
                if (_dock_grid != null) {
                    _dock_grid.PreviewKeyDown -= dock_grid_PreviewKeyDown;
                    _dock_grid.MouseMove -= dock_grid_MouseMove;
                }
                summary_box._dock_grid = value;
                
                _dock_grid = value;
                value.PreviewKeyDown += dock_grid_PreviewKeyDown;
                value.MouseMove += dock_grid_MouseMove;
            }
        }

        void dock_grid_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (is_can_move_float && summary_box.IsMouseOver)
                on_key_down(sender, e);
        }

        void dock_grid_MouseMove(object sender, MouseEventArgs e) {
            if (is_can_move_float && summary_box.IsMouseOver)
                on_mouse_move(sender, e);
        }


        Grid _dock_grid;
        protected DockPanel title_dock_panel;//标题停靠面板
        protected DockPanel title_ma_panel;//标题停靠面板(7日，ma等内容)
        public Grid title_dock_over_lap;//标题栏颜色，叠加品种（F9）等展示区

        protected DockPanel title_maintitle_panel;//标题栏左侧
        public chart_grid_mask grid_mask;
        public ChartQuamevikPosMask quamevikPosMask;

        protected Label r_k_name_lab;
        protected Label security_name_lab;//证券名称label
        #region 主题颜色通知
        public void OnThemeColorLoaded(object obj, EventArgs e) {
            if (IsLoaded)
                HandleThemeColorChanged();
        }
        public string color_profile_name{get;set;}

        public void HandleThemeColorChanged() {
            try {
                if (color_profile_name != Weldalio.UI.Theme.LastThemeName) {
                    if (_candle_navi != null) {
                        foreach (SecuritySeriesPack pack in (_candle_navi.series_pack as CandlePack).AllMainSerise) {
                            pack.DoThemeColorChanged();
                        }
                    }
                    if (_trend_navi != null) {
                        _trend_navi.series_pack.DoThemeColorChanged();
                    }
                }
            } catch (Exception) { }
        }
        #endregion


        /// <summary>
        /// 与键盘模式点击撤画单键一致,退出画线状态
        /// </summary>
        public bool CancelDrawWarnLine() {
            if (drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool != ToolType.None 
                && drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool != ToolType.Pointer) {
                drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
                drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                drawline_instance.get_instance().get_cur_page_DrawingCanvas().ReleaseMouseCapture();  
                drawline_instance.get_instance()._is_add_drawline = false;
                return true;
            }
            return false;
        }

        private Action<object> _positionAction;
        private Action<object> _restingAction;
        private Action<object> _sdtopAction;

        #region Wookey panel

        bool _isFirstLoad = true;
        private bool _EnableBindVisibleChangedHandle;
        private int _mainIndicatorCheckedIndex = -1;
        private int _subIndicatorCheckedIndex = -1;
        Dictionary<string, MenuItem> MenuItemsDictionay = new Dictionary<string, MenuItem>();
        #endregion

        private bool _is_candle_key_down_left_or_right;
        public Point pre_point;
        public Point last_position;
        private Point LastPoint;
        private DateTime candle_date_time;
        private Point _k_line_mouse_move_point;
        private bool is_need_rest_float_window;
        public ChartWidget chart_which_has_summary_reporter;
        private BrushConverter conv;
        private BrushConverter con;
        private ScalableDockPanel toggle_panel;
        private DockPanel root_panel;
        public Grid chart_grid;
        public Grid parent_chart_grid;
        public string security_name;
        private Weldalio.Core.Security _security;
        private bool first_init;
        private bool isTAS;
        private bool is_qzx_muauly_close;
        private bool is_bigVolumn_muauly_close;
        private DockPanel nofity_dp;
        private bool is_nofity_lb_show;
        private bool IsAutoHideRZRQ;
        private DockPanel secondContent;
        private bool isNofityLbShow;
        private bool is_first_load_main_title_bar;
        private Dictionary<StackPanel, bool> dic_panel_to_bool;
        private Dictionary<StackPanel, Label> dic_panel_to_btn;
        private DockPanel danmaku_panel;
        private MenuItem StockBlockMenu;
        private MenuItem averige_item;
        private MenuItem hide_averige_item;
        private MenuItem SuperTrade;
        private MenuItem item_overlap;
        private MenuItem item_warnline;
        private MenuItem AddToFavoriteMenu;
        private MenuItem RemoveFromFavouriteMenu;
        private MenuItem item_average_setting;
        private MenuItem limit_up_item;
        private MenuItem acution_item;
        private MenuItem kcb_item;
        private MenuItem item_kxyd;
        private MenuItem item_chu_quan_item;
        private MenuItem item_position;
        private MenuItem item_BTSShow;
        private ContextMenu ChartGroupContextMenu;
        public bool IsKCBTrading;
        private Widget danmaku_widget;
        private bool only_set_danmaku_button;
        private CapsuleSwitch danmmaku_button;
        private ContextMenu Right_contextMenu;
        private DispatcherTimer m_tip_timer;
        private Popup m_tip_popup;
        private TextBlock m_tip_text_block;
        private bool is_aotu_checked;
        private bool is_autoselect;
        private WeldalioWindow module_window;
        private Dictionary<ToggleButton, ChartWidget> dic_Button_to_ChartNavi;
        private bool is_expanding_indicator;
        private List<IconToggleButton> list_toggle;
        private List<IconToggleButton> list_all_main_toggle_btn;
        private List<IconToggleButton> list_all_not_main_toggle_btn;
        private bool is_setting_btn_state;
        private bool is_first_init;
        private int max_open_toggle_button_count;
        private int max_open_toggle_button_count_zhutu;
        private ChartWidget _trend_navi;
        private ChartWidget _candle_navi;
        private ChartWidget _tick_navi;
        public chart_family _family;
        public int group_id;
        private bool is_first_init_family;
        public List<string> indicatorFunctionKeys;
        private bool F10_show;
        private DispatcherTimer m_resize_timer;
        private TitleBarConfig title_trend_config;
        private WeldalioIcon icon_right;
        private WeldalioIcon icon_left;
        private ComboBox IndexSetCombox;
        private Border br_title_ma;
        private Label btn_title_ma;
        private Dictionary<Weldalio.Core.Security, List<DateTime>> _tradeTimeAxisCache;
        private string _y_axis_style;
        private bool _foucs_return_to_chart_group;
        private bool _is_Candle_db_click;
        private bool _is_have_cross_line;
        private bool _show_unusual_button;
        private bool _IsEnableDoubleClick;
        private Weldalio.Core.Period _module_period;
        private object m_status_bar_Widget;
        private WeldalioWindow _history_window;
        protected DateTime _history_trend_date;
        protected bool _is_history_trend;
        protected bool _is_history_lastest_day;
        private USATradingState _usa_trading_state;
        private string[] weekdays;
        private string HistoryInfo;
        private Widget trend_chart_group;
        private DockPanel history_dock_panel;
        private HistorySuperTraderPage _history;
        private WidgetContainer _history_tab;
        private int request_code_name_id;
        private bool _is_can_be_focus;
        public delegate_add_mulity_trend add_mulity_trend;
        public bool is_in_quotation;
        public bool _is_quotation_chart_group;
        private bool _is_sizechanged_request;
        private string _currentViceIndicator;
        private FloatSuperTrade superTrade;
        private bool _is_can_move_float;
        private ChartGroupType _chart_style_type;
        private delegate_change_trend_candle _change_trend_candle;
        private delegate_move_cross _event_move_cross;
        private delegate_show_hide_cross _event_show_hide_cross;
        private bool can_location;
        private string _page_name;
        private bool _IsDataFromSuperTradeCache;
        private DateTime _CurTime;
        private bool _is_show_context_menu;
        private bool _is_ban_simpleF10;
        private bool is_setting_period_combobox;

        public bool EnableBindVisibleChangedHandle {
            get { return _EnableBindVisibleChangedHandle; }
            set {
                if (_EnableBindVisibleChangedHandle != value) {
                    _EnableBindVisibleChangedHandle = value;
                    if (_EnableBindVisibleChangedHandle)
                        ModuleHost.SettingsApplied += on_applied;
                    else
                        ModuleHost.SettingsApplied -= on_applied;
                }
            }
        }

        private void on_applied() {
            if (_trend_navi != null && _trend_navi.series_pack is TrendAndMaPack pack) {
                pack.SettingApplied();
            }
        }

        #region 自动事件
        private void SwitchMainCandleIndicator(List<IconToggleButton> list, bool isPositive = true) {
            if (!(_family == chart_family.candle || _family == chart_family.tick))
                return;
            if (list == null || !list.Any())
                return;
            var index = -1;
            var current = list.Where(r => r.IsChecked == true).FirstOrDefault();
            if (current != null) {
                index = list.IndexOf(current);
                current.IsChecked = false;
            }
            if (isPositive) {
                index++;
                if (index > list.Count - 1)
                    index = 0;
            } else {
                index--;
                if (index < 0)
                    index = list.Count - 1;
            }
            list[index].IsChecked = true;
        }

        /// <summary>
        /// 副图指标切换，非期转现品种跳过期转现
        /// </summary>
        private void SwitchSubCandleIndicator(List<IconToggleButton> list, bool isPositive = true) {
            if (!(_family == chart_family.candle || _family == chart_family.tick))
                return;
            if (list == null || !list.Any())
                return;
            var qzxVisible = Helpers.IsQzxFuture(_security);
            var iQzxItemVisibleFlag = false;
            var index = -1;
            var current = list.Where(r => r.IsChecked == true).FirstOrDefault();
            if (current != null) {
                index = list.IndexOf(current);
                current.IsChecked = false;
            }
            if (isPositive) {
                do {
                    index++;
                    if (index > list.Count - 1)
                        index = 0;

                    iQzxItemVisibleFlag = list[index].Content.ToString() == "期转现";
                } while (!qzxVisible && iQzxItemVisibleFlag);
            } else {
                do {
                    index--;
                    if (index < 0)
                        index = list.Count - 1;
                    iQzxItemVisibleFlag = list[index].Content.ToString() == "期转现";
                } while (!qzxVisible && iQzxItemVisibleFlag);

            }
            list[index].IsChecked = true;
        }
        #endregion

       #region 控制条 叠加按钮 右键菜单事件
        void OnOverLap() {
			//K线不支持F9
			if (_family == chart_family.candle) return;
            if (DrawLineTools_instance.instance.m_overlap_window is not null && DrawLineTools_instance.instance.m_overlap_window.IsVisible) {
                DrawLineTools_instance.instance.m_overlap_window.Hide();
            }
            if (DrawLineTools_instance.instance.m_overlap_window is not null)
                DrawLineTools_instance.instance.m_overlap_window.Content = new Label();
            DrawLineTools_instance.instance.m_overlap_window = new WeldalioWindow(false, false);
            var o_window = DrawLineTools_instance.instance.m_overlap_window;
            o_window.Width = 465;
            o_window.Height = 296;
            o_window.ShowInTaskbar = true;
            o_window.HideMaxAndMinBtn();
            o_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            o_window.EnableDragging();
            WeldalioBratenor.Current.SendActionExactPage(24992, PageNames.QuotationPage, BratenorInputDevice.mouse_or_keyboard, BratenorUserInput.setting, BratenorBurying.none, "叠加品种", "右键");
            if (family == chart_family.tick) {
                if (module_period.IsOverDay) {
                    DrawLineTools_instance.instance.m_overlap_control._is_trend = false;
                    DrawLineTools_instance.instance.m_overlap_control.cur_security = _security;
                    o_window.Content = DrawLineTools_instance.instance.m_overlap_control;
                } else {
                    TippBox.Show("Common.TipBox.DontSupportDayDown", this, PlacementMode.Center, 1);
                    return;
                }
            } else if (family == chart_family.candle) {
                DrawLineTools_instance.instance.m_overlap_control._is_trend = true;
                DrawLineTools_instance.instance.m_overlap_control.cur_security = _security;
                o_window.Content = DrawLineTools_instance.instance.m_overlap_control;
            }
            o_window.SetTitleContentByKey("Charting.OverlaySecurity");
            o_window.Owner = (Window)base.ParentWindow;
            o_window.ShowDialogWithLayer();
        }

        void DrawWarnLine() {
            //K线不支持画线
            if (_family == chart_family.candle) return;
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
            var warnLineToolType = ToolType.WarningLine;
            drawline_instance.get_instance().set_tool_type(warnLineToolType);
            WeldalioBratenor.Current.SendActionInPage(24898, BratenorInputDevice.mouse_or_keyboard, BratenorUserInput.setting, BratenorBurying.none, "画线预警");
        }
        #endregion

        #region Common Method create lable from string
        public MenuItem MakeMenuItem(string ContentString, string MenuKey) {
            MenuItem item = new MenuItem { Header = ContentString };
            MenuItemsDictionay[MenuKey] = item;
            return item;
        }

        public void SetMenuItemVisibility(string MenuKey, Visibility VisibleSet) {
            if (MenuItemsDictionay.ContainsKey(MenuKey)) {
                MenuItemsDictionay[MenuKey].Visibility = VisibleSet;
            }
        }

        #endregion

        #region 浮动摘要1用于展示图上浮动走势摘要的
        private void UpdateFloatWindow(List<KeyValuePair<string, summary_value>> ReplyDic) {
            var old_cnt = summary_box.ItemsPanel.Children.Count;
            if ((is_can_move_float && ReplyDic.Count <= 0) || _chart_style_type == ChartGroupType.sz_bottom || _chart_style_type==ChartGroupType.futrues_contrast) {
                if (old_cnt == 0) {
                    summary_box.Visibility = Visibility.Hidden;
                }
                return;
            }

            if (summary_box.ItemsPanel.Children.Count < ReplyDic.Count) {
                for (var i = 0; i < ReplyDic.Count - old_cnt; i++) {
                    var doc = new DockPanel
                    {
                        LastChildFill = true
                    };
                    var label = new TextBlock
                    {
                        TextAlignment = TextAlignment.Left,
                        Width = 48,
                        Margin = new Thickness(1)
                    };
                    TextBlockExtension.SetFontSizeKey(label, FontKeys.Smaller);
                    DockPanel.SetDock(label, Dock.Left);
                    var value = new TextBlock
                    {
                        TextAlignment = TextAlignment.Right,
                        Width = 85,
                        Margin = new Thickness(1)
                    };
                    TextBlockExtension.SetFontSizeKey(value, FontKeys.Smaller);
                    DockPanel.SetDock(value, Dock.Right);
                    doc.Children.Add(label);
                    doc.Children.Add(value);
                    summary_box.ItemsPanel.Children.Add(doc);
                }
            } else {
                while (summary_box.ItemsPanel.Children.Count > 0 && summary_box.ItemsPanel.Children.Count > ReplyDic.Count) {
                    summary_box.ItemsPanel.Children.RemoveAt(summary_box.ItemsPanel.Children.Count - 1);
                }
            }
            if (summary_box.ItemsPanel.Children.Count == 0) {
                if (!is_can_move_float)
                    summary_box.Visibility = Visibility.Hidden;
            } else {
                if (menu_is_show_cross_line && !can_location && !is_out_of_chart_grid(true) && (chart_style_type != ChartGroupType.futrues_contrast)) {
                    summary_box.Visibility = Visibility.Visible;
                }
            }
            int index = 0;
            foreach (var i in ReplyDic) {
                var item = summary_box.ItemsPanel.Children[index];
                (((item as DockPanel).Children[0]) as TextBlock).Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(i.Key);
                ((((item as DockPanel)).Children[1]) as TextBlock).Text = i.Value.string_value;
                TextBlockExtension.SetForegroundKey(((((item as DockPanel)).Children[1]) as TextBlock), i.Value.foreground_resource_key);
                index++;
            }
            summary_box.Focusable = false;
        }
        #endregion
        /// <summary>
        /// 获取当前最新的日期，用于万年历，跳转到k线上指定的日期
        /// </summary>
        private DateTime get_latest_sel_date() {
            foreach (ChartWidget wid in chart_grid.Children) {
                if (wid == null) continue;
                var pack = wid.series_pack;
                if (pack is TradeTrendAndMaPack tpack) {
                    var data = tpack.group_trend_data_cache_dic;
                    if (data != null && data.data.Count > 0) {
                        return data.data.Last().date_time;
                    }
                }
            }
            return default;
        }
        private bool DateStringFormat(string datestring, ref DateTime datetime) {
            if (grid_mask.slider_x.Text.IndexOf("星期") > 0)//此处日期格式化,需要判断内容是否包含周的内容
                switch (datestring.Length) {
                    case 12:
                        return DateTime.TryParseExact(datestring.Substring(0, 8), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out datetime);
                    case 14:
                        return DateTime.TryParseExact(datestring.Substring(0, 10), "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out datetime);
                    default:
                        Weldalio.Core.Protocols.Logger.Warning("此十字线浮标日期格式化未处理", true);
                        return false;
                }
            else
                return false;
        }

        /// <summary>
        /// 线段划线分析图最顶端日期需要yyyyMMdd格式
        /// </summary>
        /// <returns></returns>
        private string get_cur_sel_date_by_slider_x() {
            try {
                foreach (ChartWidget wid in chart_grid.Children) {
                    if (wid != null && wid.IsVisible && wid.IsMouseOver) {
                        var data_year = "";
                        var pack = wid.series_pack;
                        if (pack is CandleBasePack cpak && !cpak.candle_period.IsOverDay) {
                            var location = Mouse.GetPosition(grid_mask);
                            var sel_date = (cpak as CandleBasePack).ConvertMouseXToDateTime(location.X);
                            data_year = sel_date.Year.ToString() + "-";
                        }
                        if (!string.IsNullOrEmpty(grid_mask.slider_x.Text)) {
                            var time = DateTime.MinValue;
                            if (family == chart_family.candle) {
                                var date = (DateTime)grid_mask.slider_x.Tag;
                                return date.ToString("yyyyMMdd HH:mm:ss fff");
                            } else if (DateStringFormat(grid_mask.slider_x.Text, ref time)) {
                                return time.ToString("yyyyMMdd") + " " + grid_mask.slider_x.Text.Substring(grid_mask.slider_x.Text.IndexOf("星期"), 3);
                            } else {
                                return data_year + grid_mask.slider_x.Text;
                            }
                        }
                    }
                }
            } catch (Exception) { }
            return "";
        }

        /// <summary>
        /// 当图表滚动指标调用
        /// 上滚触发放大，下滚触发缩小
        /// </summary>
        /// <param name="type">0:放大 1:缩小 2：开启新的行情数据获取 </param>
        private void on_candle_key_down_deal(int type) {
            if (type == 0) {
                foreach (IZoomable control in Helpers.find_visual_children<IZoomable>(this)) {
                    control.zoom_in(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
                }
            } else if (type == 1) {
                foreach (IZoomable control in Helpers.find_visual_children<IZoomable>(this)) {
                    control.zoom_out(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
                }
            } else if (type == 2) {
                StartDataFeed();
            }
        }
    }
}

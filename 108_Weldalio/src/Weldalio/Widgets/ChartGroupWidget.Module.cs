/*
 * Handles visibility, size, shortcut and right-click events for the chart group widget, and holds
 * small helper types used around it. When the widget becomes visible it restarts position and
 * resting requests and syncs the average-line display with the personal settings; when hidden it
 * stops them for the current Security. The rights menu and the rights visibility handler both read
 * the "fuquan_state" key through RightManager, so menu checks and chart series follow the same
 * stored state. float_box is a draggable overlay panel, chart_group_module builds the widget for
 * its key, and ChartGroupManager is a lazily created shared object that hands out group ids and
 * holds GroupGather sets keyed by id.
 */
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System.Windows.Media.Animation;
using Weldalio.Sdk.Interface;
using Weldalio.Core;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Common;
using System.Windows.Input;
using Weldalio;
using Weldalio.Sdk.FuturePro;
using Weldalio.DataVisualization;
using Weldalio.Api.Quotes;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using System.Windows.Interop;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Widget, ISecuritySettable, IChartGroupConfigurable, IChartGroup, i_indictorKeys_settable
    ,IHistroyCharting
    , IChartFamilySettable
    , IRelativeSecurityType
    , IPeriodSettable
    , i_zoominable
    , i_can_selecteable
    , IStatisticConfigurable
    , i_set_dock_grid
    , ITradeInterface
    , IChangeTrendCanldeSettable
    , IFunctionSettable
    , IDateTimeConfigurable
    , IDoubleClick
    , IBTSDateReplyed
    , Sdk.i_jeton_control_setable
    , ICancelDrawWarnLine
    , Weldalio.UI.INewThemeColorChangedInterface
    , ISmallWindowConfig
    , ISmallWindowIndicatorConfig
    , IUSATradingStateSettable
    , ITempChartGroupForMultiPeriod
    {
        #region ChartGroup

        /// <summary>
        /// Runs on every visibility change. Becoming visible restarts position and resting
        /// requests, applies the stored average-line setting when the chart is a trend chart or a
        /// qualifying candle chart, and then calls set_index_hide_state. Becoming hidden stops the
        /// requests for Security.
        /// </summary>
        private void Widget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
                if (IsVisible)
                {
                    this.RequestPositionAndResting();
                    if (this.family == Sdk.chart_family.trend)
                    {
                        bool value;
                        // Only the exact string "False" turns the lines off; any other returned
                        // value leaves them on.
                        if (personal_center.instance.GetValue("function_set/information/show_trend_ave") == "False")
                        {
                            value = false;
                        }
                        else
                        {
                            value = true;
                        }
                        if (_trend_navi != null && _trend_navi.series_pack != null)
                        {
                            // The two pack types expose different setters: TrendAndMaPack gets
                            // both the MA and the lead line, TradeTrendAndMaPack only the MA line,
                            // and any other pack type is left unchanged.
                            if (_trend_navi.series_pack is TrendAndMaPack)
                            {
                                (_trend_navi.series_pack as TrendAndMaPack).set_is_show_ma_line(value);
                                (_trend_navi.series_pack as TrendAndMaPack).set_is_show_lead_line(value);
                            }
                            else if (_trend_navi.series_pack is TradeTrendAndMaPack)
                            {
                                (_trend_navi.series_pack as TradeTrendAndMaPack).set_is_show_ma_line(value);
                            }
                        }

                    }
                    else if (Sdk.Helpers.GetSpecialConfig(Functions.Mean_line) && this.family == Sdk.chart_family.candle && chart_style_type != ChartGroupType.SmallWindow && chart_style_type != ChartGroupType.SmallModel)
                    {

                        // Candle charts reach this branch only when the Mean_line special config
                        // is on and the group style is neither SmallWindow nor SmallModel. The
                        // same "False" rule is applied, but through the toggle buttons rather than
                        // the series pack.
                        bool value;
                        if (personal_center.instance.GetValue("function_set/information/show_candle_ave") == "False")
                        {
                            value = false;
                        }
                        else
                        {
                            value = true;
                        }
                        // Every button in list_toggle named "MA" is checked or unchecked, and this
                        // only happens when _candle_navi exists.
                        if (_candle_navi != null)
                        {
                            foreach (var btn in list_toggle)
                            {
                                if (btn != null && btn.Name == "MA")
                                {
                                    btn.IsChecked = value;
                                }
                            }
                        }
                    }
                    set_index_hide_state();
                }
                else
                {
                    this.StopPositionAndResting(Security);
                }
        }


        /// <summary>
        /// 快捷键
        /// </summary>
        private void ShortCut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
                // Shortcuts do nothing while this widget is hidden, and a parameter that does not
                // parse as a ShortCutType is ignored.
                if (!IsVisible)
                {
                    return;
                }
                if (!Enum.TryParse(e.Parameter.ToString(), out ShortCutType shortCut))
                {
                    return;
                }
                switch (shortCut)
                {
                    case ShortCutType.ShowMeasureWarn:
                        DrawWarnLine();
                        break;

                    case ShortCutType.ShowTopKIndicator:
                        SwitchMainCandleIndicator(list_all_main_toggle_btn, true);
                        break;
                    case ShortCutType.HideTopKIndicator:
                        SwitchMainCandleIndicator(list_all_main_toggle_btn, false);
                        break;
                    case ShortCutType.SwitchTopKIndicator:
                        // Switch alternates between the checked main indicator and none. If a
                        // button is checked, its index is stored and it is unchecked; otherwise
                        // the stored index is checked again. Example: with index 2 checked, one
                        // press stores 2 and unchecks it, and the next press checks index 2 again.
                        // The Count test skips the restore when the list no longer reaches the
                        // stored index.
                        var btn_Checked = list_all_main_toggle_btn.Where(r => r.IsChecked == true).FirstOrDefault();
                        if (btn_Checked != null)
                        {
                            _mainIndicatorCheckedIndex = list_all_main_toggle_btn.IndexOf(btn_Checked);
                            btn_Checked.IsChecked = false;
                        }
                        else
                        {
                            if (list_all_main_toggle_btn.Count > _mainIndicatorCheckedIndex)
                            {
                                list_all_main_toggle_btn[_mainIndicatorCheckedIndex].IsChecked = true;
                            }
                        }
                        break;
                    case ShortCutType.ShowSubKIndicator:
                        SwitchSubCandleIndicator(list_all_not_main_toggle_btn, true);
                        break;
                    case ShortCutType.HideSubKIndicator:
                        SwitchSubCandleIndicator(list_all_not_main_toggle_btn, false);
                        break;
                    case ShortCutType.SwitchSubKIndicator:
                        // This uses the same remember-and-restore toggling as the main indicator
                        // switch, with _subIndicatorCheckedIndex and the non-main buttons.
                        var subbtn_checked = list_all_not_main_toggle_btn.Where(r => r.IsChecked == true).FirstOrDefault();
                        if (subbtn_checked != null)
                        {
                            _subIndicatorCheckedIndex = list_all_not_main_toggle_btn.IndexOf(subbtn_checked);
                            subbtn_checked.IsChecked = false;
                        }
                        else
                        {
                            if (list_all_not_main_toggle_btn.Count > _subIndicatorCheckedIndex)
                            {
                                list_all_not_main_toggle_btn[_subIndicatorCheckedIndex].IsChecked = true;
                            }
                        }
                        break;
                    case ShortCutType.Overlap:
                        // Overlap is skipped for foreign, option and need-reveal markets, so
                        // OnOverLap runs only for the remaining markets.
                        if (Security.Market.IsOneOfForeign() || Security.Market.IsOption() || Security.Market.IsNeedReveal())
                        {
                            break;
                        }
                        OnOverLap();
                        break;
                }
        }

        private void RightButton_MouseDown(object sender1, MouseButtonEventArgs e1)
        {
            // The menu is built on the first right-click and kept in Right_contextMenu. Later
            // clicks only set its placement and open it again.
            if (Right_contextMenu == null)
            {
                Right_contextMenu = new ContextMenu();
                MenuItem chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
                chu_quan.set_header_text("Charting.Rights.Exclude");
                MenuItem item_qian_chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
                item_qian_chu_quan.set_header_text("Charting.Rights.Forward");
                MenuItem item_hou_chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
                item_hou_chu_quan.set_header_text("Charting.Rights.Backward");

                Right_contextMenu.Items.Add(chu_quan);
                Right_contextMenu.Items.Add(item_qian_chu_quan);
                Right_contextMenu.Items.Add(item_hou_chu_quan);

                Right_contextMenu.SetFontSizeKey("FontSize.Smaller");

                // Each item passes a RightArgs with its own status to chuquan_button_click_event:
                // kNoRight, kDirect or kInverse.
                chu_quan.Click += (object sender, RoutedEventArgs e) =>
                {
                    RightArgs args = new RightArgs { Status = RightStatus.kNoRight };
                    chuquan_button_click_event(args);
                };
                item_qian_chu_quan.Click += (object sender, RoutedEventArgs e) =>
                {
                    RightArgs args = new RightArgs { Status = RightStatus.kDirect };
                    chuquan_button_click_event(args);
                };
                item_hou_chu_quan.Click += (object sender, RoutedEventArgs e) =>
                {
                    RightArgs args = new RightArgs { Status = RightStatus.kInverse };
                    chuquan_button_click_event(args);
                };

                //除权，是否复权，选中状态判断
                chu_quan.IsVisibleChanged += (sender, e) =>
                {
                    // Check marks are recomputed from the stored "fuquan_state" value whenever an
                    // item's visibility changes. This way the menu shows the current setting each
                    // time it opens, even if the setting changed elsewhere.
                    string r = RightManager.instance.get_key_value("fuquan_state");
                    RightArgs args = RightManager.instance.GetRight(r);
                    chu_quan.IsChecked = (args.Status == RightStatus.kNoRight) ? true : false;
                };
                //前复权，是否复权，选中状态判断
                item_qian_chu_quan.IsVisibleChanged += (sender, e) =>
                {
                    string r = RightManager.instance.get_key_value("fuquan_state");
                    RightArgs args = RightManager.instance.GetRight(r);
                    item_qian_chu_quan.IsChecked = (args.Status == RightStatus.kDirect) ? true : false;
                };
                //后复权，是否复权，选中状态判断
                item_hou_chu_quan.IsVisibleChanged += (sender, e) =>
                {
                    string r = RightManager.instance.get_key_value("fuquan_state");
                    RightArgs args = RightManager.instance.GetRight(r);
                    item_hou_chu_quan.IsChecked = (args.Status == RightStatus.kInverse) ? true : false;
                };
            }

            // Placement is set on every open and puts the menu below chufuquan_button of
            // _candle_navi's core chart. Marking the event handled makes routed handlers further
            // along skip it.
            Right_contextMenu.PlacementTarget = _candle_navi.core_chart.chufuquan_button;
            Right_contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

            Right_contextMenu.IsOpen = true;
            e1.Handled = true;
        }

        private void RightState_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
                // Acts only when the element becomes visible. The current right setting from
                // RightManager is written into the series pack of every ChartWidget in chart_grid.
                // Visible candle packs whose previous right_opt equals the new one then call
                // request_fuquan_data.
                bool state = (bool)e.NewValue;
                if (!state) return;
                string r = RightManager.instance.get_key_value("fuquan_state");
                RightArgs args = RightManager.instance.GetRight(r);
                foreach (var chart in chart_grid.Children)
                {
                    //变更复权数外，把实时数据也处理了。
                    if (chart is ChartWidget)
                    {
                        ChartWidget v = chart as ChartWidget;
                        var old_data = v.series_pack.right_opt;
                        v.series_pack.right_opt = args;
                        if (v.IsVisible && (v.series_pack is CandlePack))
                        {
                            CandlePack c = v.series_pack as CandlePack;
                            if (old_data.Equals(args))
                            {
                                c.request_fuquan_data();
                            }
                        }
                    }
                }
        }



        private void ChartGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
                // Resize refreshes run only while _is_sizechanged_request is set.
                if (!_is_sizechanged_request) return;
                // A width or height of zero is skipped. The next check sums the absolute width and
                // height changes: 800x600 to 802x601 sums to 3 and is ignored, while 800x600 to
                // 805x600 sums to 5 and restarts the feeds.
                if (e.NewSize.Width == 0 || e.NewSize.Height == 0) return;
                //新老值差值4个像素以上才算差别
                if (Math.Abs(e.NewSize.Width - e.PreviousSize.Width) + Math.Abs(e.NewSize.Height - e.PreviousSize.Height) <= 4) return;
                //双指标情况下窗口拉伸会造成正在传输的数据因为尺寸变化而重绘
                //暂时的解决方案是在本窗口不可见时尺寸变化造成的请求丢弃
                var pk = Sdk.Helpers.find_visual_children<ChartWidget>(chart_grid).Where(item => item.IsVisible);
                // Only ChartWidgets found in chart_grid's visual tree that are currently visible
                // restart their data feed.
                foreach (var s in pk)
                {
                    s.RestartDataFeed();
                }
        }

        private void IndexManager_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The function editor opens only while the index manager button in toggle_panel is
            // visible, and ShowFuncEditor is passed null as its sender.
            if (toggle_panel.IndexManagerBtn.IsVisible)
            {
                ShowFuncEditor(null, e);
            }
        }

        private void CandleNavi_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_candle_navi.IsVisible)
            {
                // Focus is deferred through the dispatcher, and visibility and
                // _foucs_return_to_chart_group are checked again when it runs. Clearing the flag
                // means one request moves focus once.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_candle_navi.IsVisible && _foucs_return_to_chart_group)
                    {
                        _candle_navi.Focusable = true;
                        _candle_navi.Focus();
                        _foucs_return_to_chart_group = false;
                    }
                }));
            }
            if (_candle_navi.IsVisible)
            {
                // is_show_rise_type is true only for a candle chart on the day period, with the
                // Show_rise_type config on and a China futures market.
                is_show_rise_type = family == Sdk.chart_family.candle && _module_period == Periods.day && Sdk.Helpers.GetSpecialConfig(Functions.Show_rise_type, false) && Security.Market.IsChinaFutures();
            }
        }

        private void Widget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every widget resize requests position and resting again, with no size threshold like
            // the one in ChartGrid_SizeChanged.
            RequestPositionAndResting();
        }

        /// <summary>
        /// A bordered vertical panel for floating items, created hidden, unfocusable and pinned to
        /// the top-left by its margin. Dragging is off until AddMoveHandle attaches the mouse
        /// handlers, and RemoveMoveHander detaches the same set. A drag moves the box by changing
        /// Margin.
        /// </summary>
        internal class float_box : UserControl
        {
            internal StackPanel ItemsPanel = new StackPanel() { Orientation = Orientation.Vertical };
            internal float_box()
            {
                BorderThickness = new Thickness(1);
                Padding = new Thickness(4, 2, 4, 2);
                this.SetBorderBrushKey(BrushKeys.L3);
                this.SetForegroundKey(BrushKeys.C2);
                Content = ItemsPanel;
                // This left and top margin is the starting drag position, and MouseMoveHandler
                // shifts Left and Top by the pointer movement.
                Margin = new Thickness(58, 40, 0, 0);
                Visibility = Visibility.Hidden;
                Focusable = false;
                HorizontalAlignment = HorizontalAlignment.Left;
                VerticalAlignment = VerticalAlignment.Top;
                this.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F2, OpacityKeys.Opacity7));
            }

            public void AddMoveHandle()
            {
                this.MouseEnter += MouseEnterHandler;
                this.MouseLeave += MouseLeaveHandler;
                this.IsVisibleChanged += VisibleChangeHandler;

                this.PreviewMouseDown += MouseDownHandler;
                this.PreviewMouseMove += MouseMoveHandler;
                this.PreviewMouseUp += MouseUpHandler;
            }

            public void RemoveMoveHander()
            {
                this.MouseEnter -= MouseEnterHandler;
                this.MouseLeave -= MouseLeaveHandler;
                this.IsVisibleChanged -= VisibleChangeHandler;

                this.PreviewMouseDown -= MouseDownHandler;
                this.PreviewMouseMove -= MouseMoveHandler;
                this.PreviewMouseUp -= MouseUpHandler;
            }

            void MouseEnterHandler(object obj, MouseEventArgs e)
            {
                Cursor = Cursors.SizeAll;
            }

            void MouseLeaveHandler(object obj, MouseEventArgs e)
            {
                Cursor = Cursors.Arrow;
            }

            /// <summary>
            /// last_position is in the coordinates of the nearest parent Grid, and mouse_down marks
            /// a drag in progress. _dock_grid must be non-null for a press to start a drag or a
            /// release to end one; it is only tested for null.
            /// </summary>
            Point last_position;
            bool mouse_down;
            public Grid _dock_grid;
            void MouseDownHandler(object obj, MouseEventArgs e)
            {
                // Capturing the mouse lets move and up events keep arriving after the pointer
                // leaves the box.
                if (_dock_grid == null) { return; }
                var grid = this.get_nearest_parent_with_type<Grid>();
                if (grid != null)
                {
                    var p = e.GetPosition(grid);
                    last_position = p;
                }
                mouse_down = true;
                CaptureMouse();
            }

            void MouseMoveHandler(object obj, MouseEventArgs e)
            {
                if (!mouse_down) return;
                var grid = this.get_nearest_parent_with_type<Grid>();
                if (grid != null)
                {
                    var p = e.GetPosition(grid);
                    // Movement is applied as a change from the previous point. Example: moving
                    // from (100,50) to (110,45) adds 10 to Margin.Left and -5 to Margin.Top, and
                    // then stores (110,45) as the new point.
                    if (p.Equals(last_position)) { return; }
                    var left = p.X - last_position.X;
                    var top = p.Y - last_position.Y;
                    last_position = p;

                    var old = Margin;
                    Margin = new Thickness(old.Left + left, old.Top + top, old.Right, old.Bottom);
                }
            }

            void MouseUpHandler(object obj, MouseEventArgs e)
            {
                if (_dock_grid == null) { return; }
                mouse_down = false;
                ReleaseMouseCapture();
            }

            private void VisibleChangeHandler(object sender, DependencyPropertyChangedEventArgs e)
            {
                // Hiding during a drag clears mouse_down and releases capture, so the box neither
                // holds the mouse nor resumes the drag when it is shown again.
                if (!(bool)e.NewValue)
                {
                    mouse_down = false;
                    ReleaseMouseCapture();
                }
            }
        }

        #endregion
    }



    /// <summary>
    /// chart_group的插件。
    /// </summary>
    public class chart_group_module : ViewableModule
    {
        public chart_group_module()
        {
        }

        private void HandleApplicationExit(object sender, ExitEventArgs e)
        {
        }

        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.ChartGroup;
            }
        }
        /// <summary>
        /// Each call creates a new ChartGroupWidget that receives this module.
        /// </summary>
        public override Widget CreateWidget()
        {
            return (Widget)(new ChartGroupWidget(this));
        }
    }

    /// <summary>
    /// Collects the series packs of one group: main_serise plus sets of main and other packs, where
    /// the HashSets drop duplicate packs.
    /// </summary>
    public class GroupGather
    {
        public SecuritySeriesPack main_serise;
        /// <summary>
        /// 该容器中所有主看对象
        /// </summary>
        public HashSet<SecuritySeriesPack> all_main_serise = new HashSet<SecuritySeriesPack>();
        /// <summary>
        /// 该容器中所有非主看对象
        /// </summary>
        public HashSet<SecuritySeriesPack> all_other_serise = new HashSet<SecuritySeriesPack>();
    }

    public class ChartGroupManager
    {
        static ChartGroupManager instance;
        private int group_id = 0;

        /// <summary>
        /// Ids count up from 1 and wrap back to 1 after 100000. The 100000th call returns 100000,
        /// and the 100001st returns 1, so ids are reused in long sessions.
        /// </summary>
        public int get_new_group_id()
        {
            group_id++;

            if (group_id > 100000)
            {
                group_id = 1;
            }

            return group_id;
        }

        /// <summary>
        /// 锁住统一更新
        /// </summary>
        public bool lock_float_window_update = false;
        private ChartGroupManager()
        {
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns the same one afterwards.
        /// </summary>
        public static ChartGroupManager get_instance()
        {
            if (instance == null)
            {
                instance = new ChartGroupManager();
            }

            return instance;
        }

        /// <summary>
        /// Each group id maps to its GroupGather.
        /// </summary>
        public Dictionary<int, GroupGather> m_dic_group_id_to_series_pack = new Dictionary<int, GroupGather>();
        public Dictionary<string, string> DicOldKeyToNewKey = new Dictionary<string, string>();
    }

    public static class ChartingConstString
    {
        /// <summary>
        /// 期货进程通道号
        /// </summary>
        public static string QuamevikOrder = "QuamevikOrder";
    }


}

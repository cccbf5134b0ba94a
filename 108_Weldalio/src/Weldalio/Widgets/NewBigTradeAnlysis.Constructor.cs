/*
 * Builds the whole big-trade analysis widget in code and wires up its behaviour. The layout has a
 * top input row (security box, trade date, an amount range in 万元 and a time-filter toggle), a
 * middle area (time slider strip, a 21-row price-change distribution panel, a totals panel and the
 * trade grid) and a bottom bar (link, status label, 重置 and 计算 buttons). Clicking 计算, or pressing
 * Enter outside the security box, clears earlier results, disables the inputs and calls
 * StartDoRequest. Four System.Timers.Timer instances throttle repeat requests, schedule
 * request_next, time a request out and call request_ad every ten minutes. Visibility changes load
 * the trade date and security name when the widget is shown, and clear caches and stop requests
 * when it is hidden.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using static Weldalio.Sdk.Helpers;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Expression.Drawing.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    public partial class NewBigTradeAnlysis : UserControl, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Every field is created before any layout or handler code below reads it. After that, the
        /// order of the Children.Add calls decides where each DockPanel places its children, so
        /// reordering those calls moves whole panels.
        /// </summary>
        public NewBigTradeAnlysis()
        {
            picker = new DatePicker();
            label_date = new TextBlock();
            // The slider covers the session from 09:30 to 15:00. Its left and right values bound
            // the time window, and moving either value runs the handlers attached further down.
            slider = new DoubleSlider("09:30", "15:00");
            _is_to_end_when_push = true;
            // start_time and end_time are built from today's date as 14:57:00 and 15:00:00, a
            // three-minute span. DateTime.Today is read again before start_time is built.
            DateTime today = DateTime.Today;
            end_time = new DateTime(today.Year, today.Month, today.Day, 15, 0, 0);
            today = DateTime.Today;
            start_time = new DateTime(today.Year, today.Month, today.Day, 14, 57, 0);
            list_labei = new List<DockPanel>();
            lb_right_image = new Button();
            panel_bottom_button = new DockPanel();
            border_top = new Border();
            br_total = new Border();
            br_expand = new Border();
            // tb_state is a placeholder that is swapped into br_total in place of the totals panel
            // whenever results are cleared or a new request begins.
            tb_state = new TextBlock
            {
                Text = "",
                Height = 250,
                Margin = new Thickness(5.0, 5.0, 0.0, 0.0)
            };
            total_anlysis = new DockPanel();
            tb_buy = new TextBlock();
            tb_sell = new TextBlock();
            tb_jmr = new TextBlock();
            tb_0_10 = new TextBlock();
            tb_10_30 = new TextBlock();
            tb_30_100 = new TextBlock();
            tb_100 = new TextBlock();
            btn_makert = new NomalBtn
            {
                Content = "全市场大单监控",
                Margin = new Thickness(4.0, 0.0, 0.0, 0.0)
            };
            sep = new Rectangle
            {
                Width = 1.0,
                Height = 70.0
            };
            _l2fields = new List<Core.Field>
            {
                QuoteFields.ZDMRJE,
                QuoteFields.ZDMCJE,
                QuoteFields.BDMRJE,
                QuoteFields.BDMCJE
            };
            tb = new TextBlock();
            // A value of -1 marks the up-limit, lower-limit and previous-close prices as not yet
            // known. The 计算 handler sets the two limit prices back to -1 before each full request.
            _uplimit_price = -1.0;
            _lowerlimit_price = -1.0;
            _prev_close_price = -1.0;
            m_timer = new System.Timers.Timer();
            m_timer_fresh = new System.Timers.Timer();
            m_timer_time_out = new System.Timers.Timer();
            m_timer_queset_ad = new System.Timers.Timer();
            // last_datetime, last_limit_start, last_limit_end and last_security hold the
            // parameters of the last full request. The 计算 handler compares them with the current
            // inputs to detect a repeat click.
            last_datetime = DateTime.Today;
            last_limit_end = 30.0;
            list_all_code = new List<Security>();
            tb_security = new TextBox();
            // _security starts as Security.BadSecurity. The IsVisibleChanged handler requests the
            // security_name field for whatever value _security holds when it runs.
            _security = Security.BadSecurity;
            // Users can sort the read-only grid's columns. The 计算 handler later strips the ↑/↓
            // marks from the column header texts.
            data_grid = new DataGrid
            {
                IsReadOnly = true,
                CanUserSortColumns = true,
                MinWidth = 500.0
            };
            list_data = new ObservableCollection<BigTradeTableClass>();
            m_tip_text_block = new TextBlock
            {
                Padding = new Thickness(5.0, 2.0, 5.0, 2.0)
            };
            m_tip_timer = new DispatcherTimer();
            Function = "WeldalioSuperTrade";
            about = new WeldalioIcon("DrawingGroup.About");
            menu_button = new Button
            {
                BorderThickness = ThickNessHelper.zero,
                Content = "备注▼",
                Width = 142.0
            };
            // This sorted list is keyed by a double and is cleared inside a lock on lock_obj
            // before each full request.
            dic_index_to_price_volume = new SortedList<double, data_struct>();
            // A value of -1 means no data time has been recorded yet. It is reset to -1 at the
            // start of every full request.
            newest_datetime = -1L;
            DicBuyOrderToCount = new Dictionary<int, int>();
            DicSellOrderToCount = new Dictionary<int, int>();
            // This array has 21 entries, the same number as the distribution rows built in the
            // loop below (i from 20 down to 0).
            list_every_trade = new every_trade_struct[21];
            request_fileds = new List<QuoteField>
            {
                QuoteFields.date_time,
                QuoteFields.trade_time,
                QuoteFields.latest,
                QuoteFields.volclass,
                QuoteFields.transaction_volume,
                QuoteFields.latest_transaction_volume
            };
            HistoryPushJob = new List<DataPushJob>();
            list_all_trade_data = new List<per_trade_data_struct>();
            list_show_data = new List<per_trade_data_struct>();
            // These defaults (30 and 99999, in 万元 according to the labels) match the initial texts
            // of tb1 and tb2, so the limits agree with the boxes before the first click.
            limit_start = 30.0;
            limit_end = 99999.0;
            dic_time_to_money = new List<struct_time_to_value>();
            main_textbox = new TextBox();
            list_fields = new QuoteField[]
            {
                QuoteFields.security_name
            };
            security_name = string.Empty;
            no_resule_label = new Label
            {
                Content = "没有匹配到合适的股票"
            };
            tip_lab = new Label
            {
                Content = "输入代码/名称/拼音"
            };
            pop_up = new TopMostPopup
            {
                Focusable = true,
                IsActiovePop = false,
                Topmost = false
            };
            option_listbox = new ListBox
            {
                MaxHeight = 210.0,
                BorderThickness = new Thickness(1.0)
            };
            tb_title = new TextBlock();
            tb_btn = new TextBlock
            {
                Text = "▼",
                Width = 17.0
            };
            // str_date stays empty until the picker's SelectedDateChanged handler writes the
            // selected date to it in yyyyMMdd form.
            str_date = "";
            // filter_state keeps a reference to this control and owns panel_slider. Its methods
            // handle the time-filter toggle and the Loaded event, which are attached further down.
            var filter_state = new TimeFilterState
            {
                owner = this
            };
            // dockPanel5 becomes the control's Content. It gets dockPanel8 (the bottom bar, docked
            // Bottom) first and border_top last. Because LastChildFill defaults to true,
            // border_top fills all the space above the bar.
            var dockPanel5 = new DockPanel();
            Content = dockPanel5;
            var dockPanel6 = new DockPanel
            {
                Margin = new Thickness(0.0, 0.0, 6.0, 8.0)
            };
            var dockPanel7 = new DockPanel
            {
                Margin = new Thickness(0.0, 0.0, 0.0, 2.0)
            };
            var dockPanel8 = new DockPanel
            {
                Height = 40.0,
                Margin = new Thickness(4.0, 0.0, 33.0, 10.0)
            };
            var dockPanel10 = new DockPanel();
            DockPanel.SetDock(dockPanel6, Dock.Top);
            DockPanel.SetDock(dockPanel7, Dock.Bottom);
            DockPanel.SetDock(dockPanel10, Dock.Bottom);
            // panel_bottom_button is docked Bottom here, and again as Top further down. Only the
            // later value is in effect, and it only matters inside dockPanel8, the panel that
            // actually holds it.
            DockPanel.SetDock(panel_bottom_button, Dock.Bottom);
            border_top.Margin = new Thickness(10.0, 5.0, 10.0, 2.0);
            DockPanel.SetDock(border_top, Dock.Top);
            BorderExtension.SetBorderBrushKey(border_top, BrushKeys.L2);
            border_top.BorderThickness = ThickNessHelper.zero;
            var dockPanel12 = new DockPanel
            {
                Margin = new Thickness(6.0, 4.0, 6.0, 4.0)
            };
            // border_top holds dockPanel12. Inside it, the input row dockPanel6 is docked on top
            // and dockPanel7 is docked at the bottom; dockPanel7 later receives grid1 with the
            // main content.
            border_top.Child = dockPanel12;
            dockPanel12.Children.Add(dockPanel6);
            dockPanel12.Children.Add(dockPanel7);
            dockPanel5.Children.Add(dockPanel8);
            dockPanel5.Children.Add(border_top);
            // grid1 has a single cell. dockPanel10 and, for super users, the collapsed m_chart are
            // both placed in that cell.
            var grid1 = new Grid();
            var rowDefinition1 = new RowDefinition();
            grid1.RowDefinitions.Add(rowDefinition1);
            var columnDefinition1 = new ColumnDefinition();
            grid1.ColumnDefinitions.Add(columnDefinition1);
            grid1.Children.Add(dockPanel10);
            dockPanel8.Children.Add(panel_bottom_button);
            DockPanel.SetDock(dockPanel8, Dock.Bottom);
            DockPanel.SetDock(panel_bottom_button, Dock.Top);
            slider.Margin = new Thickness(10.0, 0.0, 10.0, 0.0);
            // Moving either slider value switches the widget into filtered mode. The handler sets
            // the filter flags, enables 恢复实时, and rebuilds the grid and the distribution panel
            // through out_put_data(false) and out_put_trade_map(). The right-value handler below
            // repeats the same four steps.
            slider.LeftValueChanged += delegate ()
            {
                _is_filter_time = true;
                slider.is_filter = true;
                btn_reset_push.IsEnabled = true;
                out_put_data(false);
                out_put_trade_map();
            };
            slider.RightValueChanged += delegate ()
            {
                _is_filter_time = true;
                slider.is_filter = true;
                btn_reset_push.IsEnabled = true;
                out_put_data(false);
                out_put_trade_map();
            };
            filter_state.panel_slider = new DockPanel
            {
                Height = 36.0,
                Margin = new Thickness(1.0, 0.0, 10.0, 0.0)
            };
            slider.VerticalAlignment = VerticalAlignment.Bottom;
            var button = new Button
            {
                Content = " 恢复实时 ",
                IsEnabled = false,
                Height = 25.0,
                VerticalAlignment = VerticalAlignment.Center
            };
            // 恢复实时 starts disabled. In this constructor only the slider handlers enable it, and
            // the 重置 handler disables it again.
            btn_reset_push = button;
            // reset_state runs first, so both outputs are rebuilt from the state it restores.
            btn_reset_push.Click += delegate (object sender, RoutedEventArgs e)
            {
				reset_state();
                out_put_data(false);
                out_put_trade_map();
			};
            // btn_reset_push is docked Right and added first. The slider is the last child, so
            // with LastChildFill at its default its Left dock is ignored and it fills the
            // remaining width.
            filter_state.panel_slider.Children.Add(btn_reset_push);
            filter_state.panel_slider.Children.Add(slider);
            DockPanel.SetDock(slider, Dock.Left);
            DockPanel.SetDock(btn_reset_push, Dock.Right);
            var stackPanel1 = new StackPanel
            {
                Width = 198.0,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(3.0, 0.0, 3.0, 0.0)
            };
            var stackPanel2 = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(2.0, 4.0, 0.0, 0.0)
            };
            // Each totals row docks its caption Left and its value Right. LastChildFill is false,
            // so the value stays against the right edge of the 200-wide row instead of stretching.
            var dockPanel13 = new DockPanel
            {
                Width = 200.0,
                Margin = new Thickness(4.0, 0.0, 10.0, 0.0),
                LastChildFill = false
            };
            var textBlock1 = new TextBlock
            {
                Text = "总主动买入："
            };
            dockPanel13.Children.Add(textBlock1);
            DockPanel.SetDock(textBlock1, Dock.Left);
            dockPanel13.Children.Add(tb_buy);
            DockPanel.SetDock(tb_buy, Dock.Right);
            var dockPanel14 = new DockPanel
            {
                Width = 200.0,
                Margin = new Thickness(4.0, 0.0, 10.0, 0.0),
                LastChildFill = false
            };
            var textBlock2 = new TextBlock
            {
                Text = "总主动卖出："
            };
            dockPanel14.Children.Add(textBlock2);
            DockPanel.SetDock(textBlock2, Dock.Left);
            dockPanel14.Children.Add(tb_sell);
            DockPanel.SetDock(tb_sell, Dock.Right);
            var dockPanel15 = new DockPanel
            {
                Width = 200.0,
                Margin = new Thickness(4.0, 0.0, 10.0, 0.0),
                LastChildFill = false
            };
            var textBlock3 = new TextBlock
            {
                Text = "大单净买入："
            };
            dockPanel15.Children.Add(textBlock3);
            DockPanel.SetDock(textBlock3, Dock.Left);
            dockPanel15.Children.Add(tb_jmr);
            DockPanel.SetDock(tb_jmr, Dock.Right);
            stackPanel2.Children.Add(dockPanel13);
            stackPanel2.Children.Add(dockPanel14);
            stackPanel2.Children.Add(dockPanel15);
            // The totals panel reads left to right: three overall rows (buy, sell, net buy), a
            // one-pixel separator, then a two-by-two block of net buy per amount bracket.
            total_anlysis.Children.Add(stackPanel2);
            total_anlysis.Children.Add(sep);
            sep.SetResourceReference(Shape.StrokeProperty, BrushKeys.L2);
            sep.SetResourceReference(Shape.FillProperty, BrushKeys.F3);
            var stackPanel3 = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(2.0, 4.0, 0.0, 0.0)
            };
            var stackPanel4 = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };
            var stackPanel5 = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };
            stackPanel3.Children.Add(stackPanel4);
            stackPanel3.Children.Add(stackPanel5);
            // The four bracket blocks are 0–10万, 10–30万, 30–100万 and over 100万. Two blocks go in
            // each horizontal row of stackPanel3.
            var dockPanel23 = new DockPanel
            {
                Width = 175.0,
                Margin = new Thickness(4.0, 0.0, 0.0, 0.0),
                LastChildFill = false
            };
            var textBlock7 = new TextBlock
            {
                Text = "0-10万净买入"
            };
            dockPanel23.Children.Add(textBlock7);
            DockPanel.SetDock(textBlock7, Dock.Left);
            dockPanel23.Children.Add(tb_0_10);
            DockPanel.SetDock(tb_0_10, Dock.Right);
            var dockPanel24 = new DockPanel
            {
                Width = 175.0,
                Margin = new Thickness(8.0, 0.0, 0.0, 0.0),
                LastChildFill = false
            };
            var textBlock8 = new TextBlock
            {
                Text = "10-30万净买入"
            };
            dockPanel24.Children.Add(textBlock8);
            DockPanel.SetDock(textBlock8, Dock.Left);
            dockPanel24.Children.Add(tb_10_30);
            DockPanel.SetDock(tb_10_30, Dock.Right);
            var dockPanel25 = new DockPanel
            {
                Width = 175.0,
                Margin = new Thickness(4.0, 0.0, 0.0, 0.0),
                LastChildFill = false
            };
            var textBlock9 = new TextBlock
            {
                Text = "30-100万净买入"
            };
            dockPanel25.Children.Add(textBlock9);
            DockPanel.SetDock(textBlock9, Dock.Left);
            dockPanel25.Children.Add(tb_30_100);
            DockPanel.SetDock(tb_30_100, Dock.Right);
            var dockPanel26 = new DockPanel
            {
                Width = 175.0,
                Margin = new Thickness(8.0, 0.0, 0.0, 0.0),
                LastChildFill = false
            };
            var textBlock10 = new TextBlock
            {
                Text = "100万以上净买入"
            };
            dockPanel26.Children.Add(textBlock10);
            DockPanel.SetDock(textBlock10, Dock.Left);
            dockPanel26.Children.Add(tb_100);
            DockPanel.SetDock(tb_100, Dock.Right);
            stackPanel4.Children.Add(dockPanel23);
            stackPanel4.Children.Add(dockPanel24);
            stackPanel5.Children.Add(dockPanel25);
            stackPanel5.Children.Add(dockPanel26);
            total_anlysis.Children.Add(stackPanel3);
            // The share button exists only when GetSpecialConfig(Functions.FSNXGY, true) returns
            // true. When it does, it goes under the two bracket rows, aligned right.
            if (GetSpecialConfig(Functions.FSNXGY, true))
            {
                shared_button = CreateSharedButton();
                shared_button.Width = 50.0;
                shared_button.Height = 21.0;
                shared_button.HorizontalAlignment = HorizontalAlignment.Right;
                stackPanel3.Children.Add(shared_button);
            }
            // With LastChildFill off, stackPanel3 keeps its natural width instead of stretching
            // across the rest of br_total.
            total_anlysis.LastChildFill = false;
            // The button starts with the left arrow and the tooltip 隐藏分布图 because br_expand starts
            // visible.
            var left_arrow = InitRightImage(NewBigTradeAnlysis.ImageType.Left);
            lb_right_image.Content = left_arrow;
            lb_right_image.Height = 60.0;
            lb_right_image.Width = 12.0;
            lb_right_image.ToolTip = "隐藏分布图";
            // Each click flips br_expand between collapsed and visible. It also swaps the arrow
            // and tooltip, saves the state under the personal_center layout key, and resizes the
            // parent window.
            lb_right_image.Click += delegate (object sender, RoutedEventArgs e)
            {
                if (br_expand.IsVisible)
                {
                    var right_arrow = InitRightImage(NewBigTradeAnlysis.ImageType.Right);
                    lb_right_image.Content = right_arrow;
                    br_expand.Visibility = Visibility.Collapsed;
                    // The layout key stores "false" when the distribution panel is hidden and
                    // "true" when it is shown.
                    personal_center.instance.SetValue("layout_set/layout_btn_state/bigtrade_collapsed_button", "false");
                    lb_right_image.ToolTip = "显示分布图";
                    // The parent window is looked up on the first click only and cached in
                    // parent_window. Its width is then set to 646 when the panel is hidden and 847
                    // when it is shown.
                    if (parent_window == null)
                        parent_window = Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this);
                    parent_window.Width = 646;
                    // The page action is recorded only when the panel is hidden; the show branch
                    // records nothing.
                    WeldalioBratenor.Current.SendActionInPage(24969u, BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Click, new string[]
                    {
                        "隐藏分布",
                        "L2-超级资金"
                    });
                }
                else
                {
                    var left_arrow2 = InitRightImage(NewBigTradeAnlysis.ImageType.Left);
                    lb_right_image.Content = left_arrow2;
                    br_expand.Visibility = Visibility.Visible;
                    personal_center.instance.SetValue("layout_set/layout_btn_state/bigtrade_collapsed_button", "true");
                    lb_right_image.ToolTip = "隐藏分布图";
                    if (parent_window == null)
                        parent_window = Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this);
                    parent_window.Width = 847;
                }
            };
            // The distribution rows in stackPanel1 scroll vertically when needed. The horizontal
            // scrollbar stays hidden because each row is fixed at 200 wide.
            var scrollViewer1 = new ScrollViewer
            {
                Content = stackPanel1,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden
            };
            var scrollbar = scrollViewer1;
            br_total.Child = total_anlysis;
            br_expand.Child = scrollbar;
            // The order of these children sets the layout. The slider strip spans the full top,
            // br_expand takes the right side of the remaining height, br_total takes the bottom of
            // what is left, and data_grid, added last, fills the rest, so its Left dock has no
            // effect.
            dockPanel10.Children.Add(filter_state.panel_slider);
            dockPanel10.Children.Add(br_expand);
            dockPanel10.Children.Add(br_total);
            dockPanel10.Children.Add(data_grid);
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            data_grid.BorderThickness = new Thickness(1.0, 1.0, 1.0, 0.0);
            data_grid.SetBorderBrushKey(BrushKeys.L1);
            br_total.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
            BorderExtension.SetBorderBrushKey(br_total, BrushKeys.L1);
            br_expand.BorderThickness = new Thickness(0.0, 1.0, 1.0, 1.0);
            BorderExtension.SetBorderBrushKey(br_expand, BrushKeys.L1);
            DockPanel.SetDock(br_total, Dock.Bottom);
            DockPanel.SetDock(data_grid, Dock.Left);
            DockPanel.SetDock(filter_state.panel_slider, Dock.Top);
            DockPanel.SetDock(lb_right_image, Dock.Right);
            DockPanel.SetDock(br_expand, Dock.Right);
            InitGrid();


            // The run starts as a single space and the link has no target set here. When the link
            // navigates, its URI is opened with Process.Start, and any exception is reported to
            // the APM centre instead of being thrown.
            run = new Run();
            hyper_link = new Hyperlink((Inline)run);
            run.Text = " ";
            RunExtension.SetFontSizeKey(run, "FontSize.Normal");
            run.SetResourceReference(TextElement.ForegroundProperty, BrushKeys.C2);
            hyper_link.SetResourceReference(TextElement.ForegroundProperty, BrushKeys.C2);
            hyper_link.RequestNavigate += delegate (object sender, RequestNavigateEventArgs e)
            {
                try
                {
                    Process.Start(e.Uri.AbsoluteUri);
                }
                catch (Exception ex)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                    {
                        WidgetName = "NewBigTradeAnlysis",
                        Business = "NewBigTradeAnlysis"
                    }, ex);
                }
            };
            var textBlock13 = new TextBlock();
            textBlock13.Inlines.Add(hyper_link);
            panel_bottom_button.Children.Add(textBlock13);
            textBlock13.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock13.Height = 18.0;
            // The chart is created only for super users. It starts bound to the hard-coded
            // security USHA 600000 and stays collapsed.
            if (RuntimeMonitor.Current.IsSuperUsers())
            {
                m_chart = MakeChartNumber01(ChartGroupBarTypes.BigTradeAnlysis);
                grid1.Children.Add(m_chart);
                DockPanel.SetDock(m_chart, Dock.Top);
                m_chart.BorderThickness = ThickNessHelper.zero;
                (m_chart as ISecuritySettable).Security = new Security("USHA", new Code("600000"));
                m_chart.Visibility = Visibility.Collapsed;
            }
            // This is the header of the distribution panel. The legend row below pairs 主买 with the
            // rise colour and 主卖 with the fall colour, and docks 成交金额 on the right.
            var textBlock14 = new TextBlock
            {
                Text = "成交分布图",
                HorizontalAlignment = HorizontalAlignment.Center
            };
            textBlock14.SetForegroundKey(BrushKeys.C2);
            stackPanel1.Children.Add(textBlock14);
            var dockPanel27 = new DockPanel();
            rec_rise = new Rectangle
            {
                Width = 10.0,
                Height = 10.0,
                HorizontalAlignment = HorizontalAlignment.Left,
                Tag = "主买"
            };
            rec_fall = new Rectangle
            {
                Width = 10.0,
                Height = 10.0,
                HorizontalAlignment = HorizontalAlignment.Left,
                Tag = "主卖"
            };
            rec_rise.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
            rec_fall.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
            var textBlock15 = new TextBlock
            {
                Text = "主买 ",
                FontSize = Theme.Fonts.Smaller,
                Margin = new Thickness(5.0, 0.0, 0.0, 0.0)
            };
            dockPanel27.Children.Add(textBlock15);
            textBlock15.SetForegroundKey(BrushKeys.C2);
            dockPanel27.Children.Add(rec_rise);
            textBlock15 = new TextBlock
            {
                Text = "主卖 ",
                FontSize = Theme.Fonts.Smaller,
                Margin = new Thickness(10.0, 0.0, 0.0, 0.0)
            };
            dockPanel27.Children.Add(textBlock15);
            textBlock15.SetForegroundKey(BrushKeys.C2);
            dockPanel27.Children.Add(rec_fall);
            var textBlock16 = new TextBlock
            {
                Text = "成交金额",
                FontSize = Theme.Fonts.Smaller,
                Margin = new Thickness(0.0, 0.0, 0.0, 5.0)
            };
            textBlock16.SetForegroundKey(BrushKeys.C2);
            dockPanel27.Children.Add(textBlock16);
            dockPanel27.LastChildFill = false;
            DockPanel.SetDock(textBlock16, Dock.Right);
            stackPanel1.Children.Add(dockPanel27);
            // The loop builds 21 rows from i = 20 down to 0 and adds them top to bottom. As a
            // result, list_labei[k] is the row for i = 20 - k. For example, the "+0%~+1%" row (i =
            // 11) is list_labei[9], and the ">+9%" row is list_labei[0].
            for (int i = 20; i >= 0; i--)
            {
                var dockPanel28 = new DockPanel();
                var label = new Label
                {
                    Width = 70.0,
                    FontSize = Theme.Fonts.Smaller,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                var label2 = label;
                dockPanel28.Children.Add(label2);
                label2.SetForegroundKey(BrushKeys.DataRise);
                // Each i from 2 to 19 labels one 1% step. i = 20 is the open-ended top bucket and
                // i = 1 the open-ended bottom bucket.
                if (i == 20)
                {
                    label2.Content = "> +9%";
                }
                else if (i == 19)
                {
                    label2.Content = "+8%~+9%";
                }
                else if (i == 18)
                {
                    label2.Content = "+7%~+8%";
                }
                else if (i == 17)
                {
                    label2.Content = "+6%~+7%";
                }
                else if (i == 16)
                {
                    label2.Content = "+5%~+6%";
                }
                else if (i == 15)
                {
                    label2.Content = "+4%~+5%";
                }
                else if (i == 14)
                {
                    label2.Content = "+3%~+4%";
                }
                else if (i == 13)
                {
                    label2.Content = "+2%~+3%";
                }
                else if (i == 12)
                {
                    label2.Content = "+1%~+2%";
                }
                else if (i == 11)
                {
                    label2.Content = "+0%~+1%";
                }
                else if (i == 10)
                {
                    // From i = 10 downward the label switches to the fall colour. The first such
                    // row is -1%~+0%.
                    label2.Content = "-1%~+0%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else if (i == 9)
                {
                    label2.Content = "-2%~-1%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else if (i == 8)
                {
                    label2.Content = "-3%~-2%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else if (i == 7)
                {
                    label2.Content = "-4%~-3%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else if (i == 6)
                {
                    label2.Content = "-5%~-4%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else if (i == 5)
                {
                    label2.Content = "-6%~-5%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else if (i == 4)
                {
                    label2.Content = "-7%~-6%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else if (i == 3)
                {
                    label2.Content = "-8%~-7%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else if (i == 2)
                {
                    label2.Content = "-9%~-8%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else if (i == 1)
                {
                    label2.Content = "< -9%";
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                else
                {
                    // i = 0 gets no text, only the fall colour, so the bottom row shows an empty
                    // label.
                    label2.SetForegroundKey(BrushKeys.DataFall);
                }
                // Each row holds a 70-wide label, a bordered bar area with two rectangles tagged
                // 主买 and 主卖, a zero-width spacer border, and a 60-wide right-aligned amount text.
                // Both rectangles start with width 0, so a row shows no bar until those widths
                // change.
                var border = new Border
                {
                    Height = 15.0,
                    BorderThickness = new Thickness(1.0),
                    BorderBrush = Brushes.LightYellow
                };
                var border2 = border;
                var dockPanel29 = new DockPanel();
                border2.Child = dockPanel29;
                var rectangle = new Rectangle
                {
                    Width = 0.0,
                    Height = 15.0,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Tag = "主买"
                };
                var rectangle2 = rectangle;
                rectangle = new Rectangle
                {
                    Width = 0.0,
                    Height = 15.0,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Tag = "主卖"
                };
                var rectangle3 = rectangle;
                rec_rise.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
                rec_fall.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
                dockPanel29.Children.Add(rectangle2);
                dockPanel29.Children.Add(rectangle3);
                dockPanel28.Children.Add(border2);
                dockPanel28.Children.Add(new Border
                {
                    Width = 0.0,
                    Height = 15.0,
                    BorderThickness = ThickNessHelper.zero,
                    HorizontalAlignment = HorizontalAlignment.Left
                });
                stackPanel1.Children.Add(dockPanel28);
                var textBlock17 = new TextBlock
                {
                    Text = "",
                    Width = 60.0,
                    FontSize = Theme.Fonts.Smaller,
                    TextAlignment = TextAlignment.Right,
                    Margin = new Thickness(0.0, 0.0, 1.0, 0.0)
                };
                dockPanel28.Children.Add(textBlock17);
                dockPanel28.LastChildFill = false;
                DockPanel.SetDock(textBlock17, Dock.Right);
                dockPanel28.Width = 200.0;
                // list_labei receives the rows in display order, which gives the index mapping
                // described above the loop.
                list_labei.Add(dockPanel28);
            }
            // lb is the status label in the bottom bar. 重置, 计算 and the range-box handlers all
            // clear its content.
            lb = new Label();
            panel_bottom_button.Children.Add(lb);
            dockPanel7.Children.Add(grid1);
            lb.VerticalAlignment = VerticalAlignment.Center;
            // Only a non-null selection updates str_date. Clearing the picker leaves the previous
            // yyyyMMdd value in place.
            picker.SelectedDateChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                if (picker.SelectedDate.HasValue)
                {
                    str_date = picker.SelectedDate.Value.ToString("yyyyMMdd");
                }
            };
            btn_clear = new WeldalioSecondaryButton
            {
                Content = "重置"
            };
            // 重置 clears the rows, sets the date back to today and the bounds back to 30 and 99999,
            // and turns the time filter off. Setting tb1 and tb2 also runs their TextChanged
            // handlers whenever the text actually changes.
            btn_clear.Click += delegate (object sender, RoutedEventArgs e)
            {
                list_data.Clear();
                lb.Content = "";
                picker.SelectedDate = DateTime.Today;
                tb1.Text = "30";
                tb2.Text = "99999";
                _is_filter_time = false;
                slider.is_filter = false;
                btn_reset_push.IsEnabled = false;
                // The slider limits and values are set back to the full session, 09:30–15:00 on
                // today's date, before slider.reset() runs.
                slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
                slider.left_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
                slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
                slider.right_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
                slider.reset();
                _is_watch_scroll_change = false;
                // btn_cal_click then runs a calculation with the restored defaults.
                btn_cal_click();
				WeldalioBratenor.Current.SendActionInPage(24942u, BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Click, new string[]
				{
					"重置",
					"L2-超级资金"
				});
			};
            btn_cal = new WeldalioPrimaryButton
            {
                Content = "计算",
                Width = 80.0,
                Margin = new Thickness(0.0, 0.0, 10.0, 0.0)
            };
            // Both buttons are docked Right in the order they are added, so btn_clear sits at the
            // far right with btn_cal just to its left. The link text and lb keep the default Left
            // dock.
            panel_bottom_button.Children.Add(btn_clear);
            panel_bottom_button.Children.Add(btn_cal);
            DockPanel.SetDock(btn_clear, Dock.Right);
            DockPanel.SetDock(btn_cal, Dock.Right);
            panel_bottom_button.LastChildFill = false;
            btn_cal.VerticalAlignment = VerticalAlignment.Center;
            btn_clear.VerticalAlignment = VerticalAlignment.Center;
            InitIputMainTextBox();
            dockPanel6.Children.Add(main_textbox);
            DockPanel.SetDock(main_textbox, Dock.Left);
            main_textbox.Width = 120.0;
            main_textbox.Height = 28.0;
            main_textbox.Margin = new Thickness(0.0, 0.0, 10.0, 0.0);
            picker.Width = 140.0;
            picker.Height = 28.0;
            label_date.Width = 140.0;
            label_date.Height = 28.0;
            // The editable date picker is shown when the current user name is in
            // RuntimeMonitor.ListUsers. It is also shown when the application base directory
            // contains a file named by the Base64 of that name's Encoding.Default bytes. Otherwise
            // only a read-only date label is shown.
            string curUserName = GetCurUserName();
            if (RuntimeMonitor.ListUsers.Contains(curUserName))
            {
                dockPanel6.Children.Add(picker);
            }
            else
            {
                byte[] bytes = Encoding.Default.GetBytes(curUserName);
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + Convert.ToBase64String(bytes)))
                {
                    dockPanel6.Children.Add(picker);
                }
                else
                {
                    dockPanel6.Children.Add(label_date);
                }
            }
            // The SelectedDateChanged handler is already attached, so this assignment also fills
            // str_date. The picker gets the value even when only label_date is displayed.
            picker.SelectedDate = DateTime.Today;
            TextBlock textBlock18 = label_date;
            today = DateTime.Today;
            textBlock18.Text = today.ToString("yyyy年MM月dd日");
            label_date.Margin = new Thickness(0.0, 8.0, 0.0, 0.0);
            picker.Margin = new Thickness(0.0, 0.0, 16.0, 0.0);
            // Checking the toggle calls filter_state.OnTimeFilterChecked and unchecking it calls
            // OnTimeFilterUnchecked. The slider strip is collapsed at start.
            var toggleButton = new System.Windows.Controls.Primitives.ToggleButton
            {
                Content = " 时间筛选 ",
                Margin = new Thickness(3.0, 0.0, 4.0, 0.0)
            };
            dockPanel6.Children.Add(toggleButton);
            DockPanel.SetDock(toggleButton, Dock.Right);
            toggleButton.Checked += filter_state.OnTimeFilterChecked;
            toggleButton.Unchecked += filter_state.OnTimeFilterUnchecked;
            // IsChecked already defaults to false, so this assignment raises no Unchecked event.
            // That is why panel_slider is collapsed explicitly on the next line.
            toggleButton.IsChecked = new bool?(false);
            filter_state.panel_slider.Visibility = Visibility.Collapsed;
            // With LastChildFill off, the Right-docked controls stack inward from the right edge
            // in the order they are added (toggle, 万元, tb2, 万元至, tb1). Read left to right, the row
            // therefore shows the security box, the date, then tb1 万元至 tb2 万元 时间筛选.
            dockPanel6.LastChildFill = false;
            // The text "30" is set in the initializer, before the TextChanged handler is attached,
            // so the initial value does not trigger the clearing logic.
            var numberOnlyTextBox = new NumberOnlyTextBox(99999, 0)
            {
                Text = "30"
            };
            numberOnlyTextBox.Width = 61.0;
            numberOnlyTextBox.Height = 28.0;
            numberOnlyTextBox.VerticalContentAlignment = VerticalAlignment.Center;
            numberOnlyTextBox.HorizontalContentAlignment = HorizontalAlignment.Center;
            numberOnlyTextBox.Margin = ThickNessHelper.zero;
            tb1 = numberOnlyTextBox;
            // Any edit of the lower bound discards the shown results, puts the empty tb_state in
            // place of the totals panel and calls reset_state. Nothing is recalculated until 计算 is
            // used.
            tb1.TextChanged += delegate (object s1, TextChangedEventArgs e1)
            {
                list_data.Clear();
                tb_buy.Text = "";
                tb_sell.Text = "";
                tb_jmr.Text = "";
                br_total.Child = tb_state;
                tb_state.Text = "";
                tb_0_10.Text = "";
                tb_10_30.Text = "";
                tb_30_100.Text = "";
                tb_100.Text = "";
                lb.Content = "";
				reset_state();
            };
            numberOnlyTextBox = new NumberOnlyTextBox(99999, 0)
            {
                Text = "99999"
            };
            numberOnlyTextBox.Width = 61.0;
            numberOnlyTextBox.Height = 28.0;
            numberOnlyTextBox.VerticalContentAlignment = VerticalAlignment.Center;
            numberOnlyTextBox.HorizontalContentAlignment = HorizontalAlignment.Center;
            numberOnlyTextBox.Margin = ThickNessHelper.zero;
            tb2 = numberOnlyTextBox;
            // Editing the upper bound clears the widget in exactly the same way as editing the
            // lower bound.
            tb2.TextChanged += delegate (object s1, TextChangedEventArgs e1)
            {
                list_data.Clear();
                tb_buy.Text = "";
                tb_sell.Text = "";
                tb_jmr.Text = "";
                br_total.Child = tb_state;
                tb_state.Text = "";
                tb_0_10.Text = "";
                tb_10_30.Text = "";
                tb_30_100.Text = "";
                tb_100.Text = "";
                lb.Content = "";
				reset_state();
			};
            var label3 = new Label
            {
                Height = 26.0,
                Width = 53.0,
                Content = "万元"
            };
            var label4 = label3;
            DockPanel.SetDock(label4, Dock.Right);
            dockPanel6.Children.Add(label4);
            label4.VerticalAlignment = VerticalAlignment.Center;
            label4.VerticalContentAlignment = VerticalAlignment.Center;
            label4.HorizontalContentAlignment = HorizontalAlignment.Center;
            dockPanel6.Children.Add(tb2);
            DockPanel.SetDock(tb2, Dock.Right);
            label3 = new Label
            {
                Height = 26.0,
                Width = 53.0,
                Content = "万元至"
            };
            label4 = label3;
            DockPanel.SetDock(label4, Dock.Right);
            dockPanel6.Children.Add(label4);
            label4.VerticalAlignment = VerticalAlignment.Center;
            label4.VerticalContentAlignment = VerticalAlignment.Center;
            label4.HorizontalContentAlignment = HorizontalAlignment.Center;
            dockPanel6.Children.Add(tb1);
            DockPanel.SetDock(tb1, Dock.Right);
            // is_first_loaded is set before OnLoaded is attached, so the first Loaded event sees
            // it as true.
            filter_state.is_first_loaded = true;
            base.Loaded += filter_state.OnLoaded;
            base.Unloaded += async delegate (object sender, RoutedEventArgs e)
            {
                base.Dispatcher.Invoke(delegate
                {
                });
            };
            base.PreviewKeyDown += delegate (object sender, KeyEventArgs e)
            {
                // Enter, including Enter passed through an IME, runs btn_cal_click. Enter whose
                // original source is main_textbox is excluded, so typing in the security box does
                // not start a calculation.
                if (e.Key == Key.Return || e.ImeProcessedKey == Key.Return)
                {
                    if (e.OriginalSource == main_textbox)
                        return;
                    btn_cal_click();
                }
            };
            // This handler is async. Everything after each await runs after the requested data
            // arrives, so the widget can already be hidden again by that time.
            base.IsVisibleChanged += async delegate (object s1, DependencyPropertyChangedEventArgs e1)
            {
                // is_delay_request is cleared on both show and hide. The first 计算 after a
                // visibility change therefore always takes the full request path instead of the
                // repeat-click shortcut.
                is_delay_request = false;
                if ((bool)e1.NewValue)
                {
                    change_menu_title_name();
                    // Stopping and then starting the ad timer restarts its ten-minute countdown
                    // from the moment the widget appears.
                    m_timer_queset_ad.Stop();
                    m_timer_queset_ad.Start();
                    // The USHI 1A0001 security serves only as the key for the session and
                    // trade-date lookups that follow.
                    Security sec = new Security("USHI", "1A0001");
                    // An empty session means nothing has been cached for that key. In that case
                    // the day's time info is requested and saved before the trade date is read.
                    if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sec)))
                    {
                        string timeInfo = (await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sec, "")).AsString();
                        time_zone_market_info_service.instance.SaveData(sec, timeInfo);
                        string todayTradeDate = time_zone_market_info_service.instance.GetTradeDate(sec);
                        try
                        {
                            // If the trade date cannot be parsed in yyyyMMdd form, this branch
                            // reports the error and returns, skipping the name request. The cached
                            // branch below reports the error but carries on.
                            DateTime value = DateTime.ParseExact(todayTradeDate, "yyyyMMdd", CultureInfo.CurrentCulture);
                            picker.SelectedDate = value;
                        }
                        catch (Exception ex)
                        {
                            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                            {
                                WidgetName = "NewBigTradeAnlysis",
                                Business = "IsVisibleChanged"
                            }, ex);
                            return;
                        }
                        // The only field requested is security_name (list_fields), for the current
                        // _security. The reply goes to InitAddDialogData.
                        RealtimeReplyDataWithCache replyDataWithCache = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>
                        {
                            _security
                        }, list_fields, ""));
                        InitAddDialogData(replyDataWithCache, _security);
                        if (break_stocks != null)
                        {
                            break_stocks.RequestDataAsync();
                        }
                    }
                    else
                    {
                        string tradeDate = time_zone_market_info_service.instance.GetTradeDate(sec);
                        try
                        {
                            DateTime value = DateTime.ParseExact(tradeDate, "yyyyMMdd", CultureInfo.CurrentCulture);
                            picker.SelectedDate = value;
                        }
                        catch (Exception e)
                        {
                            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                            {
                                WidgetName = "NewBigTradeAnlysis",
                                Business = "IsVisibleChanged"
                            }, e);
                        }
                        RealtimeReplyDataWithCache replyDataWithCache2 = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>
                        {
                            _security
                        }, list_fields, ""));
                        InitAddDialogData(replyDataWithCache2, _security);
                        if (break_stocks != null)
                        {
                            break_stocks.RequestDataAsync();
                        }
                    }
                }
                else
                {
                    // When the widget is hidden, the cache is cleared, the ad timer stops and any
                    // break_stocks requests are stopped.
                    ClearCache();
                    m_timer_queset_ad.Stop();
                    if (break_stocks != null)
                    {
                        break_stocks.StopRequest();
                    }
                }
            };
            // The intervals are 10 s for the repeat-click window, 300 ms for the scheduled
            // request_next, 10 s for the timeout, and 600000 ms (ten minutes) for request_ad.
            m_timer.Interval = 10000.0;
            m_timer_fresh.Interval = 300.0;
            m_timer_time_out.Interval = 10000.0;
            m_timer_queset_ad.Interval = 600000.0;
            // This handler never stops its timer. With the timer's default AutoReset it fires
            // every ten minutes from construction on, and it calls request_ad on the timer's
            // thread without going through the Dispatcher.
            m_timer_queset_ad.Elapsed += delegate (object sender, ElapsedEventArgs e)
            {
                request_ad();
            };
            m_timer_queset_ad.Start();
            // The handler stops its own timer, so it fires once per start. Ten seconds after the
            // last full request it clears is_delay_request, and the next 计算 then takes the full
            // request path again.
            m_timer.Elapsed += delegate (object sender, ElapsedEventArgs e)
            {
                is_delay_request = false;
                m_timer.Stop();
            };
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so request_next("") is
            // marshalled to the UI thread with Dispatcher.Invoke. The timer then stops itself,
            // which makes each start fire once.
            m_timer_fresh.Elapsed += delegate (object sender, ElapsedEventArgs e)
            {
                base.Dispatcher.Invoke(delegate
                {
                    request_next("");
                });
                m_timer_fresh.Stop();
            };
            // Ten seconds after a full request starts, request_next is called with the text 请求超时
            // on the UI thread. The timer then stops itself.
            m_timer_time_out.Elapsed += delegate (object sender, ElapsedEventArgs e)
            {
                base.Dispatcher.Invoke(delegate
                {
                    request_next("请求超时");
                });
                m_timer_time_out.Stop();
            };
            // The click records the action with the lower bound text, then decides between a
            // repeat-click shortcut and a full request.
            btn_cal.Click += delegate (object se1, RoutedEventArgs e1)
            {
				WeldalioBratenor.Current.SendActionInPage(24902u, BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Click, new string[]
				{
					"计算金额" + tb1.Text,
					"L2-超级资金"
				});
                _is_to_end_when_push = true;
                _is_watch_scroll_change = false;
                // Sort marks (↑ and ↓) are stripped from every text header, leaving headers whose
                // content is a Button untouched, so no column shows a sort direction after a
                // recalculation.
                foreach (DataGridColumn dataGridColumn in data_grid.Columns)
                {
                    if (dataGridColumn.Header is DataGridColumnHeader)
                    {
                        object content = (dataGridColumn.Header as DataGridColumnHeader).Content;
                        if (!(content is Button))
                        {
                            string text = content.ToString();
                            text = text.Replace("↑", "");
                            text = text.Replace("↓", "");
                            (dataGridColumn.Header as DataGridColumnHeader).Content = text;
                        }
                    }
                }
                // Only the slider limits are reset to 09:30 and 15:00 here. Its current left and
                // right values are left unchanged.
                slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
                slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
                reset_state();
                // Within 10 s of the last full request, identical security, date and limits only
                // clear the display and restart the 300 ms timer, which then calls
                // request_next(""). For example, two clicks 3 s apart with the same inputs send
                // one request. Changing tb1 from 30 to 50 makes the limits differ and falls
                // through to a full request.
                if (is_delay_request)
                {
                    try
                    {
                        // Out-of-range values are replaced: a lower bound of 120000 becomes 0 and
                        // an upper bound of 120000 becomes 30. If a conversion throws (empty text,
                        // for example), the error is reported and any limit not yet assigned keeps
                        // its earlier value.
                        limit_start = Convert.ToDouble(tb1.Text);
                        if (limit_start < 0.0 || limit_start > 99999.0)
                        {
                            limit_start = 0.0;
                        }
                        limit_end = Convert.ToDouble(tb2.Text);
                        if (limit_end < 0.0 || limit_end > 99999.0)
                        {
                            limit_end = 30.0;
                        }
                    }
                    catch (Exception e2)
                    {
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                        {
                            WidgetName = "NewBigTradeAnlysis",
                            Business = "NewBigTradeAnlysis"
                        }, e2);
                    }
                    if (last_security == security)
                    {
                        if (last_datetime == picker.SelectedDate.Value && limit_start == last_limit_start && limit_end == last_limit_end)
                        {
                            list_data.Clear();
                            tb_buy.Text = "";
                            tb_sell.Text = "";
                            tb_jmr.Text = "";
                            tb_0_10.Text = "";
                            tb_10_30.Text = "";
                            tb_30_100.Text = "";
                            tb_100.Text = "";
                            lb.Content = "";
                            m_timer_fresh.Stop();
                            m_timer_fresh.Start();
                            return;
                        }
                    }
                }
                // From here on this is the full request path, taken on a first click, after the 10
                // s window ends, or when any parameter differs.
                newest_datetime = -1L;
                is_delay_request = true;
                // The security and date are saved now, and the limits after they are parsed below,
                // so the next click can compare against all of them.
                last_security = security;
                last_datetime = picker.SelectedDate.Value;
                // Restarting m_timer opens a fresh 10 s window during which a repeat click with
                // the same inputs takes the shortcut above.
                m_timer.Stop();
                m_timer.Start();
                m_timer_time_out.Start();
                _uplimit_price = -1.0;
                _lowerlimit_price = -1.0;
                // The clear runs inside a lock on lock_obj, so it is serialized with any other
                // code that holds the same lock.
                object obj = lock_obj;
                lock (obj)
                {
                    dic_index_to_price_volume.Clear();
                }
                tb_buy.Text = "";
                tb_sell.Text = "";
                tb_jmr.Text = "";
                tb_0_10.Text = "";
                tb_10_30.Text = "";
                tb_30_100.Text = "";
                tb_100.Text = "";
                lb.Content = "";
                // tb_state replaces the totals panel while the new request is under way.
                tb_state.Text = " ";
                br_total.Child = tb_state;
                // The slider, buttons, range boxes, security box and picker are disabled, so no
                // parameter can be edited while the request started below is under way.
                slider.IsEnabled = false;
                btn_cal.IsEnabled = false;
                btn_clear.IsEnabled = false;
                tb1.IsEnabled = false;
                tb2.IsEnabled = false;
                main_textbox.IsEnabled = false;
                picker.IsEnabled = false;
                try
                {
                    // The limits are parsed again here because the shortcut branch, the only
                    // earlier place that parses them, runs only while is_delay_request is set.
                    limit_start = Convert.ToDouble(tb1.Text);
                    if (limit_start < 0.0 || limit_start > 99999.0)
                    {
                        limit_start = 0.0;
                    }
                    limit_end = Convert.ToDouble(tb2.Text);
                    if (limit_end < 0.0 || limit_end > 99999.0)
                    {
                        limit_end = 30.0;
                    }
                }
                catch (Exception e2)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                    {
                        WidgetName = "NewBigTradeAnlysis",
                        Business = "NewBigTradeAnlysis"
                    }, e2);
                }
                // The stored limits are the values after range correction. A later click therefore
                // compares against, for example, 0 rather than an out-of-range 120000.
                last_limit_start = limit_start;
                last_limit_end = limit_end;
                // StartDoRequest runs last, after every parameter and stored value has been set.
                StartDoRequest();
            };
        }


    }
}

/*
 * Handles the range-statistic feature on the drawing canvases that sit over the candle and trend
 * charts, along with the draw-line tool window, the 500-level window and some tab visibility rules
 * per market. add_drawing_canvas_mouse_handler wires a chart's mouse events to its DrawingCanvas.
 * When the pointer tool drags a wide enough rectangle, the rectangle is stored in selected_rect
 * and the cached menu from get_selected_menu opens. That menu's statistic item calls
 * handle_statistic, which goes down the candle path or the trend path depending on which chart
 * group is visible. Both paths fill the canvas's result window with a lazily created
 * RangeStatisticWidget, fetch data through IStatisticConfigurable (which may adjust selected_rect
 * by ref) and draw the shape. Later resizes or moves of the shape fire statistic_handler, which
 * repeats the same path; the shared state is selected_rect, selected_menu and the start and end
 * times kept on the drawline_instance singleton.
 */
using Weldalio.Core;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using FuturesDetailFilter = Weldalio.Common.FuturesDetailFilter;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// K线区包含了主图，分析图
    /// </summary>
    public partial class ChartGridWidget : Widget, ISecuritySettable, IQuotationEvent, IQuotationChartSet, ISecuritiesSettable, IWeekEventLanguage, INewThemeColorChangedInterface, i_jeton_control_setable, IChangeCodeNotify,IGetFocusedSecurity
    {
        /// <summary>
        /// Builds the window only when none exists; while one is open, a further call just restores
        /// it to Normal. Either way the embedded widget gets the current Security at the end, so
        /// its data follows this widget's security.
        /// </summary>
        private void Init500Window()
        {
            if (FiveHundredWindow == null)
            {
                FiveHundredWindow = new WeldalioWindow(true, false);
                FiveHundredWindow.EnableEscapeQuit();
                FiveHundredWindow.Focus();
                // The widget is created once and kept in FiveHundred_Widget after the window
                // closes, so a reopened window reuses it; both casts assume the created widget
                // implements those interfaces.
                if (FiveHundred_Widget == null)
                {
                    FiveHundred_Widget = ModuleHost.CreateWidget(WidgetKeys.FiveHundredPrice);
                    (FiveHundred_Widget as I500OderFenbu).IsI500OderFenbu = true;
                    (FiveHundred_Widget as ISecuritySettable).Security = Security;
                }
                FiveHundredWindow.Content = FiveHundred_Widget;
                FiveHundredWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Owner is the window that contains this control, which is what CenterOwner
                // centers the new window on.
                FiveHundredWindow.Owner = Window.GetWindow(this);
                FiveHundredWindow.ShowInTaskbar = true;
                FiveHundredWindow.Title = "500档委托分布图";
                FiveHundredWindow.Width = 500;
                FiveHundredWindow.Height = 300;

                FiveHundredWindow.Loaded += (sender2, e2) =>
                {
                    FiveHundredWindow.BorderThickness = new Thickness(1);
                };
                // Detaching the content on Closing frees the kept widget so it can become the
                // Content of the next window; a WPF element can have only one logical parent.
                FiveHundredWindow.Closing += (sender, e) =>
                {
                    FiveHundredWindow.Content = null;
                };
                // Clearing the field after Closed is what makes the next call build a new window
                // instead of restoring a closed one.
                FiveHundredWindow.Closed += (sender3, e3) =>
                {
                    FiveHundredWindow = null;
                };
                FiveHundredWindow.Show();
            }
            else
            {
                FiveHundredWindow.WindowState = WindowState.Normal;
            }
            // Also runs on the restore path, so an already open window switches to the current
            // security.
            if (FiveHundred_Widget != null)
            {
                (FiveHundred_Widget as ISecuritySettable).Security = Security;
            }
        }

        /// <summary>
        /// Adds an event bar and a NineControl to the stack_grid of the first candle group's main
        /// chart, giving both that chart's canvas as their parent.
        /// </summary>
        private void init_candle_index()
        {
            Chart main_candle_chart = (candle_list[0] as IChartGroupConfigurable).get_main_chart as Chart;
            candle_event event_bar = new candle_event();
            event_bar.parent_canvas = main_candle_chart.canvas;
            NineControl nineCotrol = new NineControl() { ParentCanvas = main_candle_chart.canvas };
            // Keeps the event bar's bottom edge on the plot area's bottom edge: top margin = plot
            // bottom Y − bar height, e.g. 400 − 20 = 380, recomputed on every canvas resize.
            main_candle_chart.canvas.SizeChanged += (sender, e) =>
            {
                event_bar.Margin = new Thickness(0, main_candle_chart.canvas.plot_area.BottomLeft.Y - event_bar.Height, 0, 0);
            };
            main_candle_chart.stack_grid.Children.Add(event_bar);
            main_candle_chart.stack_grid.Children.Add(nineCotrol);
            event_bar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Created on first access and then reused; the trend path places this single instance in
        /// the trend drawing canvas's result window.
        /// </summary>
        public RangeStatisticWidget trend_statistic
        {
            get
            {
                if (_trend_statistic == null)
                {
                    _trend_statistic = new RangeStatisticWidget();
                }
                return _trend_statistic;
            }
        }
        /// <summary>
        /// Created on first access and then reused as the content of the candle drawing canvas's
        /// result window, both for new selections and for restored ranges.
        /// </summary>
        public RangeStatisticWidget candle_statistic
        {
            get
            {
                if (_candle_statistic == null)
                {
                    _candle_statistic = new RangeStatisticWidget();
                }
                return _candle_statistic;
            }
        }

        /// <summary>
        /// Does nothing unless both the draw-line widget and the trend drawing canvas exist.
        /// Otherwise it clears stay_statistic on the drawing canvas of whichever chart group is
        /// visible, and for the candle group it also makes candle_statistic visible.
        /// </summary>
        private void reset_canvas_state()
        {
            if (DrawLineTools_instance.instance.draw_line_Widget == null || drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas() == null)
                return;

            if (trend_list[0].IsVisible)
            {
                drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas().stay_statistic = false;
            }
            if (candle_list[0].IsVisible)
            {
                candle_statistic.Visibility = Visibility.Visible;
                drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().stay_statistic = false;
            }
        }
        /**
         * 画线工具按钮处理
         * */
        private void draw_line_click()
        {
            // The tool window is not toggled at all while a tick chart is shown.
            if (tick_list.Count > 0 && tick_list[0].IsVisible == true)
                return;
            if (DrawLineTools_instance.instance.m_draw_line_tools_window == null)
                return;
            if (DrawLineTools_instance.instance.m_draw_line_tools_window.IsVisible)
            {
                DrawLineTools_instance.instance.m_draw_line_tools_window.Hide();
            }
            else
            {
                // The position is computed only the first time the window is shown; later shows
                // keep whatever Left and Top it already has.
                if (!DrawLineTools_instance.instance.is_has_set_drawline_window)
                {
                    // The anchor is the top-left of the visible chart grid in main-window
                    // coordinates, trend first, then candle; if neither is visible the anchor
                    // stays at (0,0).
                    Point trend_point = new Point(0, 0);
                    if (trend_list[0].IsVisible)
                    {
                        trend_point = (trend_list[0] as ChartGroupWidget).chart_grid.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                    }
                    else if (candle_list[0].IsVisible)
                    {
                        trend_point = (candle_list[0] as ChartGroupWidget).chart_grid.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                    }
                    // A negative main-window Left or Top is clamped to 0 and the chart offset is
                    // then added, plus 24 on Top. For example, Left −10 with chart X 50 gives 0 +
                    // 50 = 50, and Top 100 with chart Y 30 gives 154.
                    DrawLineTools_instance.instance.m_draw_line_tools_window.Left = Application.Current.MainWindow.Left >= 0 ? Application.Current.MainWindow.Left : 0;
                    DrawLineTools_instance.instance.m_draw_line_tools_window.Left += trend_point.X;
                    DrawLineTools_instance.instance.m_draw_line_tools_window.Top = Application.Current.MainWindow.Top >= 0 ? Application.Current.MainWindow.Top : 0;
                    DrawLineTools_instance.instance.m_draw_line_tools_window.Top += trend_point.Y + 24;
                    DrawLineTools_instance.instance.is_has_set_drawline_window = true;
                }
                // The owner is set again before each Show, and focus goes back to the main window
                // once the tool window is up.
                DrawLineTools_instance.instance.m_draw_line_tools_window.Owner = Application.Current.MainWindow;
                DrawLineTools_instance.instance.m_draw_line_tools_window.Show();
                DrawLineTools_instance.instance.is_draw_line_window_show_by_user = true;
                Application.Current.MainWindow.Focus();
            }
        }
        /// <summary>
        /// Routes the mouse events of main_chart to main_canvas, which must be a DrawingCanvas
        /// because every handler casts it. Most handlers act only while the canvas is visible. The
        /// pointer-drag mouse-up and the statistic_handler subscription are the entry points into
        /// the range statistic.
        /// </summary>
        public void add_drawing_canvas_mouse_handler(Chart main_chart, Canvas main_canvas)
        {
            // Every press first clears any series highlight by plotting Rect.Empty, before the
            // non-preview handlers run.
            main_chart.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                (main_canvas as DrawingCanvas).plot_series(Rect.Empty);
            };

            main_chart.PreviewMouseDoubleClick += (object sender, MouseButtonEventArgs e) =>
            {
                if (main_canvas.IsVisible)
                {
                    (main_canvas as DrawingCanvas).DrawingCanvas_text_double_click(e);
                }
            };

            // When the canvas reports the press as handled by returning true, the flag is set on
            // the first candle group, whichever chart this handler is attached to.
            main_chart.MouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (main_canvas.IsVisible)
                {
                    bool result = (main_canvas as DrawingCanvas).DrawingCanvas_MouseDown(sender, e);
                    if (result == true)
                    {
                        (candle_list[0] as IChartGroupConfigurable).is_candle_db_click = true;
                    }
                }
            };

            // This one checks the chart's visibility rather than the canvas's.
            main_chart.MouseRightButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (main_chart.IsVisible)
                {
                    (main_canvas as DrawingCanvas).DrawingCanvas_MouseRightButtonDown(sender, e);
                }
            };

            // When the chart is hidden, its statistic shape and the shared draw-line state are
            // cleared, and the candle canvas's result window is hidden if it is showing.
            main_chart.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if ((bool)e.NewValue == false)
                {
                    (main_canvas as DrawingCanvas).remove_statistic();
                    drawline_instance.get_instance().ClearState();
                    DrawingCanvas candle_drawing_canvas = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
                    if (candle_drawing_canvas != null && candle_drawing_canvas.IsVisible && candle_drawing_canvas.result_statistic_window != null && candle_drawing_canvas.result_statistic_window.IsVisible)
                    {
                        candle_drawing_canvas.result_statistic_window.Hide();
                    }
                }
            };

            main_chart.MouseMove += (object sender, MouseEventArgs e) =>
            {
                if (main_canvas.IsVisible)
                {
                    (main_canvas as DrawingCanvas).DrawingCanvas_MouseMove(sender, e);
                }

            };

            // Runs in three steps: finish add-drawline mode (saving lines for the current security
            // and period only if a line was added, then resetting the tool buttons), treat a
            // pointer drag as a range selection, and finally suppress some right-button releases.
            main_chart.PreviewMouseUp += (object sender, MouseButtonEventArgs e) =>
            {
                if (main_canvas.IsVisible)
                {
                    if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
                    {
                        if (drawline_instance.get_instance()._is_add_drawline == true)
                        {
                            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
                        }
                        drawline_instance.get_instance()._Widget.reset_wencai_btn_state();
                        drawline_instance.get_instance()._Widget.reset_tool_btn_state_with_lianxu();
                        drawline_instance.get_instance()._Widget.reset_tool_btn_state();

                    }
                    if ((main_canvas as DrawingCanvas).Tool == ToolType.Pointer)
                    {
                        var rect = (main_canvas as DrawingCanvas).get_pointer_rect();
                        // Only a drag wider than 5 pixels with exactly one tab group counts as a
                        // selection; a width of exactly 5 falls through to the right-button check.
                        if (rect.Width > 5 && tab_list.Count == 1)
                        {
                            //选中区间统计

                            selected_rect = rect;
                            // selected_rect is already replaced before these checks, so a
                            // rectangle the visible group rejects still overwrites the previous
                            // selection.
                            if (candle_list[0].IsVisible && !(candle_list[0] as i_can_selecteable).is_can_selected(rect))
                            {
                                return;
                            }
                            if (trend_list[0].IsVisible && !(trend_list[0] as i_can_selecteable).is_can_selected(rect))
                            {
                                return;
                            }

                            // The selected range is plotted, the canvas finishes its mouse-up and
                            // the menu opens; marking the event handled stops it from routing
                            // further.
                            var selected_menu = get_selected_menu();
                            (main_canvas as DrawingCanvas).plot_series(rect);
                            (main_canvas as DrawingCanvas).DrawingCanvas_MouseUp(sender, e);
                            selected_menu.IsOpen = true;
                            e.Handled = true;
                            return;
                        }
                    }

                    // A right-button release is marked handled only when continuous drawing is on
                    // and the zizhu button is checked.
                    if (e.ChangedButton == MouseButton.Right)
                    {
                        if (DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
                            if ((DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).has_zizhu_btn_checked)
                                e.Handled = true;
                    }
                }

            };

            /**
             * 注册事件，在main_chart中移除统计矩形框
             * */
            (main_canvas as DrawingCanvas).statistic_handler += (type, behaivior) =>
            {
                // Responds only to interval_statistics shapes that were resized or moved while the
                // canvas is visible. Data is fetched again only when the left or right edge
                // changed, so a purely vertical change keeps the current numbers.
                if (!main_canvas.IsVisible)
                    return;
                if (type != ToolType.interval_statistics)
                    return;
                if (behaivior == graphic_behavior.size_changed || behaivior == graphic_behavior.move)
                {
                    var rect = (main_canvas as DrawingCanvas).get_statistic_rect();
                    if (rect.IsEmpty == false && (rect.Left != selected_rect.Left || rect.Right != selected_rect.Right))
                    {
                        selected_rect = rect;
                        // size_changed becomes is_size_changed and move becomes is_move; the two
                        // flags are never both true here.
                        handle_statistic(behaivior == graphic_behavior.size_changed ? true : false, behaivior == graphic_behavior.move ? true : false);
                    }
                }
            };
        }

        /// <summary>
        /// The trend path receives only the size flag, so a move there is handled as
        /// remove-and-redraw instead of the candle path's move_statistic.
        /// </summary>
        private void handle_statistic(bool is_size_changed, bool is_move)
        {
            if (candle_list[0].IsVisible)
            {
                handle_statistic_in_Candle(is_size_changed, is_move);
            }
            else
            {
                handle_statistic_in_Trend(is_size_changed);
            }
        }

        /// <summary>
        /// Picks the drawing canvas that matches the visible chart group, removes its statistic,
        /// clears the shared draw-line state and hides the window holding the clicked close button;
        /// if that canvas is null, nothing happens.
        /// </summary>
        private void HanleStatisticCloseButtonClick(object obj, EventArgs e)
        {
            var drawCanvas = candle_list[0].IsVisible ? drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas() : drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas();
            if (drawCanvas != null)
            {
                WeldalioWindow window = WeldalioWindow.GetParentWindow(obj as DependencyObject);
                drawCanvas.remove_statistic();
                drawline_instance.get_instance().ClearState();
                window?.Hide();
            }
        }

        /// <summary>
        /// The local holds the trend page's drawing canvas. Order: ensure the result window exists,
        /// remove the old shape, clear the highlight, attach content once, then fetch data. A size
        /// change reads start data, anything else reads regular data; both may rewrite
        /// selected_rect by ref, and the rewritten rectangle is what gets drawn.
        /// </summary>
        private void handle_statistic_in_Trend(bool isSizeChange)
        {
            DrawingCanvas candleDrawingCanvas = drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas();
            if (candleDrawingCanvas.result_statistic_window == null)
                candleDrawingCanvas.create_statistic_window();
            candleDrawingCanvas.remove_statistic();
            candleDrawingCanvas.plot_series(Rect.Empty);
            // Null Content means the window was just created, so the content, the close handler
            // and OnTrendStatisticTool are attached only once for each window.
            if (candleDrawingCanvas.result_statistic_window.Content == null)
            {
                candleDrawingCanvas.result_statistic_window.Content = trend_statistic;
                this.trend_statistic.bar.close_button.Click += HanleStatisticCloseButtonClick;
                candleDrawingCanvas.statistic_handler += OnTrendStatisticTool;
            }
            base_statistic_data data;
            if (isSizeChange)
            {
                data = (trend_list[0] as IStatisticConfigurable).get_start_statistic_data(ref this.selected_rect);
            }
            else
            {
                data = (trend_list[0] as IStatisticConfigurable).get_statistic_data(ref this.selected_rect);
            }

            // The old shape is already removed at this point, so null data leaves the chart with
            // no statistic shape.
            if (data == null)
            {
                return;
            }
            trend_statistic.set_data(data);
            candleDrawingCanvas.add_statistic_graphi(this.selected_rect);
            (trend_list[0] as IStatisticConfigurable).add_statistic(this.selected_rect);
            // Releasing capture ends the drag on the canvas once the new shape is in place.
            if (candleDrawingCanvas.IsMouseCaptured)
            {
                candleDrawingCanvas.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Follows the trend path, except that a move keeps the shape through move_statistic
        /// instead of removing it. It also stores the range's start and end times, which
        /// load_statistic_in_Candle later reads to rebuild the range.
        /// </summary>
        private void handle_statistic_in_Candle(bool isSizeChange, bool is_move)
        {
            
            DrawingCanvas candleDrawingCanvas = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
            if (candleDrawingCanvas.result_statistic_window == null)
                candleDrawingCanvas.create_statistic_window();
            candleDrawingCanvas.plot_series(Rect.Empty);
            if (is_move)
                candleDrawingCanvas.move_statistic();
            else
                candleDrawingCanvas.remove_statistic();

            if (candleDrawingCanvas.result_statistic_window.Content == null)
            {
                candleDrawingCanvas.result_statistic_window.Content = candle_statistic;
                this.candle_statistic.bar.close_button.Click += HanleStatisticCloseButtonClick;
                candleDrawingCanvas.statistic_handler += OnCandleStatisticTool;
            }

            base_statistic_data data;
            if (isSizeChange)
            {
                data = (candle_list[0] as IStatisticConfigurable).get_start_statistic_data(ref this.selected_rect);
            }
            else
            {
                data = (candle_list[0] as IStatisticConfigurable).get_statistic_data(ref this.selected_rect);
            }

            if (data == null)
            {
                return;
            }

            candle_statistic.set_data(data);
            drawline_instance.get_instance().start_time = data.start_timer;
            drawline_instance.get_instance().end_time = data.end_timer;
            candleDrawingCanvas.add_statistic_graphi(this.selected_rect);
            (candle_list[0] as IStatisticConfigurable).add_statistic(this.selected_rect);
            if (candleDrawingCanvas.IsMouseCaptured)
            {
                candleDrawingCanvas.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Rebuilds a candle statistic from the start_time and end_time stored on
        /// drawline_instance: the data is looked up by time, selected_rect is written by ref, and
        /// the times the data returns are stored back. If this method is the first to fill the
        /// window, it subscribes OnStoredCandleStatisticTool instead of OnCandleStatisticTool.
        /// </summary>
        public void load_statistic_in_Candle()
        {
            DrawingCanvas candleDrawingCanvas = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
            if (candleDrawingCanvas.result_statistic_window == null)
                candleDrawingCanvas.create_statistic_window();
            candleDrawingCanvas.plot_series(Rect.Empty);
            candleDrawingCanvas.remove_statistic();
            if (candleDrawingCanvas.result_statistic_window.Content == null)
            {
                candleDrawingCanvas.result_statistic_window.Content = candle_statistic;
                candle_statistic.bar.close_button.Click += HanleStatisticCloseButtonClick;
                candleDrawingCanvas.statistic_handler += OnStoredCandleStatisticTool;
            }

            base_statistic_data data = (candle_list[0] as IStatisticConfigurable).get_start_statistic_data(drawline_instance.get_instance().start_time, drawline_instance.get_instance().end_time, ref this.selected_rect);
            if (data == null)
            {
                return;
            }
            candle_statistic.set_data(data);

            drawline_instance.get_instance().start_time = data.start_timer;
            drawline_instance.get_instance().end_time = data.end_timer;

            candleDrawingCanvas.add_statistic_graphi(this.selected_rect);
            (candle_list[0] as IStatisticConfigurable).add_statistic(this.selected_rect);
            if (candleDrawingCanvas.IsMouseCaptured)
            {
                candleDrawingCanvas.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Builds the menu once and caches it in selected_menu. Its handlers read selected_rect and
        /// candle visibility when they fire, so they always use the latest selection.
        /// </summary>
        private ContextMenu get_selected_menu()
        {
            if (selected_menu == null)
            {
                selected_menu = new ContextMenu();
                var statistic_item = new MenuItem();
                selected_menu.Items.Add(statistic_item);
                statistic_item.Header = "区间统计";
                var selected_Seperate = new Separator();
                selected_menu.Items.Add(selected_Seperate);
                statistic_item.Click += (sender, e) =>
                {
                    // Called with the size flag set, so both paths read start data for the
                    // selected rectangle.
                    handle_statistic(true, false);
                    if (candle_list[0].IsVisible)
                    {
                        drawline_instance.get_instance().IsUserOpenStatisticRectangle = true;
                        // On the candle chart the candle group's module_period is saved together
                        // with Security, and the open-rectangle flag is set.
                        Period period = Periods.trend;
                        if (candle_list[0].IsVisible)
                        {
                            period = (candle_list[0] as IPeriodSettable).module_period;
                        }
                        drawline_instance.get_instance().SaveCurrentSecurityAndPeriod(period, Security);
                    }
                    // Sends action 24930 with the menu label through WeldalioBratenor.
                    WeldalioBratenor.Current.SendActionInPage(24930, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { "区间统计" });
                };

                //区间放大
                var zoomin_item = new MenuItem();
                selected_menu.Items.Add(zoomin_item);
                zoomin_item.Header = "区间放大";
                zoomin_item.Click += (sender, e) =>
                {
                    // Zoom acts only on the candle chart: it clears the highlight, then zooms the
                    // candle group to selected_rect and sends action 24978.
                    if (candle_list[0].IsVisible)
                    {
                        var draw_canvas = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
                        draw_canvas.plot_series(Rect.Empty);
                        (candle_list[0] as i_zoominable).zoom_in(selected_rect);
                        WeldalioBratenor.Current.SendActionInPage(24978, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { "区间放大" });
                    }
                };
                // The enabled state is refreshed from is_can_zoom_in each time the item becomes
                // visible.
                zoomin_item.IsVisibleChanged += (sender, e) =>
                {
                    var item = sender as System.Windows.Controls.MenuItem;
                    if ((bool)e.NewValue)
                    {
                        item.IsEnabled = (candle_list[0] as i_zoominable).is_can_zoom_in();
                    }
                };
                //FuturesDetailFilter
                MenuItem futuresDetailFilter = new MenuItem();
                selected_menu.Items.Add(futuresDetailFilter);
                futuresDetailFilter.Header = "区间明细筛选";
                futuresDetailFilter.Click += FuturesDetailFilter_Click;
                futuresDetailFilter.IsVisibleChanged += FuturesDetailFilter_IsVisibleChanged;
                // On each open the visible chart decides the items: the filter item shows only
                // when the candle chart is hidden, and zoom plus separator show only when it is
                // visible. The filter item can still be collapsed afterwards by
                // FuturesDetailFilter_IsVisibleChanged.
                selected_menu.Opened += (sender, e) =>
                {
                    futuresDetailFilter.Visibility = candle_list[0].IsVisible ? Visibility.Collapsed : Visibility.Visible; //K线面板不显示该按钮
                    zoomin_item.Visibility = candle_list[0].IsVisible ? Visibility.Visible : Visibility.Collapsed;//当K线面板可见时显示
                    selected_Seperate.Visibility = candle_list[0].IsVisible ? Visibility.Visible : Visibility.Collapsed;//当K线面板可见时显示
                };
                // Closing the menu clears the selection highlight on whichever of the two drawing
                // canvases is visible.
                selected_menu.Closed += (sender, e) =>
                {
                    DrawingCanvas drawing_canvas = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
                    if (drawing_canvas.IsVisible)
                    {
                        drawing_canvas.plot_series(Rect.Empty);
                    }
                    DrawingCanvas trend_drawing_canvas = drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas();
                    if (trend_drawing_canvas.IsVisible)
                    {
                        trend_drawing_canvas.plot_series(Rect.Empty);
                    }
                };
            }
            return selected_menu;
        }

        /// <summary>
        /// Acts only when the item becomes visible. It stays shown only if the
        /// BigTransactionAnalysis config is on, the market is China futures or options, and the
        /// trend group is not multi-trend; otherwise it is collapsed.
        /// </summary>
        private void FuturesDetailFilter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MenuItem item = sender as System.Windows.Controls.MenuItem;
            if ((bool)e.NewValue)
            {
                if (Helpers.GetSpecialConfig(Functions.BigTransactionAnalysis, false))
                {
                    if (_security.Market.IsChinaFutures() || _security.Market.IsOption())
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    if ((trend_list[0] as IChartGroupConfigurable).is_mulity_trend)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Uses the shared singleton window and opens it for the current security with the start
        /// and end times the trend group returns for selected_rect.
        /// </summary>
        private void FuturesDetailFilter_Click(object sender, RoutedEventArgs e)
        {
            _filterBigTransaction = FuturesDetailFilter.SingletonWindow;
            // The trend chart may return no data for selected_rect. In that case no window opens.
            base_statistic_data data = (trend_list[0] as IStatisticConfigurable).get_start_statistic_data(ref this.selected_rect);
            if (data == null)
                return;
            _filterBigTransaction.ShowWindow(_security, data.start_timer, data.end_timer);
        }

        /// <summary>
        /// Maps a period label to a Period. Any label not listed, including a null string, falls
        /// through to day.
        /// </summary>
        private Period get_period_with_expr(string expr)
        {
            switch (expr)
            {
                case "日K":
                    {
                        return Periods.day;
                    }
                case "60分":
                    {
                        return Periods.sixty_min;
                    }
                case "30分":
                    {
                        return Periods.thirty_min;
                    }
                case "15分":
                    {
                        return Periods.fifteen_min;
                    }
                case "5分":
                    {
                        return Periods.five_min;
                    }
                case "1分":
                    {
                        return Periods.one_min;
                    }
                case "周线":
                    {
                        return Periods.week;
                    }
                case "月线":
                    {
                        return Periods.month;
                    }
                case "季线":
                    {
                        return Periods.season;
                    }
                case "年线":
                    {
                        return Periods.year;
                    }
                default:
                    {
                        return Periods.day;
                    }
            }
        }

        public event EventHandler CollapsRightBottomButtonNotify;
        public event DependencyPropertyChangedEventHandler QuotationTrendNotify;
        public event DependencyPropertyChangedEventHandler QuotationCandleNotify;
        public event EventHandler ChartTabBarUpdateNotify;

        /// <summary>
        /// Checks the _security field, not the parameter, for null or bad. The parameter is
        /// assigned only when CandleChartGroup implements both interfaces and is a quotation chart
        /// group.
        /// </summary>
        private void ResetKChartGroupSecrity(Security Msecurity)
        {
            if (!Security.IsNullOrBad(_security))
            {
                if (CandleChartGroup is ISecuritySettable && CandleChartGroup is IChartGroupConfigurable && (CandleChartGroup as IChartGroupConfigurable).is_quotation_chart_group)
                {
                    (CandleChartGroup as ISecuritySettable).Security = Msecurity;
                }
            }
        }

        /// <summary>
        /// For each tab in the first tab group whose content text contains the label, collapses it
        /// for Shanghai B, Shenzhen B and Shanghai CDR and shows it for all other markets.
        /// </summary>
        private void ClearStock_B(Security security)
        {
            // Tabs are matched by substring on Content.ToString(), so any tab whose content text
            // includes the label is affected.
            foreach(WeldalioTag tag in tab_list[0].list_tab_control)
            {
                if (tag.Content != null && tag.Content.ToString().Contains("诊股"))
                {
                    if (security.Market == Markets.ShanghaiStockB || security.Market == Markets.ShenzhenStockB || security.Market == Markets.ShanghaiCDR)
                    {
                        tag.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        tag.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the same tab for Hong Kong markets; it runs after ClearStock_B, which decides the
        /// tab's visibility for every other market.
        /// </summary>
        private void ClearHongKongStock(Security security)
        {
            // This only collapses and never shows a tab, so a tab hidden here stays hidden until
            // ClearStock_B runs again.
            foreach (WeldalioTag tag in tab_list[0].list_tab_control)
            {
                if (tag.Content != null && tag.Content.ToString().Contains("诊股"))
                {
                    if (security.Market.IsOneOfHongkong())
                    {
                        tag.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
    }
}

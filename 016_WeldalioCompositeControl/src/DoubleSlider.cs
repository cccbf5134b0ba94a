/*
 * Lets the user pick a start and an end time of day by dragging two round knobs along a horizontal
 * track on a canvas. A piecewise mapping in get_cur_time turns a pixel offset into a clock time,
 * and get_cur_dx_by_time turns a time back into an offset; both skip the 11:30–13:00 gap. While a
 * knob is held, a popup opens under the control with a chart group, and each move passes the new
 * range to it through MoveToDate. Releasing a knob raises LeftValueChanged or RightValueChanged,
 * so listeners get one call per drag. The track width is set only when the canvas is resized, and
 * the min/max setters do no layout until that has happened.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
namespace Weldalio.CompositeControl
{
    public class DoubleSlider : UserControl
    {

        /// <summary>
        /// Current selection times. The constructor sets them to today at 09:25 and 15:03, and the
        /// drag handlers overwrite them.
        /// </summary>
        public DateTime left_value;
        public DateTime right_value;

        /// <summary>
        /// Backing field for left_value_min. Assigning the field directly skips the layout work the
        /// property setter does.
        /// </summary>
        public DateTime _left_value_min;
        private double left_value_min_dx;
        /// <summary>
        /// Backing field for right_value_max. The resize handler copies it back through the
        /// property setter so the cached offset is recomputed for the new width.
        /// </summary>
        public DateTime _right_value_max;
        /// <summary>
        /// Pixel offset of right_value_max on the current track. Both drag handlers cap knob
        /// positions at this value, so no knob can pass the maximum time.
        /// </summary>
        private double right_value_max_dx;

        Ellipse btn_left;
        Ellipse btn_right;
        /// <summary>
        /// Chooses how a resize lays out the knobs. When true, both knobs are placed from
        /// left_value and right_value. When false, the right knob is pinned to the maximum time.
        /// </summary>
        public bool is_filter;

        Rectangle sp_left;
        /// <summary>
        /// sp is the full grey track, and sp_left is the highlighted span between the knobs.
        /// sp.Width is the length that every time/offset conversion divides.
        /// </summary>
        Rectangle sp;

        TextLabel lb_left;
        TextLabel lb_right;
        public Popup pop;
        Canvas can;
        /// <summary>
        /// Popup holding m_chart. It is open only while a knob is held down.
        /// </summary>
        Popup pop_trend;
        Widget m_chart;
        /// <summary>
        /// Date used to build the DateTime values from minute offsets. get_cur_time(…, out)
        /// refreshes it from the chart's first trend time.
        /// </summary>
        DateTime CurDate;

        public delegate void LeftValueChangedEventHandler();
        public delegate void RightValueChangedEventHandler();

        public event LeftValueChangedEventHandler LeftValueChanged;
        public event RightValueChangedEventHandler RightValueChanged;
        /// <summary>
        /// Moves the left knob and its label to the offset of the given time, once the track has a
        /// width. It then recomputes the highlighted width from left_value and right_value, and
        /// keeps that width at 1 or more. The value is stored even when no layout is done.
        /// </summary>
        public DateTime left_value_min
        {
            get { return _left_value_min; }
            set
            {
                if (sp.Width > 0)
                {
                    left_value_min_dx = get_cur_dx_by_time(value, sp.Width);
                    double dx = left_value_min_dx;
                    Canvas.SetLeft(btn_left, dx);
                    Canvas.SetLeft(lb_left, dx - 10);
                    lb_left.Text = value.ToString("HH:mm");
                    double dx_left = get_cur_dx_by_time(left_value, sp.Width);
                    double dx_right = get_cur_dx_by_time(right_value, sp.Width);
                    sp_left.Width = dx_right - dx_left > 1 ? dx_right - dx_left : 1;
                }
                _left_value_min = value;
            }
        }
        /// <summary>
        /// Like left_value_min, but this setter also caches right_value_max_dx, which caps
        /// dragging. The span width is changed only when the right knob is not left of the left
        /// one.
        /// </summary>
        public DateTime right_value_max
        {
            get { return _right_value_max; }
            set
            {
                if (sp.Width > 0)
                {
                    right_value_max_dx = get_cur_dx_by_time(value, sp.Width);
                    double dx = right_value_max_dx;
                    Canvas.SetLeft(btn_right, dx);
                    Canvas.SetLeft(lb_right, dx - 10);
                    lb_right.Text = value.ToString("HH:mm");
                    double dx_left = get_cur_dx_by_time(left_value, sp.Width);
                    double dx_right = get_cur_dx_by_time(right_value, sp.Width);
                    if (dx_right - dx_left >= 0)
                    {
                        sp_left.Width = dx_right - dx_left;
                    }
                }
                _right_value_max = value;
            }
        }

        /// <summary>
        /// The knobs are 12 wide, so the track and span start at x = 6, the knob's centre. The
        /// track is made 12 narrower than the canvas, so it runs between the centres of the two end
        /// knob positions. init_pop_trend must run after can and pop_trend exist, because it
        /// configures the popup and subscribes to can's resize.
        /// </summary>
        public DoubleSlider(string left_text, string right_text)
        {
            left_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 25, 0);
            right_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 3, 0);
            btn_left = new Ellipse() { Width = 12, Height = 12, StrokeThickness = 0 };
            btn_right = new Ellipse() { Width = 12, Height = 12, StrokeThickness = 0 };
            sp_left = new Rectangle();
            sp = new Rectangle();
            btn_left.SetResourceReference(Shape.FillProperty, BrushKeys.C4);
            btn_right.SetResourceReference(Shape.FillProperty, BrushKeys.C4);
            lb_left = new TextLabel()
            {
                Text = left_text,
                Width = 35,
                FontSize = 11,
                BorderThickness = new Thickness(1),
                Margin = ThickNessHelper.zero,
                Padding = ThickNessHelper.zero
            };
            lb_right = new TextLabel()
            {
                Text = right_text,
                Width = 35,
                FontSize = 11,
                BorderThickness = new Thickness(1),
                Margin = ThickNessHelper.zero,
                Padding = ThickNessHelper.zero
            };
            lb_left.Background = Brushes.Transparent;
            lb_right.Background = Brushes.Transparent;
            pop = new Popup();
            can = new Canvas();
            pop_trend = new Popup();
            CurDate = DateTime.Today;
            DockPanel panel = new DockPanel();
            Content = panel;
            Height = 30;
            panel.Children.Add(can);
            can.Children.Add(sp);
            can.Children.Add(sp_left);
            sp_left.Height = 4;
            sp.Height = 4;
            sp.SetResourceReference(Shape.FillProperty, BrushKeys.F3);
            sp_left.SetResourceReference(Shape.FillProperty, BrushKeys.T1);
            init_pop_trend();
            // Z-order puts the knobs on top, the labels below them, and the highlighted span above
            // the track. The mouse-down handlers reshuffle this so the knob being dragged and its
            // label sit above the other pair.
            Panel.SetZIndex(lb_left, 9);
            Panel.SetZIndex(lb_right, 19);
            Panel.SetZIndex(sp, 1);
            Panel.SetZIndex(sp_left, 2);
            Panel.SetZIndex(btn_left, 199);
            Panel.SetZIndex(btn_right, 199);
            can.Children.Add(btn_left);
            can.Children.Add(btn_right);
            can.Children.Add(lb_left);
            can.Children.Add(lb_right);
            Canvas.SetLeft(lb_left, -8);
            Canvas.SetTop(lb_left, 10);
            Canvas.SetTop(lb_right, 10);
            Canvas.SetLeft(sp, 6);
            Canvas.SetTop(sp, 4);
            Canvas.SetLeft(sp_left, 6);
            Canvas.SetTop(sp_left, 4);
            Canvas.SetLeft(btn_left, 0);
            Canvas.SetLeft(lb_left, 0);

            can.SizeChanged += (sender, e) =>
            {
                // Ignores widths under 12 so the track width can never go negative. The popup
                // resize handler added in init_pop_trend also runs on each resize.
                if (e.NewSize.Width < 12) { return; }
                sp.Width = e.NewSize.Width - 12;
                if (is_filter)
                {
                    double dx_right = get_cur_dx_by_time(right_value, sp.Width);
                    Canvas.SetLeft(btn_right, dx_right);
                    Canvas.SetLeft(lb_right, dx_right - 10);
                    double dx_left = get_cur_dx_by_time(left_value, sp.Width);
                    Canvas.SetLeft(btn_left, dx_left);
                    Canvas.SetLeft(lb_left, dx_left - 10);
                    sp_left.Width = dx_right - dx_left;
                    Canvas.SetLeft(sp_left, dx_left);
                    // Keeps the drag cap in step with the new width, without moving the right knob
                    // to the maximum.
                    right_value_max_dx = get_cur_dx_by_time(_right_value_max, sp.Width);
                }
                else
                {
                    // The knob goes to the far end first, but reassigning right_value_max runs the
                    // setter, which moves the knob to the maximum's offset when the track has a
                    // width. The clamp then keeps it at or below right_value_max_dx. The span is
                    // measured from x = 0 in this branch.
                    Canvas.SetLeft(btn_right, e.NewSize.Width - 6);
                    Canvas.SetLeft(lb_right, e.NewSize.Width - 17);
                    this.right_value_max = this._right_value_max;
                    double dxx = Canvas.GetLeft(btn_right);
                    if (dxx > right_value_max_dx)
                    {
                        dxx = right_value_max_dx;
                    }
                    Canvas.SetLeft(btn_right, dxx);
                    Canvas.SetLeft(lb_right, dxx - 10);
                    sp_left.Width = dxx;
                    lb_right.Text = get_cur_time(dxx, sp.Width);
                }
            };

            // Captures the mouse so moves outside the small knob still reach this knob's handlers.
            // Subtracting 6 turns the pointer position into the knob's left edge. Only left_value
            // and the chart are updated here; the label follows on the first move.
            btn_left.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                btn_left.CaptureMouse();
                btn_left.Cursor = Cursors.Hand;
                Panel.SetZIndex(btn_left, 99);
                Panel.SetZIndex(lb_left, 18);
                Panel.SetZIndex(lb_right, 8);
                Panel.SetZIndex(btn_right, 29);
                e.Handled = true;
                pop_trend.IsOpen = true;
                m_chart.Visibility = Visibility.Visible;
                double dx = e.GetPosition(can).X;
                dx += -6;
                DateTime time;
                time = new DateTime();
                get_cur_time(dx, sp.Width, out time);
                left_value = time;
                (m_chart as IChartGroupForMultiChart).MoveToDate(left_value, right_value, Periods.trend, time, true);
            };
            btn_left.MouseEnter += (sender, e) =>
            {
                btn_left.Cursor = Cursors.Hand;
            };
            btn_left.MouseLeave += (sender, e) =>
            {
                btn_left.Cursor = Cursors.Arrow;
            };
            // Clamps the knob to the canvas and keeps it at least 1 px left of the right knob,
            // then caps it at right_value_max_dx. The span starts at the knob and reaches the
            // right knob, with a floor of 0. The new position is turned into both the label text
            // and left_value.
            btn_left.PreviewMouseMove += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    double dx = e.GetPosition(can).X;
                    dx += -6;
                    if (dx < 0)
                    {
                        dx = 0;
                    }
                    else if (dx > can.ActualWidth - 6)
                    {
                        dx = can.ActualWidth - 6;
                    }
                    double dx_right = Canvas.GetLeft(btn_right);
                    if (dx >= dx_right)
                    {
                        dx = dx_right - 1;
                    }
                    if (dx > right_value_max_dx)
                    {
                        dx = right_value_max_dx;
                    }
                    Canvas.SetLeft(btn_left, dx);
                    Canvas.SetLeft(lb_left, dx - 10);
                    Canvas.SetLeft(sp_left, dx);
                    sp_left.Width = dx_right - dx > 0 ? dx_right - dx : 0;
                    DateTime time;
                    time = new DateTime();
                    lb_left.Text = get_cur_time(dx, sp.Width, out time);
                    left_value = time;
                    (m_chart as IChartGroupForMultiChart).MoveToDate(left_value, right_value, Periods.trend, time, true);
                }
            };
            // Raising LeftValueChanged only on release means listeners never see the intermediate
            // drag values. The popup is closed here as well.
            btn_left.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                btn_left.ReleaseMouseCapture();
                LeftValueChanged?.Invoke();
                e.Handled = true;
                pop_trend.IsOpen = false;
            };
            btn_right.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                btn_right.CaptureMouse();
                btn_right.Cursor = Cursors.Hand;
                Panel.SetZIndex(lb_left, 8);
                Panel.SetZIndex(btn_left, 29);
                Panel.SetZIndex(lb_right, 18);
                Panel.SetZIndex(btn_right, 99);
                e.Handled = true;
                pop_trend.IsOpen = true;
                m_chart.Visibility = Visibility.Visible;
                double dx = e.GetPosition(can).X;
                dx += -6;
                DateTime time;
                time = new DateTime();
                get_cur_time(dx, sp.Width, out time);
                right_value = time;
                (m_chart as IChartGroupForMultiChart).MoveToDate(left_value, right_value, Periods.trend, time, true);
            };
            btn_right.MouseEnter += (sender, e) =>
            {
                btn_right.Cursor = Cursors.Hand;
            };
            btn_right.MouseLeave += (sender, e) =>
            {
                btn_right.Cursor = Cursors.Arrow;
            };
            // Mirrors the left drag: the knob stays at least 1 px right of the left knob and no
            // further than right_value_max_dx. The span runs from the left knob to this knob, so
            // its left edge ends up at dx_left.
            btn_right.PreviewMouseMove += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    double dx = e.GetPosition(can).X;
                    dx += -6;
                    if (dx < 0)
                    {
                        dx = 0;
                    }
                    else if (dx > can.ActualWidth - 6)
                    {
                        dx = can.ActualWidth - 6;
                    }
                    double dx_left = Canvas.GetLeft(btn_left);

                    if (dx <= dx_left)
                    {
                        dx = dx_left + 1;
                    }
                    if (dx > right_value_max_dx)
                    {
                        dx = right_value_max_dx;
                    }
                    Canvas.SetLeft(btn_right, dx);
                    Canvas.SetLeft(lb_right, dx - 10);
                    sp_left.Width = dx - dx_left;
                    // Uses the width just assigned.
                    Canvas.SetLeft(sp_left, dx - sp_left.Width);
                    DateTime time;
                    time = new DateTime();
                    lb_right.Text = get_cur_time(dx, sp.ActualWidth, out time);
                    right_value = time;
                    (m_chart as IChartGroupForMultiChart).MoveToDate(left_value, right_value, Periods.trend, time, true);
                }
            };
            btn_right.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                btn_right.ReleaseMouseCapture();
                RightValueChanged?.Invoke();
                e.Handled = true;
                pop_trend.IsOpen = false;
            };
        }
        /// <summary>
        /// Places the popup below this control, and StaysOpen = false lets a click elsewhere close
        /// it. The chart group is built once, through ModuleHost. It is set up as a single plain
        /// trend with a cross line and only the VolumePack indicator, and the functions for the
        /// TrendMarketAndIndustry component type are registered on it. The chart starts collapsed;
        /// the mouse-down handlers make it visible.
        /// </summary>
        private void init_pop_trend()
        {
            pop_trend.PlacementTarget = this;
            pop_trend.Placement = PlacementMode.Bottom;
            pop_trend.StaysOpen = false;
            if (m_chart == null)
            {
                IChartGroupAgent chart_group_agent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent;

                m_chart = chart_group_agent.MakeChartGroup(ChartFamily.PlainChart) as Widget;

                m_chart.CastGroup = WidgetGroups.InLayout;
                (m_chart as IRefactoryChartGroup).is_have_cross_line = true;
                (m_chart as IRefactoryChartGroup).menu_is_show_cross_line = true;
                (m_chart as IRefactoryChartGroup).InitializeLayout();
                (m_chart as IRefactoryChartGroup).IsShowMainChartBtn = false;

                (m_chart as IRefactoryChartGroup).IsShowIndicatorPanel = false;
                (m_chart as IRefactoryChartGroup).IsEnableIndicatorPanel = false;
                (m_chart as IRefactoryChartGroup).AllIndicatorKeys = new HashSet<string>() { IndicatorKeys.VolumePack };
                (m_chart as IRefactoryChartGroup).ShowIndicatorKeys = new HashSet<string>() { IndicatorKeys.VolumePack };

                (m_chart as ITrendChartGroupSettable).IsSupportMultipleTrend = false;
                (m_chart as ITrendChartGroupSettable).IsSupportShowBidTrend = false;

                List<IChartFunction> functions_for_have_child = new List<IChartFunction>();
                List<ComponentType> component_types = new List<ComponentType>() { ComponentType.TrendMarketAndIndustry };
                var refComponentAgent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent) as IComponentAgent;
                refComponentAgent.InitFunctionByComponentType(ChartFamily.PlainChart, component_types, out functions_for_have_child, is_need_add_cross_line_function: true, is_show_menu_trend_saj: false);
                refComponentAgent.RegisterFunctionByComponentType(m_chart as IChartRegisterable, functions_for_have_child);
            }
            var cont = m_chart;
            cont.BorderThickness = new Thickness(1);
            cont.SetBorderBrushKey(BrushKeys.L2);
            cont.Margin = ThickNessHelper.zero;
            cont.Visibility = Visibility.Collapsed;
            pop_trend.Child = m_chart;
            pop_trend.Height = 260;
            m_chart.Height = 260;

            can.SizeChanged += (sender, e) =>
            {
                // The popup is 104 px wider than the canvas (58 + 58 − 12), and the placement
                // rectangle starts 54 px to the left. For example, a 300 px canvas gives a 404 px
                // popup that reaches past both ends of the control, 11 px below its top.
                pop_trend.Width = e.NewSize.Width + 58 + 58 - 12;
                m_chart.Width = e.NewSize.Width + 58 + 58 - 12;
                pop_trend.PlacementRectangle = new Rect(-58 + 4, 11, m_chart.Width, 0);
            };
        }
        /// <summary>
        /// Write-only. It passes the security to the chart and takes CurDate from the chart's first
        /// trend time, so later conversions build times on that chart's date.
        /// </summary>
        public Security security
        {
            set
            {
                if (m_chart != null)
                {
                    (m_chart as ISecuritySettable).security = value;
                    CurDate = (m_chart as ITrendChartGroupGettable).GetTrendFirstTime();
                }
            }
        }

        /// <summary>
        /// The second SetLeft overrides the first, so the span's left edge ends up at the left
        /// knob's current offset while the track returns to x = 6.
        /// </summary>
        public void reset()
        {
            Canvas.SetLeft(sp, 6);
            Canvas.SetLeft(sp_left, 6);
            Canvas.SetLeft(sp_left, Canvas.GetLeft(btn_left));
        }

        /// <summary>
        /// Splits the track into 243 equal slots and picks a slot from the offset. Slot 0 is 09:25.
        /// After the decrement, indexes 0–29 give 09:30–09:59, 30–89 give 10:xx, 90–120 give
        /// 11:00–11:30, 121–180 give 13:xx, 181–240 give 14:xx, and any later index gives 15:00.
        /// For example, with width 486 each slot is 2 px, so dx 100 gives slot 50, then 49, which
        /// returns "10:19".
        /// </summary>
        string get_cur_time(double dx, double sp_width)
        {
            int min = (int)(dx / (sp_width / 243));
            if (min == 0)
            {
                return "09:25";
            }
            else
            {
                min--;
                if (min < 30)
                {
                    return "09:" + (min + 30).ToString().PadLeft(2, '0');
                }
                else if (min < 90)
                {
                    return "10:" + (min - 30).ToString().PadLeft(2, '0');
                }
                else if (min <= 120)
                {
                    return "11:" + (min - 90).ToString().PadLeft(2, '0');
                }
                else if (min < 181)
                {
                    return "13:" + (min - 121).ToString().PadLeft(2, '0');
                }
                else if (min < 241)
                {
                    return "14:" + (min - 181).ToString().PadLeft(2, '0');
                }
                else
                {
                    return "15:00";
                }
            }
        }
        /// <summary>
        /// Same slot mapping as the string-only overload, but it also returns the matching DateTime
        /// on CurDate. It reloads CurDate from the chart on every call, so the chart must already
        /// exist; in the constructor, init_pop_trend creates it.
        /// </summary>
        string get_cur_time(double dx, double sp_width, out DateTime time)
        {
            this.CurDate = (m_chart as ITrendChartGroupGettable).GetTrendFirstTime();
            int min = (int)(dx / (sp_width / 243));
            if (min == 0)
            {
                time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 9, 25, 0);
                return "09:25";
            }
            else
            {
                min--;
                if (min < 30)
                {
                    time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 9, (min + 30), 0);
                    return "09:" + (min + 30).ToString().PadLeft(2, '0');
                }
                else if (min < 90)
                {
                    time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 10, (min - 30), 0);
                    return "10:" + (min - 30).ToString().PadLeft(2, '0');
                }
                else if (min <= 120)
                {
                    time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 11, (min - 90), 0);
                    return "11:" + (min - 90).ToString().PadLeft(2, '0');
                }
                else if (min < 181)
                {
                    time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 13, (min - 121), 0);
                    return "13:" + (min - 121).ToString().PadLeft(2, '0');
                }
                else if (min < 241)
                {
                    time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 14, (min - 181), 0);
                    return "14:" + (min - 181).ToString().PadLeft(2, '0');
                }
                else
                {
                    time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 15, 0, 0);
                    return "15:00";
                }
            }
        }
        /// <summary>
        /// Converts a time to an offset using 240 divisions of the track. Times at or before 09:30
        /// give 0. Each listed hour adds its start index to the minute: 10 adds 30, 11 adds 90, 13
        /// adds 121, 14 adds 181. For example, 13:10 on a 480 px track gives (10 + 121) × 2 = 262.
        /// </summary>
        public double get_cur_dx_by_time(DateTime time, double sp_width)
        {
            if (time.Hour < 9)
            {
                return 0;
            }
            else if (time.Hour == 9)
            {
                if (time.Minute <= 30)
                {
                    return 0;
                }
                return (time.Minute - 30) * (sp_width / 240);
            }
            else if (time.Hour == 10)
            {
                return (time.Minute + 30) * (sp_width / 240);
            }
            else if (time.Hour == 11)
            {
                return (time.Minute + 90) * (sp_width / 240);
            }
            else if (time.Hour == 13)
            {
                return (time.Minute + 121) * (sp_width / 240);
            }
            else if (time.Hour == 14)
            {
                return (time.Minute + 181) * (sp_width / 240);
            }
            // Every hour not handled above, which includes 12 and 15 onward, lands at the far end
            // of the track.
            return sp_width;
        }
    }
}

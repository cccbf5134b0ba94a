/*
 * Draws a horizontal two-thumb range picker for one trading day and keeps each thumb's pixel
 * position in step with a DateTime. Pixel offsets and clock times convert through 243 equal slots.
 * get_cur_time turns an offset into a time and its label text, and get_cur_dx_by_time does the
 * reverse. Both skip the midday break, so 11:30 and 13:00 sit in adjacent slots. Each canvas
 * resize recomputes the track width and the thumb positions. Pressing a thumb opens a chart popup
 * that follows the drag through MoveToDate, and releasing it closes the popup and raises
 * LeftValueChanged or RightValueChanged.
 */
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 左右双滑块
    /// </summary>
    public class DoubleSlider : UserControl
    {
        /// <summary>
        /// The defaults are 09:25 and 15:03 today. Drags overwrite both values, and the resize
        /// handler reads them when is_filter is true. 15:03 maps to the far end of the track,
        /// because get_cur_dx_by_time sends hour 15 to the full width.
        /// </summary>
        public DateTime left_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 25, 0);
        public DateTime right_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 3, 0);
        /// <summary>
        /// Assigning this public backing field directly stores the bound without moving the thumb
        /// or its label; the property setter does both.
        /// </summary>
        public DateTime _left_value_min;
        public DateTime left_value_min
        {
            get => _left_value_min;
            set
            {
                // A WPF Rectangle's Width starts as NaN, so until the first resize assigns
                // sp.Width this test fails and only the field is stored. The resize handler later
                // recomputes the offset from _left_value_min.
                if (sp.Width > 0)
                {
                    // This becomes the lowest offset the left thumb can be dragged to.
                    left_value_min_dx = get_cur_dx_by_time(value, sp.Width);
                    double dx = left_value_min_dx;
                    btn_left.SetValue(Canvas.LeftProperty, dx);
                    lb_left.SetValue(Canvas.LeftProperty, dx - 10);
                    lb_left.Text = value.ToString("HH:mm");

                    var len_left = get_cur_dx_by_time(left_value, sp.Width);
                    var len_right = get_cur_dx_by_time(right_value, sp.Width);
                    // Here the highlighted range keeps a width of at least 1 pixel, while the
                    // right_value_max setter allows 0.
                    sp_left.Width = Math.Max(1, len_right - len_left);
                }

                _left_value_min = value;
            }
        }
        /// <summary>
        /// Pixel form of left_value_min, recomputed on every resize and applied last in the
        /// left-thumb drag clamp.
        /// </summary>
        double left_value_min_dx;
        public DateTime _right_value_max;
        public DateTime right_value_max
        {
            get => _right_value_max;
            set
            {
                if (sp.Width > 0)
                {
                    // right_value_max_dx caps the right thumb during drags, and the left thumb as
                    // well.
                    right_value_max_dx = get_cur_dx_by_time(value, sp.Width);
                    double dx = right_value_max_dx;
                    btn_right.SetValue(Canvas.LeftProperty, dx);
                    lb_right.SetValue(Canvas.LeftProperty, dx - 10);
                    lb_right.Text = value.ToString("HH:mm");

                    var len_left = get_cur_dx_by_time(left_value, sp.Width);
                    var len_right = get_cur_dx_by_time(right_value, sp.Width);
                    sp_left.Width = Math.Max(0, len_right - len_left);
                }

                _right_value_max = value;
            }
        }
        /// <summary>
        /// Pixel form of right_value_max. The resize handler refreshes it in both of its branches.
        /// </summary>
        double right_value_max_dx;
        /// <summary>
        /// Each thumb is 12 pixels across, and the track is inset 6 pixels (half a thumb) at each
        /// end. That way a thumb's Canvas.Left equals its centre's offset along the track.
        /// </summary>
        Ellipse btn_left = new Ellipse() { Width = 12, Height = 12, StrokeThickness = 0 };
        Ellipse btn_right = new Ellipse() { Width = 12, Height = 12, StrokeThickness = 0 };

        /// <summary>
        /// Selects the resize layout. When true, both thumbs are placed from left_value and
        /// right_value; when false, the right thumb is pinned to right_value_max.
        /// </summary>
        public bool is_filter;

        /// <summary>
        /// sp is the full track and sp_left is the highlighted span between the thumbs, layered
        /// above it by z-index.
        /// </summary>
        Rectangle sp_left = new Rectangle();
        Rectangle sp = new Rectangle();

        /// <summary>
        /// Labels sit 10 pixels left of their thumb's Canvas.Left, which roughly centres the
        /// 35-wide label under the 12-wide thumb.
        /// </summary>
        TextLabel lb_left = new TextLabel() { Width = 35, FontSize = 11, BorderThickness = new Thickness(1), Margin = ThickNessHelper.zero, Padding = ThickNessHelper.zero, Background = Brushes.Transparent };
        TextLabel lb_right = new TextLabel() { Width = 35, FontSize = 11, BorderThickness = new Thickness(1), Margin = ThickNessHelper.zero, Padding = ThickNessHelper.zero, Background = Brushes.Transparent };

        public Popup pop = new Popup();
        Canvas can = new Canvas();
        /// <summary>
        /// Because StaysOpen is false, a click outside closes the popup. Otherwise it opens on a
        /// thumb press and closes on release.
        /// </summary>
        Popup pop_trend = new Popup() { Placement = PlacementMode.Bottom, StaysOpen = false, Height = 260 };

        /// <summary>
        /// The chart hosted in pop_trend. Each press and drag step casts it to
        /// IChangeTrendCanldeSettable, and the security setter casts it to
        /// Context.ISecuritySettable.
        /// </summary>
        Widget m_chart = Helpers.MakeChartNumber01(ChartGroupBarTypes.DefaultWithTimeArea);
        /// <summary>
        /// Supplies the date part of every DateTime that get_cur_time builds, fixed to the day the
        /// control was created.
        /// </summary>
        DateTime CurDate = DateTime.Today;

        /// <summary>
        /// 左点事件
        /// </summary>
        public event Action LeftValueChanged;

        /// <summary>
        /// 右点事件
        /// </summary>
        public event Action RightValueChanged;

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="left_text">左点提示文字</param>
        /// <param name="right_text">右点提示文字</param>
        public DoubleSlider(string left_text, string right_text)
        {
            // The canvas holds the track, the range bar, two thumbs and two labels. Z-indices put
            // the labels above the bars and the thumbs above everything. The press handlers later
            // reshuffle them so the dragged thumb and its label draw over the other pair.
            btn_left.SetResourceReference(Ellipse.FillProperty, BrushKeys.C4);
            btn_right.SetResourceReference(Ellipse.FillProperty, BrushKeys.C4);

            lb_left.Text = left_text;
            lb_right.Text = right_text;

            DockPanel dp = new DockPanel();
            Content = dp;

            Height = 30;

            dp.Children.Add(can);

            can.Children.Add(sp);
            can.Children.Add(sp_left);
            sp_left.Height = 4;
            sp.Height = 4;

            sp.SetResourceReference(Rectangle.FillProperty, BrushKeys.F3);
            sp_left.SetResourceReference(Rectangle.FillProperty, BrushKeys.T1);

            // This runs before the resize handler below is attached, so on each resize the popup
            // is sized first.
            init_pop_trend();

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

            lb_left.SetValue(Canvas.LeftProperty, -8d);
            lb_left.SetValue(Canvas.TopProperty, 10d);
            lb_right.SetValue(Canvas.TopProperty, 10d);

            // Both bars start 6 pixels in and 4 down, so the 4-high bars run through the middle of
            // the 12-high thumbs, which sit at top 0.
            sp.SetValue(Canvas.LeftProperty, 6d);
            sp.SetValue(Canvas.TopProperty, 4d);
            sp_left.SetValue(Canvas.LeftProperty, 6d);
            sp_left.SetValue(Canvas.TopProperty, 4d);
            btn_left.SetValue(Canvas.LeftProperty, 0d);
            lb_left.SetValue(Canvas.LeftProperty, 0d);


            can.SizeChanged += (sender, e) =>
            {
                // Below 12 pixels the track width would be negative, so the previous layout is
                // kept.
                if (e.NewSize.Width < 12)
                {
                    return;
                }

                // This leaves half a thumb at each end. For example, a 255-wide canvas gives a
                // 243-wide track, one pixel per slot.
                sp.Width = e.NewSize.Width - 12;
                left_value_min_dx = get_cur_dx_by_time(_left_value_min, sp.Width);
                if (is_filter)
                {
                    double dx_right = get_cur_dx_by_time(right_value, sp.Width);
                    btn_right.SetValue(Canvas.LeftProperty, dx_right);
                    lb_right.SetValue(Canvas.LeftProperty, dx_right - 10);

                    double dx_left = get_cur_dx_by_time(left_value, sp.Width);
                    btn_left.SetValue(Canvas.LeftProperty, dx_left);
                    lb_left.SetValue(Canvas.LeftProperty, dx_left - 10);

                    // The range bar starts at the left thumb and ends at the right one.
                    sp_left.Width = dx_right - dx_left;
                    sp_left.SetValue(Canvas.LeftProperty, dx_left);

                    right_value_max_dx = get_cur_dx_by_time(_right_value_max, sp.Width);
                }
                else
                {
                    // Reassigning right_value_max reruns its setter now that sp.Width is set,
                    // which moves the thumb to that bound and refreshes right_value_max_dx. The
                    // far-end position set here remains only when the track width is 0.
                    btn_right.SetValue(Canvas.LeftProperty, e.NewSize.Width - 6);
                    lb_right.SetValue(Canvas.LeftProperty, e.NewSize.Width - 17);
                    right_value_max = _right_value_max;

                    var dx = (double)btn_right.GetValue(Canvas.LeftProperty);
                    // The setter has just placed the thumb at right_value_max_dx, so this clamp
                    // changes dx only when the setter skipped its layout.
                    if (dx > right_value_max_dx)
                    {
                        dx = right_value_max_dx;
                    }

                    btn_right.SetValue(Canvas.LeftProperty, dx);
                    lb_right.SetValue(Canvas.LeftProperty, dx - 10);

                    // sp_left is not moved in this branch. Its width becomes the right thumb's
                    // track offset, so it spans from the track start while sp_left still sits at
                    // its initial left of 6.
                    sp_left.Width = dx;
                    lb_right.Text = get_cur_time(dx, sp.Width);
                }
            };

            // Capturing the mouse keeps move and release events on this thumb even when the
            // pointer leaves it during a drag.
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

                // Subtracting 6 turns a canvas x into a track offset. The pressed position sets
                // left_value before any move, so the chart opens on the current range.
                double dx = e.GetPosition(can).X;
                dx -= 6;

                get_cur_time(dx, sp.Width, out DateTime time);
                left_value = time;

                (m_chart as IChangeTrendCanldeSettable).MoveToDate(left_value, right_value, Periods.trend, false, double.NaN);
            };

            btn_left.MouseEnter += (sender, e) =>
            {
                btn_left.Cursor = Cursors.Hand;
            };

            btn_left.MouseLeave += (sender, e) =>
            {
                btn_left.Cursor = Cursors.Arrow;
            };

            btn_left.PreviewMouseMove += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    double dx = e.GetPosition(can).X;
                    dx -= 6;
                    // The offset is clamped in order: to the canvas, to at least 1 pixel left of
                    // the right thumb, to right_value_max_dx, then to left_value_min_dx. The
                    // minimum comes last, so it wins any conflict. Example: pointer at x 100 with
                    // the right thumb at 80 gives dx 94, then 79.
                    dx = Math.Max(0, Math.Min(dx, can.ActualWidth - 6));
                    double dx_end = (double)btn_right.GetValue(Canvas.LeftProperty);
                    dx = Math.Min(dx, dx_end - 1);
                    dx = Math.Min(dx, right_value_max_dx);
                    dx = Math.Max(dx, left_value_min_dx);

                    btn_left.SetValue(Canvas.LeftProperty, dx);
                    lb_left.SetValue(Canvas.LeftProperty, dx - 10);

                    sp_left.SetValue(Canvas.LeftProperty, dx);
                    // The width never goes negative, even if the clamps leave the left thumb past
                    // the right one.
                    sp_left.Width = (dx_end - dx) > 0 ? (dx_end - dx) : 0;

                    // The label text and left_value come from the same slot lookup, so the label
                    // always shows the minute that left_value holds.
                    lb_left.Text = get_cur_time(dx, sp.Width, out DateTime time);
                    left_value = time;
                    (m_chart as IChangeTrendCanldeSettable).MoveToDate(left_value, right_value, Periods.trend, false, double.NaN);
                }
            };

            // LeftValueChanged fires on every release, even when the thumb did not move.
            btn_left.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                btn_left.ReleaseMouseCapture();
                LeftValueChanged?.Invoke();
                e.Handled = true;

                pop_trend.IsOpen = false;
            };

            // right
            btn_right.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                btn_right.CaptureMouse();
                Panel.SetZIndex(lb_left, 8);
                Panel.SetZIndex(btn_left, 29);
                Panel.SetZIndex(lb_right, 18);
                Panel.SetZIndex(btn_right, 99);
                e.Handled = true;

                pop_trend.IsOpen = true;

                m_chart.Visibility = Visibility.Visible;

                // As with the left thumb, the pressed position sets right_value before the chart
                // is moved.
                double dx = e.GetPosition(can).X;
                dx -= 6;

                get_cur_time(dx, sp.Width, out DateTime time);
                right_value = time;

                (m_chart as IChangeTrendCanldeSettable).MoveToDate(left_value, right_value, Periods.trend, false, double.NaN);
            };

            btn_right.MouseEnter += (sender, e) =>
            {
                btn_right.Cursor = Cursors.Hand;
            };

            btn_right.MouseLeave += (sender, e) =>
            {
                btn_right.Cursor = Cursors.Arrow;
            };

            btn_right.PreviewMouseMove += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    double dx = e.GetPosition(can).X;
                    dx -= 6;
                    // The right thumb is clamped to the canvas, to at least 1 pixel right of the
                    // left thumb, then to right_value_max_dx. That cap is applied last, so it
                    // wins, and left_value_min_dx plays no part here.
                    dx = Math.Max(0, Math.Min(dx, can.ActualWidth - 6));
                    double dx_end = (double)btn_left.GetValue(Canvas.LeftProperty);
                    dx = Math.Max(dx, dx_end + 1);
                    dx = Math.Min(dx, right_value_max_dx);
                    btn_right.SetValue(Canvas.LeftProperty, dx);
                    lb_right.SetValue(Canvas.LeftProperty, dx - 10);

                    // The range bar keeps its left edge at the left thumb and stretches to this
                    // one.
                    sp_left.Width = dx - dx_end;

                    lb_right.Text = get_cur_time(dx, sp.ActualWidth, out DateTime time);
                    right_value = time;
                    (m_chart as IChangeTrendCanldeSettable).MoveToDate(left_value, right_value, Periods.trend, false, double.NaN);
                }
            };

            btn_right.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                btn_right.ReleaseMouseCapture();
                // RightValueChanged fires on every release, whether or not the thumb moved.
                RightValueChanged?.Invoke();
                e.Handled = true;

                pop_trend.IsOpen = false;
            };
        }

        /// <summary>
        /// Hosts m_chart in the popup below this control, hidden until the first thumb press, and
        /// ties the popup's and chart's widths to the canvas width.
        /// </summary>
        private void init_pop_trend()
        {
            pop_trend.PlacementTarget = this;

            var dashboard = m_chart;
            dashboard.CastGroup = WidgetGroups.InLayout;
            dashboard.BorderThickness = new Thickness(1);
            dashboard.SetBorderBrushKey(BrushKeys.L2);
            dashboard.Margin = ThickNessHelper.zero;
            dashboard.Visibility = Visibility.Hidden;

            pop_trend.Child = dashboard;
            dashboard.Height = 260;

            can.SizeChanged += (sender, e) =>
            {
                // The popup is 112 pixels and the chart 111 pixels wider than the canvas, so a
                // 400-wide canvas gives 512 and 511. The placement rectangle anchors the popup 54
                // pixels left of the control and 11 down.
                pop_trend.Width = e.NewSize.Width + 58 + 62 - 8;
                dashboard.Width = e.NewSize.Width + 58 + 61 - 8;
                pop_trend.PlacementRectangle = new Rect(-54, 11, dashboard.Width, 0);
            };
        }

        /// <summary>
        /// A write-only property that forwards the value to the chart when m_chart is not null.
        /// </summary>
        public Security security
        {
            set
            {
                if (m_chart != null)
                {
                    (m_chart as Context.ISecuritySettable).Security = value;
                }
            }
        }

        /// <summary>
        /// Moves only the track and the range bar back to their starting left of 6. Thumbs, labels
        /// and stored times stay as they are.
        /// </summary>
        public void reset()
        {
            sp.SetValue(Canvas.LeftProperty, 6d);
            sp_left.SetValue(Canvas.LeftProperty, 6d);
        }

        /// <summary>
        /// Converts a track offset to an HH:mm label using slots sp_width/243 wide. Slot 0 is
        /// 09:25, then one slot per minute from 09:30 to 11:30 and from 13:00 to 14:59, and slot
        /// 242 onward reads 15:00. With sp_width 243: dx 46 gives 10:15, dx 121 gives 11:30, and dx
        /// 122 gives 13:00.
        /// </summary>
        private string get_cur_time(double dx, double sp_width)
        {
            var every_width = sp_width / 243;
            var num = (int)(dx / every_width);
            if (num == 0)
            {
                return "09:25";
            }

            // After this shift, num counts minutes from 09:30. The bounds below follow from that:
            // 30 minutes to 10:00, 60 more to 11:00, then 11:00 through 11:30 inclusive before the
            // jump to 13:00.
            num -= 1;

            string time;
            if (num < 30)
            {
                time = "09:" + (num + 30).ToString("D2");
            }
            else if (num < 90)
            {
                time = "10:" + (num - 30).ToString("D2");
            }
            else if (num <= 120)
            {
                time = "11:" + (num - 90).ToString("D2");
            }
            else if (num < 181)
            {
                time = "13:" + (num - 121).ToString("D2");
            }
            else
            {
                time = num < 241 ? "14:" + (num - 181).ToString("D2") : "15:00";
            }

            return time;
        }

        /// <summary>
        /// Uses the same slot mapping as the string overload and also builds the matching DateTime
        /// on CurDate's date. The press and drag handlers store that DateTime in left_value and
        /// right_value.
        /// </summary>
        private string get_cur_time(double dx, double sp_width, out DateTime time)
        {
            var every_width = sp_width / 243;
            var num = (int)(dx / every_width);
            if (num == 0)
            {
                time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 9, 25, 0);
                return "09:25";
            }

            num -= 1;

            if (num < 30)
            {
                time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 9, num + 30, 0);
                return "09:" + (num + 30).ToString("D2");
            }
            if (num < 90)
            {
                time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 10, num - 30, 0);
                return "10:" + (num - 30).ToString("D2");
            }
            if (num <= 120)
            {
                time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 11, num - 90, 0);
                return "11:" + (num - 90).ToString("D2");
            }
            if (num < 181)
            {
                time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 13, num - 121, 0);
                return "13:" + (num - 121).ToString("D2");
            }

            if (num < 241)
            {
                time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 14, num - 181, 0);
                return "14:" + (num - 181).ToString("D2");
            }

            time = new DateTime(CurDate.Year, CurDate.Month, CurDate.Day, 15, 0, 0);
            return "15:00";
        }

        /// <summary>
        /// Returns the left edge of the time's slot, so passing the result to get_cur_time gives
        /// back the same minute. Hours before 9 give 0, and hours 12 and 15 onward take the default
        /// branch and give the full sp_width.
        /// </summary>
        public double get_cur_dx_by_time(DateTime time, double sp_width)
        {
            // Maps a time to an offset along the track in the same 243 slots as get_cur_time: 09:25
            // is slot 0, then one slot per minute from 09:30 with the lunch break removed. With
            // sp_width 243, 10:15 gives 46 and 13:00 gives 122.
            double dx;
            switch (time.Hour)
            {
                case < 9:
                    dx = 0;
                    break;
                case 9:
                    // Every minute before 09:30, including the 09:25 default, lands on the track
                    // start.
                    dx = time.Minute < 30 ? 0 : (time.Minute - 29) * (sp_width / 243);
                    break;
                case 10:
                    dx = (time.Minute + 31) * (sp_width / 243);
                    break;
                case 11:
                    dx = (time.Minute + 91) * (sp_width / 243);
                    break;
                case 13:
                    dx = (time.Minute + 122) * (sp_width / 243);
                    break;
                default:
                    // Hour 14 maps to 182 plus the minute. Any other hour reaching this branch
                    // maps to the track's end.
                    dx = time.Hour == 14 ? (time.Minute + 182) * (sp_width / 243) : sp_width;
                    break;
            }
            return dx;
        }
    }
}

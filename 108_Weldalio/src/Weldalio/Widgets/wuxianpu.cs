/*
 * Chart series that draw onto a parent canvas's plot area: polyline variants, a tick line with
 * crosshair stepping, buy-arrow markers, and a list that looks series up by name. Each plot call
 * opens a drawing context with RenderOpen. It fills the x axis from the data when that axis is
 * empty, redraws gridlines and axes, draws, and then closes the context. Screen positions come
 * from an axis value_to_ratio result scaled by the plot-area size plus its top-left offset. Y is
 * inverted, so a larger value sits higher. The tick series reads the canvas's main series data for
 * crosshair moves and the last time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI;

using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 分时图的昨结算线类
    /// </summary>
    public class yestoday_polyline_series : polyline_series
    {
        public yestoday_polyline_series()
        {
        }
    }

    /// <summary>
    /// 目前是 分时图的昨结算线类 使用
    /// </summary>
    public class ploy_wuxianpu_line_series : polyline_series
    {
        /// <summary>Set by the five-line-spectrum pack on its five lines.</summary>
        public bool is_wuxianpu;

        public ploy_wuxianpu_line_series()
        {
        }
    }

    /// <summary>
    /// 均线类, 画笔颜色随主题切换
    /// </summary>
    public class overlap_line_series : polyline_series, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Keeps the theme resource key so the pen can be rebuilt from it when the theme changes.
        /// </summary>
        private string myBrushkey;
        public string BrushKey
        {
            set
            {
                this.myBrushkey = value;
                // Setting the key rebuilds the pen at once, so the next plot already uses the new
                // colour.
                this.series_pen = Weldalio.UI.Theme.Pens.MakePen(value);
            }
            get
            {
                return this.myBrushkey;
            }
        }

        /// <summary>
        /// Rebuilds the pen from the stored key against the current theme, then redraws straight
        /// away.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            this.series_pen = Weldalio.UI.Theme.Pens.MakePen(this.myBrushkey);
            this.replot();
        }

        public overlap_line_series()
        {
        }
    }

    public class polyline_series_arrow : polyline_series
    {
        /// <summary>
        /// These are frozen fixed pens: a 1 px red line for rising segments, a 1 px green line for
        /// falling ones, and a 3 px red pen for the new-high marks.
        /// </summary>
        private Pen rise_series_pen = Factory.CreateFrozenPen(Brushes.Red, 1);
        private Pen fall_series_pen = Factory.CreateFrozenPen(Brushes.Green, 1);
        private Pen big_series_pen = Factory.CreateFrozenPen(Brushes.Red, 3);

        /// <summary>
        /// Users who are not super users get the base polyline. Super users instead get segments
        /// coloured by direction, plus short thick marks under spaced-out new highs.
        /// </summary>
        public override void plot(ISeriesData series_data)
        {
            if (!RuntimeMonitor.Current.IsSuperUsers())
            {
                base.plot(series_data);
                return;
            }

            if (series_data == null)
            {
                return;
            }
            var offset_point = parent_canvas.plot_area.TopLeft;
            var width = parent_canvas.plot_area.Width;
            var height = parent_canvas.plot_area.Height;
            var data = series_data as polyline_series_data;

            var dc = RenderOpen();

            // The axis is seeded with every point's time only when it is empty. Gridlines and axes
            // are redrawn afterwards so they reflect the seeded axis.
            if (parent_canvas.axis_x.is_empty())
            {
                //常规指数
                foreach (var pt in data.points)
                {
                    parent_canvas.axis_x.add(pt.date_time);
                }
            }
            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();

            var start_position = data.start_position;

            polyline_point pre_pt = null;
            double prepoint = double.NaN;
            int lastPoint = 0;
            int ii = 0;

            if (data.points.Count == 0) //如果没得点数据在这里返回，不然会进到foreach里第一个点报错退出循环
            {
                dc.Close();
                return;
            }

            foreach (var pt in data.points)
            {
                // The first point is paired with itself, so the first segment has zero length.
                if (pre_pt == null)
                {
                    pre_pt = pt;
                }

                // A NaN value is a gap. It becomes the previous point, and the check below then
                // restarts the line from the next real point itself.
                if (double.IsNaN(pt.value))
                {
                    pre_pt = pt;
                    continue;
                }

                if (double.IsNaN(pre_pt.value))
                {
                    pre_pt = pt;
                }

                var drawing_point_a = polyline_point_to_drawing_point(pre_pt, offset_point,
                    width, height, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom);



                // A pending start value draws one connector from that value's height, one pixel
                // left, to the first drawn point. It is then cleared so this happens only once.
                if (!double.IsNaN(start_position))
                {
                    var start_pt = new polyline_point(start_position, pre_pt.date_time);
                    var start_drawing_point_a = polyline_point_to_drawing_point(start_pt, offset_point,
                        width, height, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom);
                    start_drawing_point_a.X = drawing_point_a.X - 1;
                    dc.DrawLine(series_pen, start_drawing_point_a,
                        drawing_point_a);
                    start_position = double.NaN;
                }

                var drawing_point_b = polyline_point_to_drawing_point(pt, offset_point, width, height,
                    parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom);

                // Segments with an end right of the plot area, or more than 5 px left of it, are
                // skipped without advancing ii.
                if ((drawing_point_a.X > (offset_point.X + width)) ||
                    (drawing_point_b.X > (offset_point.X + width)) ||
                    (drawing_point_a.X < (offset_point.X - 5)) ||
                    (drawing_point_b.X < (offset_point.X - 5)))
                {
                    pre_pt = pt;
                    continue;
                }

                // Screen Y grows downward, so a smaller Y at b means the value rose.
                if ((drawing_point_a.Y > drawing_point_b.Y))//红色上涨
                {
                    dc.DrawLine(rise_series_pen, drawing_point_a, drawing_point_b);
                }
                else //绿色下跌
                {
                    dc.DrawLine(fall_series_pen, drawing_point_a, drawing_point_b);
                }

                pre_pt = pt;

                // prepoint holds the highest point drawn so far, as its smallest screen Y. It only
                // moves when a segment ends higher, whether or not a mark is drawn.
                if (double.IsNaN(prepoint) == false)
                {
                    if (drawing_point_b.Y < prepoint)
                    {
                        // A mark needs more than five drawn segments since the last one, and
                        // lastPoint starts at 0. For example, new highs at ii 3, 7, 10 and 13 give
                        // marks at 7 and 13 (7−0 and 13−7 both exceed 5).
                        if (ii - lastPoint > 5)
                        {
                            //红色上涨
                            dc.DrawLine(big_series_pen, drawing_point_b, new Point(drawing_point_b.X, drawing_point_b.Y + 10));

                            lastPoint = ii;
                        }

                        prepoint = drawing_point_b.Y;
                    }
                }
                else
                {
                    prepoint = drawing_point_b.Y;
                }

                ii++;
            }
            dc.Close();
        }
    }

    public class tick_series : BaseSeries
    {
        /// <summary>
        /// Uses the index TimeIndexSearch returns for date_time, then steps from it by offest. -1
        /// and 1 move one point back or forward, and -1000 and 1000 jump to the first or last
        /// point. Any other offest goes to point 0. The result is clamped, the point's value is
        /// written to value, and its crosshair drawing point is returned.
        /// </summary>
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            //数据索引
            if (parent_canvas.main_series.series_data == null)
                return new Point(0, 0);

            // The main series points are copied into a date/value list on every call. The search
            // and clamping work on this copy.
            var m_pts = (parent_canvas.main_series.series_data as polyline_series_data).points;
            List<date_to_value_point> date_to_value_point_list = new List<date_to_value_point>();
            foreach (var pt in m_pts)
            {
                date_to_value_point_list.Add(new date_to_value_point(pt.date_time, pt.value));
            }

            int last_index = 0;
            int index = 0;
            index = TimeIndexSearch(date_to_value_point_list, 0, m_pts.Count - 1, date_time);
            if (offest == -1)
            {
                last_index = index - 1;
            }
            else if (offest == 1)
            {
                last_index = index + 1;
            }
            else if (offest == -1000)
            {
                last_index = 0;
            }
            else if (offest == 1000)
            {
                last_index = date_to_value_point_list.Count - 1;
            }

            // Clamping keeps stepping inside the data. For example, at index 0 with offest -1,
            // last_index −1 becomes 0, so the crosshair stays on the first point.
            if (last_index < 0)
                last_index = 0;

            if (last_index > (date_to_value_point_list.Count - 1))
                last_index = date_to_value_point_list.Count - 1;

            var _point = new Point(0, 0);
            // With no points, the clamps leave last_index at −1, so this return keeps the list
            // from being indexed.
            if (date_to_value_point_list.Count == 0)
                return _point;

            _point = this.point_to_tick_crosee_line_drawing_point(last_index, date_to_value_point_list[last_index].value, date_to_value_point_list[last_index].date);

            value = date_to_value_point_list[last_index].value;
            return _point;
        }

        /// <summary>
        /// Builds the same date/value copy and hands the actual crosshair movement to
        /// move_tick_series_crosee_line_with_offset.
        /// </summary>
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime dateTime)
        {
            var m_pts = (parent_canvas.main_series.series_data as polyline_series_data).points;
            //根据偏移量移动十字光标
            List<date_to_value_point> date_to_value_point_list = new List<date_to_value_point>();
            foreach (var pt in m_pts)
            {
                date_to_value_point_list.Add(new date_to_value_point(pt.date_time, pt.value));
            }

            return move_tick_series_crosee_line_with_offset(offset, date_to_value_point_list, is_mouse_over, dateTime);
        }

        /// <summary>
        /// Passed as the second argument to axis_y.value_to_ratio when tick points are mapped to Y.
        /// </summary>
        public double base_value_for_y_percent = -1.0;

        /// <summary>
        /// Resets axes and gridlines to only the 0 and 1 ratios and sets the x tick count to zero.
        /// When preSettlement is a usable number, it collapses both y axes to that single value,
        /// then redraws.
        /// </summary>
        public void ClearTimeAndAxisY()
        {
            parent_canvas.axes.y_ratios = new List<double>() { 0.0, 1.0 };
            parent_canvas.grid_lines.y_ratios = new List<double>() { 0.0, 1.0 };

            parent_canvas.axis_x.SetTickmins(0); //点信息空了，所以将刻度为0

            // The default preSettlement of -1.0 passes this check. Only NaN and the double
            // extremes are skipped.
            if (!double.IsNaN(preSettlement) && preSettlement != double.MinValue && preSettlement != double.MaxValue)
            {
                parent_canvas.axis_y.set_single_range(preSettlement, preSettlement);
                parent_canvas.axis_ya.set_single_range(preSettlement, preSettlement);
            }

            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();
        }

        public override void plot(ISeriesData series_data)
        {
            if ((parent_canvas == null) || (parent_canvas.IsVisible == false))
            {
                return;
            }

            //这里检查序列数据指针是否为空
            if ((this.is_show == false) ||
                (series_data == null) ||
                (series_data.is_empty) ||
                ((series_data is polyline_series_data) == false))
            {
                // Even with nothing to draw, gridlines and axes are redrawn between opening and
                // closing an empty drawing context.
                var emptyDc = RenderOpen();

                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();

                emptyDc.Close();
                return;
            }

            var offset_point = parent_canvas.plot_area.TopLeft;
            var width = parent_canvas.plot_area.Width;
            var height = parent_canvas.plot_area.Height;
            var plotAreaTop = parent_canvas.plot_area.Top;
            var plotAreaBottom = parent_canvas.plot_area.Bottom;
            var data = series_data as polyline_series_data;

            var dc = RenderOpen();

            if (parent_canvas.axis_x.is_empty())
            {
                // timelines counts changes of the minute text between consecutive points. The "0"
                // seed makes the first point count. For example, 09:30:05, 09:30:40 and 09:31:02
                // give 2, and a minute that returns after a different one is counted again.
                int timelines = 0;
                string tim_text = "0";
                foreach (var pt in data.points)
                {
                    parent_canvas.axis_x.add(pt.date_time);
                    string tim_text1 = pt.date_time.ToString("yyyyMMdd HH:mm");
                    if (!tim_text1.Equals(tim_text))
                    {
                        timelines++;
                        tim_text = tim_text1;
                    }
                }

                parent_canvas.axis_x.SetTickmins(timelines);
            }

            // The gridlines get one slot per data point, whether or not its value is NaN.
            parent_canvas.grid_lines.set_axis_count(data.points.Count);

            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();

            polyline_point pre_tick_pt = null;

            PointCollection pc = new PointCollection();
            var tmpPolySeg = new System.Windows.Media.PolyLineSegment();
            //一个图形的定义,要开始与结束及是否封闭是否填充
            PathFigure pFigure = new PathFigure()
            {
                IsClosed = false,        //设置是否闭合
                IsFilled = false         //设置是否填充

            };
            //tick绘制,不是频繁插值绘制,此处是正常数据绘制
            foreach (var pt in data.points)
            {
                if (pre_tick_pt == null)
                {
                    pre_tick_pt = pt;
                }

                if (double.IsNaN(pt.value))
                {
                    pre_tick_pt = pt;
                    continue;
                }

                if (double.IsNaN(pre_tick_pt.value))
                {
                    pre_tick_pt = pt;
                }

                //已经存在的点与新来的点得到x与y坐标
                Point preDrawingPoint = tick_point_to_drawing_point(pre_tick_pt, offset_point,
                    width, height, plotAreaTop, plotAreaBottom);
                Point drawing_point = tick_point_to_drawing_point(pt, offset_point, width, height, plotAreaTop, plotAreaBottom);

                // pc only tells whether any point was drawn and supplies the start point. The
                // path's shape comes from tmpPolySeg.
                pc.Add(preDrawingPoint);
                pc.Add(drawing_point);

                // Every non-NaN point is appended in order, so NaN gaps are bridged by a straight
                // segment.
                tmpPolySeg.Points.Add(drawing_point);
                pre_tick_pt = pt;
            }

            if (pc.Count == 0)
            {
                dc.Close();
                return;
            }
            // pc[0] is the first real point, because that point was paired with itself, so the
            // figure starts there.
            pFigure.StartPoint = pc[0];
            PathSegmentCollection psc = new PathSegmentCollection();
            psc.Add(tmpPolySeg);
            pFigure.Segments = psc;
            //添加PathGeometry,传入PathFigureCollection
            PathFigureCollection pfc = new PathFigureCollection();
            pfc.Add(pFigure);
            PathGeometry pg = new PathGeometry()
            {
                Figures = pfc
            };
            //调用绘制方法
            dc.DrawGeometry(series_pen.Brush, series_pen, pg);
            dc.Close();
        }

        /// <summary>
        /// X is the time's ratio on axis_x times the width plus the left offset, shifted 0.5 px. Y
        /// is the value's inverted ratio clamped to the plot area. For example, height 200, top 10
        /// and ratio 0.25 give 200×0.75+10 = 160 before the Misc adjustments.
        /// </summary>
        public Point tick_point_to_drawing_point(polyline_point ppt, Point offset_point,
            double width, double height, double PlotAreaTop, double PlotAreaBottom)
        {
            double newX = 0.0;
            double newY = 0.0;
            DateTime dtValue = ppt.date_time;
            newX = Misc.fix_position_value(width * parent_canvas.axis_x.value_to_ratio(dtValue, -1)) + offset_point.X + 0.5;
            newY = Misc.fix_delta_yvalue(height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, base_value_for_y_percent))) + offset_point.Y;

            if (newY < PlotAreaTop)
            {
                newY = PlotAreaTop;
            }
            else if (newY > PlotAreaBottom)
            {
                newY = PlotAreaBottom;
            }
            return (new Point(newX, Misc.fix_delta_yvalue(newY)));
        }

        /// <summary>
        /// Returns the time of the main series' last point. It returns default(DateTime) when the
        /// data is not polyline data, has no points, or throws.
        /// </summary>
        public override DateTime GetLastTime()
        {
            try
            {
                if (parent_canvas.main_series.series_data is polyline_series_data)
                {
                    var pts = (parent_canvas.main_series.series_data as polyline_series_data).points;
                    if (pts.Count > 0)
                    {
                        return pts.Last().date_time;
                    }
                }
            }
            catch { }
            return default(DateTime);
        }

        /// <summary>
        /// The single value that ClearTimeAndAxisY collapses both y axes to.
        /// </summary>
        public double preSettlement = -1.0;
    }

    public class zjcd_point : i_series_point
    {
        /// <summary>
        /// This constructor stamps the current time and leaves isBuy false.
        /// </summary>
        public zjcd_point()
        {
            value = 0;
            index = 0;
            date_time = DateTime.Now;
        }
        /// <summary>
        /// value is left at 0 here.
        /// </summary>
        public zjcd_point(bool isBuy, DateTime date_time, int index)
        {
            this.isBuy = isBuy;
            this.date_time = date_time;
            this.index = index;
        }
        /// <summary>
        /// Only points with isBuy set are drawn by zjcd_series.
        /// </summary>
        public bool isBuy;
        public double value;

        public DateTime date_time;

        /// <summary>
        /// Slot number that zjcd_series turns into the marker's X position.
        /// </summary>
        public int index;

        public object user_data
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds buy markers plus the slot geometry for them: stick width defaults to 5 and the gap to
    /// 2. It counts as empty when it has no points.
    /// </summary>
    public class zjcd_series_data : ISeriesData
    {
        public bool is_empty
        {
            get
            {
                return points.Count == 0;
            }
        }
        public double stick_width
        {
            get
            {
                return m_stick_width;
            }
            set
            {
                m_stick_width = value;
            }
        }

        public double stick_interval
        {
            get
            {
                return m_stick_interval;
            }

            set
            {
                m_stick_interval = value;
            }

        }
        public List<zjcd_point> points = new List<zjcd_point>();

        private double m_stick_width = 5;

        private double m_stick_interval = 2;
    }

    public class zjcd_series : BaseSeries
    {
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }

        /// <summary>
        /// Draws an up-arrow image for each buy point. X comes from the point's slot index and Y
        /// from GetBuyPointByDateTime. For example, with left 50, stick width 5 and interval 2,
        /// index 3 lands at 3×7 + default_margin_x + 52.5.
        /// </summary>
        public override void plot(ISeriesData series_data)
        {
            if ((parent_canvas.IsVisible) == false)
            {
                return;
            }

            if ((this.is_show == false) ||
                (series_data == null) ||
                (series_data.is_empty) ||
                ((series_data is zjcd_series_data) == false))
            {
                // Opening and closing with no drawing leaves the series with no arrows when there
                // is nothing valid to show.
                RenderOpen().Close();
                return;
            }

            var left = parent_canvas.plot_area.TopLeft.X;

            var data = series_data as zjcd_series_data;
            var stickWidth = data.stick_width;
            var dc = RenderOpen();

            // Adding half a stick width centres each arrow within its slot.
            var newLeft = left + stickWidth / 2.0;
            foreach (var pt in data.points)
            {
                if (pt.isBuy)
                {
                    var interval = data.stick_width + data.stick_interval;
                    var newX = pt.index * interval + parent_canvas.default_margin_x + newLeft;

                    Point buyPoint = GetBuyPointByDateTime(pt);
                    // The X from the time axis is replaced, so only the Y from
                    // GetBuyPointByDateTime is kept.
                    buyPoint.X = newX;
                    SetDrawingImage(dc, buyPoint, 10.0, 15.0);
                }
            }
            dc.Close();
        }

        /// <summary>
        /// Places a 10×15 image centred horizontally on the point, with its top edge at the point's
        /// Y.
        /// </summary>
        private void SetDrawingImage(DrawingContext dc, Point buyPoint, double width, double height)
        {
            Image img = new Image();
            img.Source = Weldalio.UI.Theme.Drawings["DrawingGroup.TradeUpArrowRise"];
            Point P0 = new Point(buyPoint.X - width / 2.0, buyPoint.Y);
            dc.DrawImage(img.Source, new Rect(P0, new Size(width, height)));
        }

        /// <summary>
        /// X comes from the time's ratio on axis_x. Y is always the screen height of the value 20
        /// on axis_y, whatever the point holds.
        /// </summary>
        public Point GetBuyPointByDateTime(zjcd_point ppt)
        {
            Point offset_point = parent_canvas.plot_area.TopLeft;
            DateTime dtValue = ppt.date_time;
            var newX = parent_canvas.plot_area.Width * parent_canvas.axis_x.value_to_ratio(dtValue, -1) + offset_point.X;
            var newY = parent_canvas.plot_area.Height * (1 - parent_canvas.axis_y.value_to_ratio(20, double.NaN)) + offset_point.Y;
            return new Point(newX, newY);
        }

        /// <summary>
        /// Closing an empty drawing context removes any arrows already drawn.
        /// </summary>
        public void clear_data()
        {
            RenderOpen().Close();
        }

        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            return new Point(0, 0);
        }
    }

    /// <summary>
    /// A list of series whose find_series returns the first entry with a matching name, or null
    /// when none match.
    /// </summary>
    public class series_collection : List<BaseSeries>
    {
        BaseSeries find_series(string name)
        {
            foreach (var series in this)
            {
                if (series.name == name)
                {
                    return series;
                }
            }

            return null;
        }
    }
}

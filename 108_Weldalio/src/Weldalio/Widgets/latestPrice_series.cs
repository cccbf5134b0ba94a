/*
 * Marks the latest price and, optionally, the upper and lower limits at the right edge of the plot
 * area. latestPrice_series_data folds its points into one value for each of these. plot draws a
 * short horizontal tick for each limit and a small left-pointing triangle for the latest price.
 * Any value outside the price range the y axis currently shows is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using Weldalio.UI;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class latestPrice_point : i_series_point
    {
        public double latest;
        public double upperlim;
        public double lowerlim;

        public latestPrice_point()
        {}

        public latestPrice_point(double latest, double upperlim, double lowerlim)
        {
            this.latest = latest;
            this.upperlim = upperlim;
            this.lowerlim = lowerlim;
        }

        public object user_data { get; set; }
    }

    public class latestPrice_series_data : ISeriesData
    {
        public List<latestPrice_point> points = new List<latestPrice_point>();
       
        public bool is_empty
        {
            get { return points.Count == 0; }
        }


        /// <summary>
        /// Highest upperlim across points, with NaN counted as 0; 0 when there are no points.
        /// </summary>
        public double upperlim
        {
            get
            {
                if(points.Count > 0)
                    return points.Max(cp => double.IsNaN(cp.upperlim) ? 0 : cp.upperlim);
                return 0;
            }
        }

        /// <summary>
        /// Lowest lowerlim across points, with NaN counted as 0. One NaN among positive limits
        /// therefore makes the result 0; for example, 9.5 and NaN give 0.
        /// </summary>
        public double lowerlim
        {
            get
            {
                if(points.Count > 0)
                    return points.Min(cp => double.IsNaN(cp.lowerlim) ? 0 : cp.lowerlim);
                return 0;
            }
        }

        /// <summary>
        /// Highest latest across points, with NaN counted as 0; 0 when there are no points.
        /// </summary>
        public double latest
        {
            get
            {
                if(points.Count > 0)
                    return points.Max(cp => double.IsNaN(cp.latest) ? 0 : cp.latest);
                return 0;
            }
            // Writes the value into every point, creating a default point first when the list is
            // empty, so a non-NaN value reads back unchanged.
            set
            {
                if(points.Count == 0)
                    points.Add(new latestPrice_point());
                foreach(var point in points)
                    point.latest = value;
            }
        }

        private double m_stick_width = 5;
        public double stick_width{ get{return m_stick_width;} set{m_stick_width = value;}}

        private double m_stick_interval = 2;
        public double stick_interval { get{return m_stick_interval;} set{m_stick_interval = value;}}
    }

    public class latestPrice_series : BaseSeries
    {
        /// <summary>
        /// The upper-limit tick uses rise_pen and the lower-limit tick uses fall_pen.
        /// </summary>
        public Pen rise_pen = Theme.Pens[PenKeys.DataRise];
        public Pen fall_pen = Theme.Pens[PenKeys.DataFall];

        /// <summary> 是否绘制上下限 </summary>
        public bool drawUpDown = true;

        /// <summary>
        /// Reused for every latest-price triangle; each Open call replaces its previous figure.
        /// </summary>
        private StreamGeometry streamGeorTriangle = new StreamGeometry();

        public latestPrice_series()
        { }

        /// <summary>
        /// A hidden canvas returns without redrawing. Null or empty data leaves the drawing empty.
        /// </summary>
        public override void plot(ISeriesData series_data)
        {
            if(!this.parent_canvas.IsVisible)
            {
                return;
            }
            if (series_data == null || series_data.is_empty)
            {
                RenderOpen().Close();
                return;
            }
            
            var dc = RenderOpen();
            // In the tick layout the markers sit xTickRightOffsete further right, beyond the plot
            // area's width.
            var tick_x_offset = parent_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.tick ? parent_canvas.xTickRightOffsete : 0;
            var areaWidth = parent_canvas.plot_area.Width + tick_x_offset;
            var areaHeight = parent_canvas.plot_area.Height;

            var lpd = series_data as latestPrice_series_data;
            // Visible price range, taken from the axis's current max and min values.
            var charFrameHighest = parent_canvas.axis_y.get_price(parent_canvas.axis_y.get_max_value());
            var charFrameLowest = parent_canvas.axis_y.get_price(parent_canvas.axis_y.get_min_value());

            if(drawUpDown)
            {
                if(IsInValid(lpd.upperlim, charFrameHighest, charFrameLowest))
                    PlotLim(rise_pen, dc, areaWidth, areaHeight, lpd.upperlim);
                if(IsInValid(lpd.lowerlim, charFrameHighest, charFrameLowest))
                    PlotLim(fall_pen, dc, areaWidth, areaHeight, lpd.lowerlim);
            }
            if(IsInValid(lpd.latest, charFrameHighest, charFrameLowest))
                PlotLastest(dc, areaWidth, areaHeight, lpd.latest);
            dc.Close();
        }

        /// <summary>
        /// Filled triangle 5 pixels tall with its flat side on the right edge and its tip 7 pixels
        /// to the left at the price's y. For example, y 120 and edge 600 give corners (600, 122.5),
        /// (600, 117.5) and (593, 120).
        /// </summary>
        private void PlotLastest(DrawingContext dc, double areaWidth, double areaHeight, double price)
        {
            using (StreamGeometryContext ctx = streamGeorTriangle.Open())
            {
                var height = areaHeight * (1 - parent_canvas.axis_y.value_to_ratio(price, double.NaN));
                Point p1 = new Point(areaWidth, height + 2.5);
                ctx.BeginFigure(to_chart_point(p1), true, true);
                ctx.LineTo(to_chart_point(new Point(areaWidth, height - 2.5)), true, false);
                ctx.LineTo(to_chart_point(new Point(areaWidth - 7, height)), true, false);
                dc.DrawGeometry(Theme.Brushes[BrushKeys.SecurityName], Theme.Pens.MakePen(BrushKeys.SecurityName), streamGeorTriangle);  
                ctx.Close();
            }
        }

        /// <summary>
        /// 4-pixel horizontal tick at the price's y, ending at the right edge.
        /// </summary>
        private void PlotLim(Pen pen, DrawingContext dc, double areaWidth, double areaHeight, double price)
        {
            var height = areaHeight * (1 - parent_canvas.axis_y.value_to_ratio(price, double.NaN));
            var p3 = new Point(areaWidth, height);
            var p4 = new Point(areaWidth - 4, height);
            dc.DrawLine(pen, to_chart_point(p3), to_chart_point(p4));
        }

        /// <summary>
        /// True when the value lies within [low, high], bounds included; plot draws a marker only
        /// in that case.
        /// </summary>
        private bool IsInValid(double height, double high, double low)
        {
            return (high >= height) && (height >= low);
        }

        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            return new Point();
        }

        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }
    }
}

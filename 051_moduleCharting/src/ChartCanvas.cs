/*
 * Lays out and hosts a chart's drawing layers in a WPF Panel. Each layer is a BaseSeries kept in
 * serieses, and that list is also the panel's visual child list, so list order is both drawing
 * order and hit-test order. The area properties derive rectangles for the plot, the left and right
 * Y axis strips, the X axis line and the optional jihe strip. They work from ActualWidth,
 * ActualHeight, the margins and the two layout enums axis_ya_area_type and
 * info_mine_bar_layout_type. plot_area is the hub: the axis rects take their height or corner from
 * it, and it subtracts jihe_area's width, so all of them give zero-size results until layout has
 * set the actual size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;
using Weldalio.Core;


namespace Module.Charting
{
    public class ChartCanvas : Panel
    {
        public static readonly Double default_plot_margin_x = 58d; //绘图区域X轴左边起始位置
        public static readonly Double default_k_plot_margin_x = 99d;//绘图区域X轴左边起始位置
        public static readonly Double default_plot_margin_y = 21d; //绘图区域Y轴起始位置
        public chart_grid_mask mask;
        public AxisAreaLayoutType axis_ya_area_type;
        private date_time_discrete_axis _axis_x = new date_time_discrete_axis();
        private numeric_axis _axis_y = new numeric_axis();
        private numeric_axis _axis_ya = new numeric_axis();
        public Double plot_margin_x = default_plot_margin_x; //绘图区域X轴左边起始位置
        /// <summary>
        /// Starts at 21, but reading plot_area in the axis_ya_on_left or hide_axis_ya layouts
        /// overwrites it with 9, and every later reader then sees 9.
        /// </summary>
        public Double plot_margin_y = default_plot_margin_y; //绘图区域Y轴起始位置
        public Double default_margin_x = 3.0;
        public InfoMineBarLayoutType info_mine_bar_layout_type = InfoMineBarLayoutType.normal;
        //绘图区域：coord plot; 
        //Y轴左右区域：coord axis.
        //Y轴为纵坐标。
        //如果左右各多出一个空白矩形区域（左右矩形区域） 需要调整Y轴绘图位置。
        //右边Y轴区域宽度 < 左边Y轴区域宽度，为了和左侧的对齐。

        public AxesSeries axes = new AxesSeries();
        public grid_lines_series grid_lines = new grid_lines_series();
        public RectangleSeries ranctange = new RectangleSeries();


        private bool _has_jihe = false;
        public BaseSeries main_series=null;
        /// <summary>
        /// Width used by jihe_area, 50 by default; the jihe_area setter changes only this.
        /// </summary>
        double jihe_area_width = 50;
        public series_collection serieses = new series_collection();

        public ChartCanvas()
        {
            // Order matters: visual children render in list order, so grid lines sit under the
            // axes and the rectangle series, and any series added later paints over all three.
            add_series(grid_lines, false);
            add_series(axes, false);
            add_series(ranctange, false);
            this.SetBackgroundKey("Brush.Module");//初始化值，防止默认的颜色是白色。不能删除!

        }
        public void SetBackgroundKey(string background_key)
        {
            // A resource reference rather than a fixed brush, so Background follows later changes
            // to the resource under that key.
            this.SetResourceReference(ChartCanvas.BackgroundProperty, background_key);
        }
        public date_time_discrete_axis axis_x
        {
            get { return this._axis_x; }
            set { this._axis_x = value; }
        }

        public numeric_axis axis_y
        {
            get { return this._axis_y; }
            set { this._axis_y = value; }
        }

        public numeric_axis axis_ya
        {
            get { return this._axis_ya; }
            set { this._axis_ya = value; }
        }

        public Rect axis_y_area
        {
            get {
                double Sy = 10;//上边的区域不用显示，防止遮挡到标题。默认 = 10，防止遮挡到标题
                // The strip is plot_margin_x wide and as tall as plot_area. Its top is 0 in the
                // mini app, 10 for the normal and candle info bar layouts, plot_margin_y for
                // hide_axis_ya and 0 otherwise. The info bar test comes before hide_axis_ya, so
                // hide_axis_ya with a normal or candle info bar gets top 10.
                if (axis_ya_area_type == AxisAreaLayoutType.axis_ya_on_left || axis_ya_area_type == AxisAreaLayoutType.axis_hide_y_and_ya)
                {
                    return new Rect(0, 0, 0, 0);
                }
                else if (axis_ya_area_type == AxisAreaLayoutType.in_mini_app)
                {
                    return new Rect(new Point(0, 0), new Size(plot_margin_x, plot_area.Height));
                }
                else if (info_mine_bar_layout_type == InfoMineBarLayoutType.normal || info_mine_bar_layout_type == InfoMineBarLayoutType.candle)
                {
                    return new Rect(new Point(0, Sy), new Size(plot_margin_x, plot_area.Height));
                }
                else if (axis_ya_area_type == AxisAreaLayoutType.hide_axis_ya)
                {
                    return new Rect(new Point(0, plot_margin_y), new Size(plot_margin_x, plot_area.Height));
                }
                else
                {
                    return new Rect(new Point(0, 0), new Size(plot_margin_x, plot_area.Height));
                }
            }
        }
        public Rect axis_ya_area
        {
            get {
                double Sy = 10;//上边的区域不用显示，防止遮挡到标题。默认 = 10，防止遮挡到标题
                // Empty when the ya axis is hidden; placed at the left with top 10 when it is
                // moved there.
                if (axis_ya_area_type == AxisAreaLayoutType.hide_axis_ya || axis_ya_area_type == AxisAreaLayoutType.axis_hide_y_and_ya)
                {
                    return new Rect(0, 0, 0, 0);
                }
                else if (axis_ya_area_type == AxisAreaLayoutType.axis_ya_on_left)
                {
                    return new Rect(new Point(0, Sy), new Size(plot_margin_x, plot_area.Height));
                }
                else if (axis_ya_area_type == AxisAreaLayoutType.in_mini_app)
                {
                    // In the mini app the strip lies inside plot_area, its right edge on
                    // plot_area's right edge.
                    Point p = plot_area.TopRight;
                    return new Rect(new Point(p.X - plot_margin_x, p.Y), new Size(plot_margin_x, plot_area.Height));
                }
                else
                {
                    // Default: the strip starts at plot_area's top right corner, outside the plot.
                    // Example: ActualWidth 800, plot_margin_x 58, no offset and no jihe strip make
                    // plot_area span x 59 to 743, so this strip covers 743 to 801.
                    return new Rect(plot_area.TopRight, new Size(plot_margin_x, plot_area.Height));
                }

            }
        }

        public Rect axis_x_area
        {
            // Zero height: only its left edge, width and vertical position are meaningful, and
            // they match plot_area's bottom edge.
            get { return new Rect(this.plot_area.BottomLeft, new Size(this.plot_area.Width, 0)); }
        }
        public Boolean has_jihe
        {
            get { return _has_jihe; }
            set { _has_jihe = value; }
        }
        public Rect jihe_area
        {
            get {
                // When has_jihe is false this returns a zero-size rect at the origin, so plot_area
                // subtracts a width of 0 and the plot keeps its full width.
                if (has_jihe)
                {
                    if ((info_mine_bar_layout_type == InfoMineBarLayoutType.normal || info_mine_bar_layout_type == InfoMineBarLayoutType.candle))
                    {
                        double Sy = 10;//上边的区域不用显示，防止遮挡到标题。默认 = 10，防止遮挡到标题
                        double Sw = this.jihe_area_width;
                        // Example: ActualHeight 300 and plot_margin_y 21 give Sh = 300 - 10 - 21 =
                        // 269. The strip is placed at (plot_margin_x, 10), level with plot_area's
                        // top of 10 in the same layout.
                        double Sh = this.ActualHeight - Sy - this.plot_margin_y;
                        // Clamped so a canvas not yet measured yields a zero height rather than a
                        // negative one.
                        Sh = Sh < 0 ? 0 : Sh;
                        return new Rect(new Point(this.plot_margin_x, Sy), new Size(Sw, Sh));
                    } else
                    {
                        double Sw = this.jihe_area_width;
                        double Sh = this.ActualHeight - this.plot_margin_y;
                        Sh = Sh < 0 ? 0 : Sh;
                        return new Rect(new Point(this.plot_margin_x, 2), new Size(Sw, Sh));
                    }                    
                }
                else { return new Rect(); }
            }
            set
            {
                // X, Y and height of the assigned rect are dropped; the getter always recomputes
                // them.
                this.jihe_area_width = value.Width;
            }
        }
        public Rect plot_area
        {
            get {

                double Sx, Sy, Sw, Sh, Sw1, Sh1;
                Rect rect;
                //竖屏
                //不用考虑分时图右边的Y坐标轴之外会不会左右拉伸。
                if (axis_ya_area_type == AxisAreaLayoutType.axis_ya_on_left)
                {
                    // Side effect: this getter writes plot_margin_y. Example: ActualWidth 800,
                    // plot_margin_x 58 and ActualHeight 400 give a 726 x 370 rect at (58, 9).
                    this.plot_margin_y = 9;
                    Sy = 9;
                    Sw = this.ActualWidth - this.plot_margin_x - 16;
                    Sw = Sw < 0 ? 0 : Sw;
                    //左右最后弹性的时候 margin_right 到右边的距离大一半
                    Sh = this.ActualHeight - this.plot_margin_y - 21;//这里为了显示图的完整耗去高度21px，确保X轴的所有东西都显示完整
                    Sh = Sh < 0 ? 0 : Sh;

                    return new Rect(new Point(this.plot_margin_x, this.plot_margin_y), new Size(Sw, Sh));
                }
                else if (axis_ya_area_type == AxisAreaLayoutType.hide_axis_ya)
                {
                    // Same geometry as axis_ya_on_left; neither jihe_area nor
                    // last_x_right_offset_value plays a part here.
                    this.plot_margin_y = 9;
                    Sy = 9;
                    Sw1 = this.ActualWidth;
                    Sw = Sw1 - this.plot_margin_x - 16;
                    Sw = Sw < 0 ? 0 : Sw;
                    //左右最后弹性的时候 margin_right 到右边的距离大一半
                    Sh1 = this.ActualHeight;
                    Sh = Sh1 - this.plot_margin_y - 21;//这里为了显示图的完整耗去高度21px，确保X轴的所有东西都显示完整
                    Sh = Sh < 0 ? 0 : Sh;
                    return new Rect(new Point(this.plot_margin_x, this.plot_margin_y), new Size(Sw, Sh));
                }
                else if (axis_ya_area_type == AxisAreaLayoutType.axis_hide_y_and_ya)
                {
                    //左右最后弹性的时候 margin_right 到右边的距离大一半
                    Sw = (ActualWidth - this.plot_margin_x * 2) + grid_lines.last_x_right_offset_value;
                    // The clamp runs before 85 is added, so the returned width is never below 85.
                    // The rect starts at x 15, y 0 and ignores the jihe strip.
                    Sw = Sw < 0 ? 0 : Sw;
                    Sh = ActualHeight - this.plot_margin_y;
                    Sh = Sh < 0 ? 0 : Sh;
                    double y = 0;
                    double axis_ya_area_left = 15;//左边不需要给Y轴留区域了
                    return new Rect(new Point(axis_ya_area_left, y), new Size(Sw + 85, Sh));
                }
                else if (axis_ya_area_type == AxisAreaLayoutType.in_mini_app)
                {
                    //左右最后弹性的时候 margin_right 到右边的距离大一半
                    Sw = (ActualWidth + this.grid_lines.last_x_right_offset_value) - jihe_area.Width;
                    Sw = Sw < 0 ? 0 : Sw;
                    Sh = this.ActualHeight - this.plot_margin_y + 4;
                    Sh = Sh < 0 ? 0 : Sh;
                    double y = 0;
                    double x = 1 + jihe_area.Width;
                    return new Rect(new Point(x, y), new Size(Sw, Sh));
                }
                else if (info_mine_bar_layout_type == InfoMineBarLayoutType.normal || info_mine_bar_layout_type == InfoMineBarLayoutType.candle)
                {
                    //左右最后弹性的时候 margin_right 到右边的距离大一半
                    Sw = (ActualWidth - this.plot_margin_x * 2) + grid_lines.last_x_right_offset_value - jihe_area.Width;
                    Sw = Sw < 0 ? 0 : Sw;
                    Sh = ActualHeight - this.plot_margin_y - 10;
                    Sh = Sh < 0 ? 0 : Sh;
                    double y = 10;//上边的区域不用显示，防止遮挡到标题。默认 = 10，防止遮挡到标题
                    double x = this.plot_margin_x + 1 + jihe_area.Width;
                    return new Rect(new Point(x, y), new Size(Sw, Sh));
                }
                else
                {
                    //左右最后弹性的时候 margin_right 到右边的距离大一半
                    Sw = (ActualWidth - this.plot_margin_x * 2) + grid_lines.last_x_right_offset_value - jihe_area.Width;
                    Sw = Sw < 0 ? 0 : Sw;
                    Sh = ActualHeight - this.plot_margin_y;
                    Sh = Sh < 0 ? 0 : Sh;
                    double x = this.plot_margin_x + 1 + jihe_area.Width;
                    double y = 2;
                    return new Rect(new Point(x, y), new Size(Sw, Sh));
                }
            }
        }

        public void re_plot_all_serieses()
        {
            // Replots in serieses order, so the three constructor layers are redrawn before later
            // series unless they were removed.
            foreach (BaseSeries series in this.serieses)
            {
                series.replot();
            }
        }
        public void plot_axes()
        {
            this.axes.replot();
        }
        public void plot_gridlines()
        {
            this.grid_lines.replot();
        }

        #region Panel里处理serieses

        /// <summary>
        /// serieses doubles as the visual child list, so the rendered count and order come straight
        /// from it.
        /// </summary>
        protected override int VisualChildrenCount { get { return serieses.Count; } }
        protected override Visual GetVisualChild(int index)
        { 
            // An out-of-range index returns null instead of throwing.
            if (index < 0 || index >= serieses.Count) 
            { 
                return null; 
            } 
            return serieses[index]; 
        }

        public void add_series(BaseSeries _series, Boolean is_main_series = false)
        {
            _series.parent_canvas = this;
            this.serieses.Add(_series);
            // Registering the series as both visual and logical child puts it in the rendering
            // tree and in logical-tree resource lookup.
            this.AddVisualChild(_series);
            AddLogicalChild(_series);
            // Passing true replaces any earlier main_series; false leaves it unchanged.
            if (is_main_series == true)
            {
                main_series = _series;
            }
        }
        public void remove_series(BaseSeries _series)
        {
            // main_series and parent_canvas are left as they were, so removing the main series
            // does not clear main_series.
            this.serieses.Remove(_series);
            this.RemoveVisualChild(_series);
            this.RemoveLogicalChild(_series);
        }
        public BaseSeries get_hit_series(Point point)
        {
            // HitTest returns the topmost visual under the point, and series later in serieses
            // draw on top, so they win over earlier ones.
            HitTestResult hit = VisualTreeHelper.HitTest(this, point);
            if (hit == null || hit.VisualHit == null)
            {
                return null;
            }
            // The as cast yields null when the hit visual is not itself a BaseSeries.
            BaseSeries series = hit.VisualHit as BaseSeries;
            return series;
        }
        #endregion
    }//end class
}//end namespace

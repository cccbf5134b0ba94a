/*
 * Provides two series that each draw into a context opened by RenderOpen and always close it.
 * AxesSeries draws parent_canvas's x axis and its y and ya axes with configurable ratio layouts.
 * RectangleSeries fills a vertical band between two x positions across the full plot height, using
 * a brush that it refreshes when the theme changes. Both return 0 from move_mouse_offset and throw
 * from get_move_next_point.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Module.Charting {
    /// <summary>
    /// 平行的两条直线：坐标轴，只有一个值 。
    /// </summary>
    public class AxesSeries : BaseSeries {
        /// <summary>
        /// Both layouts default to Misc.average_layout(1) and can only be replaced through the
        /// write-only properties.
        /// </summary>
        List<double> _x_ratios = Misc.average_layout(1);
        /// <summary>
        /// 设置坐标轴x比例
        /// </summary>
        public List<double> x_ratios { set { _x_ratios = value; } }
        List<double> _y_ratios = Misc.average_layout(1);
        /// <summary>
        /// 设置坐标轴y比例
        /// </summary>
        public List<double> y_ratios { set { _y_ratios = value; } }

        public override void plot(ISeriesData series_data) {
            var dc = RenderOpen();
            // The x axis is drawn only when the bottom margin is more than 8, so a smaller margin
            // leaves it out.
            if (parent_canvas.plot_margin_y > 8) {
                parent_canvas.axis_x.plot_to_dc(dc, parent_canvas.axis_x_area, axis_position.bottom, _x_ratios);
            }
            // When both y areas are empty rectangles, it stops after the x axis but still closes
            // the context.
            if (parent_canvas.axis_y_area == new Rect(0, 0, 0, 0) && parent_canvas.axis_ya_area == new Rect(0, 0, 0, 0)) {
                dc.Close();
                return;
            }
            parent_canvas.axis_y.plot_to_dc(dc, parent_canvas.axis_y_area, axis_position.left, _y_ratios);
            // While axis_ya draws, its auction_max is NaN; afterwards it is set to axis_y's value.
            // For example, if axis_y.auction_max is 5, ya draws with NaN and then holds 5.
            if (parent_canvas.axis_y.auction_max > 0) {
                var axis_y_last_auction_max = parent_canvas.axis_y.auction_max;
                parent_canvas.axis_ya.auction_max = Double.NaN;// 在集合竞价右侧坐标轴出现实线
                // The ya axis is drawn on the left or right depending on axis_ya_area_type.
                parent_canvas.axis_ya.plot_to_dc(dc, parent_canvas.axis_ya_area, parent_canvas.axis_ya_area_type == AxisAreaLayoutType.axis_ya_on_left ? axis_position.left : axis_position.right, _y_ratios);
                parent_canvas.axis_ya.auction_max = axis_y_last_auction_max;
            }
            else {
                parent_canvas.axis_ya.plot_to_dc(dc, parent_canvas.axis_ya_area, parent_canvas.axis_ya_area_type == AxisAreaLayoutType.axis_ya_on_left ? axis_position.left : axis_position.right, _y_ratios);
            }
            dc.Close();
        }
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time) {
            return 0;
        }
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 矩形。
    /// 黄线起点至终点
    /// </summary>
    public class RectangleSeries : BaseSeries, System.Windows.IWeakEventListener {
        /// <summary>
        /// 是否可以绘制
        /// </summary>
        public bool can_plot = false;

        public double linestart
        {
            get;set;
        }

        public double lineend
        {
            get;set;
        }


        /// <summary>
        /// Registers through the weak event manager, so the theme source does not keep this series
        /// alive just by holding a strong reference to it.
        /// </summary>
        public RectangleSeries() {
            Weldalio.Sdk.ThemeColorEventMananger.AddListener(Theme.current, this);
        }

        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e) {
            // Only swaps the brush; the new colour appears at the next plot.
            brush = Theme.ResourceBrush("statistic.Background");
            return true;
        }

        public Brush brush = Theme.ResourceBrush("statistic.Background");

        public override void plot(ISeriesData series_data) {
            DrawingContext dc = RenderOpen();
            // The context is still opened and closed when nothing is drawn: when start equals end
            // or can_plot is false.
            if (this.linestart == this.lineend || !can_plot) {
                dc.Close();
                return;
            }
            // lineend must not be less than linestart, because new Size throws ArgumentException
            // for a negative width. For example, 100 to 60 gives −40.
            dc.DrawRectangle(brush, null,
                new Rect(new Point(this.linestart, parent_canvas.plot_area.Top),
                   new Size(this.lineend - this.linestart, parent_canvas.plot_area.Height)));
            dc.Close();
        }

        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time) {
            return 0;
        }
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value) {
            throw new NotImplementedException();
        }
    }


}

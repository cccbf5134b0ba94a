using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The panel one chart of this part's engine draws on (for the packs,
    /// series, axes and the cross-line mask). It holds the series as visual children, the two value
    /// axes and the time axis, and lays out the plot area with the value-axis columns beside it,
    /// the opening-auction area on its left and the closing-auction and STAR-market after-hours
    /// areas on its right. Between BeginEditMode and EndEditMode the series keep the data they are
    /// given and are drawn once at the end.
    /// </summary>
    public class ChartCanvas : Panel
    {
        public static readonly double default_plot_margin_x = 58d;
        public static readonly double default_k_plot_margin_x = 99d;
        public static readonly double default_plot_margin_y = 21d;
        /// <summary>Room kept above the plot area for the chart's title.</summary>
        private const double title_room = 10;

        public chart_grid_mask mask;
        public AxisAreaLayoutType axis_ya_area_type;
        public InfoMineBarLayoutType info_mine_bar_layout_type = InfoMineBarLayoutType.normal;
        public double plot_margin_x = default_plot_margin_x;
        public double plot_margin_y = default_plot_margin_y;
        /// <summary>Gap between the plot area's left edge and the first candle.</summary>
        public double default_margin_x = 3.0;
        /// <summary>How much further right the tick chart's last point and grid line stand (0: none).</summary>
        public double xTickRightOffsete { get; set; }

        public date_time_discrete_axis axis_x { get; set; } = new date_time_discrete_axis();
        public numeric_axis axis_y { get; set; } = new numeric_axis();
        public numeric_axis axis_ya { get; set; } = new numeric_axis();

        public AxesSeries axes = new AxesSeries();
        public grid_lines_series grid_lines = new grid_lines_series();
        public RectangleSeries ranctange = new RectangleSeries();
        public BaseSeries main_series;
        public series_collection serieses = new series_collection();

        public bool has_jihe { get; set; }
        public bool has_kcb_jihe { get; set; }
        /// <summary>Width of the opening-auction area (toggled between 50 and 250 by a click).</summary>
        public double AuctionAreaWidth { get; set; } = 50;
        /// <summary>Width of the closing-auction area (toggled between 25 and 125 by a click).</summary>
        public double AuctionCloseAreaWidth { get; set; } = 25;
        private double kcb_area_width = 100;
        private int edit_depth;

        public ChartCanvas()
        {
            add_series(grid_lines);
            add_series(axes);
            add_series(ranctange);
            SetBackgroundKey("Brush.Module");
        }

        public void SetBackgroundKey(string background_key)
        {
            SetResourceReference(BackgroundProperty, background_key);
        }

        /// <summary>The series are not drawn until EndEditMode (calls nest).</summary>
        public void BeginEditMode()
        {
            edit_depth++;
        }

        /// <summary>Leaves edit mode; the outermost call draws every series once.</summary>
        public void EndEditMode()
        {
            if (edit_depth > 0 && --edit_depth == 0)
                re_plot_all_serieses();
        }

        public bool is_in_edit_mode => edit_depth > 0;

        private bool axis_ya_left => axis_ya_area_type == AxisAreaLayoutType.axis_ya_on_left;
        private bool both_axes_hidden => axis_ya_area_type == AxisAreaLayoutType.axis_hide_y_and_ya;

        /// <summary>Top of the plot area: below the title room in the normal and candle layouts.</summary>
        private double plot_top
        {
            get
            {
                if (axis_ya_left || axis_ya_area_type == AxisAreaLayoutType.hide_axis_ya)
                    return 9;
                if (both_axes_hidden || axis_ya_area_type == AxisAreaLayoutType.in_mini_app)
                    return 0;
                return info_mine_bar_layout_type == InfoMineBarLayoutType.normal || info_mine_bar_layout_type == InfoMineBarLayoutType.candle ? title_room : 2;
            }
        }

        private double close_width => has_jihe ? AuctionCloseAreaWidth : 0;
        private double kcb_width => has_kcb_jihe ? kcb_area_width : 0;

        /// <summary>
        /// The plot area with the closing-auction and after-hours areas still in it: left of it the
        /// value-axis column and the opening-auction area, the time axis' row below it.
        /// </summary>
        private Rect plot_bounds
        {
            get
            {
                double left, width, height;
                double top = plot_top;
                double jihe = has_jihe ? AuctionAreaWidth : 0;
                if (axis_ya_left || axis_ya_area_type == AxisAreaLayoutType.hide_axis_ya)
                {
                    left = plot_margin_x;
                    width = ActualWidth - plot_margin_x - 16;
                    height = ActualHeight - top - 21;
                }
                else if (both_axes_hidden)
                {
                    left = 15;
                    width = ActualWidth - 30;
                    height = ActualHeight - plot_margin_y;
                }
                else if (axis_ya_area_type == AxisAreaLayoutType.in_mini_app)
                {
                    left = 1 + jihe;
                    width = ActualWidth + grid_lines.last_x_right_offset_value - jihe;
                    height = ActualHeight - plot_margin_y + 4;
                }
                else
                {
                    left = plot_margin_x + 1 + jihe;
                    width = ActualWidth - plot_margin_x * 2 + grid_lines.last_x_right_offset_value - jihe;
                    height = ActualHeight - plot_margin_y - top;
                }
                return new Rect(left, top, Math.Max(0, width), Math.Max(0, height));
            }
        }

        public Rect plot_area
        {
            get
            {
                Rect bounds = plot_bounds;
                bounds.Width = Math.Max(0, bounds.Width - close_width - kcb_width);
                return bounds;
            }
        }

        public Rect axis_y_area
        {
            get
            {
                if (axis_ya_left || both_axes_hidden || axis_ya_area_type == AxisAreaLayoutType.hide_axis_y)
                    return new Rect(0, 0, 0, 0);
                Rect plot = plot_area;
                return new Rect(0, plot.Top, plot_margin_x, plot.Height);
            }
        }

        public Rect axis_ya_area
        {
            get
            {
                if (both_axes_hidden || axis_ya_area_type == AxisAreaLayoutType.hide_axis_ya)
                    return new Rect(0, 0, 0, 0);
                Rect plot = plot_area;
                if (axis_ya_left)
                    return new Rect(0, plot.Top, plot_margin_x, plot.Height);
                if (axis_ya_area_type == AxisAreaLayoutType.in_mini_app)
                    return new Rect(plot.Right - plot_margin_x, plot.Top, plot_margin_x, plot.Height);
                return new Rect(plot.Right + close_width + kcb_width, plot.Top, plot_margin_x, plot.Height);
            }
        }

        public Rect axis_x_area
        {
            get { return new Rect(plot_area.BottomLeft, new Size(plot_area.Width, 0)); }
        }

        /// <summary>The opening-auction area, left of the plot area; setting it sets its width.</summary>
        public Rect jihe_area
        {
            get
            {
                if (!has_jihe)
                    return new Rect();
                Rect plot = plot_area;
                return new Rect(plot.Left - AuctionAreaWidth, plot.Top, AuctionAreaWidth, plot.Height);
            }
            set { AuctionAreaWidth = value.Width; }
        }

        /// <summary>The closing-auction area, right after the plot area.</summary>
        public Rect AuctionCloseArea
        {
            get
            {
                if (!has_jihe)
                    return new Rect();
                Rect plot = plot_area;
                return new Rect(plot.Right, plot.Top, AuctionCloseAreaWidth, plot.Height);
            }
        }

        /// <summary>The STAR-market after-hours area, after the closing auction; setting it sets its width.</summary>
        public Rect KCB_jihe_area
        {
            get
            {
                if (!has_kcb_jihe)
                    return new Rect();
                Rect plot = plot_area;
                return new Rect(plot.Right + close_width, plot.Top, kcb_area_width, plot.Height);
            }
            set { kcb_area_width = value.Width; }
        }

        public void re_plot_all_serieses()
        {
            foreach (BaseSeries series in serieses)
                series.replot();
        }

        public void plot_axes()
        {
            axes.replot();
        }

        public void plot_gridlines()
        {
            grid_lines.replot();
        }

        protected override int VisualChildrenCount => serieses.Count;

        protected override Visual GetVisualChild(int index)
        {
            return index >= 0 && index < serieses.Count ? serieses[index] : null;
        }

        public void add_series(BaseSeries series, bool is_main_series = false)
        {
            series.parent_canvas = this;
            serieses.Add(series);
            AddVisualChild(series);
            AddLogicalChild(series);
            if (is_main_series)
                main_series = series;
        }

        public void remove_series(BaseSeries series)
        {
            serieses.Remove(series);
            RemoveVisualChild(series);
            RemoveLogicalChild(series);
        }
    }
}

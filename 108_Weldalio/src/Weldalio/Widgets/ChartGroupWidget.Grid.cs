using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The members of the chart group's grid that its partials, packs and masks call (as the older
    /// chart_group_Widget's): the
    /// tests whether a point or the mouse is off the charts, the cross line at the mouse, the float window updates, the
    /// trend axis shared with the other charts, the candle chart's title bar.
    /// </summary>
    public partial class ChartGroupWidget
    {
        /// <summary>
        /// Whether a point of the grid mask is off the charts: left of the grid, over the value-axis
        /// margin at the right, over the 24 high mask bar at the top, or below the grid.
        /// </summary>
        public bool is_out_chart_grid(Point point)
        {
            return point.X < 0 || point.X > chart_grid.ActualWidth - ChartCanvas.default_plot_margin_x
                || point.Y < 24 || point.Y > chart_grid.ActualHeight;
        }

        /// <summary>
        /// Whether the mouse is off the charts.
        /// </summary>
        public bool is_out_chart_grid()
        {
            return is_out_chart_grid(Mouse.GetPosition(grid_mask));
        }

        /// <summary>
        /// Whether the mouse is off the chart grid (the 24 high mask bar at the top counts as off); when it
        /// is, a fixed float window is hidden and, if asked, the cross line.
        /// </summary>
        bool is_out_of_chart_grid(bool is_hide_cross = true)
        {
            Point point = Mouse.GetPosition(chart_grid);
            if (point.X < 0 || point.X > chart_grid.ActualWidth || point.Y < 24 || point.Y > chart_grid.ActualHeight)
            {
                if (!is_can_move_float)
                {
                    summary_box.Visibility = Visibility.Hidden;
                }
                if (is_hide_cross)
                {
                    grid_mask.hide_all();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the cross line and the slider to the mouse.
        /// </summary>
        public void update_cross_and_slider()
        {
            replied_update_slider(Mouse.GetPosition(grid_mask));
        }

        /// <summary>
        /// The float window follows the mouse; its figures are those under the cross line while the
        /// cross line is on and a chart reports them.
        /// </summary>
        private void mouse_move_update(Point position, Point cross_line_position)
        {
            if (menu_is_show_cross_line && chart_which_has_summary_reporter != null)
            {
                UpdateUiInfo(position, cross_line_position);
            }
            FloatWindowLocationUpdate(position, cross_line_position);
        }

        /// <summary>
        /// After new data, the float window's figures again at the cross line (the mask's x) for the given
        /// point, while the cross line is on and a chart reports them.
        /// </summary>
        private void replied_updatefloat(Point position)
        {
            if (!menu_is_show_cross_line || chart_which_has_summary_reporter == null)
            {
                return;
            }
            UpdateUiInfo(position, new Point(grid_mask.mouse_x_value, position.Y));
        }

        /// <summary>
        /// The candle chart's title bar, docked in this order: the period name (not in the right_likeGT style),
        /// the security name, the indicator box when asked, the moving-average panel, the overlay grid (three
        /// Auto columns).
        /// </summary>
        private void set_candle_pack_title_bar(ChartWidget candle_navi, bool show_index_set_combox)
        {
            candle_navi.core_chart.top_bar.Content = title_dock_panel;
            if (_chart_style_type != ChartGroupType.right_likeGT)
            {
                title_dock_panel.Children.Add(r_k_name_lab);
            }
            title_dock_panel.Children.Add(security_name_lab);
            if (show_index_set_combox)
            {
                IndexSetCombox = MakeCombox();
                title_dock_panel.Children.Add(IndexSetCombox);
            }
            title_dock_panel.Children.Add(title_ma_panel);
            title_dock_panel.Children.Add(title_dock_over_lap);
            DockPanel.SetDock(title_dock_over_lap, Dock.Left);
            for (int i = 0; i < 3; i++)
            {
                title_dock_over_lap.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
        }

        /// <summary>
        /// The trend chart's days shown and auction area, given to every visible chart's time axis, so the
        /// other charts show the trend's time under the mouse.
        /// </summary>
        public void update_other_chart_axis(bool is_mulity_trend, int mulity_count, bool has_jihe)
        {
            foreach (ChartWidget chart in chart_grid.Children)
            {
                if (chart.IsVisible)
                {
                    chart.series_pack.parent_canvas.axis_x.is_mulity_trend = is_mulity_trend;
                    chart.series_pack.parent_canvas.axis_x.mulity_count = mulity_count;
                    chart.series_pack.parent_canvas.has_jihe = has_jihe;
                }
            }
        }

        /// <summary>
        /// A multi-day futures trend's session starts (each day's first time and its trading day), given
        /// to every visible chart's time axis, so the other charts label their days as the trend does.
        /// </summary>
        public void update_other_chart_axis_mulity_future(SortedDictionary<DateTime, DateTime> future_first_index)
        {
            foreach (ChartWidget chart in chart_grid.Children)
            {
                if (chart.IsVisible)
                {
                    chart.series_pack.parent_canvas.axis_x.FutureFirstIndex = future_first_index;
                }
            }
        }
    }
}

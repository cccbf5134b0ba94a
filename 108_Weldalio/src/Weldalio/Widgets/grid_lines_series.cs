/*
 * Renders the background grid of a chart. Vertical lines go at fractions of the plot width taken
 * from x_ratios. Horizontal lines go at heights built by summing y_ratios. For minute periods,
 * extra dashed vertical lines mark stick positions. plot resets list_need_thick and recomputes
 * x_ratios by chart family, then hands the lists to plot_single_way_grid_line, which picks thick
 * or normal pens per line. get_x_right_offset_value stores its result in
 * last_x_right_offset_value, and GetAuctionCloseOffset reads it back, so GetAuctionCloseOffset
 * sees -4 until the first call.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Weldalio.Core;
    using Weldalio.Sdk;
    using Weldalio.UI;

    public class grid_lines_series : BaseSeries
    {
        /// <summary>
        /// This value extends the right end of every horizontal line and shifts a vertical line at
        /// ratio 1. For candle charts it is reset on each pass from the canvas. When x_count is
        /// positive it comes from get_x_right_offset_value. Otherwise it keeps whatever
        /// xRightOffsetValue last set.
        /// </summary>
        private double x_right_offset_value = 0;
        public bool IsMiniApp;
        /// <summary>
        /// Grid lines at the left edge start this many units left of the plot area.
        /// </summary>
        private double x_offset_value = 2;
        /// <summary>
        /// Only a positive count makes plot_single_way_grid_line compute the right offset from
        /// get_x_right_offset_value. It is set through set_axis_count.
        /// </summary>
        public int x_count = -1;

        WeldalioPen NormalPen = new WeldalioPen
        {
            Brushkey = BrushKeys.L1
        };

        WeldalioPen Thick3Pen = new WeldalioPen
        {
            Brushkey = BrushKeys.L1,
            Thickness = 3
        };

        double m_stick_width = 5;
        double m_stick_interval = 2;
        /// <summary>
        /// On candle plots, axis_x.CaculateGridLines fills this list. It is then matched by exact
        /// double equality against each vertical ratio to choose the thick pen.
        /// </summary>
        List<double> list_need_thick = new List<double> { };
        List<double> _x_ratios = Misc.average_layout(1);
        List<double> _y_ratios = Misc.average_layout(1);

        public grid_lines_series() : base()
        {
            // do nothing
        }

        /// <summary>
        /// 主题颜色改变时，负责重新绘制。
        /// </summary>
        public override void DoThemeColorChanged()
        {
            this.replot();
        }

        void HandleColorProfileChanged(object sender, EventArgs e)
        {
            this.replot();
        }

        public double xRightOffsetValue
        {
            get
            {
                return x_right_offset_value;
            }

            set
            {
                x_right_offset_value = value;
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

        public List<double> x_ratios
        {
            get
            {
                return _x_ratios;
            }

            set
            {
                _x_ratios = value;
            }
        }

        public List<double> y_ratios
        {
            get
            {
                return _y_ratios;
            }

            set
            {
                _y_ratios = value;
            }
        }

        /// <summary>
        /// 绘制一条线的动作。
        /// </summary>
        public override void plot(ISeriesData series_data)
        {
            if (!parent_canvas.IsVisible) return;
            DrawingContext dc = RenderOpen();
            // The list is cleared on every pass so that thick markers from an earlier layout do
            // not carry over.
            list_need_thick = new List<double> { };
            // For candle charts this call fills list_need_thick. Candle also takes the next
            // branch, so x_ratios ends as Misc.average_layout(1) while list_need_thick keeps what
            // this call produced.
            if (family == chart_family.candle)
            {
                x_ratios = parent_canvas.axis_x.CaculateGridLines(parent_canvas.plot_area, ref list_need_thick);
            }
            if (family == chart_family.cfHorizontalBar || family == chart_family.cfKxyd || family == chart_family.candle)
            {
                x_ratios = Misc.average_layout(1);
            }
            // Dashed stick lines are drawn only for periods from one_min to sixty_min inclusive,
            // and only when axis_x.isSHfundBond is set.
            if (parent_canvas.axis_x._period.Id() >= Periods.one_min.Id()
                && parent_canvas.axis_x._period.Id() <= Periods.sixty_min.Id()
                && parent_canvas.axis_x.isSHfundBond)
            {
                //绘制短周期的竖虚线
                var gridlines_Index = parent_canvas.axis_x.CaculateUnderDayPeriodRatio(parent_canvas.axis_x._period);
                plot_UnderPeriod_dashed_grid_line(parent_canvas, dc, gridlines_Index);
            }

            // Vertical lines are drawn before horizontal ones, so where they cross, the horizontal
            // lines are painted on top.
            plot_single_way_grid_line(parent_canvas, dc, gridline_orientation.vertical, x_ratios);
            plot_single_way_grid_line(parent_canvas, dc, gridline_orientation.horizontal, y_ratios);
            dc.Close();
        }

        bool isUnderDayPeriod
        {
            // This is true only for the cfHorizontalBar family with a period between one_min and
            // sixty_min inclusive.
            get { return family == chart_family.cfHorizontalBar && parent_canvas.axis_x._period.Id() >= Periods.one_min.Id() && parent_canvas.axis_x._period.Id() <= Periods.sixty_min.Id(); }
        }

        public void plot_UnderPeriod_dashed_grid_line(ChartCanvas parent_canvas,
                                                      DrawingContext dc,
                                                      List<int> gridline_index)
        {
            double _height = parent_canvas.plot_area.Height;
            // Nothing is drawn for an empty list. Nothing is drawn either when the lines would be
            // packed closer than 20 units apart on average.
            if (gridline_index.Count == 0) return;
            if (parent_canvas.plot_area.Width / gridline_index.Count < 20) return;
            var pen = Theme.Pens.MakePen(BrushKeys.L1, 1, new DashStyle(new List<double> { 3, 3 }, 1));
            foreach (var index in gridline_index)
            {
                // This gives the centre of stick number index. For example, index 3 with width 5,
                // interval 2 and margin 10 gives 3 × 7 + 10 + 2.5 = 33.5.
                double pos = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + stick_width / 2;
                Point start_point1 = new Point(pos, 0);
                Point end_point1 = new Point(pos, _height);

                // The pen is frozen once, on the first line, and the same frozen pen is reused for
                // the rest.
                if (!pen.IsFrozen)
                    pen.Freeze();
                dc.DrawLine(pen,
                            Misc.fix_new_point(to_chart_point(start_point1)),
                            Misc.fix_new_point(to_chart_point(end_point1)));
            }
        }

        /// <summary>
        /// 绘制一个方向的网格线。
        /// </summary>
        /// <param name="parent_canvas">网格所在的 canvas, <paramref name="dc"/> 绘图的 DrawingContext，<paramref name="orientation"/> 方位，<paramref name="gridline_percentages"/> 网格比例的 list。</param>
        public void plot_single_way_grid_line(ChartCanvas parent_canvas,
                                              DrawingContext dc,
                                              gridline_orientation orientation,
                                              List<double> gridline_percentages)
        {
            double percentage = 0.0;
            double _width = parent_canvas.plot_area.Width;
            double _height = parent_canvas.plot_area.Height;
            // last_y holds the height of the last horizontal line that counts for spacing.
            // out_of_range_count counts the lines drawn, and range_count counts the entries seen.
            double last_y = 0d;
            short out_of_range_count = 0;
            short range_count = 0;
            if (family == chart_family.candle)
            {
                x_right_offset_value = parent_canvas.xTickRightOffsete;
            }
            else if (x_count > 0)
            {
                x_right_offset_value = get_x_right_offset_value();
            }

            // Horizontal lines use the running sum of the entries, but vertical lines use each
            // entry as it stands.
            foreach (double gridline_percent in gridline_percentages)
            {
                percentage += gridline_percent;
                range_count++;
                if (orientation == gridline_orientation.horizontal)
                {
                    double x = 0.0 - x_offset_value;
                    double y = _height * (1.0 - percentage);
                    // A horizontal line is skipped when it falls within 24 units of the last
                    // counted line, unless it is the top line (sum ≥ 0.999) or the exempt
                    // next-to-last case. For example, with height 100 and five ratios of 0.2, the
                    // lines at y = 80 and 60 are drawn, 40 is skipped (gap 20), 20 is drawn (gap
                    // 40) and 0 is drawn as the top.
                    if (!(last_y > 0 && last_y - y < 24 && percentage < 0.999 && !(out_of_range_count == 1 && range_count == gridline_percentages.Count - 1)))
                    {
                        out_of_range_count++;
                        // The first drawn line never sets last_y, so the second line is always
                        // drawn.
                        if (range_count != 1) last_y = y;
                        double width = _width;

                        // The right end goes past the plot width by the right offset, less 1.5.
                        width += x_right_offset_value - 1.5;
                        // A line landing exactly on the top edge is moved down to 0.5.
                        if (y > -0.0000001 && y < 0.0000001) y = 0.5;
                        double y_r = y;
                        Point start_point1 = new Point(x, Misc.fix_position_value(y));
                        Point end_point1 = new Point(width, Misc.fix_position_value(y_r));
                        // The thick pen marks the line whose axis value, rounded to 4 decimals,
                        // equals the y axis base_value. This applies only when the axis asks for
                        // it and the chart is not IsMiniApp.
                        if (parent_canvas.axis_y.if_need_thick_grid_line
                            && Math.Round(parent_canvas.axis_y.ratio_to_value(percentage), 4) == parent_canvas.axis_y.base_value
                            && !IsMiniApp)
                        {
                            dc.DrawLine(Thick3Pen.FormatPen(),
                                        Misc.fix_gridline_point(to_chart_point(start_point1)),
                                        Misc.fix_gridline_point(to_chart_point(end_point1)));
                        }
                        else
                        {
                            dc.DrawLine(NormalPen.FormatPen(),
                                        Misc.fix_gridline_point(to_chart_point(start_point1)),
                                        Misc.fix_gridline_point(to_chart_point(end_point1)));
                        }
                    }
                }
                else if (orientation == gridline_orientation.vertical)
                {
                    // For example, with width 400 an entry of 0.25 puts the line at x = 100. An
                    // entry of 0 moves 2 units left, and an entry near 1 moves right by the right
                    // offset.
                    double x = _width * gridline_percent;
                    if (gridline_percent == 0) x -= x_offset_value;
                    if (gridline_percent > 0.9999 && gridline_percent < 1.0001) x += x_right_offset_value;
                    double y = 0.0;
                    double width = x;
                    double y_r = _height;
                    Point start_point1 = new Point(x, y);
                    Point end_point1 = new Point(width, y_r);
                    if (family == chart_family.candle && !IsMiniApp)
                    {
                        // Contains compares doubles exactly, so only ratios identical to those
                        // from CaculateGridLines get the thick pen.
                        if (list_need_thick.Contains(gridline_percent))
                        {
                            dc.DrawLine(Thick3Pen.FormatPen(),
                                        Misc.fix_gridline_point(to_chart_point(start_point1)),
                                        Misc.fix_gridline_point(to_chart_point(end_point1)));
                        }
                        else
                        {
                            dc.DrawLine(NormalPen.FormatPen(),
                                        Misc.fix_gridline_point(to_chart_point(start_point1)),
                                        Misc.fix_gridline_point(to_chart_point(end_point1)));
                        }
                    }
                    else
                    {
                        dc.DrawLine(NormalPen.FormatPen(),
                                    Misc.fix_gridline_point(to_chart_point(start_point1)),
                                    Misc.fix_gridline_point(to_chart_point(end_point1)));
                    }

                    // For multi-trend axes a second line is drawn over the same position, snapped
                    // with Misc.fix_new_point.
                    if (parent_canvas.axis_x.is_mulity_trend)
                    {
                        // The first and last entries, and any index at or beyond mulity_count, get
                        // the normal pen. Entries in between get the thick pen. IndexOf finds the
                        // first match, so duplicate ratios share the first one's index.
                        if (gridline_percentages.IndexOf(gridline_percent) == 0
                            || gridline_percentages.IndexOf(gridline_percent) == gridline_percentages.Count - 1
                            || gridline_percentages.IndexOf(gridline_percent) >= parent_canvas.axis_x.mulity_count)
                        {
                            dc.DrawLine(NormalPen.FormatPen(),
                                        Misc.fix_new_point(to_chart_point(start_point1)),
                                        Misc.fix_new_point(to_chart_point(end_point1)));
                        }
                        else
                        {
                            dc.DrawLine(Thick3Pen.FormatPen(),
                                        Misc.fix_new_point(to_chart_point(start_point1)),
                                        Misc.fix_new_point(to_chart_point(end_point1)));
                        }
                    }
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }

        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }

        public void set_axis_count(int count)
        {
            x_count = count;
        }

        /// <summary>
        /// 用于修正K线分时中grid_lines与K线的对齐关系，横轴分为轴x分为x_count份，每份与之后的柱子约为1块合适大小，有时（比如平安银间）会画出边界。
        /// </summary>
        public double get_x_right_offset_value()
        {
            if (x_count <= 0) return 0;
            // This truncates the start of the last band to whole units, then adds 2 and subtracts
            // the width. For example, x_count 4 and width 403 give (int)302.25 + 2 - 403 = -99.
            double result = ((int)(((double)x_count - 1) / (double)(x_count) * parent_canvas.plot_area.Width) + 2 - parent_canvas.plot_area.Width);//k线网格线不与刻度对齐

            // The result is kept for GetAuctionCloseOffset.
            last_x_right_offset_value = result;
            return result;
        }

        public double last_x_right_offset_value = -4;

        public double KCBOffset = 8;

        /// <summary>
        /// 用于修正K线分时中grid_lines与K线的对齐关系，stick_width为一个交易日中一个集合竞价的持续时间总和一秒钟对应的长度，stick_interval为两个交易日之间的间隔
        /// </summary>
        /// <returns>
        /// 竖线往右移动的偏移量
        /// </returns>
        public double GetAuctionCloseOffset()
        {
            // This subtracts the whole-unit width of 1/120 of the plot area and adds 2. For
            // example, last offset -99 and width 403 give -99 - 3 + 2 = -100.
            double maxDecimals = 1.0 / 120;
            return last_x_right_offset_value - (int)(maxDecimals * parent_canvas.plot_area.Width) + 2;
        }

        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Draws elbow connectors, each labelled 顶背离 or 底背离, that join an earlier anchor bar (a1_index,
 * a1_value) to a later bar (index, value). Points with is_Ding_Bei_li set use the fall pen and
 * brush; the others use the rise pen and brush. Both kinds share the same x computation and
 * horizontal clipping against the plot area. They differ in how the vertical segment is clipped at
 * the top and bottom.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class macd_ding_beili_point : i_series_point
    {
        public double a1_value;
        public DateTime a1_date_time;
        public int a1_index;
        public double value;
        public DateTime date_time;
        public int index;
        /// <summary>
        /// Defaults to true, so a point drawn without setting it uses the fall styling.
        /// </summary>
        public bool is_Ding_Bei_li = true;
        /// <summary>
        /// Default point: values and indexes 0, and both dates set to the current time.
        /// </summary>
        public macd_ding_beili_point()
        {
            value = 0;
            index = 0;
            a1_value = 0;
            date_time = System.DateTime.Now;
            a1_index = 0;
            a1_date_time = System.DateTime.Now;
        }
        public macd_ding_beili_point(double value, DateTime date_time, int index,
            double a1_value, DateTime a1_date_time, int a1_index, bool is_Ding_Bei_li)
        {
            this.value = value;
            this.index = index;
            this.date_time = date_time;
            this.a1_value = a1_value;
            this.a1_index = a1_index;
            this.a1_date_time = a1_date_time;
            this.is_Ding_Bei_li = is_Ding_Bei_li;
        }

        public object user_data { get; set; }
    }
    public class macd_ding_beili_series_data : ISeriesData
    {
        public List<macd_ding_beili_point> points = new List<macd_ding_beili_point>();

        public bool is_empty
        {
            get { return points.Count == 0; }
        }

        private double m_stick_width = 5;
        public double stick_width { get { return m_stick_width; } set { m_stick_width = value; } }

        private double m_stick_interval = 2;
        public double stick_interval { get { return m_stick_interval; } set { m_stick_interval = value; } }
    }
    /// <summary>
    /// Holds the same point list as macd_ding_beili_series_data but without bar sizes; plot accepts
    /// only macd_ding_beili_series_data.
    /// </summary>
    public class MacdDingBeiLiSeriesData
    {
        public List<macd_ding_beili_point> points = new List<macd_ding_beili_point>();

        public bool is_empty
        {
            get { return points.Count == 0; }
        }
    }
    public class macd_ding_beili_series : BaseSeries
    {
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }

        public override void plot(ISeriesData series_data)
        {
            if (!this.parent_canvas.IsVisible)
            {
                return;
            }
            // With is_show off, or with missing, empty or mismatched data, the drawing is left
            // empty.
            if (!is_show || series_data == null || series_data.is_empty || series_data as macd_ding_beili_series_data == null)
            {
                RenderOpen().Close();
                return;
            }
            Point offset_point = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;
            double leftLine = parent_canvas.plot_area.TopLeft.X;
            macd_ding_beili_series_data tmp_series_data = series_data as macd_ding_beili_series_data;
            double double_stick_width = tmp_series_data.stick_width;
            DrawingContext dc = RenderOpen();
            // x of bar 0's centre: the left edge plus half a bar. Bar i then sits at i × (width +
            // gap) + default_margin_x + left_X.
            double left_X = leftLine + double_stick_width / 2;
            foreach (var ppt in tmp_series_data.points)
            {
                if (ppt.is_Ding_Bei_li)
                {
                    int a1_index = ppt.a1_index;
                    // A point is drawn only when at least one of its two bars has a non-negative
                    // index.
                    if (ppt.index >= 0 || ppt.a1_index >= 0)
                    {
                        // An anchor before the first bar moves to bar 0 while the later bar is
                        // valid.
                        if (ppt.index >= 0 && ppt.a1_index < 0)
                        {
                            a1_index = 0;
                        }
                        // Example: a1_index 10, width 5, gap 2, margin 0 and left edge 50 give 70
                        // + 0 + 52.5 = 122.5.
                        double x = a1_index * (tmp_series_data.stick_width + tmp_series_data.stick_interval)
                                    + parent_canvas.default_margin_x + left_X;
                        double ratio = parent_canvas.axis_y.value_to_ratio(ppt.a1_value, double.NaN);
                        double y = height * (1 - ratio) + offset_point.Y;
                        Point p1 = new Point(x, y);
                        p1 = Misc.fix_new_point(p1);
                        double x1 = ppt.index * (tmp_series_data.stick_width + tmp_series_data.stick_interval)
                                    + parent_canvas.default_margin_x + left_X;
                        Point p2 = polyline_point_to_drawing_point(ppt, offset_point, width, height);
                        // Only the y from the value is kept; x is replaced by the bar-index x.
                        p2.X = x1;
                        bool add = false;
                        // An anchor left of the area is pulled to the left edge, and a later bar
                        // right of the area is pulled to the right edge. add is set only when the
                        // later bar itself is visible, so the vertical segment is drawn only then.
                        // An anchor right of the area skips the point.
                        if (p1.X < parent_canvas.plot_area.Left)
                        {
                            if (p2.X > parent_canvas.plot_area.Right)
                            {
                                p1.X = parent_canvas.plot_area.Left;
                                p2.X = parent_canvas.plot_area.Right;
                            }
                            else
                            {
                                p1.X = parent_canvas.plot_area.Left;
                                add = true;
                            }
                        }
                        else if (p1.X >= parent_canvas.plot_area.Left && p1.X <= parent_canvas.plot_area.Right)
                        {
                            if (p2.X > parent_canvas.plot_area.Right)
                            {
                                p2.X = parent_canvas.plot_area.Right;
                            }
                            else
                            {
                                add = true;
                            }
                        }
                        else
                        {
                            continue;
                        }

                        // Horizontal segment at the anchor's y, drawn only when that y lies
                        // strictly inside the plot area.
                        if(p1.Y > parent_canvas.plot_area.Top && p1.Y<parent_canvas.plot_area.Bottom)
                        {
                            dc.DrawLine(Theme.Pens[PenKeys.DataFall], Misc.fix_y_point(p1), new Point(p2.X, Misc.fix_delta_yvalue(p1.Y)));
                        }
                        if (add)
                        {
                            // Later bar above the plot: nothing more is drawn for this point, not
                            // even its label.
                            if (p2.Y < parent_canvas.plot_area.Top)
                            {
                                continue;
                            }
                            // Later bar below the plot: it is clamped to the bottom. The point is
                            // dropped if the anchor is also below, and an anchor above is clamped
                            // to the top.
                            if (p2.Y > parent_canvas.plot_area.Bottom)
                            {
                                p2.Y = parent_canvas.plot_area.Bottom;
                                if (p1.Y > parent_canvas.plot_area.Bottom) continue;
                                if (p1.Y < parent_canvas.plot_area.Top) p1.Y = parent_canvas.plot_area.Top;
                            }
                            else if (p1.Y < parent_canvas.plot_area.Top || ratio == 0)
                            {
                                // Reached when the anchor lies above the top or its ratio is
                                // exactly 0; the vertical segment then ends at the top edge.
                                p1.Y = parent_canvas.plot_area.Top;
                            }
                            // Vertical segment at the later bar's x, from its y to the anchor's y.
                            dc.DrawLine(Theme.Pens[PenKeys.DataFall], p2, new Point(p2.X, Misc.fix_delta_yvalue(p1.Y)));
                        }
                        // The label sits at the later bar's x and the anchor's y, and is drawn
                        // even when add is false.
                        FormattedText dist_text = Theme.Fonts.MakeFormattedText("顶背离", Theme.Brushes[BrushKeys.DataFall], Theme.Fonts.Smaller);
                        dc.DrawText(dist_text, new Point(p2.X, p1.Y));
                    }
                }
                else
                {
                    // Same layout with the rise pen, but here a negative a1_index is used as it
                    // is.
                    int a1_index = ppt.a1_index;
                    if (ppt.index >= 0 || ppt.a1_index >= 0)
                    {
                        double x = a1_index * (tmp_series_data.stick_width + tmp_series_data.stick_interval)
                                    + parent_canvas.default_margin_x + left_X;
                        double y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.a1_value, double.NaN)) + offset_point.Y;
                        Point p1 = new Point(x, y);
                        p1 = Misc.fix_new_point(p1);
                        double x1 = ppt.index * (tmp_series_data.stick_width + tmp_series_data.stick_interval)
                                    + parent_canvas.default_margin_x + left_X;
                        Point p2 = polyline_point_to_drawing_point(ppt, offset_point, width, height);
                        p2.X = x1;
                        bool add = false;
                        if (p1.X < parent_canvas.plot_area.Left)
                        {
                            if (p2.X > parent_canvas.plot_area.Right)
                            {
                                p1.X = parent_canvas.plot_area.Left;
                                p2.X = parent_canvas.plot_area.Right;
                            }
                            else
                            {
                                p1.X = parent_canvas.plot_area.Left;
                                add = true;
                            }
                        }
                        else if (p1.X >= parent_canvas.plot_area.Left && p1.X <= parent_canvas.plot_area.Right)
                        {
                            if (p2.X > parent_canvas.plot_area.Right)
                            {
                                p2.X = parent_canvas.plot_area.Right;
                            }
                            else
                            {
                                add = true;
                            }
                        }
                        else
                        {
                            continue;
                        }
                        if (p1.Y > parent_canvas.plot_area.Top && p1.Y < parent_canvas.plot_area.Bottom)
                        {
                            dc.DrawLine(Theme.Pens[PenKeys.DataRise], Misc.fix_y_point(p1), new Point(p2.X, Misc.fix_delta_yvalue(p1.Y)));
                        }
                        if (add)
                        {
                            // Mirror of the fall-side clipping: a later bar above is clamped to
                            // the top, and the point is dropped if the anchor is also above; an
                            // anchor below is clamped to the bottom. A later bar below drops the
                            // point.
                            if (p2.Y < parent_canvas.plot_area.Top)
                            {
                                p2.Y = parent_canvas.plot_area.Top;
                                if (p1.Y < parent_canvas.plot_area.Top) continue;
                                if (p1.Y > parent_canvas.plot_area.Bottom) p1.Y = parent_canvas.plot_area.Bottom;
                            }
                            else
                            {
                                if (p2.Y > parent_canvas.plot_area.Bottom) continue;
                                if (p1.Y > parent_canvas.plot_area.Bottom) p1.Y = parent_canvas.plot_area.Bottom;
                            }
                            dc.DrawLine(Theme.Pens[PenKeys.DataRise], p2, new Point(p2.X, Misc.fix_delta_yvalue(p1.Y)));
                        }
                        FormattedText dist_text = Theme.Fonts.MakeFormattedText("底背离", Theme.Brushes[BrushKeys.DataRise], Theme.Fonts.Smaller);
                        dc.DrawText(dist_text, new Point(p2.X, p1.Y));
                    }
                }
                
            }
            dc.Close();

        }

        /// <summary>
        /// x comes from the date's ratio along the axis and y from the value's ratio, flipped so
        /// larger values sit higher. Both are offset by the plot's top-left corner and then snapped
        /// by Misc.fix_new_point.
        /// </summary>
        public Point polyline_point_to_drawing_point(macd_ding_beili_point ppt, Point offset_point
            , double width, double height)
        {
            double x = width * parent_canvas.axis_x.value_to_ratio(ppt.date_time, -1) + offset_point.X;
            double ratio = parent_canvas.axis_y.value_to_ratio(ppt.value, double.NaN);
            double y = height * (1 - ratio) + offset_point.Y;
            return Misc.fix_new_point( new Point(x, y));
        }

        /// <summary>
        /// Empties the drawing without needing any data.
        /// </summary>
        public void clear_data()
        {
            RenderOpen().Close();
        }

        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            return new Point();
        }
    }
}

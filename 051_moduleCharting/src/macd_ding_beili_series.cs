/*
 * Holds and draws divergence markers. Each point carries an end position (index, date_time, value)
 * and a start position (a1_index, a1_value), plus a flag that picks one of two mirrored drawing
 * styles. The series data holds the points and the bar width and spacing that plot uses to turn
 * bar indices into x positions. For each point, plot computes both x values from bar slots and
 * both y values from the y axis. It clips the marker to the plot area, then draws a horizontal leg
 * at the start level, a vertical leg at the end x when that end stays inside, and a text label
 * where the legs meet. Flagged points use the DataFall pen and brush, and the others use DataRise.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.Charting {
    public class macd_ding_beili_point : i_series_point {
        public double      value;
        public DateTime    date_time;
        public int         index;
        /// <summary>
        /// The a1 fields describe the marker's start: its bar index and the value that sets the
        /// horizontal leg's level. a1_date_time is not read by plot.
        /// </summary>
        public double a1_value;
        public DateTime a1_date_time;
        public int a1_index;
        /// <summary>
        /// Defaults to true, so a point built with the parameterless constructor is drawn in the
        /// DataFall style.
        /// </summary>
        public bool is_Ding_Bei_li = true;
        public macd_ding_beili_point() {
            value = 0;
            index = 0;
            a1_value = 0;
            date_time = DateTime.Now;
            a1_index = 0;
            a1_date_time = DateTime.Now;
        }

        public macd_ding_beili_point( double value, DateTime date_time, int index, double a1_value, DateTime a1_date_time, int a1_index, bool is_Ding_Bei_li) {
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

    /// <summary>
    /// plot reads stick_width and stick_interval from this object, not from the series, when it
    /// spaces the bars. The defaults are 5 and 2.
    /// </summary>
    public class macd_ding_beili_series_data : ISeriesData {
        public List< macd_ding_beili_point >   points = new List< macd_ding_beili_point >();
        double m_stick_width    = 5;
        double m_stick_interval = 2;

        public bool is_empty {
            get {
                return points.Count == 0;
            }
        }

        public double stick_width {
            get {
                return m_stick_width;
            }

            set {
                m_stick_width = value;
            }
        }

        public double stick_interval {
            get {
                return m_stick_interval;
            }

            set {
                m_stick_interval = value;
            }
        }
    }

    /// <summary>
    /// This class does not implement ISeriesData, so it cannot be passed to plot, which accepts
    /// only macd_ding_beili_series_data.
    /// </summary>
    public class MacdDingBeiLiSeriesData {
        public List< macd_ding_beili_point > points = new List<macd_ding_beili_point>();
        public bool is_empty {
            get {
                return points.Count == 0;
            }
        }
    }
    public class macd_ding_beili_series : BaseSeries {
        public override int move_mouse_offset( int offset, bool is_mouse_over, DateTime date_time ) {
            return 0;
        }

        public override void plot( ISeriesData series_data ) {
            if ( !parent_canvas.IsVisible ) {
                return;
            }

            // Any other kind of data, or a hidden series, empties the drawing instead of drawing.
            if ( !is_show || series_data == null || series_data.is_empty || !(series_data is macd_ding_beili_series_data) ) {
                RenderOpen().Close();
                return;
            }

            Point offset_pt = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;
            double padding_x = parent_canvas.plot_area.TopLeft.X;

            macd_ding_beili_series_data d_series_data = series_data as macd_ding_beili_series_data;

            double stick_width = d_series_data.stick_width;
            DrawingContext dc = RenderOpen();

            // Padding plus half a bar puts each x at the centre of its bar.
            double offset_x_2 = padding_x + ( stick_width / 2 );

            foreach ( macd_ding_beili_point ppt in d_series_data.points ) {
                if ( ppt.is_Ding_Bei_li ) {
                    int index_a1 = ppt.a1_index;
                    // When both indices are negative, nothing is drawn for the point, not even its
                    // label.
                    if ( ppt.index < 0 && ppt.a1_index < 0 ){}
                    else {
                        // Only in this branch, an end bar on screen with a start index before the
                        // first bar starts the leg at bar 0.
                        if ( ppt.index >= 0 && ppt.a1_index < 0 ) {
                            index_a1 = 0;
                        }
                        // For example, with a1_index 3, stick 5, interval 2, margin 4 and padding
                        // 10: x = 21 + 4 + 10 + 2.5 = 37.5.
                        double x_a1 = index_a1 * ( d_series_data.stick_width + d_series_data.stick_interval ) + parent_canvas.default_margin_x + offset_x_2;
                        double y_ratio_a1 = parent_canvas.axis_y.value_to_ratio( ppt.a1_value );
                        double y_a1 = height * ( 1 - y_ratio_a1 ) + offset_pt.Y;

                        Point pt_mid_a1 = new Point( x_a1, y_a1 );

                        double x = ppt.index * ( d_series_data.stick_width + d_series_data.stick_interval ) + parent_canvas.default_margin_x + offset_x_2;
                        // Only the y of the converted point is kept. Its date-based x is replaced
                        // by the bar-slot x, so date_time has no effect on placement.
                        Point pt_end_line = polyline_point_to_drawing_point( ppt, offset_pt, width, height );
                        pt_end_line.X = x;
                        bool on_x_axis_flag = false;

                        // A start left of the area is clamped to the left edge. If the end also
                        // lies past the right edge, it is clamped there and no vertical leg is
                        // drawn. A start inside the area only has its end clamped at the right. A
                        // start past the right edge skips the point entirely.
                        if ( pt_mid_a1.X < parent_canvas.plot_area.Left ) {
                            if ( pt_end_line.X > parent_canvas.plot_area.Right ) {
                                pt_mid_a1.X = parent_canvas.plot_area.Left;
                                pt_end_line.X = parent_canvas.plot_area.Right;
                            }
                            else {
                                pt_mid_a1.X = parent_canvas.plot_area.Left;
                                on_x_axis_flag = true;
                            }
                        }
                        else if ( pt_mid_a1.X >= parent_canvas.plot_area.Left && pt_mid_a1.X <= parent_canvas.plot_area.Right) {
                            if ( pt_end_line.X > parent_canvas.plot_area.Right ) {
                                pt_end_line.X = parent_canvas.plot_area.Right;
                            }
                            else {
                                on_x_axis_flag = true;
                            }
                        }else
                        {
                            continue;
                        }

                        //掐头必须在横轴的顶部或者底部之间
                        if ( pt_mid_a1.Y > parent_canvas.plot_area.Top ) {
                            if ( pt_mid_a1.Y < parent_canvas.plot_area.Bottom )
                                dc.DrawLine( QuickPens.DataFall, pt_mid_a1, new Point( pt_end_line.X, pt_mid_a1.Y ) );
                        }

                        // The vertical leg is drawn only when the end x was not clamped to the
                        // right edge.
                        if ( on_x_axis_flag ) {
                            // In this style, an end above the area skips the point. An end below
                            // is clamped to the bottom, which skips the point if the start is also
                            // below and pulls a start above the area down to the top.
                            if(pt_end_line.Y < parent_canvas.plot_area.Top){
                                
                                continue;
                            }
                            if ( pt_end_line.Y > parent_canvas.plot_area.Bottom ) {
                                pt_end_line.Y = parent_canvas.plot_area.Bottom;
                                if ( pt_mid_a1.Y > parent_canvas.plot_area.Bottom )
                                    continue;
                                if ( pt_mid_a1.Y < parent_canvas.plot_area.Top )
                                    pt_mid_a1.Y = parent_canvas.plot_area.Top;
                            }
                            else {
                                // A start level above the area moves the leg's top to the top
                                // of the area.
                                if ( pt_mid_a1.Y < parent_canvas.plot_area.Top )
                                    pt_mid_a1.Y = parent_canvas.plot_area.Top;
                            }
                       
                            // The vertical leg runs from the end point to the start's possibly
                            // clamped level.
                            dc.DrawLine( QuickPens.DataFall, pt_end_line, new Point( pt_end_line.X, pt_mid_a1.Y ) );
                        }
                        // The label's top-left corner sits at the end x and the start level, where
                        // the two legs meet.
                        FormattedText text = Misc.make_formatted_text( "顶背离", QuickBrushes.DataFall, Theme.SmallestFontSize );
                        dc.DrawText( text, new Point( pt_end_line.X, pt_mid_a1.Y ) );
                    }

                }

                else {
                    // Unlike the first style, a negative start index is not moved to bar 0. Its x
                    // is then clamped to the left edge by the checks below.
                    int index_a1 = ppt.a1_index;
                    if ( ppt.index < 0 && ppt.a1_index < 0 ){}
                    else {
                        double x_a1 = index_a1 * ( d_series_data.stick_width + d_series_data.stick_interval ) + parent_canvas.default_margin_x + offset_x_2;
                        double y_ratio_a1 = parent_canvas.axis_y.value_to_ratio( ppt.a1_value );
                        double y_a1 = height * ( 1 - y_ratio_a1 ) + offset_pt.Y;

                        Point pt_mid_a1 = new Point( x_a1, y_a1 );

                        double x = ppt.index * ( d_series_data.stick_width + d_series_data.stick_interval ) + parent_canvas.default_margin_x + offset_x_2;
                        Point pt_end_line = polyline_point_to_drawing_point( ppt, offset_pt, width, height );
                        pt_end_line.X = x;
                        bool on_x_axis_flag = false;

                        if ( pt_mid_a1.X < parent_canvas.plot_area.Left ) {
                            if ( pt_end_line.X > parent_canvas.plot_area.Right ) {
                                pt_mid_a1.X = parent_canvas.plot_area.Left;
                                pt_end_line.X = parent_canvas.plot_area.Right;
                            }
                            else {
                                pt_mid_a1.X = parent_canvas.plot_area.Left;
                                on_x_axis_flag = true;
                            }
                        }
                        else if ( pt_mid_a1.X >= parent_canvas.plot_area.Left && pt_mid_a1.X <= parent_canvas.plot_area.Right ) {
                            if ( pt_end_line.X > parent_canvas.plot_area.Right ) {
                                pt_end_line.X = parent_canvas.plot_area.Right;
                            }
                            else {
                                on_x_axis_flag = true;
                            }
                        }else
                        {
                            continue;
                        }

                        //掐头必须在横轴的顶部或者底部之间
                        if ( pt_mid_a1.Y > parent_canvas.plot_area.Top ) {
                            if ( pt_mid_a1.Y < parent_canvas.plot_area.Bottom )
                                dc.DrawLine( QuickPens.DataRise, pt_mid_a1, new Point( pt_end_line.X, pt_mid_a1.Y ) );
                        }

                        if ( on_x_axis_flag ) {
                            // This mirrors the first style. An end above the area is clamped to
                            // the top, which skips the point if the start is also above and pulls
                            // a start below the area up to the bottom. An end below the area skips
                            // the point.
                            if(pt_end_line.Y < parent_canvas.plot_area.Top){
                                pt_end_line.Y = parent_canvas.plot_area.Top;
                                if ( pt_mid_a1.Y < parent_canvas.plot_area.Top )
                                    continue;
                                if ( pt_mid_a1.Y > parent_canvas.plot_area.Bottom )
                                    pt_mid_a1.Y = parent_canvas.plot_area.Bottom;
                            }
                            else {
                                if ( pt_end_line.Y > parent_canvas.plot_area.Bottom )
                                    continue;
                                if ( pt_mid_a1.Y > parent_canvas.plot_area.Bottom )
                                    pt_mid_a1.Y = parent_canvas.plot_area.Bottom;
                            }

                            dc.DrawLine( QuickPens.DataRise, pt_end_line, new Point( pt_end_line.X, pt_mid_a1.Y ) );
                        }
                        FormattedText text = Misc.make_formatted_text( "底背离", QuickBrushes.DataRise, Theme.SmallestFontSize );
                        dc.DrawText( text, new Point( pt_end_line.X, pt_mid_a1.Y ) );

                    }

                }
            }
            dc.Close();
        }

        /// <summary>
        /// The y ratio is flipped because screen y grows downward. With height 100, top 20 and
        /// ratio 0.3, y = 100 * 0.7 + 20 = 90.
        /// </summary>
        public Point polyline_point_to_drawing_point( macd_ding_beili_point ppt, Point offset_point, double width, double height ) {
            double x_ratio = parent_canvas.axis_x.value_to_ratio( ppt.date_time );
            double x = width * x_ratio + offset_point.X;

            double y_ratio = parent_canvas.axis_y.value_to_ratio( ppt.value );
            double y = height * ( 1 - y_ratio ) + offset_point.Y;

            return new Point( x, y );
        }

        /// <summary>
        /// Empties this visual's drawing without touching any series data.
        /// </summary>
        public void clear_data() {
            RenderOpen().Close();
        }

        public override Point get_move_next_point( int offest, DateTime date_time, ref double value ) {
            throw new NotImplementedException();
        }
    }
}

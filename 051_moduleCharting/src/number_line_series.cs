/*
 * Draws small number labels at chart points, showing the absolute value of each point's index.
 * Index 0 is skipped, negative indices sit below the value and others above it, and ±9 get their
 * own colour and a larger font. On historical charts, x comes from a running bar-slot counter. If
 * a visible candle widget in the current main chart group has a NineControl, the label positions
 * are handed to it instead of being drawn as text. NineInfos in the series data is cleared and
 * rebuilt on every plot.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Core;

using Weldalio.Sdk.Controls;
using Newtonsoft.Json;


namespace Module.Charting {
    public class number_point : i_series_point {
        public double value;
        public DateTime date_time;
        public int index;

        public number_point() {
            value = 0;
            date_time = DateTime.Now;
            index = 0;
        }

        public number_point( double value, DateTime date_time, int index) {
            this.value = value;
            this.date_time = date_time;
            this.index = index;
        }

        public object user_data { get; set; }
    }
    public class NineInfo
    {
        public int index;
        /// <summary>
        /// The default rectangle, at (-1, -1) with zero size, is always replaced by the
        /// constructor.
        /// </summary>
        public Rect NineRect = new Rect(new Point(-1d,-1d), new Size(0d,0d));

        public NineInfo(int _index,Rect rect)
        {
            index = _index;
            NineRect = rect;
        }
    }
    public class number_series_data : ISeriesData {
        public List< number_point >   points = new List< number_point >();
        /// <summary>
        /// plot rebuilds this list, and it is the same list instance handed to the NineControl.
        /// </summary>
        public List< NineInfo >   NineInfos = new List<NineInfo>();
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

    public class number_line_series : BaseSeries {
        public override int move_mouse_offset( int offset, bool is_mouse_over, DateTime date_time ) {
            return 0;
        }
        /// <summary>
        /// Passed unchanged as the second argument to axis_y.value_to_ratio in
        /// polyline_point_to_drawing_point.
        /// </summary>
        public double base_value_for_y_percent = -1;
        void HandleColorProfileChanged( object sender, EventArgs e ) {
            replot();
        }

        public override void plot( ISeriesData series_data ) {

            if ( !parent_canvas.IsVisible ) {
                return;
            }

            if ( !is_show || series_data == null || series_data.is_empty || !(series_data is number_series_data) ) {
                RenderOpen().Close();
                return;
            }
            NineControl ncontrol = null;
            // For historical charts, the search takes the first visible widget in the current main
            // chart group whose series pack is a CandlePack, and asks its chart for the
            // NineControl.
            if (family == chart_family.historical)
            {
                foreach (ChartWidget item in (drawline_instance.get_instance().get_cur_main_chart_widget() as chart_group_Widget).chart_grid.Children)
                {
                    if (item.IsVisible && item.series_pack is CandlePack)
                    {
                        ncontrol =  item.core_chart.FindNineControl() as NineControl;
                        break;
                    }
                }

            }
            Point offset_pt = parent_canvas.plot_area.TopLeft;
            double width    = parent_canvas.plot_area.Width;
            double height   = parent_canvas.plot_area.Height;
            double padding_x = parent_canvas.plot_area.TopLeft.X;

            number_series_data d_series_data = series_data as number_series_data;

            double stick_width = d_series_data.stick_width;
            double offset_x_2  = padding_x + ( stick_width / 2 );
            DrawingContext dc  = RenderOpen();
            // n advances for every point, including skipped ones, so it stays equal to the point's
            // bar slot.
            int n = 0;
            d_series_data.NineInfos.Clear();
            foreach ( number_point ppt in d_series_data.points ) {
                if (ppt.index == 0)
                {
                    n++;
                    continue;
                }
                Point pt = polyline_point_to_drawing_point( ppt, offset_pt, width, height );
                Point pos = new Point(pt.X ,pt.Y);
                Brush brush;
                double size;
                if (family == chart_family.historical)
                {
                    // For example, with n 4, stick 5, interval 2, margin 0 and padding 10: x = 28
                    // + 0 + 10 + 2.5 = 40.5. Only ±9 also move pt to this x. Other labels keep
                    // pt's date-based x.
                    double x = n * ( d_series_data.stick_width + d_series_data.stick_interval ) + parent_canvas.default_margin_x + offset_x_2;
                    if (ppt.index == -9 || ppt.index == 9)
                    {
                        pos.X = x -4d;
                        pt.X = x;
                    }
                    else
                    {
                        pos.X = x -2.5;
                    }
                }
                else
                {
                    // Outside historical charts, the label is shifted 2.5 left of the date-based
                    // x.
                    pos.X -= 2.5;
                }

                // Labels other than ±9 use palette entry 17 at one size below the smallest theme
                // font.
                brush = Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(17));
                size = Theme.SmallestFontSize-1;

                if (ppt.index == -9)
                {
                    brush = Theme.ResourceBrush("Brush.Rise");
                    size = Theme.SmallestFontSize +1;

                    if (family == chart_family.historical)
                    {
                        // On historical charts, this replaces the x - 4 set above with x - 5, and
                        // moves the label 4 units lower.
                        pos = new Point(pt.X -5, pt.Y + 4);
                    }

                }
                else if (ppt.index == 9)
                {
                    brush = Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(3));

                    size = Theme.SmallestFontSize +1;

                    if (family == chart_family.historical)
                    {
                        pos = new Point(pt.X -5, pt.Y);
                    }
                }


                // Rect(pos, pos) is a zero-size rectangle at the label's top-left corner.
                d_series_data.NineInfos.Add(new NineInfo(ppt.index, new Rect(pos, pos)) );
                FormattedText text = Misc.make_formatted_text(Math.Abs(ppt.index).ToString(), brush, size);
                n++;

                // Text is drawn here only when no NineControl took over. Otherwise that control
                // draws the labels from NineInfos.
                if (family != chart_family.historical || ncontrol == null)
                    dc.DrawText(text, pos);
            }
            if(ncontrol != null)
            {
                ncontrol.DrawControls(d_series_data.NineInfos);
            }
            dc.Close();
        }

        //作图数据点 转换成屏幕坐标
        public Point polyline_point_to_drawing_point( number_point ppt, Point offset_point, double width, double height ) {
            double x_ratio = parent_canvas.axis_x.value_to_ratio( ppt.date_time );
            double x = width * x_ratio + offset_point.X;

            double offsetY = 0;
            // Screen y grows downward, so negative indices sit 12 units below the value and the
            // rest 32 above. For example, with height 100, top 0, ratio 0.5 and index 5: y = 50 -
            // 32 = 18.
            if (ppt.index < 0)
            {
                offsetY = 12;
            }
            else
            {
                offsetY = -32;
            }
            double y_ratio = parent_canvas.axis_y.value_to_ratio( ppt.value,base_value_for_y_percent);
            double y = height * ( 1 - y_ratio ) + offset_point.Y + offsetY;
            return new Point( x, y );
        }

        /// <summary>
        /// Empties this visual's drawing. NineInfos is left as it was.
        /// </summary>
        public void clear_data() {
            RenderOpen().Close();
        }

        public override Point get_move_next_point( int offest, DateTime date_time, ref double value ) {
            throw new NotImplementedException();
        }
    }
}

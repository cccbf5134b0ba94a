/*
 * Draws a single horizontal dashed line across the full width of the plot area, at the height that
 * y_value maps to on the parent canvas's y axis. Assigning y_value replots only when the value
 * actually changes. plot builds a new pen from PenBrush and the base line width on every call.
 * clear_data empties the drawing. The mouse-offset override returns 0, and the next-point override
 * throws.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.Charting {
    public class dotted_line_series : BaseSeries {
        public double _y_value;

        private Brush _penBrush = QuickBrushes.DataWhite;

        /// <summary>
        /// Shared by every instance. WPF reads dash entries in multiples of pen thickness, so each
        /// line is drawn as 3-thickness dashes separated by 5-thickness gaps.
        /// </summary>
        private static readonly DoubleCollection cross_line_dashes = new DoubleCollection() { 3, 5 };
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time) {
            return 0;
        }

        public double y_value {
            get { return _y_value; }
            set {
                bool need_replot = false;
                if(_y_value != value)
                    need_replot = true;
                _y_value = value;
                if(need_replot)
                    replot();
            }
        }

        public Brush PenBrush {
            get {
                return _penBrush;
            }

            set {
                _penBrush = value;
            }
        }

        public override void plot( ISeriesData series_data ) {
            if ( !parent_canvas.IsVisible ) {
                return;
            }

            Point offset_pt = parent_canvas.plot_area.TopLeft;
            double width    = parent_canvas.plot_area.Width;
            double height   = parent_canvas.plot_area.Height;

            DrawingContext dc = RenderOpen();
            Pen pen = new Pen(PenBrush,_line_width);
            pen.DashStyle = new DashStyle(cross_line_dashes, 0);

            // The axis ratio counts up from the bottom, so it is flipped against screen y. With
            // height 200, top 10 and ratio 0.25, y = 200 * 0.75 + 10 = 160.
            double y_ratio = parent_canvas.axis_y.value_to_ratio( y_value );
            double y       = height * ( 1 - y_ratio ) + offset_pt.Y;

            Point pt0 = new Point( offset_pt.X, y );
            Point pt1 = new Point( offset_pt.X + width, y );

            dc.DrawLine( pen, pt0, pt1 );
            dc.Close();
        }

        public void clear_data() {
            // Opening and closing the render context without drawing anything empties this
            // visual's content.
            RenderOpen().Close();
        }

        public override Point get_move_next_point( int offest, DateTime date_time, ref double value ) {
            throw new NotImplementedException();
        }
    }
}

/*
 * Draws one horizontal reference line across the chart's plot area at the height of y_value,
 * mapped through the parent canvas's y axis, with an optional text label past the right edge.
 * Setting y_value to a new number calls replot, and clear_data blanks what was drawn.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Weldalio.UI;
    using Weldalio.UI.Controls;

    public class dotted_line_series : BaseSeries
    {
        public string DrawText = "";
        Brush _penBrush = Theme.Brushes[BrushKeys.DataUnchanged];
        public bool IsShowDot = true;
        static readonly DoubleCollection cross_line_dashes = new DoubleCollection { 3.0, 5.0 };

        public dotted_line_series() : base()
        {
            // do nothing.
        }

        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }

        public double _y_value;

        public double y_value
        {
            get
            {
                return _y_value;
            }

            set
            {
                // Replot runs only when the value really changes, so assigning the same number
                // again does not redraw.
                bool changed = false;
                if (_y_value != value) changed = true;
                _y_value = value;
                if (changed)
                    replot();
            }
        }

        public Brush PenBrush
        {

            get
            {
                return _penBrush;
            }

            set
            {
                _penBrush = value;
            }
        }

        /// <summary>
        /// 绘制一条线的动作。
        /// </summary>
        public override void plot(ISeriesData series_data)
        {
            if (!parent_canvas.IsVisible) return;
            Point tp = parent_canvas.plot_area.TopLeft;
            double _width = parent_canvas.plot_area.Width;
            double _height = parent_canvas.plot_area.Height;
            DrawingContext dc = RenderOpen();

            // When IsShowDot is true the pen dashes 3 units on and 5 off. When it is false, a
            // solid pen with the same brush and width replaces it.
            var pen = UI.Factory.CreateFrozenPen(this.PenBrush, _line_width, new DashStyle(cross_line_dashes, 0));
            if (!this.IsShowDot)
            {
                pen = UI.Factory.CreateFrozenPen(this.PenBrush, _line_width, null);
            }

            // A ratio of 0 maps to the bottom of the plot area and 1 to the top. For example,
            // height 200, top 10 and ratio 0.25 give 200 × 0.75 + 10 = 160.
            double yValue = _height * (1.0 - parent_canvas.axis_y.value_to_ratio(y_value)) + tp.Y;
            Point start_point1 = new Point(tp.X, yValue);
            Point end_point1 = new Point(tp.X + _width, yValue);

            dc.DrawLine(pen, start_point1, end_point1);

            if (!string.IsNullOrEmpty(this.DrawText))
            {
                FormattedText ft = UI.Theme.Fonts.MakeFormattedText(this.DrawText, this.PenBrush, Constants.LabelFontSize);
                // The label starts 4 units right of the plot area's right edge, 7 units above the
                // line.
                Point textOffset = new Point(tp.X + _width + 4, yValue - 7);
                dc.DrawText(ft, textOffset);
            }

            dc.Close();
        }

        public void clear_data()
        {
            // Opening and closing a render context with nothing drawn swaps the old content for an
            // empty drawing.
            DrawingContext dc = RenderOpen();
            dc.Close();
        }

        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
        {
            throw new NotImplementedException();
        }
    }
}

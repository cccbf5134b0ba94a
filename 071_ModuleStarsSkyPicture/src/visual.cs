/*
 * Defines the drawing base shared by the star-sky layers and the range data they plot. visual is a
 * DrawingVisual that redraws through the abstract plot whenever visualData is assigned. It also
 * redraws on report once it has a visible parent_canvas. It builds FormattedText in the theme's
 * default font for its subclasses. grid_data carries the x and y ranges that subclasses use to
 * place their drawing.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Module.StarsSkyPicture
{
    public abstract class visual_data
    {
    }

    public abstract class visual : DrawingVisual, Weldalio.Widgets.IVisual
    {
        private visual_data _visualData;
        public bool is_mouse_move;
        private InnerCanvas _parent_canvas;

        #region IVisual Members

        public abstract void plot(visual_data v);

        public visual_data visualData
        {
            get { return _visualData; }
            // Any assignment, including the same object or null, replots at once without checking
            // parent_canvas.
            set
            {
                _visualData = value;
                plot(_visualData);
            }
        }

        /// <summary>
        /// Replots the current data only when parent_canvas is set and visible, and otherwise does
        /// nothing.
        /// </summary>
        public virtual void report()
        {
            if (parent_canvas == null)
            {
                return;
            }
            if (!parent_canvas.IsVisible)
            {
                return;
            }

            plot(_visualData);
        }

        public InnerCanvas parent_canvas
        {
            get { return _parent_canvas; }
            set { _parent_canvas = value; }
        }

        #endregion

        // common functions;
        private Typeface tf = new Typeface(Theme.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal,
            FontStretches.Normal);

        /// <summary>
        /// Uses the current culture, left-to-right flow and the shared default-font typeface.
        /// </summary>
        public FormattedText make_formatted_text(string text, Brush brush, double size)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tf, size, brush);
        }
    }

    public class range
    {
        // can be used for axis, x_range y_range for observe stars
        public double min, max;

        public range(double _min, double _max)
        {
            min = _min;
            max = _max;
        }
    }

    public class grid_data : visual_data
    {
        // x axis  min - max
        public range x_range;
        // y axis  min - max
        public range y_range;
        // told how many transverse line to be drawed horizontaly
        // different from lines
        public int grid_line_count = 1;

        public grid_data()
        {
        }
    }
}

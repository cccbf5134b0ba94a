using Brushes = System.Windows.Media.Brushes;
using System;
using System.Xml.Serialization;
using System.Windows.Media;
using Weldalio.Widgets;
using System.Windows;
using Weldalio.UI;
using System.Windows.Input;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Represents an amplitude ruler graphics drawing object.
    /// </summary>
    public class GraphicsAmplitudeRuler : GraphicsBase 
    {
        /// <summary>Represents the <see cref="Point">Start</see> of the Line</summary>
        protected Point lineStart;

        /// <summary>Represents the <see cref="Point">End</see> of the Line</summary>
        protected Point lineEnd;

        /// <summary>
        /// Shifts both ends left by the same amount; Y is unchanged and nothing is saved or redrawn
        /// here.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            lineStart.X -= offset;
            lineEnd.X -= offset;
        }
        /// <summary>
        /// Initializes a new instance of the <b>GraphicsAmplitudeRuler</b> class with the specified starting and ending points and the color for the line.
        /// </summary>
        /// <param name="start">Starting <see cref="Point"/> of the Graphics Object.</param>
        /// <param name="end">Ending <see cref="Point"/> of the Graphics Object.</param>
        /// <param name="lineWidth">Graphics Object Line Width</param>
        /// <param name="objectColor">Graphics Object Color.</param>
        public GraphicsAmplitudeRuler(Point start, Point end, double lineWidth, Color objectColor,int fuquan_state,int version, bool auto_resize = false)
        {
            // Both ends are snapped to the X that make_point_fix_line returns before they are
            // stored.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            this.lineStart = start;
            this.lineEnd = end;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.Id = 88;
            this.Name = "幅度尺";
            this.RefreshDrawing();
        }


        /// <summary>
        /// Initializes a new instance of the <b>GraphicsAmplitudeRuler</b> class with default values.
        /// </summary>
        public GraphicsAmplitudeRuler() : this(new Point(0, 0), new Point(100, 100), 1.0, Colors.Yellow, 0, 1, false) { }

        /// <summary>
        /// Gets or sets the <see cref="Point">Starting Coordinate</see> of the Line.
        /// </summary>
        public Point Start
        {
            // The Start and End setters store the value without snapping X and without redrawing.
            get { return lineStart; }
            set { lineStart = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Point">Ending Coordinate</see> of the Line.
        /// </summary>
        public Point End
        {
            get { return lineEnd; }
            set { lineEnd = value; }
        }


        /// <summary>Drawing procedure. Call this function to draw the Graphics object on the current <see cref="DrawingContext"/>.</summary>
        /// <param name="drawingContext">Current <see cref="DrawingContext"/> to draw the Graphics object on.</param>
        /// <exception cref="ArgumentNullException">drawingContext</exception>
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            // Two horizontal lines at the start and end heights span the full X range between the
            // two points.
            var a = new Point(lineStart.X, lineStart.Y);
            var b = new Point(lineEnd.X, lineStart.Y);
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(
                    UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), a, b);
            a = new Point(lineStart.X, lineEnd.Y);
            b = new Point(lineEnd.X, lineEnd.Y);
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(
                    UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), a, b);
            // The dotted vertical line at the midpoint X joins the two levels and is one unit
            // wider than the other lines.
            a = new Point((lineStart.X+ lineEnd.X)/2, lineStart.Y);
            b = new Point((lineStart.X + lineEnd.X) / 2, lineEnd.Y);
            var pen = UI.Factory.CreateFrozenPen(
                    UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth+1, DashStyles.Dot);
            drawingContext.DrawLine(
                pen, a, b);

            // Prices come from the pixel Y of each end, so the labels follow the current Y-axis
            // scale.
            var start_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
            var end_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);

            var format = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.format_string;

            // Screen Y grows downward, so the start is the upper level here; labels are offset 8
            // below or 18 above so they sit between the two levels.
            if (lineStart.Y < lineEnd.Y)
            {
                // The difference is start minus end, e.g. start 12.00 and end 10.00 shows 2.00
                // with the Y-axis format.
                FormattedText formattedText = Theme.Fonts.MakeFormattedText((start_price - end_price).ToString(format),
                   UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
                var p = new Point((lineStart.X + lineEnd.X) / 2 + 3, lineStart.Y + 8);

                drawingContext.DrawText(formattedText, p);

                // Percentage is end over start less one, e.g. 10.00 against 12.00 gives -16.67%; a
                // start price of 0 gives a division by zero.
                formattedText = Theme.Fonts.MakeFormattedText(((end_price / start_price - 1) * 100).ToString("F2") + "%",
                    UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
                p = new Point((lineStart.X + lineEnd.X) / 2 + 3, lineEnd.Y - 18);

                drawingContext.DrawText(formattedText, p);
            }
            else
            {
                FormattedText formattedText = Theme.Fonts.MakeFormattedText((start_price - end_price).ToString(format),
                    UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
                var p = new Point((lineStart.X + lineEnd.X) / 2 + 3, lineStart.Y - 18);

                drawingContext.DrawText(formattedText, p);

                formattedText = Theme.Fonts.MakeFormattedText(((end_price / start_price - 1) * 100).ToString("F2") + "%",
                    UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
                p = new Point((lineStart.X + lineEnd.X) / 2 + 3, lineEnd.Y + 8);

                drawingContext.DrawText(formattedText, p);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Tests whether the specified point contains the <see cref="GraphicsBase"/> object.
        /// </summary>
        /// <param name="point">Point to test.</param>
        /// <returns>Returns <b>true</b> if the point is contained under the graphics object; otherwise, <b>false</b>.</returns>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }
            Point a, b;
            // plot_area is read but not used in the test.
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            a = new Point(lineStart.X, lineStart.Y);
            b = new Point(lineEnd.X, lineStart.Y);
            LineGeometry myLineGeometry = new LineGeometry(a, b);

            a = new Point(lineStart.X, lineEnd.Y);
            b = new Point(lineEnd.X, lineEnd.Y);
            LineGeometry myLineGeometry1 = new LineGeometry(a, b);

            a = new Point((lineStart.X+ lineEnd.X)/2, lineStart.Y);
            b = new Point((lineStart.X + lineEnd.X) / 2, lineEnd.Y);
            LineGeometry myLineGeometry2 = new LineGeometry(a, b);

            // The point counts as on the ruler if it lies within LineHitTestWidth of the vertical
            // line or either horizontal line.
            return myLineGeometry2.StrokeContains(
                      UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point) ||
                   myLineGeometry.StrokeContains(
                      UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point)||
                   myLineGeometry1.StrokeContains(
                       UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point);

        }


        /// <summary>
        /// Creates a Serialized Object for the graphics object.
        /// </summary>
        /// <seealso cref="PropertiesGraphicsAmplitudeRuler"/>
        /// <seealso cref="PropertiesGraphicsBase"/>
        /// <returns>A <b>PropertiesGraphicsAmplitudeRuler</b> object for the Graphics Object.</returns>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsAmplitudeRuler(this);
        }

        #region Handle Management

        /// <summary>Gets the number of handles in the graphics object.</summary>
        public override int HandleCount
        {
            get { return 2; }
        }

        /// <summary>
        /// Gets the handle for the specified handle number.
        /// </summary>
        /// <param name="handleNumber">Handler number.</param>
        /// <returns>Center <see cref="Point"/> of the handle.</returns>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
                return lineStart;
            // Any handle number other than 1 returns the end point.
            return lineEnd;
        }

        /// <summary>Tests whether a given <see cref="Point" /> is over any selection handles.</summary>
        /// <param name="point">Specified <see cref="Point" /> to test.</param>
        /// <returns>Handle number if the given <see cref="Point" /> is over a handle; otherwise, -1.</returns>
        public override int MakeHitTest(Point point)
        {
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                    {
                        return i;
                    }
                }
            }
            if (Contains(point, false))
            {
                return 0;
            }

            return -1;
        }
        #endregion Handle Management

        /// <summary>Tests whether this <see cref="GraphicsBase"/> object is contained within or intersects the specified rectangle.</summary>
        /// <param name="rectangle">The <see cref="Rect"/> to test.</param>
        /// <returns><b>true</b> if this object is contained within or intersects the specified rectangle; otherwise, <b>false</b>.</returns>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry myRectangleGeometry = new RectangleGeometry(rectangle);
            // Tests the two horizontal lines and the vertical line that are drawn.
            GeometryGroup myLineGeometry = new GeometryGroup { FillRule = FillRule.Nonzero };
            myLineGeometry.Children.Add(new LineGeometry(lineStart, new Point(lineEnd.X, lineStart.Y)));
            myLineGeometry.Children.Add(new LineGeometry(new Point(lineStart.X, lineEnd.Y), lineEnd));
            myLineGeometry.Children.Add(new LineGeometry(new Point((lineStart.X + lineEnd.X) / 2, lineStart.Y),
                new Point((lineStart.X + lineEnd.X) / 2, lineEnd.Y)));
            PathGeometry widenPathGeometry = myLineGeometry.GetWidenedPathGeometry(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null));

            return !(Geometry.Combine(myRectangleGeometry, widenPathGeometry,
                   GeometryCombineMode.Intersect, null).IsEmpty());
        }


        /// <summary>
        /// Gets the cursor for the specified handle number.
        /// </summary>
        /// <param name="handleNumber">The handle number.</param>
        /// <returns><b>Cursor</b> for the handle number.</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }


        /// <summary>
        /// Move a handle to a specified point.
        /// </summary>
        /// <param name="point">Specified <see cref="Point"/>.</param>
        /// <param name="handleNumber">Handle Number which will be moved to the specified point.</param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // When _is_ci_xi_state is on and the candle canvas is visible, the point is first
            // replaced by get_cur_mouse_cixi_point; X is snapped after that.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state
                && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }

            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            // Any handle number other than 1 moves the end point.
            if (handleNumber == 1)
                this.lineStart = point;
            else
                this.lineEnd = point;
            this.RefreshDrawing();
        }

        /// <summary>
        /// Move the current graphics object by the specified values (Adjust the Delta X and Delta Y values).
        /// </summary>
        /// <param name="deltaX">Delta X, change of X axis.</param>
        /// <param name="deltaY">Delta Y, change of Y axis.</param>
        public override void Move(double deltaX, double deltaY)
        {
            // Only the new start X is checked; if IsCanMove refuses it, nothing moves and nothing
            // is saved.
            if (!IsCanMove(this.lineStart.X + deltaX))
            {
                return;
            }
            this.lineStart.X += deltaX;
            this.lineStart.Y += deltaY;
            this.lineEnd.X += deltaX;
            this.lineEnd.Y += deltaY;
            // Each accepted move saves all drawings for the current security and period to XML.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            this.RefreshDrawing();
        }
    }
}

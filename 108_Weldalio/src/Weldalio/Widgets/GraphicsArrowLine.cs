using System;
using System.Xml.Serialization;
using System.Windows.Media;
using Weldalio.Widgets;
using System.Windows;
using Weldalio.UI;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Represents an arrow line graphics drawing object.
    /// </summary>
    public class GraphicsArrowLine : GraphicsBase 
    {
        /// <summary>Represents the <see cref="Point">Start</see> of the Line</summary>
        protected Point lineStart;

        /// <summary>Represents the <see cref="Point">End</see> of the Line</summary>
        protected Point lineEnd;
        /// <summary>
        /// Shifts both ends left by the same amount; nothing is saved or redrawn here.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            lineStart.X -= offset;
            lineEnd.X -= offset;
        }
        /// <summary>
        /// Initializes a new instance of the <b>GraphicsArrowLine</b> class with the specified starting and ending points and the color for the line.
        /// </summary>
        /// <param name="start">Starting <see cref="Point"/> of the Graphics Object.</param>
        /// <param name="end">Ending <see cref="Point"/> of the Graphics Object.</param>
        /// <param name="lineWidth">Graphics Object Line Width</param>
        /// <param name="objectColor">Graphics Object Color.</param>
        public GraphicsArrowLine(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // Both ends are snapped before they are stored.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            this.lineStart = start;
            this.lineEnd = end;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.Id = 62;
            this.Name = "箭头线段";
            this.RefreshDrawing();
        }


        /// <summary>
        /// Initializes a new instance of the <b>GraphicsArrowLine</b> class with default values.
        /// </summary>
        public GraphicsArrowLine() : this(new Point(0, 0), new Point(100, 100), 1.0, Colors.Yellow, 0, 1, false) { }

        /// <summary>
        /// Gets or sets the <see cref="Point">Starting Coordinate</see> of the Line.
        /// </summary>
        public Point Start
        {
            // The setters store the value without snapping X and without redrawing.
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
            var pen = UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor),
                    ActualLineWidth, null);
            drawingContext.DrawLine(pen, lineStart, lineEnd);

            // The arrowhead is placed along the line's direction, pointing at lineEnd.
            var bevelAngle = Math.Atan2(lineEnd.Y - lineStart.Y, lineEnd.X - lineStart.X);
            var lentheBevel = Math.Sqrt((lineEnd.X - lineStart.X) * (lineEnd.X - lineStart.X) + (lineEnd.Y - lineStart.Y) * (lineEnd.Y - lineStart.Y));
            // The barbs start 10 pixels back from the end, 7 pixels off the line each side; e.g.
            // length 110 gives a base at 100 and a half-angle of atan(7/100), about 4 degrees.
            lentheBevel = lentheBevel - 10;
            // When the line is shorter than 10 pixels, lentheBevel is negative and the barbs are
            // placed behind the start point.
            var arrowAngle = Math.Atan2(7, lentheBevel);
            // Coordinates go through float, so the barb tips lose precision beyond float range.
            Point arrowPoint_1 = new Point(Convert.ToSingle(lineStart.X + lentheBevel * Math.Cos(bevelAngle - arrowAngle)), Convert.ToSingle(lineStart.Y + lentheBevel * Math.Sin(bevelAngle - arrowAngle)));
            Point arrowPoint_2 = new Point(Convert.ToSingle(lineStart.X + lentheBevel * Math.Cos(bevelAngle + arrowAngle)), Convert.ToSingle(lineStart.Y + lentheBevel * Math.Sin(bevelAngle + arrowAngle)));
            drawingContext.DrawLine(pen, arrowPoint_1, lineEnd);
            drawingContext.DrawLine(pen, arrowPoint_2, lineEnd);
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
            // Only the main line is tested; the arrowhead barbs are not.
            LineGeometry myLineGeometry = new LineGeometry(lineStart, lineEnd);
            return myLineGeometry.StrokeContains(
                          UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point);

        }


        /// <summary>
        /// Creates a Serialized Object for the graphics object.
        /// </summary>
        /// <seealso cref="PropertiesGraphicsArrowLine"/>
        /// <seealso cref="PropertiesGraphicsBase"/>
        /// <returns>A <b>PropertiesGraphicsArrowLine</b> object for the Graphics Object.</returns>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsArrowLine(this);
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
            LineGeometry myLineGeometry = new LineGeometry(lineStart, lineEnd);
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
            // In the _is_ci_xi_state mode with the candle canvas visible, the point is replaced
            // before X is snapped.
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
            // Only the new start X is checked; a refused move changes nothing and saves nothing.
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

using System;
using System.Xml.Serialization;
using System.Windows.Media;
using Weldalio.Widgets;
using System.Windows;
using System.Windows.Input;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Represents an eight-wave line graphics drawing object.
    /// </summary>
    public class Graphics8LangLine : GraphicsBase
    {
        /// <summary>
        /// Nine vertices joined in order by eight segments; handle number N maps to pointN, so the
        /// field order is the drawing and handle order.
        /// </summary>
        public Point point1;
        public Point point2;
        public Point point3;
        public Point point4;
        public Point point5;
        public Point point6;
        public Point point7;
        public Point point8;
        public Point point9;
        /// <summary>
        /// Shifts every vertex left by the same amount and leaves Y alone, so the shape keeps its
        /// form; nothing is saved or redrawn here.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            point1.X -= offset;
            point2.X -= offset;
            point3.X -= offset;
            point4.X -= offset;
            point5.X -= offset;
            point6.X -= offset;
            point7.X -= offset;
            point8.X -= offset;
            point9.X -= offset;
        }

        /// <summary>
        /// Initializes a new instance of the <b>Graphics8LangLine</b> class with the specified starting and ending points and the color for the line.
        /// </summary>
        /// <param name="pt1">Starting <see cref="Point"/> of the Graphics Object.</param>
        /// <param name="pt2">Ending <see cref="Point"/> of the Graphics Object.</param>
        /// <param name="lineWidth">Graphics Object Line Width</param>
        /// <param name="objectColor">Graphics Object Color.</param>
        public Graphics8LangLine(Point pt1, Point pt2, double lineWidth, Color objectColor, int fuquan_state,int version,bool auto_resize = false)
        {
            // Every X passes through make_point_fix_line, so each vertex lands on a position that
            // method chooses rather than on the raw mouse X.
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X);
            this.point1 = pt1;

            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            this.point2 = pt2;
            // The spacing between the first two snapped points is reused for every later vertex,
            // so the nine points sit at equal steps before snapping, e.g. X 100 and 120 give 140,
            // 160, 180 and so on.
            double x_step = pt2.X - pt1.X;

            // Each later X is built from the previous snapped X, so any adjustment by
            // make_point_fix_line carries forward into all later vertices.
            var new_x2_1 = drawline_instance.get_instance().make_point_fix_line(pt2.X + x_step);
            // Point 3 goes back from point 2 by 0.618 of the first leg's height, e.g. Y1 = 200, Y2
            // = 100 gives 100 - (-100 * 0.618) = 161.8.
            var new_y2_1 = pt2.Y - (pt2.Y - pt1.Y) * 0.618;
            this.point3 = new Point(new_x2_1, new_y2_1);

            var new_x = drawline_instance.get_instance().make_point_fix_line(new_x2_1 + x_step);
            // Point 4 extends past point 3 by 1.618 of the first leg, e.g. Y1 = 200, Y2 = 100
            // gives -161.8 + 161.8 = 0.
            var new_y = (pt2.Y - pt1.Y) * 1.618 + new_y2_1;
            this.point4 = new Point(new_x, new_y);

            var new_x1_2 = drawline_instance.get_instance().make_point_fix_line(new_x + x_step);
            // Point 5 uses the leg from point 3 to point 4, so points 3 and 4 must be computed
            // first.
            var new_y2_2 = new_y - (new_y - new_y2_1)*0.236;
            this.point5 = new Point(new_x1_2, new_y2_2);

            var new_x2_2 = drawline_instance.get_instance().make_point_fix_line(new_x1_2 + x_step);
            var new_y3 = (new_y - new_y2_1) * 0.618 + new_y;
            this.point6 = new Point(new_x2_2, new_y3);

            var new_x1_3 = drawline_instance.get_instance().make_point_fix_line(new_x2_2 + x_step);
            // Point 7 repeats point 4's height exactly.
            var new_y2_3 = new_y;
            this.point7 = new Point(new_x1_3, new_y2_3);

            var new_x2_3 = drawline_instance.get_instance().make_point_fix_line(new_x1_3 + x_step);
            // Point 8 uses point 7's height as its base, so it must follow point 7.
            var new_y3_1 = (new_y2_2 - new_y2_3) * 0.618+new_y2_3;
            this.point8 = new Point(new_x2_3, new_y3_1);

            var new_x1_4 = drawline_instance.get_instance().make_point_fix_line(new_x2_3 + x_step);
            var new_y2_4 = new_y2_3-(new_y3_1-new_y2_3)*0.382;
            this.point9 = new Point(new_x1_4, new_y2_4);

            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Id and Name are set only by this constructor; the nine-point constructor leaves them
            // as they were.
            this.Id = 56;
            this.Name = "八浪线";
            this.RefreshDrawing();
        }
        /// <summary>
        /// Restores saved vertices as given, only snapping each X; no Fibonacci ratios are applied
        /// here.
        /// </summary>
        public Graphics8LangLine(Point pt1, Point pt2, Point pt3, Point pt4, Point pt5, Point pt6, Point pt7, Point pt8, Point pt9, double lineWidth, Color objectColor, int fuquan_state,int version, bool auto_resize = false)
        {
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X);
            this.point1 = pt1;

            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            this.point2 = pt2;

            pt3.X = drawline_instance.get_instance().make_point_fix_line(pt3.X);
            this.point3 = pt3;

            pt4.X = drawline_instance.get_instance().make_point_fix_line(pt4.X);
            this.point4 = pt4;

            pt5.X = drawline_instance.get_instance().make_point_fix_line(pt5.X);
            this.point5 = pt5;

            pt6.X = drawline_instance.get_instance().make_point_fix_line(pt6.X);
            this.point6 = pt6;

            pt7.X = drawline_instance.get_instance().make_point_fix_line(pt7.X);
            this.point7 = pt7;

            pt8.X = drawline_instance.get_instance().make_point_fix_line(pt8.X);
            this.point8 = pt8;

            pt9.X = drawline_instance.get_instance().make_point_fix_line(pt9.X);
            this.point9 = pt9;
            
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.RefreshDrawing();
        }
        /// <summary>
        /// Initializes a new instance of the <b>Graphics8LangLine</b> class with default values.
        /// </summary>
        public Graphics8LangLine() : this(new Point(0, 0), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), 1.0, Colors.Yellow, 0, 1, false) { }

        /// <summary>Drawing procedure. Call this function to draw the Graphics object on the current <see cref="DrawingContext"/>.</summary>
        /// <param name="drawingContext">Current <see cref="DrawingContext"/> to draw the Graphics object on.</param>
        /// <exception cref="ArgumentNullException">drawingContext</exception>
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            // Segments run point1 to point2, point2 to point3 and so on to point9; each uses its
            // own pen built from the current color and width.
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), point1, point2);
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), point2, point3);
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), point3, point4);
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), point4, point5);
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), point5, point6);
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), point6, point7);
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), point7, point8);
            drawingContext.DrawLine(
                UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), point8, point9);
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Tests whether the specified point contains the <see cref="GraphicsBase"/> object.
        /// </summary>
        /// <param name="point">Point to test.</param>
        /// <returns>Returns <b>true</b> if the point is contained under the graphics object; otherwise, <b>false</b>.</returns>
        public override bool Contains(Point point, bool show_tip = false)
        {
            // before_contains can reject the point before any geometry is built.
            if (!before_contains(point))
            {
                return false;
            }
            LineGeometry myLineGeometry1 = new LineGeometry(point1, point2);
            LineGeometry myLineGeometry2 = new LineGeometry(point2, point3);
            LineGeometry myLineGeometry3 = new LineGeometry(point3, point4);
            LineGeometry myLineGeometry4 = new LineGeometry(point4, point5);
            LineGeometry myLineGeometry5 = new LineGeometry(point5, point6);
            LineGeometry myLineGeometry6 = new LineGeometry(point6, point7);
            LineGeometry myLineGeometry7 = new LineGeometry(point7, point8);
            LineGeometry myLineGeometry8 = new LineGeometry(point8, point9);

            // The point counts as on the line if it falls within LineHitTestWidth of any of the
            // eight segments; evaluation stops at the first match.
            return myLineGeometry1.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point) ||
            myLineGeometry2.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point) ||
            myLineGeometry3.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point) ||
            myLineGeometry4.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point) ||
            myLineGeometry5.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point) ||
            myLineGeometry6.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point) ||
            myLineGeometry7.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point) ||
            myLineGeometry8.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point);

        }

        /// <summary>
        /// Creates a Serialized Object for the graphics object.
        /// </summary>
        /// <seealso cref="PropertiesGraphics8LangLine"/>
        /// <seealso cref="PropertiesGraphicsBase"/>
        /// <returns>A <b>PropertiesGraphics8LangLine</b> object for the Graphics Object.</returns>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphics8LangLine(this);
        }

        #region Handle Management

        /// <summary>Gets the number of handles in the graphics object.</summary>
        public override int HandleCount
        {
            get { return 9; }
        }

        /// <summary>
        /// Gets the handle for the specified handle number.
        /// </summary>
        /// <param name="handleNumber">Handler number.</param>
        /// <returns>Center <see cref="Point"/> of the handle.</returns>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
                return point1;
            if (handleNumber == 2)
                return point2;
            if (handleNumber == 3)
                return point3;
            if (handleNumber == 4)
                return point4;
            if (handleNumber == 5)
                return point5;
            if (handleNumber == 6)
                return point6;
            if (handleNumber == 7)
                return point7;
            if (handleNumber == 8)
                return point8;
            // Any handle number other than 1 to 8, including 0 or a negative, returns point9.
            return point9;
        }

        /// <summary>Tests whether a given <see cref="Point" /> is over any selection handles.</summary>
        /// <param name="point">Specified <see cref="Point" /> to test.</param>
        /// <returns>Handle number if the given <see cref="Point" /> is over a handle; otherwise, -1.</returns>
        public override int MakeHitTest(Point point)
        {
            if (IsSelected)
            {
                // Handles are tested from 1 upward and the first match wins, so where handles
                // overlap the lower number is returned.
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                    {
                        return i;
                    }
                }
            }
            // 0 means the body of the line was hit rather than a handle; -1 means nothing was hit.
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
            // All eight segments, point1 to point9, are tested against the rectangle.
            GeometryGroup myLineGeometry = new GeometryGroup();
            myLineGeometry.Children.Add(new LineGeometry(point1, point2));
            myLineGeometry.Children.Add(new LineGeometry(point2, point3));
            myLineGeometry.Children.Add(new LineGeometry(point3, point4));
            myLineGeometry.Children.Add(new LineGeometry(point4, point5));
            myLineGeometry.Children.Add(new LineGeometry(point5, point6));
            myLineGeometry.Children.Add(new LineGeometry(point6, point7));
            myLineGeometry.Children.Add(new LineGeometry(point7, point8));
            myLineGeometry.Children.Add(new LineGeometry(point8, point9));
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
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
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
            // The dragged X is snapped before it is stored, the same as at construction.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            if (handleNumber == 1)//移动点1
                this.point1 = point;
            else if (handleNumber == 2)//移动点2
            {
                this.point2 = point;
            }
            else if (handleNumber == 3)
                this.point3 = point;
            else if (handleNumber == 4)
                this.point4 = point;
            else if (handleNumber == 5)
                this.point5 = point;
            else if (handleNumber == 6)
                this.point6 = point;
            else if (handleNumber == 7)
                this.point7 = point;
            else if (handleNumber == 8)
                this.point8 = point;
            else
                this.point9 = point;
            // Only dragging point 2 while the active tool is Lang8Line recomputes points 3 to 9;
            // with any other tool or handle, only the dragged point moves.
            if (handleNumber == 2 && drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool == ToolType.Lang8Line)
            {
                // The X step is recomputed from the new point 2, so dragging it sideways respaces
                // every later vertex.
                double x_step = point2.X - point1.X;
                double new_x = drawline_instance.get_instance().make_point_fix_line(point2.X + x_step);
                // Point 3 is measured from point 2, as in the two-point constructor.
                var new_y = point2.Y - (point2.Y - point1.Y) * 0.618;
                this.point3 = new Point(new_x, new_y);

                var new_x1 = drawline_instance.get_instance().make_point_fix_line(new_x + x_step);
                // Builds on the new point 3 height, as the constructor does.
                var new_y1 = (point2.Y - point1.Y) * 1.618 + point3.Y;
                this.point4 = new Point(new_x1, new_y1);

                var new_x1_2 = drawline_instance.get_instance().make_point_fix_line(new_x1 + x_step);
                var new_y2_2 = new_y1 - (new_y1 - new_y) * 0.236;
                this.point5 = new Point(new_x1_2, new_y2_2);

                var new_x1_3 = drawline_instance.get_instance().make_point_fix_line(new_x1_2 + x_step);
                var new_y2_3 = (new_y1 - new_y) * 0.618 + new_y2_2;
                this.point6 = new Point(new_x1_3, new_y2_3);

                var new_x1_4 = drawline_instance.get_instance().make_point_fix_line(new_x1_3 + x_step);
                var new_y2_4 = new_y1;
                this.point7 = new Point(new_x1_4, new_y2_4);


                var new_x1_5 = drawline_instance.get_instance().make_point_fix_line(new_x1_4 + x_step);
                var new_y2_5 = (new_y2_3 - new_y1) * 0.618 + new_y1;
                this.point8 = new Point(new_x1_5, new_y2_5);

                var new_x1_6 = drawline_instance.get_instance().make_point_fix_line(new_x1_5 + x_step);
                var new_y2_6 = new_y1 - (new_y2_5 - new_y1) * 0.382;
                this.point9 = new Point(new_x1_6, new_y2_6);
            }
                
            

            this.RefreshDrawing();
        }
        /// <summary>
        /// Move the current graphics object by the specified values (Adjust the Delta X and Delta Y values).
        /// </summary>
        /// <param name="deltaX">Delta X, change of X axis.</param>
        /// <param name="deltaY">Delta Y, change of Y axis.</param>
        public override void Move(double deltaX, double deltaY)
        {
            // Only the new X of point 1 is checked; if IsCanMove refuses it, nothing moves and
            // nothing is saved.
            if (!IsCanMove(this.point1.X + deltaX))
            {
                return;
            }
            this.point1.X += deltaX;
            this.point1.Y += deltaY;
            this.point2.X += deltaX;
            this.point2.Y += deltaY;
            this.point3.X += deltaX;
            this.point3.Y += deltaY;
            this.point4.X += deltaX;
            this.point4.Y += deltaY;
            this.point5.X += deltaX;
            this.point5.Y += deltaY;
            this.point6.X += deltaX;
            this.point6.Y += deltaY;
            this.point7.X += deltaX;
            this.point7.Y += deltaY;
            this.point8.X += deltaX;
            this.point8.Y += deltaY;
            this.point9.X += deltaX;
            this.point9.Y += deltaY;
            // Every accepted move writes all drawings for the current security and period to XML,
            // so a drag saves once per call.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            this.RefreshDrawing();
        }
    }
}

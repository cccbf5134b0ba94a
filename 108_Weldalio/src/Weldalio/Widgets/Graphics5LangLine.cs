/*
 * Defines a chart drawing object made of six vertices joined by five straight segments, each
 * vertex also serving as a drag handle. The two-point constructor derives vertices 3 to 6 from the
 * first leg using equal horizontal steps and the 0.618, 1.618 and 0.236 ratios. The six-point
 * constructor keeps the given vertices and adjusts only X. Draw, Contains and IntersectsWith all
 * build on the same five segments, and MakeHitTest checks handle rectangles before Contains.
 * Dragging handle 2 while the canvas tool is Lang5Line rebuilds vertices 3 to 6, and Move shifts
 * every vertex and then saves the current drawings through drawline_instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;

using Weldalio.UI;


//五浪线
namespace Weldalio.Widgets
{
    public class Graphics5LangLine : GraphicsBase
    {
        #region Private members

        #endregion

        #region Public methods
        /// <summary>
        /// The six vertices in drawing order. Segments run 1-2 through 5-6, and handle numbers 1 to
        /// 6 map to them directly. They are mutable struct fields, updated in place by the methods
        /// below.
        /// </summary>
        public Point point1;

        public Point point2;

        public Point point3;

        public Point point4;

        public Point point5;

        public Point point6;

        /// <summary>
        /// Moves every vertex left by offset on X alone; no X adjustment, refresh or save follows.
        /// With offset 10, X=250 becomes X=240.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            this.point1.X = this.point1.X - offset;
            this.point2.X = this.point2.X - offset;
            this.point3.X = this.point3.X - offset;
            this.point4.X = this.point4.X - offset;
            this.point5.X = this.point5.X - offset;
            this.point6.X = this.point6.X - offset;
        }

        /// <summary>
        /// Derives vertices 3 to 6 from the first two. X advances by the first leg's width each
        /// time, and each Y comes from an earlier leg scaled by a fixed ratio.
        /// </summary>
        public Graphics5LangLine(Point pt1, Point pt2, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // pt1 and pt2 are copies, so only the stored fields see the adjusted X; Y stays as
            // given.
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X);
            point1 = pt1;

            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            point2 = pt2;

            // point3_to_4_x is the first leg's horizontal width, reused as the step for every
            // later vertex. With pt1.X=10 and pt2.X=30, the X values before adjustment run 50, 70,
            // 90 and 110.
            double point3_to_4_x = pt2.X - pt1.X;

            //点3
            double x3 = drawline_instance.get_instance().make_point_fix_line(pt2.X + point3_to_4_x);
            // Point 3 retraces from point 2 by 0.618 of the first leg. With pt1.Y=100 and
            // pt2.Y=200, y3 = 138.2 and y4 = 361.8.
            double y3 = pt2.Y - (pt2.Y - pt1.Y) * 0.618;
            point3 = new Point(x3, y3);

            //点4
            double x4 = drawline_instance.get_instance().make_point_fix_line(x3 + point3_to_4_x);
            // y4 is measured from point 2, not point 3: 1.618 times the first leg's height added
            // to pt2.Y.
            double y4 = (pt2.Y - pt1.Y) * 1.618 + pt2.Y;
            point4 = new Point(x4, y4);

            //点5
            double x5 = drawline_instance.get_instance().make_point_fix_line(x4 + point3_to_4_x);
            // Point 5 steps back from y4 by 0.236 of the 3-to-4 leg. With the
            // numbers above, that leg is 223.6, so y5 = 361.8 - 52.77 ≈ 309.0.
            double y5 = y4 - (y4 - y3) * 0.236;
            point5 = new Point(x5, y5);

            //点6
            double x6 = drawline_instance.get_instance().make_point_fix_line(x5 + point3_to_4_x);
            // Point 6 extends from y4 by 0.618 of the 3-to-4 leg: y6 = 361.8 + 138.18 ≈ 500.0. The
            // resize path instead builds on y5.
            double y6 = (y4 - y3) * 0.618 + y4;
            point6 = new Point(x6, y6);

            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Id 57 and this Name mark the shape type; the six-point constructor sets the same
            // pair.
            this.Id = 57;
            this.Name = "五浪线";

            // The first render waits until all six vertices and the style fields are in place.
            RefreshDrawing();
        }

        /// <summary>
        /// Takes all six vertices as given. Nothing is derived, and only X goes through
        /// make_point_fix_line.
        /// </summary>
        public Graphics5LangLine(Point pt1, Point pt2, Point pt3, Point pt4, Point pt5, Point pt6, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X);
            point1 = pt1;

            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            point2 = pt2;

            pt3.X = drawline_instance.get_instance().make_point_fix_line(pt3.X);
            point3 = pt3;

            pt4.X = drawline_instance.get_instance().make_point_fix_line(pt4.X);
            point4 = pt4;

            pt5.X = drawline_instance.get_instance().make_point_fix_line(pt5.X);
            point5 = pt5;

            pt6.X = drawline_instance.get_instance().make_point_fix_line(pt6.X);
            point6 = pt6;

            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.Id = 57;
            this.Name = "五浪线";

            RefreshDrawing();
        }


        /// <summary>
        /// Default shape: vertex 1 at the origin and vertices 2 to 6 stacked at (100, 100), width
        /// 1, yellow, fuquan_state 0, version 1. The six-point constructor is used, so no ratios
        /// apply.
        /// </summary>
        public Graphics5LangLine()
            : this(new Point(), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), 1, Colors.Yellow, 0, 1)
        {

        }


        /// <summary>
        /// Draws this graphics object
        /// </summary>
        /// <param name="drawingContext">The target DrawingContext</param>
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null) throw new ArgumentNullException("drawingContext");
            
            // Each of the five segments gets a new frozen pen from ObjectColor and
            // ActualLineWidth. They are drawn in order from 1-2 to 5-6.
            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth), this.point1, this.point2);
            
            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth), this.point2, this.point3);

            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth), this.point3, this.point4);

            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth), this.point4, this.point5);

            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth), this.point5, this.point6);

            // base.Draw comes last, so anything it paints lies over the segments.
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Determines whether the graphics object contains specified point
        /// </summary>
        /// <param name="point">The mouse position point</param>
        /// <returns>true if the graphics object contains the point</returns>
        public override bool Contains(Point point, bool show_tip = false)
        { 
            // When before_contains rejects the point, none of the segments is tested.
            if (!this.before_contains(point))
            {
                return false;
            }
            
            LineGeometry lineGeometry1 = new LineGeometry(this.point1, this.point2);
            
            LineGeometry lineGeometry2 = new LineGeometry(this.point2, this.point3);
            
            LineGeometry lineGeometry3 = new LineGeometry(this.point3, this.point4);

            LineGeometry lineGeometry4 = new LineGeometry(this.point4, this.point5);

            LineGeometry lineGeometry5 = new LineGeometry(this.point5, this.point6);

            // All five tests use a pen LineHitTestWidth wide, so the hit zone does not depend on
            // the drawn width. The || chain stops at the first segment that hits.
            return lineGeometry1.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point) ||
                lineGeometry2.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point) ||
                lineGeometry3.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point) ||
                lineGeometry4.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point) ||
                lineGeometry5.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
        }
        
        /// <summary>
        /// Returns a PropertiesGraphics5LangLine built from this instance as its serialized form.
        /// </summary>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphics5LangLine(this);
        }

        #endregion

        #region Handles
        /// <summary>
        /// One handle per vertex; this count bounds the MakeHitTest loop.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 6;
            }
        }

        /// <summary>
        /// Numbers 1 to 5 map to their vertex. Anything else, including 0 and values above 6,
        /// returns point6.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return this.point1;
            }
            else if (handleNumber == 2)
            {
                return this.point2;
            }
            else if (handleNumber == 3)
            {
                return this.point3;
            }
            else if (handleNumber == 4)
            {
                return this.point4;
            }
            else if (handleNumber == 5)
            {
                return this.point5;
            }
            else
            {
                return this.point6;
            }
        }

        /// <summary>
        /// Returns a handle number from 1 to 6 when selected and over a handle rectangle, 0 when
        /// over a segment, and -1 otherwise. Handles are scanned from 1 upward and the first match
        /// wins, so they take priority over the segments.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (this.IsSelected)
            {
                for (int i = 1; i <= this.HandleCount; i += 1)
                {
                    if (this.GetHandleRectangle(i).Contains(point))
                    {
                        return i;
                    }
                }
            }
            if (this.Contains(point))
            {
                return 0;
            }
            return -1;
        }

        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rectangleGeometry = new RectangleGeometry(rectangle);
            // All five segments take part in the rectangle test.
            GeometryGroup lineGeometry = new GeometryGroup();
            lineGeometry.Children.Add(new LineGeometry(this.point1, this.point2));
            lineGeometry.Children.Add(new LineGeometry(this.point2, this.point3));
            lineGeometry.Children.Add(new LineGeometry(this.point3, this.point4));
            lineGeometry.Children.Add(new LineGeometry(this.point4, this.point5));
            lineGeometry.Children.Add(new LineGeometry(this.point5, this.point6));

            // The widened outline of the segments is intersected with the rectangle. Any non-empty
            // overlap counts as a hit, even when the rectangle only reaches the hit width around a
            // line. before_contains is not consulted here.
            PathGeometry areaGeometry = lineGeometry.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth));
            PathGeometry combinedGeometry = Geometry.Combine(rectangleGeometry, areaGeometry, GeometryCombineMode.Intersect, null);
            return !combinedGeometry.IsEmpty();
        }

        

        /// <summary>
        /// Gets the cursor for the specified handle
        /// </summary>
        /// <param name="handleNumber">A value between 1 and <see cref="HandleCount"/></param>
        /// <returns>The cursor to display when the mouse cursor is over the handle</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // All six handles share the diagonal resize cursor; other numbers get the default
            // cursor.
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeNWSE;
                case 3:
                    return Cursors.SizeNWSE;
                case 4:
                    return Cursors.SizeNWSE;
                case 5:
                    return Cursors.SizeNWSE;
                case 6:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The dragged point gets the same X adjustment as in the constructors; Y is kept.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            // Numbers other than 1 to 5 set point6, in step with GetHandle.
            if (handleNumber == 1)
                this.point1 = point;
            else if (handleNumber == 2)
                this.point2 = point;
            else if (handleNumber == 3)
                this.point3 = point;
            else if (handleNumber == 4)
                this.point4 = point;
            else if (handleNumber == 5)
                this.point5 = point; 
            else
                this.point6 = point;

            // Vertices 3 to 6 are rebuilt only when handle 2 is dragged and the canvas tool is
            // Lang5Line. Otherwise the drag moves that single vertex and leaves the others where
            // they are.
            if (handleNumber == 2 && drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool == ToolType.Lang5Line)
            {
                // x_step is the first leg's width after point2's X adjustment, reused for each
                // later vertex.
                double x_step = this.point2.X - this.point1.X;

                //点3
                double x3 = drawline_instance.get_instance().make_point_fix_line(point2.X + x_step);
                double y3 = this.point2.Y - (this.point2.Y - this.point1.Y) * 0.618;
                this.point3 = new Point(x3, y3);

                //点4
                double x4 = drawline_instance.get_instance().make_point_fix_line(x3 + x_step);
                // Here y4 builds on point 3 rather than point 2. With point1.Y=100 and
                // point2.Y=200, y3 = 138.2, then y4 = 161.8 + 138.2 = 300.
                double y4 = (this.point2.Y - this.point1.Y) * 1.618 + this.point3.Y;
                this.point4 = new Point(x4, y4);

                //点5
                double x5 = drawline_instance.get_instance().make_point_fix_line(x4 + x_step);
                // As in the constructor, point 5 steps back from y4. With the numbers above, y5 =
                // 300 - 38.18 = 261.82.
                double y5 = y4 - (y4 - y3) * 0.236;
                this.point5 = new Point(x5, y5);

                //点6
                double x6 = drawline_instance.get_instance().make_point_fix_line(x5 + x_step);
                // y6 builds on y5 rather than y4. Continuing the example: (300 - 138.2) * 0.618 +
                // 261.82 ≈ 361.81.
                double y6 = (y4 - y3) * 0.618 + y5;
                this.point6 = new Point(x6, y6);
            }


            // Only a refresh follows the drag; saving to XML happens in Move, not here.
            this.RefreshDrawing();
        }

        /// <summary>
        /// Moves the graphics object along with the vector defined by deltaX and deltaY
        /// </summary>
        /// <param name="deltaX">The x-direction movement length</param>
        /// <param name="deltaY">The y-direction movement length</param>
        public override void Move(double deltaX, double deltaY)
        {
            // IsCanMove sees only point1's new X. On refusal the whole shape stays put and nothing
            // is saved.
            if (!this.IsCanMove(this.point1.X + deltaX))
            {
                return;
            }

            // Each vertex moves by the same delta with no X adjustment, so the shape's proportions
            // hold.
            this.point1.X = this.point1.X + deltaX;
            this.point1.Y = this.point1.Y + deltaY;

            this.point2.X = this.point2.X + deltaX;
            this.point2.Y = this.point2.Y + deltaY;

            this.point3.X = this.point3.X + deltaX;
            this.point3.Y = this.point3.Y + deltaY;

            this.point4.X = this.point4.X + deltaX;
            this.point4.Y = this.point4.Y + deltaY;

            this.point5.X = this.point5.X + deltaX;
            this.point5.Y = this.point5.Y + deltaY;

            this.point6.X = this.point6.X + deltaX;
            this.point6.Y = this.point6.Y + deltaY;

            // Setting _is_add_drawline comes before the save with the current security and period,
            // so every accepted Move writes the drawings out.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(),
                                                                              drawline_instance.get_instance().get_cur_period());

            // The redraw comes after the save and shows the moved vertices.
            this.RefreshDrawing();
        }

        
        #endregion
    }
}

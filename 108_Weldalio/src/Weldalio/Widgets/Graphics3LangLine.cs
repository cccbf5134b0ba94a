/*
 * Defines a chart drawing object made of four vertices joined by three straight segments, each
 * vertex also serving as a drag handle. The two-point constructor derives vertices 3 and 4 from
 * the first two using equal horizontal steps and fixed ratios. The four-point constructor keeps
 * the given vertices and adjusts only X, and both constructors end in RefreshDrawing. Draw,
 * Contains and IntersectsWith all work from the same three segments, and MakeHitTest checks handle
 * rectangles before Contains. Dragging handle 2 while the canvas tool is Lang3Line rebuilds
 * vertices 3 and 4, and Move shifts every vertex and then saves the current drawings through
 * drawline_instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;

using Weldalio.UI;


//三浪线
namespace Weldalio.Widgets
{
    public class Graphics3LangLine : GraphicsBase
    {
        #region Private members

        #endregion

        #region Public methods
        /// <summary>
        /// The four vertices in drawing order. Segments run 1-2, 2-3 and 3-4, and handle numbers 1
        /// to 4 map to them directly. They are public mutable structs, so the methods below update
        /// X and Y in place.
        /// </summary>
        public Point point1;       //逻辑坐标

        public Point point2;

        public Point point3;

        public Point point4;

        /// <summary>
        /// Shifts every vertex left by offset on X only; Y is untouched. No make_point_fix_line,
        /// RefreshDrawing or save follows. With offset 5, a vertex at X=100 ends at X=95.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            this.point1.X = this.point1.X - offset;
            this.point2.X = this.point2.X - offset;
            this.point3.X = this.point3.X - offset;
            this.point4.X = this.point4.X - offset;
        }

        /// <summary>
        /// Builds the shape from two points and derives the rest. The first leg's horizontal step
        /// is repeated twice to place vertices 3 and 4, and their Y values come from the 0.618 and
        /// 1.618 ratios of the first leg's height.
        /// </summary>
        public Graphics3LangLine(Point pt1, Point pt2, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // Only X goes through make_point_fix_line; Y is kept as given. pt1 is a copy of the
            // caller's Point, so changing its X here does not reach the caller.
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X);
            point1 = pt1;

            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            point2 = pt2;

            // xStep holds the horizontal step between the first two points. That step is reused
            // to place points 3 and 4.
            double xStep = pt2.X - pt1.X;
            
            //点3
            double x3 = drawline_instance.get_instance().make_point_fix_line(pt2.X + xStep);
            // Point 3 retraces from point 2, against the first leg, by 0.618 of that leg. With
            // pt1.Y=100 and pt2.Y=200, y3 = 200 - 61.8 = 138.2.
            double y3 = pt2.Y - (pt2.Y - pt1.Y) * 0.618;
            point3 = new Point(x3, y3);

            //点4
            double x4 = drawline_instance.get_instance().make_point_fix_line(x3 + xStep);
            // Point 4 extends past point 2, not point 3, by 1.618 of the first leg. With pt1.Y=100
            // and pt2.Y=200, y4 = 161.8 + 200 = 361.8.
            double y4 = (pt2.Y - pt1.Y) * 1.618 + pt2.Y;
            point4 = new Point(x4, y4);

            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Id 58 and this Name mark the shape type; the four-point constructor sets the same
            // pair.
            this.Id = 58;
            this.Name = "三浪线";

            // RefreshDrawing runs last, so the first render sees all four vertices and the style
            // fields already set.
            RefreshDrawing();
        }

        /// <summary>
        /// Stores four given vertices without deriving any of them; only each X is passed through
        /// make_point_fix_line.
        /// </summary>
        public Graphics3LangLine(Point pt1, Point pt2, Point pt3, Point pt4, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X);
            point1 = pt1;

            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            point2 = pt2;

            pt3.X = drawline_instance.get_instance().make_point_fix_line(pt3.X);
            point3 = pt3;

            pt4.X = drawline_instance.get_instance().make_point_fix_line(pt4.X);
            point4 = pt4;

            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.Id = 58;
            this.Name = "三浪线";

            RefreshDrawing();
        }

        /// <summary>
        /// Default shape: vertex 1 at the origin and vertices 2 to 4 all at (100, 100), width 1,
        /// yellow, fuquan_state 0, version 1. It goes through the four-point constructor, so no
        /// ratios are applied and three vertices coincide.
        /// </summary>
        public Graphics3LangLine()
            : this(new Point(), new Point(100, 100), new Point(100, 100), new Point(100, 100), 1, Colors.Yellow, 0, 1)
        {

        }

        /// <summary>
        /// Draws this graphics object
        /// </summary>
        /// <param name="drawingContext">The target DrawingContext</param>
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null) throw new ArgumentNullException("drawingContext");
            
            // Each segment gets its own frozen pen built from ObjectColor and ActualLineWidth. The
            // three calls draw 1-2, 2-3 and 3-4 in that order.
            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth), this.point1, this.point2);
            
            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth), this.point2, this.point3);

            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth), this.point3, this.point4);

            // base.Draw runs after the segments, so whatever it paints lies over them.
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Determines whether the graphics object contains specified point
        /// </summary>
        /// <param name="point">The mouse position point</param>
        /// <returns>true if the graphics object contains the point</returns>
        public override bool Contains(Point point, bool show_tip = false)
        { 
            // before_contains acts as a gate: when it rejects the point, no segment is tested.
            if (!this.before_contains(point))
            {
                return false;
            }
            
            LineGeometry firstLegGeometry = new LineGeometry(this.point1, this.point2);
            
            LineGeometry secondLegGeometry = new LineGeometry(this.point2, this.point3);
            
            LineGeometry thirdLegGeometry = new LineGeometry(this.point3, this.point4);

            // StrokeContains tests against a pen LineHitTestWidth wide, so the hit zone does not
            // depend on the drawn width, and the brush colour plays no part. The || chain stops at
            // the first segment that hits.
            return firstLegGeometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point) ||
                secondLegGeometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point) ||
                thirdLegGeometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
        }
        
        /// <summary>
        /// Returns a PropertiesGraphics3LangLine built from this instance as its serialized form.
        /// </summary>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphics3LangLine(this);
        }

        #endregion

        #region Handles
        /// <summary>
        /// One handle per vertex; MakeHitTest loops up to this count.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Handle numbers 1 to 3 map to their vertex. Any other value, including 0 or numbers above
        /// HandleCount, returns point4.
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
            else
            {
                return this.point4;
            }
        }

        /// <summary>
        /// Returns a handle number from 1 to 4, 0 for a hit on a segment, or -1 for a miss. Handle
        /// rectangles are checked only while selected and take priority over the segments. When
        /// rectangles overlap, the lowest number wins.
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
            // All three segments are tested against the rectangle, so any of them counts toward
            // rubber-band selection.
            GeometryGroup lineGeometry = new GeometryGroup();
            lineGeometry.Children.Add(new LineGeometry(this.point1, this.point2));
            lineGeometry.Children.Add(new LineGeometry(this.point2, this.point3));
            lineGeometry.Children.Add(new LineGeometry(this.point3, this.point4));

            // Widening by LineHitTestWidth turns the zero-width segments into areas, so a
            // rectangle that only comes within the hit width still counts. Unlike Contains, this
            // method does not consult before_contains.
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
            // Every handle shows the same diagonal resize cursor; numbers outside 1 to 4 fall back
            // to the default cursor.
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
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The dragged point gets the same X adjustment as in the constructors; Y is used as
            // given.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            // Numbers other than 1 to 3 set point4, matching GetHandle.
            if (handleNumber == 1)
                this.point1 = point;
            else if (handleNumber == 2)
                this.point2 = point;
            else if (handleNumber == 3)
                this.point3 = point;
            else
                this.point4 = point;

            // Vertices 3 and 4 are rebuilt from 1 and 2 only while handle 2 is dragged with the
            // Lang3Line tool active. Dragging any other handle, or handle 2 under another tool,
            // moves just that vertex.
            if (handleNumber == 2 && drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool == ToolType.Lang3Line)
            {
                double xStep = this.point2.X - this.point1.X;

                //点3
                double x3 = drawline_instance.get_instance().make_point_fix_line(this.point2.X + xStep);
                double y3 = this.point2.Y - (this.point2.Y - this.point1.Y) * 0.618;
                this.point3 = new Point(x3, y3);

                //点4
                double x4 = drawline_instance.get_instance().make_point_fix_line(x3 + xStep);
                // Here y4 builds on point 3, not on point 2 as in the constructor. With
                // point1.Y=100 and point2.Y=200, y3 = 138.2 and y4 = 161.8 + 138.2 = 300.
                double y4 = (this.point2.Y - this.point1.Y) * 1.618 + this.point3.Y;
                this.point4 = new Point(x4, y4);
            }
            

            // A handle drag only refreshes; unlike Move, it does not save to XML.
            this.RefreshDrawing();
        }

        /// <summary>
        /// Moves the graphics object along with the vector defined by deltaX and deltaY
        /// </summary>
        /// <param name="deltaX">The x-direction movement length</param>
        /// <param name="deltaY">The y-direction movement length</param>
        public override void Move(double deltaX, double deltaY)
        {
            // IsCanMove checks only the new X of point1. If it refuses, nothing moves and nothing
            // is saved.
            if (!this.IsCanMove(this.point1.X + deltaX))
            {
                return;
            }

            // All vertices shift by the same delta without make_point_fix_line, so the shape keeps
            // its form.
            this.point1.X = this.point1.X + deltaX;
            this.point1.Y = this.point1.Y + deltaY;

            this.point2.X = this.point2.X + deltaX;
            this.point2.Y = this.point2.Y + deltaY;

            this.point3.X = this.point3.X + deltaX;
            this.point3.Y = this.point3.Y + deltaY;

            this.point4.X = this.point4.X + deltaX;
            this.point4.Y = this.point4.Y + deltaY;

            // The flag is set before save_draw_line_to_xml runs with the current security and
            // period, so every accepted Move call writes the drawings out.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(),
                                                                              drawline_instance.get_instance().get_cur_period());

            // Refreshing comes after the save, so the redraw uses the moved vertices.
            this.RefreshDrawing();
        }

        
        #endregion
    }
}

/*
 * Draws a six-point chart figure as five connected segments from point1 to point6, and supports
 * hit testing, handle dragging, moving and serialization through overrides of GraphicsBase. Before
 * any X value is stored, it goes through make_point_fix_line on the drawline_instance singleton,
 * so points stay snapped however they are set. One constructor derives points 3–6 from two anchors
 * using ratio steps, and the other takes all six points as given. MakeHitTest picks a handle or
 * the body, MoveHandleTo and Move update the points, and each change ends with RefreshDrawing so
 * the visual matches the fields.
 */
namespace Module.Charting
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public class Graphics5LangLine : GraphicsBase
    {
        //A - B ---5浪
        public Point point1;
        public Point point2;
        public Point point3;
        public Point point4;
        public Point point5;
        public Point point6;

        /// <summary>
        /// Builds points 3–6 from the first two. The X step f1 is repeated, and each X is snapped
        /// after adding. Example ignoring snapping: pt1=(0,100), pt2=(10,50) give f1=10,
        /// p3=50+50*0.618=80.9, p4=-50*1.618+50=-30.9, p5=-30.9+111.8*0.236≈-4.52,
        /// p6=-111.8*0.618-30.9≈-100.0, at X 20, 30, 40, 50.
        /// </summary>
        public Graphics5LangLine(Point pt1, Point pt2, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false) : base()
        {
            // pt1 is a struct copy, so snapping its X here changes only the value stored below,
            // not the caller's point.
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X);
            this.point1 = pt1;

            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            this.point2 = pt2;

            // f1 is the snapped X gap between the anchors and is reused as the step for every
            // later point. Each step starts from the previous already-snapped X. If both anchors
            // snap to the same X, f1 is 0 and all six points share one column.
            double f1 = pt2.X - pt1.X;
            double t3 = drawline_instance.get_instance().make_point_fix_line(pt2.X + f1);
            double p3 = pt2.Y - (pt2.Y - pt1.Y) * 0.618;
            point3 = new Point(t3, p3);


            double t4 = drawline_instance.get_instance().make_point_fix_line(t3 + f1);
            double p4 = (pt2.Y - pt1.Y) * 1.618 + pt2.Y;
            point4 = new Point(t4, p4);

            double t5 = drawline_instance.get_instance().make_point_fix_line(t4 + f1);
            // p5 and p6 are measured from the p3 to p4 swing, not from the anchor swing, so they
            // depend on the values computed just above and these blocks must run in this order.
            double p5 = p4 - (p4 - p3) * 0.236;
            point5 = new Point(t5, p5);

            double t6 = drawline_instance.get_instance().make_point_fix_line(t5 + f1);
            double p6 = (p4 - p3) * 0.618 + p4;
            point6 = new Point(t6, p6);

           
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;

            // Both constructors assign the same Id and Name.
            this.Id = 57;
            this.Name = "五浪线";
            // RefreshDrawing runs last so that all six points and the style fields are already set
            // when it runs.
            this.RefreshDrawing();
        }
        /// <summary>
        /// Takes all six points as given: no ratios are applied, each X is snapped and each Y is
        /// stored unchanged.
        /// </summary>
        public Graphics5LangLine(Point pt1, Point pt2, Point pt3, Point pt4, Point pt5, Point pt6, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false) : base()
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


            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;

            this.Id = 57;
            this.Name = "五浪线";
            this.RefreshDrawing();
        }
        /// <summary>
        /// The parameterless form puts point1 at (0,0) and the other five at (100,100), so only the
        /// first segment has length until the points are moved. It uses width 1, yellow,
        /// fuquan_state 0 and version 1.
        /// </summary>
        public Graphics5LangLine() : this(new Point(0, 0), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), 1, Colors.Yellow, 0, 1, false)
        {
	    }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            // Each segment gets a new Pen built from the current ObjectColor and ActualLineWidth,
            // so colour or width changes show on the next draw. Segments join end to end, with
            // point2 ending the first segment and starting the second, and so on.
            drawingContext.DrawLine(new Pen(new SolidColorBrush(this.ObjectColor), this.ActualLineWidth), point1, point2);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(this.ObjectColor), this.ActualLineWidth), point2, point3);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(this.ObjectColor), this.ActualLineWidth), point3, point4);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(this.ObjectColor), this.ActualLineWidth), point4, point5);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(this.ObjectColor), this.ActualLineWidth), point5, point6);

            // base.Draw runs after the segments, so whatever it paints lies on top of them.
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point, bool show_tip = false)
        {
            // before_contains acts as a gate: when it returns false, the five stroke tests are not
            // run.
            if (!before_contains(point))
            {
                return false;
            }

            LineGeometry line = new LineGeometry(point1, point2);
            LineGeometry line1 = new LineGeometry(point2, point3);
            LineGeometry line2 = new LineGeometry(point3, point4);
            LineGeometry line3 = new LineGeometry(point4, point5);
            LineGeometry line4 = new LineGeometry(point5, point6);

            // Each segment is tested as a stroke LineHitTestWidth wide, so a point counts if it
            // lies within half that width of any segment. The || chain stops at the first hit.
            return line.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point)
                || line1.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point)
                || line2.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point)
                || line3.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point)
                || line4.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphics5LangLine(this);
        }


        /// <summary>
        /// There are six handles, numbered 1 to 6 to match point1 to point6.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 6;
            }
        }

        /// <summary>
        /// Numbers 1 to 5 map to their own point. Any other number, including 0 or anything above
        /// 6, falls through to point6.
        /// </summary>
        public override System.Windows.Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return this.point1;
            }
            if (handleNumber == 2)
            {
                return this.point2;
            }
            if (handleNumber == 3)
            {
                return this.point3;
            }
            if (handleNumber == 4)
            {
                return this.point4;
            }
            if (handleNumber == 5)
            {
                return this.point5;
            }

            return this.point6;
        }

        public override int MakeHitTest(Point point)
        {
            // Handles are tested only while the figure is selected, and before the body, so a
            // click on a handle returns its number even where the handle overlaps a segment.
            // Otherwise the result is 0 for a segment hit and -1 for a miss. For example, clicking
            // an unselected figure where a handle would be, on a segment, returns 0.
            if (this.IsSelected)
            {
                for (int i = 1; i <= this.HandleCount; i++)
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

        /// <summary>
        /// Rubber-band selection tests all five segments.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rectGeometry = new RectangleGeometry(rectangle);
            GeometryGroup line = new GeometryGroup();
            line.Children.Add(new LineGeometry(this.point1, this.point2));
            line.Children.Add(new LineGeometry(this.point2, this.point3));
            line.Children.Add(new LineGeometry(this.point3, this.point4));
            line.Children.Add(new LineGeometry(this.point4, this.point5));
            line.Children.Add(new LineGeometry(this.point5, this.point6));
            // Widening by the hit-test pen gives the segments an area, so a rectangle that only
            // comes within half that width of a segment still intersects. A bare line geometry has
            // no fill area to combine with the rectangle.
            PathGeometry widenedPathGeometry = line.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            return (!Geometry.Combine(rectGeometry, widenedPathGeometry, GeometryCombineMode.Intersect, null).IsEmpty());
        }

        public override System.Windows.Input.Cursor GetHandleCursor(int handleNumber)
        {
            // All six handles show the same diagonal cursor, and any other number gets the default
            // cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    return Cursors.SizeNWSE;
            }
            return HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The dragged X is snapped before it is assigned, so handle positions line up the same
            // way as constructor points. As in GetHandle, any number outside 1 to 5 moves point6.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            if (handleNumber == 1)
            {
                this.point1 = point;
            }
            else if (handleNumber == 2)
            {
                this.point2 = point;
            }
            else if (handleNumber == 3)
            {
                this.point3 = point;
            }
            else if (handleNumber == 4)
            {
                this.point4 = point;
            }
            else if (handleNumber == 5)
            {
                this.point5 = point;
            }
            else
            {
                this.point6 = point;
            }

            // Points 3 to 6 are regenerated from the two anchors, with the X step point2.X -
            // point1.X, only when point2 is dragged while the canvas tool is still
            // ToolType.Lang5Line. Dragging any other handle, or dragging point2 under another
            // tool, moves just that one point.
            if(handleNumber == 2)
            {
                if (drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool == ToolType.Lang5Line)
                {
                    double f1 = point2.X - point1.X;
                    double t3 = drawline_instance.get_instance().make_point_fix_line(point2.X + f1);
                    double p3 = point2.Y - (point2.Y - point1.Y) * 0.618;
                    point3 = new Point(t3, p3);


                    double t4 = drawline_instance.get_instance().make_point_fix_line(t3 + f1);
                    double p4 = (point2.Y - point1.Y) * 1.618 + point3.Y;
                    point4 = new Point(t4, p4);

                    double t5 = drawline_instance.get_instance().make_point_fix_line(t4 + f1);
                    double p5 = p4 - (p4 - p3) * 0.236;
                    point5 = new Point(t5, p5);

                    double t6 = drawline_instance.get_instance().make_point_fix_line(t5 + f1);
                    double p6 = (p4 - p3) * 0.618 + p5;
                    point6 = new Point(t6, p6);
                }
            }
            this.RefreshDrawing();
        }
        public override void Move(double deltaX, double deltaY)
        {
            // The check runs on the new point1.X before any point changes, so a rejected move
            // leaves the whole figure untouched rather than partly shifted.
            if(!IsCanMove(point1.X + deltaX))
            {
                return;
            }
            // All six points shift by the same delta without re-snapping X, so the shape is
            // preserved exactly.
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
            // Every accepted Move sets _is_add_drawline and then writes the drawings through
            // save_draw_line_to_xml for the current security and period, before redrawing.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            this.RefreshDrawing();
        }
    }
}

/*
 * Builds a chart drawing of nine points joined in sequence by eight straight segments. The
 * two-point constructor projects seven more points from two clicked points: each is offset in X by
 * one step, the X distance from point1 to point2, and takes its Y from fixed ratios of earlier
 * legs. The nine-point constructor takes all points as given. Every X value that enters through a
 * constructor or a handle drag passes through make_point_fix_line of the shared drawline_instance.
 * Draw, Contains and IntersectsWith walk the same eight segments, while GetHandle, MoveHandleTo
 * and MakeHitTest address the points by handle numbers 1 to 9.
 */
using System;
using System.Windows;

namespace Module.Charting
{
    public class Graphics8LangLine : GraphicsBase
    {
        /// <summary>
        /// The nine points are kept in drawing order, and each segment joins one point to the next,
        /// so reordering these fields changes the shape.
        /// </summary>
        public Point point1;				//第一个数据点
        public Point point2;				//第二个数据点
        public Point point3;
        public Point point4;
        public Point point5;
        public Point point6;
        public Point point7;
        public Point point8;
        public Point point9;

        //构造方法
        public Graphics8LangLine(Point pt1, Point pt2, double lineWidth, System.Windows.Media.Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // Both clicked X values are snapped first, so df below is measured between the snapped
            // positions.
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X);
            this.point1 = pt1;
            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            this.point2 = pt2;

            //点3
            double df = pt2.X - pt1.X;
            // df is the X step between neighbouring points, and each later X is the previous
            // snapped X plus df, snapped again. With pt1.X=0 and pt2.X=10 the unsnapped targets
            // run 20, 30 and on up to 90. A negative df walks the points leftward, and a zero df
            // stacks them all on one X.
            double pt3_x = drawline_instance.get_instance().make_point_fix_line(pt2.X + df);
            // Point3 swings back from point2 by 0.618 of the first leg. For example, pt1=(0,100)
            // and pt2=(10,50) give pt3_y = 50 - (-50)*0.618 = 80.9.
            double pt3_y = pt2.Y - (pt2.Y - pt1.Y) * 0.618;
            this.point3 = new Point(pt3_x, pt3_y);
            //点4
            double pt4_x = drawline_instance.get_instance().make_point_fix_line(pt3_x + df);
            // With the same clicks, pt4_y = -50*1.618 + 80.9 = 0, so point4 goes 1.618 legs
            // beyond point3.
            double pt4_y = (pt2.Y - pt1.Y) * 1.618 + pt3_y;
            this.point4 = new Point(pt4_x, pt4_y);
            //点5
            double pt5_x = drawline_instance.get_instance().make_point_fix_line(pt4_x + df);
            // Point5 retraces 0.236 of the point3-to-point4 leg. With pt3_y=80.9 and pt4_y=0 it is
            // 0 - (0 - 80.9)*0.236 ≈ 19.1.
            double pt5_y = pt4_y - (pt4_y - pt3_y) * 0.236;
            this.point5 = new Point(pt5_x, pt5_y);
            //点6
            double pt6_x = drawline_instance.get_instance().make_point_fix_line(pt5_x + df);
            // Point6 extends 0.618 of the point3-to-point4 leg beyond point4: (0 - 80.9)*0.618 + 0
            // ≈ -50.0 in the running example.
            double pt6_y = (pt4_y - pt3_y) * 0.618 + pt4_y;
            this.point6 = new Point(pt6_x, pt6_y);
            //点7
            double pt7_x = drawline_instance.get_instance().make_point_fix_line(pt6_x + df);
            // Point7 returns to point4's level, 0 in the running example.
            double pt7_y = pt4_y;
            this.point7 = new Point(pt7_x, pt7_y);
            //点8
            double pt8_x = drawline_instance.get_instance().make_point_fix_line(pt7_x + df);
            // Point8 takes a 0.618 share of the gap from point7 up to point5: (19.1 - 0)*0.618 + 0
            // ≈ 11.8.
            double pt8_y = (pt5_y - pt7_y) * 0.618 + pt7_y;
            this.point8 = new Point(pt8_x, pt8_y);
            //点9
            double pt9_x = drawline_instance.get_instance().make_point_fix_line(pt8_x + df);
            // Point9 swings back past point7 by 0.382 of the point7-to-point8 leg: 0 - 11.8*0.382
            // ≈ -4.5.
            double pt9_y = pt7_y - (pt8_y - pt7_y) * 0.382;
            this.point9 = new Point(pt9_x, pt9_y);

            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Id and Name are assigned in this constructor; the nine-point constructor does not
            // assign them.
            this.Id = 56;
            Name = "八浪线";

            // The redraw comes only after every point, the width and the colour are in place.
            RefreshDrawing();
        }
		
		/// <summary>
		/// Takes all nine points as given and only snaps each X. The parameterless constructor
		/// chains here with point1 at (0,0) and points 2 to 9 stacked at (100,100), width 1,
		/// yellow.
		/// </summary>
		public Graphics8LangLine(Point pt1, Point pt2, Point pt3, Point pt4, Point pt5, Point pt6, Point pt7, Point pt8, Point pt9,
            double lineWidth, System.Windows.Media.Color objectColor, int fuquan_state, int version, bool auto_resize = false)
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

            RefreshDrawing();
        }

        //重载构造方法
        public Graphics8LangLine()
            : this(new Point(0, 0), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100), new Point(100, 100),
            1, System.Windows.Media.Colors.Yellow, 0, 1, false)
        {
        }

        //绘图方法，在OnRender方法中被调用
        public override void Draw(System.Windows.Media.DrawingContext drawingContext)
        {
            // A null context is rejected before any pen is built.
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            // Each segment gets its own pen from ObjectColor and ActualLineWidth, and the segments
            // are drawn from point1-point2 through point8-point9.
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(ObjectColor), ActualLineWidth), point1, point2);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(ObjectColor), ActualLineWidth), point2, point3);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(ObjectColor), ActualLineWidth), point3, point4);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(ObjectColor), ActualLineWidth), point4, point5);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(ObjectColor), ActualLineWidth), point5, point6);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(ObjectColor), ActualLineWidth), point6, point7);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(ObjectColor), ActualLineWidth), point7, point8);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(ObjectColor), ActualLineWidth), point8, point9);

            // base.Draw runs after the segments, so whatever it renders lands on top of them.
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 判断点是否落在线段上
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            // before_contains can turn the point away early, which skips building the eight
            // geometries.
            if (!before_contains(point))
            {
                return false;
            }

            System.Windows.Media.LineGeometry path = new System.Windows.Media.LineGeometry(point1, point2);
            System.Windows.Media.LineGeometry path2 = new System.Windows.Media.LineGeometry(point2, point3);
            System.Windows.Media.LineGeometry path3 = new System.Windows.Media.LineGeometry(point3, point4);
            System.Windows.Media.LineGeometry path4 = new System.Windows.Media.LineGeometry(point4, point5);
            System.Windows.Media.LineGeometry path5 = new System.Windows.Media.LineGeometry(point5, point6);
            System.Windows.Media.LineGeometry path6 = new System.Windows.Media.LineGeometry(point6, point7);
            System.Windows.Media.LineGeometry path7 = new System.Windows.Media.LineGeometry(point7, point8);
            System.Windows.Media.LineGeometry path8 = new System.Windows.Media.LineGeometry(point8, point9);
            // Each segment is tested as a stroke of LineHitTestWidth. The || chain stops at the
            // first segment that contains the point.
            return path.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point)
                || path2.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point)
                || path3.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point)
                || path4.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point)
                || path5.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point)
                || path6.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point)
                || path7.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point)
                || path8.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point);
            
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            // Serialization goes through a PropertiesGraphics8LangLine built from this shape.
            return new PropertiesGraphics8LangLine(this);
        }

        //handle数目
        public override int HandleCount
        {
            get
            {
                // This count must match the nine points, because MakeHitTest loops up to it and
                // GetHandleCursor bound-checks against it.
                return 9;
            }
        }


        //获得handle坐标
        public override Point GetHandle(int handleNumber)
        {
            // Handle numbers 1 to 8 map to point1 through point8. Any other number, including 0 or
            // 10, falls through to point9.
            if (1 == handleNumber)
            {
                return this.point1;
            }
            else if (2 == handleNumber)
            {
                return this.point2;
            }
            else if (3 == handleNumber)
            {
                return this.point3;
            }
            else if (4 == handleNumber)
            {
                return this.point4;
            }
            else if (5 == handleNumber)
            {
                return this.point5;
            }
            else if (6 == handleNumber)
            {
                return this.point6;
            }
            else if (7 == handleNumber)
            {
                return this.point7;
            }
            else if (8 == handleNumber)
            {
                return this.point8;
            }
            return this.point9;
        }

        //命中测试
        public override int MakeHitTest(Point point)
        {
            // Handle rectangles are tested only while the shape is selected, in order from 1 to 9,
            // so where handles overlap the lowest number wins. With the parameterless
            // constructor's points stacked at (100,100), a click there returns 2.
            if (this.IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                    {
                        return i;
                    }
                }

            }

            // A return of 0 means the body was hit and -1 means a miss. A selected shape whose
            // handle was hit returns before reaching this test.
            if (Contains(point))
            {
                return 0;
            }
            return -1;
        }

        //是否与矩形相交
        public override bool IntersectsWith(Rect rectangle)
        {
            // The selection rectangle becomes a geometry so it can be combined with the widened
            // segments.
            var rectGeometry = new System.Windows.Media.RectangleGeometry(rectangle);

            var line_geometry = new System.Windows.Media.GeometryGroup();
            line_geometry.Children.Add(new System.Windows.Media.LineGeometry(this.point1, this.point2));
            line_geometry.Children.Add(new System.Windows.Media.LineGeometry(this.point2, this.point3));
            line_geometry.Children.Add(new System.Windows.Media.LineGeometry(this.point3, this.point4));
            line_geometry.Children.Add(new System.Windows.Media.LineGeometry(this.point4, this.point5));
            line_geometry.Children.Add(new System.Windows.Media.LineGeometry(this.point5, this.point6));
            line_geometry.Children.Add(new System.Windows.Media.LineGeometry(this.point6, this.point7));
            line_geometry.Children.Add(new System.Windows.Media.LineGeometry(this.point7, this.point8));
            line_geometry.Children.Add(new System.Windows.Media.LineGeometry(this.point8, this.point9));
            // The eight segments are widened by the hit-test pen width so that they have an area
            // to intersect with the rectangle.
            System.Windows.Media.PathGeometry lineGeometry = line_geometry.GetWidenedPathGeometry(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth));
            // Intersect keeps only the overlapping area, so a rectangle that fully encloses the
            // widened line also gives a non-empty result.
            System.Windows.Media.Geometry result = System.Windows.Media.Geometry.Combine(rectGeometry, lineGeometry, System.Windows.Media.GeometryCombineMode.Intersect, null);

            return !result.IsEmpty();

        }

        //鼠标进入handle时候的样式（光标样式）
        public override System.Windows.Input.Cursor GetHandleCursor(int handleNumber)
        {
            // Every valid handle shows the same diagonal resize cursor, and numbers outside 1 to
            // HandleCount get the default cursor.
            if (handleNumber >= 1 && handleNumber <= HandleCount)
            {
                return System.Windows.Input.Cursors.SizeNWSE;
            }
            else
            {
                return HelperFunctions.DefaultCursor;
            }

        }

        //handleNumber坐标变换
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The X is snapped before it is stored, as in the constructors, while Y is stored as
            // dropped.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            // Handle numbers outside 1 to 8 move point9, matching GetHandle.
            if (1 == handleNumber)
            {
                this.point1 = point;
            }
            else if (2 == handleNumber)
            {
                this.point2 = point;
            }
            else if (3 == handleNumber)
            {
                this.point3 = point;
            }
            else if (4 == handleNumber)
            {
                this.point4 = point;
            }
            else if (5 == handleNumber)
            {
                this.point5 = point;
            }
            else if (6 == handleNumber)
            {
                this.point6 = point;
            }
            else if (7 == handleNumber)
            {
                this.point7 = point;
            }
            else if (8 == handleNumber)
            {
                this.point8 = point;
            }
            else
            {
                this.point9 = point;
            }

            // Points 3 to 9 are rebuilt only when handle 2 is dragged while the current page
            // canvas tool is Lang8Line. In every other case only the dragged point changes.
            if (2 == handleNumber && drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool == ToolType.Lang8Line)
            {
                //点3
                double df = point2.X - point1.X;
                double pt3_x = drawline_instance.get_instance().make_point_fix_line(point2.X + df);
                double pt3_y = point2.Y - (point2.Y - point1.Y) * 0.618;
                this.point3 = new Point(pt3_x, pt3_y);

                //点4
                double pt4_x = drawline_instance.get_instance().make_point_fix_line(pt3_x + df);
                // point3 is assigned just above, before this line reads point3.Y, so the order of
                // these blocks matters.
                double pt4_y = (point2.Y - point1.Y) * 1.618 + point3.Y;
                this.point4 = new Point(pt4_x, pt4_y);

                //点5
                double pt5_x = drawline_instance.get_instance().make_point_fix_line(pt4_x + df);
                double pt5_y = pt4_y - (pt4_y - pt3_y) * 0.236;
                this.point5 = new Point(pt5_x, pt5_y);
                //点6
                double pt6_x = drawline_instance.get_instance().make_point_fix_line(pt5_x + df);
                // Here point6 is measured from pt5_y. With point1=(0,100) and point2=(10,50), this
                // gives (0 - 80.9)*0.618 + 19.1 ≈ -30.9.
                double pt6_y = (pt4_y - pt3_y) * 0.618 + pt5_y;
                this.point6 = new Point(pt6_x, pt6_y);
                //点7
                double pt7_x = drawline_instance.get_instance().make_point_fix_line(pt6_x + df);
                double pt7_y = pt4_y;
                this.point7 = new Point(pt7_x, pt7_y);
                //点8
                double pt8_x = drawline_instance.get_instance().make_point_fix_line(pt7_x + df);
                // Point8 takes 0.618 of the gap from point7 to point6: (-30.9 - 0)*0.618 ≈ -19.1
                // in the running example. The next step then puts point9 at 0 + 19.1*0.382 ≈ 7.3.
                double pt8_y = (pt6_y - pt7_y) * 0.618 + pt7_y;
                this.point8 = new Point(pt8_x, pt8_y);
                //点9
                double pt9_x = drawline_instance.get_instance().make_point_fix_line(pt8_x + df);
                double pt9_y = pt7_y - (pt8_y - pt7_y) * 0.382;
                this.point9 = new Point(pt9_x, pt9_y);
            }

            // The redraw runs after every drag, whether one point or all of points 3 to 9 changed.
            RefreshDrawing();
        }

		//拖拽线
        public override void Move(double deltaX, double deltaY)
        {
            // Only point1's new X is checked by IsCanMove. If the move is refused, the method
            // returns before any point moves, and nothing is saved or redrawn.
            if (!IsCanMove(point1.X + deltaX)) return;

            // All nine points shift by the same delta, so the shape keeps its proportions. These X
            // values are not passed through make_point_fix_line.
            point1.X = point1.X + deltaX;
            point1.Y += deltaY;
            point2.X = point2.X + deltaX;
            point2.Y += deltaY;
            point3.X += deltaX;
            point3.Y += deltaY;
            point4.X += deltaX;
            point4.Y += deltaY;
            point5.X += deltaX;
            point5.Y += deltaY;
            point6.X += deltaX;
            point6.Y += deltaY;
            point7.X += deltaX;
            point7.Y += deltaY;
            point8.X += deltaX;
            point8.Y += deltaY;
            point9.X += deltaX;
            point9.Y += deltaY;

            // After each accepted move the flag is raised and the drawings are saved to XML for
            // the current security and period, so every accepted Move call writes once.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());

            RefreshDrawing();
        }
    }
}

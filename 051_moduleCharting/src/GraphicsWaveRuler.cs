/*
 * Draws a three-point ruler on the main chart: a line from the first point to the second, then one
 * from the second to the third, with each point labelled by the price its Y maps to through the
 * chart widget. Once the third point is placed, Draw projects the first leg's price change from
 * the third point's price at a fixed set of multiples and marks each with a short tick and a
 * label. The constructor and MoveHandleTo snap X through make_point_fix_line before storing it.
 * Move shifts all three points together and saves the drawing set to XML.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Module.Charting
{
    public class GraphicsWaveRuler : GraphicsBase
    {
        /// <summary>
        /// Backing fields. Move changes their X and Y in place, which the properties cannot do
        /// because Point is a struct and a getter returns a copy.
        /// </summary>
        private Point _first_point;
        private Point _second_point;
        private Point _third_point;

        /// <summary>
        /// Snaps the X of all three points before storing them, so a new ruler starts on the same X
        /// grid that MoveHandleTo uses, then draws itself once through RefreshDrawing.
        /// </summary>
        public GraphicsWaveRuler(Point first_point1, Point second_point1, Point third_point, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            first_point1.X = drawline_instance.get_instance().make_point_fix_line(first_point1.X);
            second_point1.X = drawline_instance.get_instance().make_point_fix_line(second_point1.X);
            third_point.X = drawline_instance.get_instance().make_point_fix_line(third_point.X);
            first_point = first_point1;
            second_point = second_point1;
            this.third_point = third_point;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 89;
            Name = "波浪尺";
            RefreshDrawing();
        }

        /// <summary>
        /// This constructor is needed for XML deserialization.
        /// </summary>
        public GraphicsWaveRuler()
            : this(new Point(0, 0), new Point(100, 100), new Point(100, 100), 1, Colors.Yellow, 0, 1, false)
        {
        }

        public Point first_point
        {
            get { return _first_point; }
            set { _first_point = value; }
        }

        public Point second_point
        {
            get { return _second_point; }
            set { _second_point = value; }
        }

        public Point third_point
        {
            get { return _third_point; }
            set { _third_point = value; }
        }


        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new System.ArgumentNullException("drawingContext");
            }

            #region MyRegion

            // Price labels use the main chart's Y-axis format string, so they read like the axis.
            // Each end label sits 5 px right of and 3 px above its point.
            string format = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.format_string;

            // The first leg and its two end prices are drawn even before the third point is
            // placed.
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), first_point, second_point);
            double price = drawline_instance.get_instance()._Widget.get_y_price_from_point(first_point.Y);
            var txt = Misc.make_formatted_text(price.ToString(format), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            Point pt = new Point(first_point.X + 5, first_point.Y - 3);
            drawingContext.DrawText(txt, pt);


            double price1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(second_point.Y);
            txt = Misc.make_formatted_text(price1.ToString(format), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            pt = new Point(second_point.X + 5, second_point.Y - 3);
            drawingContext.DrawText(txt, pt);

            // A third point of exactly (-1, -1) means only the first leg exists; base.Draw still
            // runs before the early return.
            if (third_point.X == -1 && third_point.Y == -1)
            {
                base.Draw(drawingContext);
                return;
            }

            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), second_point, third_point);
            double price2 = drawline_instance.get_instance()._Widget.get_y_price_from_point(third_point.Y);

            // Shows how far the second leg retraces the first, as a percent of the first leg's
            // price change. With prices 10, 12 and 11 at the three points this is (12 - 11) / (12
            // - 10) * 100 = 50.00%. When the first two prices are equal, the double division
            // yields an infinity or NaN, which is printed as such. The label's right edge sits 3
            // px left of the third point.
            txt = Misc.make_formatted_text(((price1 - price2) / (price1 - price) * 100).ToString("F2") + "%", new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            pt = new Point(third_point.X - txt.Width - 3, third_point.Y);
            drawingContext.DrawText(txt, pt);


            // Each level below is price2 + k * diff_price for k = 0, 0.382, 0.618, 1, 1.382, 1.618
            // and 2, turned back into a Y through get_point_y_from_price. With a diff of 2 and
            // price2 of 11 the levels are 11, 11.764, 12.236, 13, 13.764, 14.236 and 15. Levels
            // run in the direction the first leg moved.
            double diff_price = (price1 - price);
            // Half-length of each level tick: ticks run 10 px either side of the third point's X,
            // and labels start 12 px right of it, just past the tick's end.
            int block_length = 10;
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth),
                new Point(third_point.X - block_length, third_point.Y),
                new Point(third_point.X + block_length, third_point.Y));
            // The 0% level is the third point itself, so its Y comes straight from third_point
            // rather than from a price conversion.
            txt = Misc.make_formatted_text("0.00%  " + price2.ToString(format), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            pt = new Point(third_point.X + 12, third_point.Y - 3);
            drawingContext.DrawText(txt, pt);

            double nprice1 = 0.382 * diff_price + price2;
            double point1 = drawline_instance.get_instance()._Widget.get_point_y_from_price(nprice1);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth),
                new Point(third_point.X - block_length, point1),
                new Point(third_point.X + block_length, point1));
            txt = Misc.make_formatted_text("38.20%  " + nprice1.ToString(format), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            pt = new Point(third_point.X + 12, point1 - 3);
            drawingContext.DrawText(txt, pt);

            double nprice2 = 0.618 * diff_price + price2;
            double point2 = drawline_instance.get_instance()._Widget.get_point_y_from_price(nprice2);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth),
               new Point(third_point.X - block_length, point2),
               new Point(third_point.X + block_length, point2));
            txt = Misc.make_formatted_text("61.80%  " + nprice2.ToString(format), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            pt = new Point(third_point.X + 12, point2 - 3);
            drawingContext.DrawText(txt, pt);



            double nprice3 = (diff_price) + price2;
            double point3 = drawline_instance.get_instance()._Widget.get_point_y_from_price(nprice3);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth),
               new Point(third_point.X - block_length, point3),
               new Point(third_point.X + block_length, point3));
            txt = Misc.make_formatted_text("100.00%  " + nprice3.ToString(format), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            pt = new Point(third_point.X + 12, point3 - 3);
            drawingContext.DrawText(txt, pt);


            double nprice5 = 1.382 * diff_price + price2;
            double point5 = drawline_instance.get_instance()._Widget.get_point_y_from_price(nprice5);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth),
               new Point(third_point.X - block_length, point5),
               new Point(third_point.X + block_length, point5));
            txt = Misc.make_formatted_text("138.20%  " + nprice5.ToString(format), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            pt = new Point(third_point.X + 12, point5 - 3);
            drawingContext.DrawText(txt, pt);

            double nprice6 = 1.618 * diff_price + price2;
            double point6 = drawline_instance.get_instance()._Widget.get_point_y_from_price(nprice6);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth),
                new Point(third_point.X - block_length, point6),
                new Point(third_point.X + block_length, point6));
            txt = Misc.make_formatted_text("161.80%  " + nprice6.ToString(format), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            pt = new Point(third_point.X + 12, point6 - 3);
            drawingContext.DrawText(txt, pt);

            double nprice7 = (2 * diff_price) + price2;
            double point7 = drawline_instance.get_instance()._Widget.get_point_y_from_price(nprice7);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth),
               new Point(third_point.X - block_length, point7),
               new Point(third_point.X + block_length, point7));
            txt = Misc.make_formatted_text("200.00%  " + nprice7.ToString(format), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            pt = new Point(third_point.X + 12, point7 - 3);
            drawingContext.DrawText(txt, pt);

            // Vertical guide from the third point to the 200% level, the farthest multiple, so it
            // spans every tick drawn above.
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth),
                new Point(third_point.X, third_point.Y),
                new Point(third_point.X, point7));

            #endregion

            base.Draw(drawingContext);
        }

        /// <summary>
        /// Rejects early through before_contains. Otherwise a hit is any point within
        /// LineHitTestWidth of either segment, measured by stroking each line with a pen of that
        /// width.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
                return false;

            LineGeometry line = new LineGeometry(first_point, second_point);
            LineGeometry line1 = new LineGeometry(second_point, third_point);
            return line.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point) || line1.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
        }


        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsWaveRuler(this);
        }

        public override int HandleCount{get { return 3; }}

        /// <summary>
        /// Handles 1 and 2 are the first and second point; any other number returns the third
        /// point.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                    return first_point;

                case 2:
                    return second_point;
            }
            return third_point;
        }

        /// <summary>
        /// Handle numbers win over the body. When selected, a point inside handle i's rectangle
        /// returns i (1 to 3); otherwise the result is 0 for a hit on either segment and -1 for a
        /// miss.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                        return i;
                }
            }

            if (Contains(point))
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Tests only the first-to-second segment, widened to LineHitTestWidth, against the
        /// rectangle; any non-empty overlap counts.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            LineGeometry lg = new LineGeometry(first_point, second_point);
            PathGeometry widen = lg.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            PathGeometry combination = Geometry.Combine(rg, widen, GeometryCombineMode.Intersect, null);
            return !(combination.IsEmpty());
        }

        /// <summary>
        /// All three handles share the diagonal resize cursor; other numbers fall back to the
        /// default cursor.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                case 3:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// In the state flagged by _is_ci_xi_state, and only while the current candle canvas is
        /// visible, the mouse point is first replaced by get_cur_mouse_cixi_point. X is then
        /// snapped as in the constructor. Handles 1 and 2 move the first and second point; any
        /// other number moves the third. Unlike Move, this does not save to XML.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }

            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            if (handleNumber == 1)
                first_point = point;
            else if (handleNumber == 2)
                second_point = point;
            else
                third_point = point;
            RefreshDrawing();
        }

        /// <summary>
        /// Only the first point's new X is checked with IsCanMove. If it is refused, nothing moves;
        /// otherwise all three points shift by the same delta, so the shape keeps its form. The
        /// shifted X values are not passed through make_point_fix_line.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            if (!IsCanMove(_first_point.X + deltaX))
                return;

            _first_point.X += deltaX;
            _first_point.Y += deltaY;
            _second_point.X += deltaX;
            _second_point.Y += deltaY;
            _third_point.X += deltaX;
            _third_point.Y += deltaY;

            // 要把修改写到内存
            drawline_instance.get_instance()._is_add_drawline = true;
            // Marks the drawing set as changed and writes it to XML for the current security and
            // period, then redraws.
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());

            RefreshDrawing();
        }
    }
}

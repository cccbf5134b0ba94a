/*
 * Draws a horizontal Fibonacci tool on a chart. The user places two anchors, base and 1, and the
 * code derives four retracement levels between them and five extension levels beyond the 1 anchor.
 * Each level is a horizontal line across the full width of the main chart's plot area, labelled at
 * its left edge with its ratio and a price worked out from the anchors' Y coordinates. Draw
 * recomputes those prices and the level points from the anchors and then calls draw_line, so the
 * level fields are only as current as the last Draw. Contains, MakeHitTest and IntersectsWith
 * rebuild the same full-width lines for mouse hits. MoveHandleTo and Move change the anchors, and
 * Move also asks the shared widget to save drawn lines to XML.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

// Cursor 만들기 위해 추가
using System.Windows.Input;

namespace Module.Charting
{
	/// <summary>
	/// Chart drawing whose position is set only by two anchors; every other level point is derived
	/// from them on each Draw.
	/// </summary>
	public class GraphicsFibonacciLine : GraphicsBase
	{
		/// <summary>
		/// Pixel positions of the levels. point_base and point_1 are the user's anchors.
		/// Retracement points sit at point_base's X and extension points at point_1's X. Only their
		/// Y sets where a line goes; X only decides whether a level is drawn, because draw_line
		/// skips any point with a negative coordinate.
		/// </summary>
		public Point point_base, point_1, point_0618, point_0500, point_0382, point_0191,
			point_2618, point_1618, point_1500, point_1382, point_1191;

        /// <summary>
        /// Prices shown in the labels. d_base and d_1 come from the anchors' Y. The rest are d_base
        /// or d_1 shifted by a fraction of their distance. For example, d_1618 is d_1 plus 0.618 of
        /// that distance, which is 1.618 of the range measured from d_base.
        /// </summary>
        public double d_1, d_base, d_618, d_500, d_382, d_191,
            d_2618, d_1618, d_1500, d_1382, d_1191;

        /// <summary>
        /// Creates a new instance of GraphicsFibonacciLine
        /// </summary>
        public GraphicsFibonacciLine(Point point_base, Point point_1, Point point_0809, Point point_0618, Point point_0500, Point point_0382, Point point_0191, double lineWidth, Color objectColor,
		                    int fuquan_state, int version, bool auto_resize = false, bool is_first_add = false)
		{
            // Each incoming X is passed through make_point_fix_line before it is stored, the same
            // step MoveHandleTo applies when an anchor is dragged.
            point_base.X = drawline_instance.get_instance().make_point_fix_line(point_base.X);
            point_1.X = drawline_instance.get_instance().make_point_fix_line(point_1.X);
            point_0809.X = drawline_instance.get_instance().make_point_fix_line(point_0809.X);
            point_0618.X = drawline_instance.get_instance().make_point_fix_line(point_0618.X);
            point_0500.X = drawline_instance.get_instance().make_point_fix_line(point_0500.X);
            point_0382.X = drawline_instance.get_instance().make_point_fix_line(point_0382.X);
            point_0191.X = drawline_instance.get_instance().make_point_fix_line(point_0191.X);

            // The extension points are not set here. They stay at their default until Draw derives
            // them from point_1.
            this.point_base = point_base;
            this.point_1 = point_1;

            this.point_0618 = point_0618;
            this.point_0500 = point_0500;
            this.point_0382 = point_0382;
            this.point_0191 = point_0191;
            this.graphicsLineWidth = lineWidth;
			this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Id and Name identify this tool type to the base class and the rest of the charting
            // code.
            this.Id = 23;
			this.Name = "水平黄金分割线";
			// Called last so that the fields it may read are already assigned.
			RefreshDrawing();
		}

		/// <summary>
		/// Default instance: all points at the origin except the fifth, at (100, 100). Line width
		/// is 1.0, the colour is yellow, fuquan_state is 0 and version is 1.
		/// </summary>
		public GraphicsFibonacciLine():this(new Point(0, 0), new Point(0, 0),
                                            new Point(0, 0), new Point(0, 0),new Point(0, 0),
                                            new Point(0, 0), new Point(100, 100), 1.0,
		                         Colors.Yellow, 0, 1)
		{
		}

		/// <summary>
		/// Start and End are plain aliases for the two anchors, so setting them moves an anchor
		/// without snapping its X or refreshing.
		/// </summary>
		public Point Start
		{
			get { return this.point_base; }
            set { this.point_base = value; }
		}

		public Point End
		{
			get { return this.point_1; }
            set { this.point_1 = value; }
		}
		
		#region GraphicsBase Members

        /// <summary>
        /// Recomputes all level prices and level positions from the two anchors, then paints them
        /// through draw_line.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                throw new ArgumentNullException("drawingContext");

            Rect rect_plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // The two anchor prices are read back from pixel Y each time, so a rescaled price axis
            // changes the labels on the next Draw.
            d_1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_1.Y);
            d_base = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_base.Y);

            // With d_base 10 and d_1 20, d_height is 10. The retracements become 16.18, 15, 13.82
            // and 11.91. The extensions become 36.18, 26.18, 25, 23.82 and 21.91. When d_1 is
            // below d_base, the else branch mirrors the same numbers downward.
            double d_height = Math.Abs(d_1 - d_base);
            if (d_1 > d_base)
            {
                d_618 = d_height * 0.618 + d_base;
                d_500 = d_height * 0.500 + d_base;
                d_382 = d_height * 0.382 + d_base;
                d_191 = d_height * 0.191 + d_base;
                d_2618 = d_height * 1.618 + d_1;
                d_1618 = d_height * 0.618 + d_1;
                d_1500 = d_height * 0.500 + d_1;
                d_1382 = d_height * 0.382 + d_1;
                d_1191 = d_height * 0.191 + d_1;
            }
            else
            {
                d_618 = d_base - d_height * 0.618;
                d_500 = d_base - d_height * 0.500;
                d_382 = d_base - d_height * 0.382;
                d_191 = d_base - d_height * 0.191;
                d_2618 = d_1 - d_height * 1.618;
                d_1618 = d_1 - d_height * 0.618;
                d_1500 = d_1 - d_height * 0.500;
                d_1382 = d_1 - d_height * 0.382;
                d_1191 = d_1 - d_height * 0.191;
            }
            // height is signed, so the level positions need no branch on direction. Each ratio
            // steps from Start toward End, and the extensions continue past End in the same
            // direction. For example, Start.Y 200 and End.Y 100 give height -100, which puts
            // point_0618 at 138.2 and point_1618 at 38.2.
            double height = End.Y - Start.Y;
            point_base = new Point(Start.X, Start.Y);
            point_1 = new Point(End.X, End.Y);

            point_0618 = new Point(Start.X, Start.Y + height * 0.618);
            point_0500 = new Point(Start.X, Start.Y + height * 0.500);
            point_0382 = new Point(Start.X, Start.Y + height * 0.382);
            point_0191 = new Point(Start.X, Start.Y + height * 0.191);
            point_2618 = new Point(End.X, End.Y + height * 1.618);
            point_1618 = new Point(End.X, End.Y + height * 0.618);
            point_1500 = new Point(End.X, End.Y + height * 0.500);
            point_1382 = new Point(End.X, End.Y + height * 0.382);
            point_1191 = new Point(End.X, End.Y + height * 0.191);

            draw_line(drawingContext);
        }

        /// <summary>
        /// Paints each level as a line from the plot area's left edge to its right edge at the
        /// level's Y, with a label two pixels in from the left. The anchors use a solid pen of
        /// ActualLineWidth. The nine ratio levels share one dotted pen that is one unit wider.
        /// </summary>
        public void draw_line(DrawingContext drawingContext)
        {
            Rect rect_plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            SolidColorBrush brush = new SolidColorBrush(graphicsObjectColor);
            Pen pen = new Pen(brush, this.ActualLineWidth + 1.0);
            pen.DashStyle = System.Windows.Media.DashStyles.Dot;

            // A level is drawn only when both its X and Y are zero or greater. Points pushed to
            // negative coordinates therefore vanish along with their labels.
            if (point_base.X >= 0 && point_base.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_base.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_base.Y);
                drawingContext.DrawLine(new Pen(brush, this.ActualLineWidth),
                                        start_point, end_point);
		
                // Prices are formatted with two decimals, for example base(12.35).
                FormattedText text = Misc.make_formatted_text("base(" + d_base.ToString("F2") + ")", brush, Constants.LabelFontSize);
                Point txt_point = new Point(start_point.X + 2, end_point.Y);
                drawingContext.DrawText(text, txt_point);
            }

            if (point_1.X >= 0 && point_1.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_1.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_1.Y);

                Point txt_Point = new Point(end_point.X - 70, end_point.Y - 16);
                Rect tt_rect = new Rect(txt_Point, end_point);
                if (end_point.Y - 16 < rect_plot_area.Top)
                {
                    txt_Point = new Point(end_point.X - 70, end_point.Y);
                    Point pp1 = new Point(end_point.X, end_point.Y + 16);
                    Rect tt_rect2 = new Rect(txt_Point, pp1);
                }
               
                
                Pen pen2 = new Pen(brush, this.ActualLineWidth);
                drawingContext.DrawLine(new Pen(brush, this.ActualLineWidth),
                                        start_point, end_point);
                // The 1.000 label is drawn at the left edge like all the others.
                FormattedText text = Misc.make_formatted_text("1.000(" + d_1.ToString("F2") + ")", brush, Constants.LabelFontSize);
                txt_Point = new Point(start_point.X + 2, end_point.Y);
                drawingContext.DrawText(text, txt_Point);
            }

            // The ratio blocks below repeat one pattern. Only the point, the price field and the
            // label prefix differ between them.
            if (point_0618.X >= 0 && point_0618.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_0618.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_0618.Y);
                Point txt_point = new Point(start_point.X + 2, end_point.Y);
                drawingContext.DrawLine(pen,start_point, end_point);
                FormattedText text = Misc.make_formatted_text("0.618(" + d_618.ToString("F2") + ")", brush, Constants.LabelFontSize);
                drawingContext.DrawText(text, txt_point);
            }


            if (point_0500.X >= 0 && point_0500.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_0500.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_0500.Y);

                Point txt_Point = new Point(start_point.X + 2, end_point.Y);
                drawingContext.DrawLine(pen, start_point, end_point);
                FormattedText text = Misc.make_formatted_text("0.500(" + d_500.ToString("F2") + ")", brush, Constants.LabelFontSize);
                drawingContext.DrawText(text, txt_Point);
            }
            if (point_0382.X >= 0 && point_0382.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_0382.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_0382.Y);
                Point txt_Point = new Point(start_point.X + 2, end_point.Y);
                drawingContext.DrawLine(pen,start_point, end_point);
                FormattedText text = Misc.make_formatted_text("0.382(" + d_382.ToString("F2") + ")", brush, Constants.LabelFontSize);
                drawingContext.DrawText(text, txt_Point);
            }


            if (point_0191.X >= 0 && point_0191.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_0191.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_0191.Y);
                Point txt_Point = new Point(start_point.X + 2, end_point.Y);

                drawingContext.DrawLine(pen, start_point, end_point);
                FormattedText text = Misc.make_formatted_text("0.191(" + d_191.ToString("F2") + ")", brush, Constants.LabelFontSize);
                drawingContext.DrawText(text, txt_Point);
            }


            if (point_2618.X >= 0 && point_2618.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_2618.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_2618.Y);
                Point txt_Point = new Point(start_point.X + 2, end_point.Y);

                drawingContext.DrawLine(pen, start_point, end_point);
                FormattedText text = Misc.make_formatted_text("2.618(" + d_2618.ToString("F2") + ")", brush, Constants.LabelFontSize);
                drawingContext.DrawText(text, txt_Point);
            }


            if (point_1618.X >= 0 && point_1618.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_1618.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_1618.Y);
                Point txt_Point = new Point(start_point.X + 2, end_point.Y);
                drawingContext.DrawLine(pen,start_point, end_point);
                FormattedText text = Misc.make_formatted_text("1.618(" + d_1618.ToString("F2") + ")", brush, Constants.LabelFontSize);
                drawingContext.DrawText(text, txt_Point);
            }


            if (point_1500.X >= 0 && point_1500.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_1500.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_1500.Y);
                Point txt_Point = new Point(start_point.X + 2, end_point.Y);
                drawingContext.DrawLine(pen, start_point, end_point);
                FormattedText text = Misc.make_formatted_text("1.500(" + d_1500.ToString("F2") + ")", brush, Constants.LabelFontSize);
                drawingContext.DrawText(text, txt_Point);
            }

            if (point_1382.X >= 0 && point_1382.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_1382.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_1382.Y);
                Point txt_Point = new Point(start_point.X + 2, end_point.Y);
                drawingContext.DrawLine(pen, start_point, end_point);
                FormattedText text = Misc.make_formatted_text("1.382(" + d_1382.ToString("F2") + ")", brush, Constants.LabelFontSize);
                drawingContext.DrawText(text, txt_Point);
            }


            if (point_1191.X >= 0 && point_1191.Y >= 0)
            {
                Point start_point = new Point(rect_plot_area.Left, this.point_1191.Y);
                Point end_point = new Point(rect_plot_area.Right, this.point_1191.Y);
                Point txt_Point = new Point(start_point.X + 2, end_point.Y);

                drawingContext.DrawLine(pen, start_point, end_point);
                FormattedText text = Misc.make_formatted_text("1.191(" + d_1191.ToString("F2") + ")", brush, Constants.LabelFontSize);
                drawingContext.DrawText(text, txt_Point);
            }
            // Called after every level is painted, so whatever the base class draws appears on top
            // of them.
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Hits any of the horizontal lines within LineHitTestWidth.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            // before_contains is checked first and can reject the point before any geometry is
            // built.
            if (!before_contains(point))
                return false;

            // Rebuilds the eleven full-width lines from the current point fields. These are the
            // positions from the last Draw, since only Draw updates the extension points.
            Rect rect_plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            Point start_base_point = new Point(rect_plot_area.Left, this.point_base.Y);
            Point end_base_point = new Point(rect_plot_area.Right, this.point_base.Y);

            Point start_1_point = new Point(rect_plot_area.Left, this.point_1.Y);
            Point end_1_point = new Point(rect_plot_area.Right, this.point_1.Y);

            Point start_0618_point = new Point(rect_plot_area.Left, this.point_0618.Y);
            Point end_0618_point = new Point(rect_plot_area.Right, this.point_0618.Y);

            Point start_0500_point = new Point(rect_plot_area.Left, this.point_0500.Y);
            Point end_0500_point = new Point(rect_plot_area.Right, this.point_0500.Y);

            Point start_0382_point = new Point(rect_plot_area.Left, this.point_0382.Y);
            Point end_0382_point = new Point(rect_plot_area.Right, this.point_0382.Y);

            Point start_0191_point = new Point(rect_plot_area.Left, this.point_0191.Y);
            Point end_0191_point = new Point(rect_plot_area.Right, this.point_0191.Y);


            Point start_1618_point = new Point(rect_plot_area.Left, this.point_1618.Y);
            Point end_1618_point = new Point(rect_plot_area.Right, this.point_1618.Y);

            Point start_1500_point = new Point(rect_plot_area.Left, this.point_1500.Y);
            Point end_1500_point = new Point(rect_plot_area.Right, this.point_1500.Y);

            Point start_1382_point = new Point(rect_plot_area.Left, this.point_1382.Y);
            Point end_1382_point = new Point(rect_plot_area.Right, this.point_1382.Y);

            Point start_1191_point = new Point(rect_plot_area.Left, this.point_1191.Y);
            Point end_1191_point = new Point(rect_plot_area.Right, this.point_1191.Y);

            Point start_2618_point = new Point(rect_plot_area.Left, this.point_2618.Y);
            Point end_2618_point = new Point(rect_plot_area.Right, this.point_2618.Y);




            LineGeometry lineGeometry_base = new LineGeometry(start_base_point, end_base_point);
            LineGeometry lineGeometry_1 = new LineGeometry(start_1_point, end_1_point);
            LineGeometry lineGeometry_0618 = new LineGeometry(start_0618_point, end_0618_point);
            LineGeometry lineGeometry_0500 = new LineGeometry(start_0500_point, end_0500_point);
            LineGeometry lineGeometry_0382 = new LineGeometry(start_0382_point, end_0382_point);
            LineGeometry lineGeometry_0191 = new LineGeometry(start_0191_point, end_0191_point);


            LineGeometry lineGeometry_1618 = new LineGeometry(start_1618_point, end_1618_point);
            LineGeometry lineGeometry_1500 = new LineGeometry(start_1500_point, end_1500_point);
            LineGeometry lineGeometry_1382 = new LineGeometry(start_1382_point, end_1382_point);
            LineGeometry lineGeometry_1191 = new LineGeometry(start_1191_point, end_1191_point);
            LineGeometry lineGeometry_2618 = new LineGeometry(start_2618_point, end_2618_point);



            // Each line is widened to LineHitTestWidth by the pen, so a click within half that
            // width above or below a line counts as a hit. All eleven levels are tested whatever
            // the sign of their coordinates.
            bool base_bool = lineGeometry_base.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);
            bool _1_bool = lineGeometry_1.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);

            bool _0618_bool = lineGeometry_0618.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);
            bool _0500_bool = lineGeometry_0500.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);
            bool _0382_bool = lineGeometry_0382.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);
            bool _0191_bool = lineGeometry_0191.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);

            bool _1618_bool = lineGeometry_1618.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);
            bool _1500_bool = lineGeometry_1500.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);
            bool _1382_bool = lineGeometry_1382.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);
            bool _1191_bool = lineGeometry_1191.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);
            bool _2618_bool = lineGeometry_2618.StrokeContains(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth), point);


            // True if any one of the eleven levels is hit.
            return base_bool || _1_bool || _0618_bool || _0500_bool || _0382_bool || _0191_bool || _1618_bool || _1500_bool ||
                _1382_bool || _1191_bool || _2618_bool;


        }

        public override PropertiesGraphicsBase CreateSerializedObject()
		{
			// Hands this object to the properties type, which builds the serialisable copy.
			return new PropertiesGraphicsFibonacciLine(this);
		}
		
		public override int HandleCount
		{
			// Only the two anchors are draggable handles. The derived levels follow them.
			get { return 2; }
		}

		public override Point GetHandle(int handleNumber)
		{
            // Handle 1 is the base anchor, and any other number returns the 1 anchor.
            if (handleNumber == 1)
                return this.point_base;
            return this.point_1;
		}

        /// <summary>
        /// Returns 3 inside the label box at the right end of the 1 line, a handle number when over
        /// a handle of a selected drawing, 0 on any level line, and -1 otherwise. The checks run in
        /// that order, so the box wins where it overlaps a handle.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            Rect rect_plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // The box is 70 wide and 16 tall and ends at the plot area's right edge on the 1 line.
            // It sits above the line unless that would cross the plot top, in which case it sits
            // below.
            Point txt_Point = new Point(rect_plot_area.Right, this.point_1.Y);
            Point tt_point = new Point(txt_Point.X - 70, txt_Point.Y - 16);
            if (tt_point.Y < rect_plot_area.Top)
            {
                // For example, with Right 800, point_1.Y 10 and Top 20, the box top would be -6.
                // The box moves to span (730, 10) to (800, 26), because a Rect built from two
                // points covers both whatever their order.
                tt_point = new Point(txt_Point.X - 70, txt_Point.Y + 16);
            }
            Rect tt_rect = new Rect(tt_point, txt_Point);
            // A box with negative Top or Bottom is never hit.
            if (tt_rect.Top >= 0 && tt_rect.Bottom >= 0 && tt_rect.Contains(point))
            {
                return 3;
            }
            if (IsSelected)
            {
                // Handles are only tested while the drawing is selected, so an unselected drawing
                // can only return 3, 0 or -1.
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                    {
                        return i;
                    }
                }
            }
            // Any of the eleven level lines returns 0.
            if (this.Contains(point, true))
                return 0;

            return -1;
        }

        /// <summary>
        /// Tests only the base and 1 lines, each widened by LineHitTestWidth, against the
        /// rectangle. A rectangle crossing only a ratio level does not intersect.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {

            Rect rect_plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            RectangleGeometry rectGeometry = new RectangleGeometry(rectangle);

            Point start_base_point = new Point(rect_plot_area.Left, this.point_base.Y);
            Point end_base_point = new Point(rect_plot_area.Right, this.point_base.Y);
            LineGeometry lineGeometry_base = new LineGeometry(start_base_point, end_base_point);
            PathGeometry _base = lineGeometry_base.GetWidenedPathGeometry(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth));



            // Intersecting the rectangle with the widened line leaves a non-empty geometry only
            // when the two overlap.
            PathGeometry _base_combinedGeometry = Geometry.Combine(rectGeometry, _base, GeometryCombineMode.Intersect, null);

            Point start_point = new Point(rect_plot_area.Left, this.point_1.Y);
            Point end_point = new Point(rect_plot_area.Right, this.point_1.Y);
            LineGeometry lineGeometry_1 = new LineGeometry(start_point, end_point);
            PathGeometry _1 = lineGeometry_1.GetWidenedPathGeometry(new Pen(System.Windows.Media.Brushes.Black, this.LineHitTestWidth));
            PathGeometry combinedGeometry = Geometry.Combine(rectGeometry, _1, GeometryCombineMode.Intersect, null);

            // True when either anchor line overlaps the rectangle.
            return _base_combinedGeometry.IsEmpty() == false || combinedGeometry.IsEmpty() == false;
        }

		/// <summary>
		/// Both handles show the same diagonal resize cursor, and any other number falls back to
		/// the default.
		/// </summary>
		public override Cursor GetHandleCursor(int handleNumber)
		{
			switch (handleNumber)
			{
				case 1:
					return Cursors.SizeNWSE;
				case 2:
					return Cursors.SizeNWSE;
				default:
					return HelperFunctions.DefaultCursor;
			}
		}

		/// <summary>
		/// The delta is taken from the chosen anchor and added back to it. The net effect is that
		/// the anchor lands on the given point, and then its X is snapped. For example, point_base
		/// (50, 100) dragged to (63, 120) gives a delta of (13, 20), so the anchor becomes (63,
		/// 120) before snapping.
		/// </summary>
		public override void MoveHandleTo(Point point, int handleNumber)
		{
			double deltaX = 0.0;
			double deltaY = 0.0;
			
			if (handleNumber == 1)
			{
				deltaX = (point.X - point_base.X);
				deltaY = (point.Y - point_base.Y);
			}
			else
			{
				deltaX = (point.X - point_1.X);
                deltaY = (point.Y - point_1.Y);
			}
            // Only the dragged anchor changes here. Every level is re-derived from the new anchors
            // on the next Draw.
            if (handleNumber == 1)
            {
                point_base.X += deltaX;
                point_base.Y += deltaY;
                point_base.X = drawline_instance.get_instance().make_point_fix_line(point_base.X);
            }
            else
            {
                point_1.X += deltaX;
                point_1.Y += deltaY;
                point_1.X = drawline_instance.get_instance().make_point_fix_line(point_1.X);
            }
			// Refreshes the drawing but does not save, unlike Move.
			RefreshDrawing();
		}

        /// <summary>
        /// Shifts the whole tool by the given delta, with no X snapping. The move is refused as a
        /// whole when IsCanMove rejects point_1's new X. The base anchor is not checked separately.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            if (!IsCanMove(point_1.X + deltaX))
            {
                return;
            }
            // The anchors and the four retracement points are shifted. The extension points are
            // not, because Draw recomputes them from point_1.
            point_1.X += deltaX;
            point_1.Y += deltaY;

            point_0618.X += deltaX;
            point_0618.Y += deltaY;

            point_0500.X += deltaX;
            point_0500.Y += deltaY;

            point_0382.X += deltaX;
            point_0382.Y += deltaY;

            point_0191.X += deltaX;
            point_0191.Y += deltaY;

            point_base.X += deltaX;
            point_base.Y += deltaY;

            // Prices are re-read from the shifted Y values so the labels match the new positions
            // before the next Draw recomputes them.
            d_1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_1.Y);
            d_618 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0618.Y);
            d_500 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0500.Y);
            d_382 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0382.Y);
            d_191 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0191.Y);
            d_base = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_base.Y);

            RefreshDrawing();
            // The flag is set and the save runs on every call, so each step of a drag writes the
            // drawn lines to XML for the current security and period.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
        }
        #endregion
    }
}

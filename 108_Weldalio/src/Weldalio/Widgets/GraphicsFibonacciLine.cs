/*
 * Draws a set of horizontal price levels across the chart's plot area, defined by two user-placed
 * anchor points, point_base and point_1. Draw converts the anchors' screen Y positions to prices
 * through the shared drawline_instance singleton. From those it derives ratio prices, and it
 * rebuilds the pixel point of every level before draw_line paints each one as a full-width line
 * with a label. Contains, MakeHitTest and IntersectsWith rebuild full-width lines from the stored
 * Y values against the current plot area, so they see the levels as Draw last computed them.
 * Moving a handle or the whole shape snaps X through make_point_fix_line and calls RefreshDrawing,
 * and Move also saves the chart's drawings to XML.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    // 水平黄金分割线
    public class GraphicsFibonacciLine: GraphicsBase
    {
        /// <summary>
        /// Pixel positions of the levels. Only point_base and point_1 are placed by the user. The
        /// others are recomputed from them on every Draw.
        /// </summary>
        public Point point_base;
        public Point point_1;
        public Point point_0618;
        public Point point_0500;
        public Point point_0382;
        public Point point_0191;

        /// <summary>
        /// Extension points beyond point_1. They are assigned only in Draw, so until the first Draw
        /// they keep the default (0,0).
        /// </summary>
        public Point point_2618;
        public Point point_1618;
        public Point point_1500;
        public Point point_1382;
        public Point point_1191;

        /// <summary>
        /// Prices of each level. Draw recomputes them, and draw_line prints them with two decimals.
        /// Move recomputes the anchor and inner-level prices straight from their current Y.
        /// </summary>
        public double d_1 ;
        public double d_base;
        public double d_618;
        public double d_500;
        public double d_382;
        public double d_191;

        /// <summary>
        /// Extension prices, measured beyond d_1 by multiples of the anchor-to-anchor price
        /// distance.
        /// </summary>
        public double d_2618;
        public double d_1618;
        public double d_1500;
        public double d_1382;
        public double d_1191;
        

        /// <summary>
        /// Only the two anchors are shifted left by offset. Every other level point is rebuilt from
        /// them on the next Draw, so they follow.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            point_base.X -= offset;
            point_1.X -= offset;
        }


        /// <summary>
        /// Each passed point's X is snapped with make_point_fix_line before being stored, so
        /// anchors start on the chart's fixed X positions. RefreshDrawing runs last, after colour,
        /// width, fuquan_state and version are set, so the first paint sees the complete state.
        /// </summary>
        public GraphicsFibonacciLine(Point point_base, Point point_1
           , Point point_0809, Point point_0618, Point point_0500
            , Point point_0382, Point point_0191, double lineWidth, System.Windows.Media.Color objectColor,
            int fuquan_state, int version, bool auto_resize = false, bool is_first_add = false):base()
        {
            point_base.X = drawline_instance.get_instance().make_point_fix_line(point_base.X);
            point_1.X = drawline_instance.get_instance().make_point_fix_line(point_1.X);
            point_0809.X = drawline_instance.get_instance().make_point_fix_line(point_0809.X);
            point_0618.X = drawline_instance.get_instance().make_point_fix_line(point_0618.X);
            point_0500.X = drawline_instance.get_instance().make_point_fix_line(point_0500.X);
            point_0382.X = drawline_instance.get_instance().make_point_fix_line(point_0382.X);
            point_0191.X = drawline_instance.get_instance().make_point_fix_line(point_0191.X);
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

            // Id 23 and the display name identify this drawing kind to the rest of the chart code.
            this.Id = 23;
            this.Name = "水平黄金分割线";

            RefreshDrawing();
        }
        /// <summary>
        /// Parameterless form with zero anchors, width 1, yellow, fuquan_state 0 and version 1.
        /// </summary>
        public GraphicsFibonacciLine()
            : this(new Point(0, 0),
              new Point(0, 0), new Point(0,0)
            , new Point(0,0), new Point(0,0)
            , new Point(0,0), new Point(100,100), 1, Colors.Yellow, 0, 1)
        {
        }
        /// <summary>
        /// Start and End alias the two anchors. Draw reads these to rebuild all derived points.
        /// </summary>
        public Point Start { get { return point_base; } set { point_base = value; } }
        public Point End { get { return point_1; } set { point_1 = value; } }

        public override void Draw(DrawingContext drawingContext)
        {
            // Fails fast rather than computing levels that cannot be painted.
            if (drawingContext == null)
            {  throw new ArgumentNullException("drawingContext");}
            var m_PlotBounds = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            // Both anchor Y positions are mapped to prices by the widget, so the levels always
            // follow the current price scale.
            d_1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_1.Y);
            d_base = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_base.Y);

            // pice is the absolute price distance between the anchors, and the branch only decides
            // direction. Example: d_base 100 and d_1 110 give pice 10, d_618 106.18, d_382 103.82,
            // d_2618 126.18 and d_1191 111.91. Reversed, d_base 110 and d_1 100 give d_618 103.82
            // and d_2618 83.82.
            var pice = Math.Abs(this.d_1 - this.d_base);
            if (d_1 > d_base)
            {
                d_618 = pice * 0.618 + d_base;
                d_500 = pice * 0.500 + d_base;
                d_382 = pice * 0.382 + d_base;
                d_191 = pice * 0.191 + d_base;

                d_2618 = pice * 1.618 + d_1;
                d_1618 = pice * 0.618 + d_1;
                d_1500 = pice * 0.500 + d_1;
                d_1382 = pice * 0.382 + d_1;
                d_1191 = pice * 0.191 + d_1;

            }
            else
            {
                // When point_1 is not above base in price, including equal prices where pice is 0
                // and all levels collapse, the ratios are subtracted so the levels run downward.
                d_618 = d_base - pice * 0.618;
                d_500 = d_base - pice * 0.500;
                d_382 = d_base - pice * 0.382;
                d_191 = d_base - pice * 0.191;

                d_2618 = d_1 - pice * 1.618;
                d_1618 = d_1 - pice * 0.618;
                d_1500 = d_1 - pice * 0.500;
                d_1382 = d_1 - pice * 0.382;
                d_1191 = d_1 - pice * 0.191;
            }

          

            // The signed pixel distance from Start to End keeps the screen points consistent with
            // the prices. Example: Start.Y 200 and End.Y 100 give -100, so point_0618.Y is 138.2
            // and point_2618.Y is -61.8. That last Y is negative, and draw_line then skips that
            // level.
            var physicalVertInterval = this.End.Y - this.Start.Y;

            this.point_base = new Point(this.Start.X, this.Start.Y);
            this.point_1 = new Point(this.End.X, this.End.Y);
            // Inner levels share Start's X and lie between the anchors. Extension levels share
            // End's X and continue past End in the same direction.
            this.point_0618 = new Point(this.Start.X, this.Start.Y + physicalVertInterval * 0.618);
            this.point_0500 = new Point(this.Start.X, this.Start.Y + physicalVertInterval * 0.500);
            this.point_0382 = new Point(this.Start.X, this.Start.Y + physicalVertInterval * 0.382);
            this.point_0191 = new Point(this.Start.X, this.Start.Y + physicalVertInterval * 0.191);
            
            this.point_2618 = new Point(this.End.X, this.End.Y + physicalVertInterval * 1.618);
            this.point_1618 = new Point(this.End.X, this.End.Y + physicalVertInterval * 0.618);
            this.point_1500 = new Point(this.End.X, this.End.Y + physicalVertInterval * 0.500);
            this.point_1382 = new Point(this.End.X, this.End.Y + physicalVertInterval * 0.382);
            this.point_1191 = new Point(this.End.X, this.End.Y + physicalVertInterval * 0.191);

            // Painting happens only after every point and price above has been refreshed, since
            // draw_line reads the fields directly.
            draw_line(drawingContext);
        }
        /// <summary>
        /// Paints each level as a horizontal line from the plot area's left to right edge, with its
        /// label 2 pixels in from the left. A level is drawn only when both coordinates of its
        /// point are non-negative.
        /// </summary>
        public void draw_line(DrawingContext drawingContext)
        {
            var m_PlotBounds = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            var br_color = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(this.graphicsObjectColor);

            // The ratio levels use this dotted pen, one pixel wider than ActualLineWidth. The two
            // anchor lines use a solid pen of ActualLineWidth.
            var pen = Factory.CreateFrozenPen(br_color, this.ActualLineWidth + 1, DashStyles.Dot);

            if (point_base.X >= 0 && point_base.Y >= 0)
            {
                var p11 = new Point(m_PlotBounds.Left, this.point_base.Y);
                var p12 = new Point(m_PlotBounds.Right, this.point_base.Y);
                
                drawingContext.DrawLine(Factory.CreateFrozenPen(br_color, ActualLineWidth), p11, p12);
                // Label format is the ratio followed by the price in parentheses, here "base(…)"
                // with two decimals.
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("base(" + d_base.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                Point ptText = new Point(p11.X + 2, p12.Y);
                drawingContext.DrawText(caption_text, ptText);

            }

            if (point_1.X >= 0 && point_1.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_1.Y);
                var p21 = new Point(m_PlotBounds.Right, this.point_1.Y);



                // This 70 by 16 box at the right end of the point_1 line is the same region that
                // MakeHitTest reports as 3. It sits above the line, or below when it would cross
                // the plot's top edge.
                var rect_p1 = new Point(p21.X - 70, p21.Y - 16);
                var rect = new Rect(rect_p1, p21);//获取右侧价格区间的rect

                if (p21.Y - 16 < m_PlotBounds.Top)//添加一个范围限制，超出则将范围向下
                {
                    rect_p1 = new Point(p21.X - 70, p21.Y);
                    var rect_p2 = new Point(p21.X , p21.Y + 16);
                    rect = new Rect(rect_p1, rect_p2);
                }

                var petn = Factory.CreateFrozenPen(br_color, ActualLineWidth);
                drawingContext.DrawLine(Factory.CreateFrozenPen(br_color, ActualLineWidth), p11, p21);
                // The point_1 line is labelled as ratio 1.000.
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("1.000(" + d_1.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                Point ptText = new Point(p11.X + 2, p21.Y);
                drawingContext.DrawText(caption_text, ptText);


            }

            //61.8
            if (point_0618.X >= 0 && point_0618.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_0618.Y);
                var p21 = new Point(m_PlotBounds.Right, this.point_0618.Y);
                
                Point ptText = new Point(p11.X + 2, p21.Y);
                drawingContext.DrawLine(pen, p11, p21);
                // The inner ratio labels 0.618, 0.500, 0.382 and 0.191 are fractions of the anchor
                // distance, measured from base.
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("0.618(" + d_618.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                drawingContext.DrawText(caption_text, ptText);

            }
            //50.0
            if (point_0500.X >= 0 && point_0500.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_0500.Y);
                var p21 = new Point(m_PlotBounds.Right, this.point_0500.Y);
                Point ptText = new Point(p11.X + 2, p21.Y);

                drawingContext.DrawLine(pen, p11, p21);
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("0.500(" + d_500.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                drawingContext.DrawText(caption_text, ptText);

            }
            //38.2
            if (point_0382.X >= 0 && point_0382.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_0382.Y);
                var p21 = new Point(m_PlotBounds.Right, this.point_0382.Y);
                Point ptText = new Point(p11.X + 2, p21.Y);
                drawingContext.DrawLine(pen, p11, p21);
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("0.382(" + d_382.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                drawingContext.DrawText(caption_text, ptText);

            }
            //19.1
            if (point_0191.X >= 0 && point_0191.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_0191.Y);
                var p21 = new Point(m_PlotBounds.Right, this.point_0191.Y);
                Point ptText = new Point(p11.X + 2, p21.Y);
                drawingContext.DrawLine(pen, p11, p21);
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("0.191(" + d_191.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                drawingContext.DrawText(caption_text, ptText);

            }

            //261.8
            if (point_2618.X >= 0 && point_2618.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_2618.Y);
                var p12 = new Point(m_PlotBounds.Right, this.point_2618.Y);
                Point ptText = new Point(p11.X + 2, p12.Y);
                drawingContext.DrawLine(pen, p11, p12);
                // The extension labels 2.618, 1.618, 1.500, 1.382 and 1.191 are 1 plus the
                // fraction measured beyond point_1, matching how the d_ fields are derived.
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("2.618(" + d_2618.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                drawingContext.DrawText(caption_text, ptText);

            }

            //161.8
            if (point_1618.X >= 0 && point_1618.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_1618.Y);
                var p12 = new Point(m_PlotBounds.Right, this.point_1618.Y);
                Point ptText = new Point(p11.X + 2, p12.Y);

                drawingContext.DrawLine(pen, p11, p12);
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("1.618(" + d_1618.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                drawingContext.DrawText(caption_text, ptText);

            }

            //150.0
            if (point_1500.X >= 0 && point_1500.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_1500.Y);
                var p12 = new Point(m_PlotBounds.Right, this.point_1500.Y);
                Point ptText = new Point(p11.X + 2, p12.Y);
                drawingContext.DrawLine(pen, p11, p12);
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("1.500(" + d_1500.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                drawingContext.DrawText(caption_text, ptText);

            }
            //138.2
            if (point_1382.X >= 0 && point_1382.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_1382.Y);
                var p12 = new Point(m_PlotBounds.Right, this.point_1382.Y);
                Point ptText = new Point(p11.X + 2, p12.Y);

                drawingContext.DrawLine(pen, p11, p12);
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("1.382(" + d_1382.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                drawingContext.DrawText(caption_text, ptText);

            }
            //119.1
            if (point_1191.X >= 0 && point_1191.Y >= 0)
            {

                var p11 = new Point(m_PlotBounds.Left, this.point_1191.Y);
                var p12 = new Point(m_PlotBounds.Right, this.point_1191.Y);
                Point ptText = new Point(p11.X + 2, p12.Y);

                drawingContext.DrawLine(pen, p11, p12);
                FormattedText caption_text = UI.Theme.Fonts.MakeFormattedText("1.191(" + d_1191.ToString("F2") + ")", br_color, Constants.LabelFontSize);
                drawingContext.DrawText(caption_text, ptText);

            }

            // Called after all levels so that whatever the base class paints lands on top of them.
            base.Draw(drawingContext);
        }

    
        /// <summary>
        /// A point hits the shape if it lies within LineHitTestWidth of any of the eleven
        /// full-width level lines. before_contains can reject the point first, and then no geometry
        /// is built.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!this.before_contains(point))
                return false;
            Rect m_PlotBounds = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // Lines span the whole plot width, matching draw_line, so a click anywhere along a
            // level counts.
            var v00 = new Point(m_PlotBounds.Left, this.point_base.Y);
            var v01 = new Point(m_PlotBounds.Right, this.point_base.Y);

            var v10 = new Point(m_PlotBounds.Left, this.point_1.Y);
            var v11 = new Point(m_PlotBounds.Right, this.point_1.Y);

            var v20 = new Point(m_PlotBounds.Left, this.point_0618.Y);
            var v21 = new Point(m_PlotBounds.Right, this.point_0618.Y);

            var v30 = new Point(m_PlotBounds.Left, this.point_0500.Y);
            var v31 = new Point(m_PlotBounds.Right, this.point_0500.Y);

            var v40 = new Point(m_PlotBounds.Left, this.point_0382.Y);
            var v41 = new Point(m_PlotBounds.Right, this.point_0382.Y);

            var v50 = new Point(m_PlotBounds.Left, this.point_0191.Y);
            var v51 = new Point(m_PlotBounds.Right, this.point_0191.Y);

            var v60 = new Point(m_PlotBounds.Left, this.point_1618.Y);
            var v61 = new Point(m_PlotBounds.Right, this.point_1618.Y);

            var v70 = new Point(m_PlotBounds.Left, this.point_1500.Y);
            var v71 = new Point(m_PlotBounds.Right, this.point_1500.Y);

            var v80 = new Point(m_PlotBounds.Left, this.point_1382.Y);
            var v81 = new Point(m_PlotBounds.Right, this.point_1382.Y);

            var v90 = new Point(m_PlotBounds.Left, this.point_1191.Y);
            var v91 = new Point(m_PlotBounds.Right, this.point_1191.Y);

            var va0 = new Point(m_PlotBounds.Left, this.point_2618.Y);
            var va1 = new Point(m_PlotBounds.Right, this.point_2618.Y);


            LineGeometry l0 = new LineGeometry(v00, v01);
            LineGeometry l1 = new LineGeometry(v10, v11);

            LineGeometry l2 = new LineGeometry(v20, v21);
            LineGeometry l3 = new LineGeometry(v30, v31);
            LineGeometry l4 = new LineGeometry(v40, v41);
            LineGeometry l5 = new LineGeometry(v50, v51);

            LineGeometry l6 = new LineGeometry(v60, v61);
            LineGeometry l7 = new LineGeometry(v70, v71);
            LineGeometry l8 = new LineGeometry(v80, v81);
            LineGeometry l9 = new LineGeometry(v90, v91);
            LineGeometry la = new LineGeometry(va0, va1);
            

            // StrokeContains tests against the widened stroke of a black pen of LineHitTestWidth,
            // so the pen's colour has no effect and only its width sets the hit tolerance.
            bool b_l0 = l0.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
            bool b_l1 = l1.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);

            bool b_l2 = l2.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
            bool b_l3 = l3.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
            bool b_l4 = l4.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
            bool b_l5 = l5.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);

            bool b_l6 = l6.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
            bool b_l7 = l7.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
            bool b_l8 = l8.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
            bool b_l9 = l9.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);
            bool b_la = la.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth), point);


            // True as soon as any one level is hit. Levels with negative Y are still tested, even
            // though draw_line does not paint them.
            return b_l0 || b_l1 || b_l2 || b_l3
                || b_l4 || b_l5 || b_l6 || b_l7
                || b_l8 || b_l9 || b_la;

        }

        /// <summary>
        /// Creates an object that can be serialized with an <see cref="XmlSerializer"/>.
        /// </summary>
        /// <returns>An object suitable for serialization.</returns>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            // The properties object is built from this instance and carries its state for XML
            // serialization.
            return new PropertiesGraphicsFibonacciLine(this);
        }


        /// <summary>
        /// Returns the number of handles in this graphic object.
        /// </summary>
        public override int HandleCount
        {
            // The two handles are the anchors. GetHandle returns point_base for 1 and point_1 for
            // any other number.
            get { return 2; }
        }

        /// <summary>
        /// Returns the handle with the specified number.
        /// </summary>
        /// <param name="handleNumber">The requested handle.</param>
        /// <returns>A rectangle in document coordinates.</returns>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
                return point_base;
            else
                return point_1;
        }

        /// <summary>
        /// Returns 3 for the price box at the right end of the point_1 line, a handle number when
        /// selected, 0 for any level line, and -1 otherwise. The order matters: the box is tested
        /// first, so a handle inside the box yields 3.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            Rect m_PlotBounds = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            var rect_p2 = new Point(m_PlotBounds.Right, this.point_1.Y);
            var rect_p1 = new Point(rect_p2.X - 70, rect_p2.Y - 16);

            // Flips the box below the line near the top edge. Example: top 0 and point_1.Y 10 give
            // an upper corner at -6, so the corner moves to 26 and the box spans Y 10 to 26. Rect
            // normalizes either corner order.
            if (rect_p1.Y < m_PlotBounds.Top)
            {
                rect_p1 = new Point(rect_p2.X - 70, rect_p2.Y + 16);
            }

            var rect = new Rect(rect_p1, rect_p2);//获取右侧价格区间的rect
            if (rect.Top >= 0 && rect.Bottom >= 0)
            {
                if (rect.Contains(point))
                    return 3;
            }


            // Handle rectangles are considered only while the shape is selected.
            if (IsSelected)
                for (int i = 1; i <= HandleCount; i++)
                    if (GetHandleRectangle(i).Contains(point))
                        return i;

            // Passing true for show_tip is the only difference from a plain Contains call.
            if (Contains(point, true))
                return 0;

            return -1;
        }

        /// <summary>
        /// Determines whether an object is in the specified rectangle.
        /// </summary>
        /// <param name="rectangle">The rectangle to test.</param>
        /// <returns>true if the object falls inside the rectangle; otherwise false.</returns>
        public override bool IntersectsWith(Rect rectangle)
        {
            // Rubber-band selection checks only the base and point_1 lines. Each is widened by
            // LineHitTestWidth and intersected with the rectangle, and the shape counts as inside
            // when either intersection is non-empty.
            RectangleGeometry rectGeometry = new RectangleGeometry(rectangle);
            Rect m_PlotBounds = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            
            var p0 = new Point(m_PlotBounds.Left, this.point_base.Y);
            var p1 = new Point(m_PlotBounds.Right, this.point_base.Y);
            LineGeometry lineGeometry0 = new LineGeometry(p0, p1);
            PathGeometry linePathGeometry0 = lineGeometry0.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            PathGeometry intersection0 = Geometry.Combine(rectGeometry, linePathGeometry0, GeometryCombineMode.Intersect, null);

            var p10 = new Point(m_PlotBounds.Left, this.point_1.Y);
            var p11 = new Point(m_PlotBounds.Right, this.point_1.Y);
            LineGeometry lineGeometry1 = new LineGeometry(p10, p11);
            PathGeometry linePathGeometry1 = lineGeometry1.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            PathGeometry intersection1 = Geometry.Combine(rectGeometry, linePathGeometry1, GeometryCombineMode.Intersect, null);


            return !intersection0.IsEmpty() || !intersection1.IsEmpty();
        }
        
        /// <summary>
        /// Gets the cursor for the specified handle.
        /// </summary>
        /// <param name="handleNumber">The handle number.</param>
        /// <returns>A Cursor object.</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Both anchor handles use the diagonal resize cursor, and any other number falls back
            // to the default cursor.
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
        /// Moves a handle to the specified point.
        /// </summary>
        /// <param name="point">The new position of the handle.</param>
        /// <param name="handleNumber">The handle number.</param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The offset from the chosen anchor to the target point is added back to it, so the
            // anchor ends exactly at point before X is snapped. Example: point_base at (50,80) and
            // point (57,90) give an offset of (7,10) and a new position of (57,90) before
            // snapping. Any handle number other than 1 moves point_1.
            double offsetx = 0;
            double offsety = 0;
            if (handleNumber == 1)
            {
                offsetx = point.X - this.point_base.X;
                offsety = point.Y - this.point_base.Y;
            }
            else
            {
                offsetx = point.X - this.point_1.X;
                offsety = point.Y - this.point_1.Y;
            }

            if (handleNumber == 1)
            {
                this.point_base.X += offsetx;
                this.point_base.Y += offsety;
                // Snapping keeps the anchor on a fixed X position, as the constructor does.
                this.point_base.X = drawline_instance.get_instance().make_point_fix_line(this.point_base.X);
            }
            else
            {
                this.point_1.X += offsetx;
                this.point_1.Y += offsety;
                this.point_1.X = drawline_instance.get_instance().make_point_fix_line(this.point_1.X);
            }
            // Redraws so the derived levels follow the moved anchor.
            RefreshDrawing();
        }

        /// <summary>
        /// Moves this graphic object.
        /// </summary>
        /// <param name="deltaX">The horizontal displacement.</param>
        /// <param name="deltaY">The vertical displacement.</param>
        public override void Move(double deltaX, double deltaY)
        {

            // The whole move is refused when point_1's new X fails IsCanMove. In that case nothing
            // changes and nothing is saved.
            if (IsCanMove(this.point_1.X + deltaX) != true)
            {
                return;
            }
            this.point_1.X += deltaX;
            this.point_1.Y += deltaY;
            this.point_0618.X += deltaX;
            this.point_0618.Y += deltaY;

            this.point_0500.X += deltaX;
            this.point_0500.Y += deltaY;

            this.point_0382.X += deltaX;
            this.point_0382.Y += deltaY;

            this.point_0191.X += deltaX;
            this.point_0191.Y += deltaY;

            this.point_base.X += deltaX;
            this.point_base.Y += deltaY;

            // The prices are read back from the shifted Y values, so a vertical drag changes them.
            // The extension prices and points are recomputed by the next Draw.
            d_1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_1.Y);
            d_618 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0618.Y);
            d_500 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0500.Y);
            d_382 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0382.Y);
            d_191 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0191.Y);
            d_base = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_base.Y);
            RefreshDrawing();

            // The flag is set before saving, and the drawings are persisted under the current
            // security and period after every successful move.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
        }


    }
}

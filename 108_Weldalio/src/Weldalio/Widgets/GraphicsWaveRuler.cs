/*
 * Draws a price ruler on the chart in absolute canvas coordinates. A first leg runs from the first
 * to the second point, with a price label at each end. If the third point is not (-1, -1), a
 * second leg runs to it, and a ladder of short ticks is drawn at the third point's X. The ticks
 * sit at 0, 38.2, 61.8, 100, 138.2, 161.8 and 200 percent of the first leg's price span, counted
 * from the third point's price. X values pass through make_point_fix_line when the ruler is built
 * and when a handle is dragged. Moving the whole shape calls save_draw_line_to_xml for the current
 * security and period, and every price-to-pixel conversion goes through the shared _Widget.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 标尺.
	/// </summary>
	// 绝对坐标画图  以后所有的画图都是绝对坐标
    public class GraphicsWaveRuler : GraphicsBase
    {
        /// <summary>
        /// The three points are stored as Point structs; MoveLineWhenPush and Move change their
        /// fields in place, while the properties below replace whole values.
        /// </summary>
        private Point _first_point;
        private Point _second_point;
        private Point _third_point;

        /// <summary>
        /// Only X of each point is passed through make_point_fix_line; Y is stored exactly as
        /// given.
        /// </summary>
        public GraphicsWaveRuler (Point first_point1, Point second_point1, Point third_point, Double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
            : base()
        {
            first_point1.X = drawline_instance.get_instance().make_point_fix_line (first_point1.X);
            second_point1.X = drawline_instance.get_instance().make_point_fix_line (second_point1.X);
            third_point.X = drawline_instance.get_instance().make_point_fix_line (third_point.X);
            this.first_point = first_point1;
            this.second_point = second_point1;
            this.third_point = third_point;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Id 89 and the Name string are fixed for every instance, whichever constructor is
            // used.
            this.Id = 89;
            this.Name = "波浪尺";
            // RefreshDrawing runs last, once all points, width, colour and state fields are set.
            RefreshDrawing ();
        }

        /// <summary>
        /// The default ruler gives the second and third points the same value, so its second leg
        /// starts with zero length.
        /// </summary>
        public	GraphicsWaveRuler()
            :
            this(new Point(0,0), new Point(100, 100), new Point(100, 100),  1, Colors.Yellow, 0, 1)
            {
            }

        public Point first_point
        {
            get { return this._first_point; }
            set { this._first_point = value; }
        }

        public Point second_point
        {
            get { return this._second_point; }
            set { this._second_point = value; }
        }

        public Point third_point
        {
            get { return this._third_point; }
            set { this._third_point = value; }
        }

        /// <summary>
        /// (-1, -1) as the third point means only the first leg exists.
        /// </summary>
        private bool HasThirdPoint => !(_third_point.X == -1 && _third_point.Y == -1);

        /// <summary>
        /// Shifts the points left by offset together so the shape keeps its form as the chart
        /// scrolls; Y is untouched and a (-1, -1) third point is kept as it is.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            //还在内部拖动的在这里处理
            _first_point.X -= offset;
            _second_point.X -= offset;
            if (HasThirdPoint)
                _third_point.X -= offset;
        }
  
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                throw new ArgumentNullException("drawingContext");
            // p1 and p2 are copied once here, and both legs plus the ladder are drawn from these
            // copies and third_point.
            var p1 = first_point;
            var p2 = second_point;
            double newThickness = this.ActualLineWidth;
            // Every price label below uses the main chart's Y-axis format string, so the labels
            // match the axis text.
            string stringFormat = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.format_string;
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), p1, p2);
            //文本
            double yprice = drawline_instance.get_instance()._Widget.get_y_price_from_point(p1.Y);
            // Each endpoint label shows the price at that point's Y, drawn 5 px to the right of
            // and 3 px above the point.
            var textFormatted = UI.Theme.Fonts.MakeFormattedText(yprice.ToString(stringFormat), UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            var m_stringHandlerPoint1 = new Point(p1.X + 5, p1.Y - 3);
            drawingContext.DrawText(textFormatted, m_stringHandlerPoint1);

            //终点
            yprice = drawline_instance.get_instance()._Widget.get_y_price_from_point(p2.Y);
            textFormatted = UI.Theme.Fonts.MakeFormattedText(yprice.ToString(stringFormat), UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            m_stringHandlerPoint1 = new Point(p2.X + 5, p2.Y - 3);
            drawingContext.DrawText(textFormatted, m_stringHandlerPoint1);
            // With no third point only the first leg and its two labels are drawn, and base.Draw
            // still runs before the early return.
            if (!HasThirdPoint)
            {
                base.Draw(drawingContext);
                return;
            }
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), p2, third_point);

            //底点
            double bottom_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(third_point.Y);
            // Percentage labelled at the third point: how far the second leg retraced the first.
            // With p1 at 10, p2 at 20 and the third point at 15, this gives (20-15)/(20-10)*100 =
            // 50.00%. If p1 and p2 sit at the same price the divisor is zero and no label is
            // drawn.
            var bottom_rate = ((yprice - bottom_price) / (yprice - drawline_instance.get_instance()._Widget.get_y_price_from_point(p1.Y))) * 100;

            textFormatted = UI.Theme.Fonts.MakeFormattedText(bottom_rate.ToString("F2") + "%", UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            // The rate label is right-aligned 3 px left of the third point, using the measured
            // text width.
            var m_stringHandlerPoint2 = new Point(third_point.X - textFormatted.Width - 3, third_point.Y);




            if (yprice != drawline_instance.get_instance()._Widget.get_y_price_from_point(p1.Y))
            {
                drawingContext.DrawText(textFormatted, m_stringHandlerPoint2);
            }

            // value is the signed price span of the first leg (p2 minus p1), and each level is
            // bottom_price plus ratio times value. With p1 at 10, p2 at 20 and the third point at
            // 15, value is 10, so 38.2% lands at 18.82, 61.8% at 21.18, 100% at 25, 138.2% at
            // 28.82, 161.8% at 31.18 and 200% at 35.
            double value = yprice - drawline_instance.get_instance()._Widget.get_y_price_from_point(p1.Y);
            //横线轴1开始
            double delta_x = 10;
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), new Point(third_point.X - delta_x, third_point.Y), new Point(third_point.X + delta_x, third_point.Y));

            //0%
            textFormatted = UI.Theme.Fonts.MakeFormattedText("0.00%  " + bottom_price.ToString(stringFormat), UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            var m_stringHandlerPoint3 = new Point(third_point.X + 12, third_point.Y - 3);
            drawingContext.DrawText(textFormatted, m_stringHandlerPoint3);
            //38.20%
            double price_0382 = 0.382 * value + bottom_price;
            // get_point_y_from_price returns a vertical pixel position despite the x_ prefix, so
            // it is used as the Y of the tick and its label.
            var x_0382 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_0382);
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), new Point(third_point.X - delta_x, x_0382), new Point(third_point.X + delta_x, x_0382));

            textFormatted = UI.Theme.Fonts.MakeFormattedText("38.20%  " + price_0382.ToString(stringFormat), UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            var m_stringHandlerPoint4 = new Point(third_point.X + 12, x_0382 - 3);
            drawingContext.DrawText(textFormatted, m_stringHandlerPoint4);
            //61.8
            double price_0618 = 0.618 * value + bottom_price;
            var x_0618 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_0618);
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), new Point(third_point.X - delta_x, x_0618), new Point(third_point.X + delta_x, x_0618));
            textFormatted = UI.Theme.Fonts.MakeFormattedText("61.80%  " + price_0618.ToString(stringFormat), UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            var m_stringHandlerPoint5 = new Point(third_point.X + 12, x_0618 - 3);
            drawingContext.DrawText(textFormatted, m_stringHandlerPoint5);
            //100.0
            double price_1 = value + bottom_price;
            var x_1 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_1);
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), new Point(third_point.X - delta_x, x_1), new Point(third_point.X + delta_x, x_1));
            textFormatted = UI.Theme.Fonts.MakeFormattedText("100.00%  " + price_1.ToString(stringFormat), UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            var m_stringHandlerPoint6 = new Point(third_point.X + 12, x_1 - 3);
            drawingContext.DrawText(textFormatted, m_stringHandlerPoint6);
            //138.2
            double price_138 = 1.382 * value + bottom_price;
            var x_138 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_138);
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), new Point(third_point.X - delta_x, x_138), new Point(third_point.X + delta_x, x_138));
            textFormatted = UI.Theme.Fonts.MakeFormattedText("138.20%  " + price_138.ToString(stringFormat), UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            var m_stringHandlerPoint7 = new Point(third_point.X + 12, x_138 - 3);
            drawingContext.DrawText(textFormatted, m_stringHandlerPoint7);
            //161.8
            double price_161 = 1.618 * value + bottom_price;
            var x_161 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_161);
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), new Point(third_point.X - delta_x, x_161), new Point(third_point.X + delta_x, x_161));
            textFormatted = UI.Theme.Fonts.MakeFormattedText("161.80%  " + price_161.ToString(stringFormat), UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            var m_stringHandlerPoint8 = new Point(third_point.X + 12, x_161 - 3);
            drawingContext.DrawText(textFormatted, m_stringHandlerPoint8);
            //200.0
            double price_2 = 2 * value + bottom_price;
            var x_2 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_2);
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), new Point(third_point.X - delta_x, x_2), new Point(third_point.X + delta_x, x_2));
            textFormatted = UI.Theme.Fonts.MakeFormattedText("200.00%  " + price_2.ToString(stringFormat), UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            var m_stringHandlerPoint9 = new Point(third_point.X + 12, x_2 - 3);
            drawingContext.DrawText(textFormatted, m_stringHandlerPoint9);
            //横线轴1终止
            //纵线轴1终止
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), newThickness, null), new Point(third_point.X, third_point.Y), new Point(third_point.X, x_2));
            base.Draw(drawingContext);
        }

        /// <summary>
        /// before_contains gates the test first; the first leg is then stroke-tested with a
        /// LineHitTestWidth pen, and the second leg only when a third point exists.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }
            var pathGeometry1 = new LineGeometry(first_point, second_point);
            var pathGeometry2 = new LineGeometry(second_point, third_point);
            return pathGeometry1.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point)
                || (HasThirdPoint && pathGeometry2.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point));
        }
        //选中与未选中的控制点数目
        public override int HandleCount
        {
            get
            {
                // Three handles are reported even without a third point, in which case handle 3 is
                // the (-1, -1) point.
                return 3;
            }
        }
        //返回控制点的x,y
        public override Point GetHandle(int handleNumber)
        {
            //按钮从1开始            
            switch (handleNumber)
            {
                case 1:
                    return first_point;
                case 2:
                    return second_point;
                case 3:
                    return third_point;
                // Any handle number outside 1 to 3 falls back to the third point.
                default:
                    return third_point;
            }
        }
        //点击选中图形对象
        public override int MakeHitTest(Point point)
        {
            // Handle rectangles are checked only when selected, in order 1 to 3, so overlapping
            // handles resolve to the lower number. Otherwise the result is 0 on the body or -1 on
            // a miss.
            if (this.IsSelected)
            {
                for (int i = 1; i <= this.HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                        return i;
                }
            }
            if (this.Contains(point, false))
                return 0;
            else
                return -1;
        }
        //判断图形在矩形范围中
        public override bool IntersectsWith(Rect rectangle)
        {
            // Only the first leg, widened by the hit-test pen, is intersected with the rectangle;
            // the result is true when that intersection is not empty.
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            PathGeometry line = new LineGeometry(first_point, second_point).GetWidenedPathGeometry(
                UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            PathGeometry combinedGeometry = Geometry.Combine(rg, line, GeometryCombineMode.Intersect, null);
            return !combinedGeometry.IsEmpty();

        }
        //鼠标状态
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:case 2: case 3:
                    // All three handles show the same diagonal resize cursor.
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }
        //拖动图形对象
        public override void MoveHandleTo(Point point, int handleNumber)
        {

            // While _is_ci_xi_state is set and the candle canvas is visible, the point is first
            // replaced by get_cur_mouse_cixi_point.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }
            // X is then passed through make_point_fix_line, matching what the constructor does; Y
            // is kept.
            point.X = drawline_instance.get_instance().make_point_fix_line (point.X);
            switch (handleNumber)
            {
                case 1:
                    this.first_point = point;
                    break;
                case 2:
                    this.second_point = point;
                    break;
                case 3:
                    third_point = point;
                    break;
                default:
                    third_point = point;
                    break;
            }
            RefreshDrawing();
        }
        /// <summary>
        /// 移动图形
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void Move(double deltaX, double deltaY)
        {
            // IsCanMove is asked only about the first point's new X; if it refuses, nothing moves
            // and nothing is saved.
            if (!IsCanMove(this._first_point.X + deltaX))
            {
                return;
            }
            this._first_point.X += deltaX;
            this._first_point.Y += deltaY;
            this._second_point.X += deltaX;
            this._second_point.Y += deltaY;
            // Skipping the third point when it is (-1, -1) keeps that value intact, so the ruler
            // stays one-legged after a move.
            if (HasThirdPoint)
            {
                this._third_point.X += deltaX;
                this._third_point.Y += deltaY;
            }

            // Every accepted Move sets _is_add_drawline and calls save_draw_line_to_xml for the
            // current security and period before redrawing.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml (drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            // Serialization goes through PropertiesGraphicsWaveRuler built from this instance.
            return new PropertiesGraphicsWaveRuler(this);
        }
    }
}

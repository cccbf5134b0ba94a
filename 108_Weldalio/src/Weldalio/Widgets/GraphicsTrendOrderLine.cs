/*
 * Draws a horizontal order line across the current main chart's plot area at the stored Y. Hit
 * testing through Contains shows or hides a price label and thickens the line. The label sits at
 * the left or right end, depending on which half the cursor is in. GetOrderPrice converts the
 * line's Y to a price text with the security's decimal count, and UpdateTrendOrderPrice sends that
 * price as a trend order when TrendOrderLineManager has a record for the current security.
 * PropertiesGraphicsTrendOrderLine rebuilds the line from the first stored price, centred
 * horizontally in the plot area.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Collections.Generic;
    using Weldalio.Core;
    using Weldalio.Sdk;

    public class GraphicsTrendOrderLine : GraphicsBase
    {
        /// <summary>
        /// X is snapped through make_point_fix_line before storing, while the pen width is always
        /// 1. The Id starts at 0; PropertiesGraphicsTrendOrderLine replaces it with a saved nonzero
        /// ID.
        /// </summary>
        public GraphicsTrendOrderLine(Point start, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            this.LineStart = start;
            this.graphicsLineWidth = 1;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.Id = 0;
            this.Name = "画线下单";
            this.RefreshDrawing();
        }

        public GraphicsTrendOrderLine() : this(new Point(0, 0), 1, System.Windows.Media.Colors.White, 0, 1, false)
        {
        }

        public override void MoveLineWhenPush(double offset)
        {
        }

        /// <summary>
        /// Throws ArgumentNullException on a null context; everything else is in draw_line.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new System.ArgumentNullException("drawingContext");
            }

            draw_line(drawingContext);
            return;
        }

        /// <summary>
        /// The line and the label box are both drawn in this white, and the label text is drawn in
        /// black on top.
        /// </summary>
        private Color DrawColor { get; } = System.Windows.Media.Colors.White;
        private Point LineStart;
        private bool show_blank = false;
        private bool show_left = false;

        /// <summary>
        /// The line spans the full plot area width regardless of LineStart.X, and is skipped when
        /// either coordinate is negative, such as the (-1, -1) start made when no price is stored.
        /// Idle, it is a 1-unit dash pattern of 3 on and 6 off, in multiples of the pen thickness
        /// with offset 2. While hovered, it is a solid 2-unit line.
        /// </summary>
        public void draw_line(DrawingContext drawingContext)
        {
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            
            if (this.LineStart.X >= 0 && this.LineStart.Y >= 0)
            {
                Point start = new Point(rect.Left, LineStart.Y);
                Point end = new Point(rect.Right, LineStart.Y);
                var drawBrush = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(DrawColor);
                Pen drawPen = null;
                if (!show_blank)
                {
                    drawPen = Weldalio.UI.Factory.CreateFrozenPen(drawBrush, 1.0, new DashStyle(new List<double>() { 3.0, 6.0 },2));
                }
                else
                {
                    drawPen = Weldalio.UI.Factory.CreateFrozenPen(drawBrush, 2.0);
                }
                
                drawingContext.DrawLine(drawPen, start, end);
            }
            
            
            //画多余的书别信息
            if(this.show_blank)
            {
                if(!this.show_left)
                {
                    // The 70 × 16 label is centred on the line and pushed up to stay inside the
                    // plot area. With a line at Y 195 and a bottom of 200, text_y is 187; 187 + 17
                    // > 200, so it moves to 184.
                    double text_y = LineStart.Y - 8;
                    if (text_y + 16 + 1 > rect.Bottom)
                    {
                        text_y = rect.Bottom - 16;
                    }
                    Point text_left_bottom = new Point(rect.Left, text_y);
                    Point text_right_up = new Point(rect.Left+70, text_y+16);
                    Rect target_rect = new Rect(text_left_bottom, text_right_up);

                    var drawBrush = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(DrawColor);
                    Pen drawPen = Weldalio.UI.Factory.CreateFrozenPen(drawBrush, 1.0);
                    drawingContext.DrawRectangle(drawBrush, drawPen, target_rect);
                    FormattedText disp_price = Weldalio.UI.Theme.Fonts.MakeFormattedText("价格:" + GetOrderPrice(),Brushes.Black, Constants.LabelFontSize);                  
                    text_left_bottom = new Point(rect.Left+7, text_y);               
                    drawingContext.DrawText(disp_price, text_left_bottom);
                }
                else
                {
                    double text_y = LineStart.Y - 8;
                    if (text_y + 16 + 1 > rect.Bottom)
                    {
                        text_y = rect.Bottom - 16;
                    }
                    Point text_left_bottom = new Point(rect.Right - 70, text_y);
                    Point text_right_up = new Point(rect.Right, text_y + 16 );
                    Rect target_rect = new Rect(text_left_bottom, text_right_up);

                    var drawBrush = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(DrawColor);
                    Pen drawPen = Weldalio.UI.Factory.CreateFrozenPen(drawBrush, 1.0);
                    drawingContext.DrawRectangle(drawBrush, drawPen, target_rect);
                    FormattedText disp_price = Weldalio.UI.Theme.Fonts.MakeFormattedText("价格:" + GetOrderPrice(), Brushes.Black, Constants.LabelFontSize);
                    text_left_bottom = new Point(rect.Right - 65, text_y);
                    drawingContext.DrawText(disp_price, text_left_bottom);
                }
                
            }
           
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Each call redraws, because a hit turns on the label and a miss turns it off. The label
        /// goes to the left when the point's X is below half of the plot area's right edge: with a
        /// Right of 800, X 300 puts it on the left.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }

            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point LineStart = new Point(rect.Left, this.LineStart.Y);
            Point LineEnd = new Point(rect.Right, this.LineStart.Y);
            LineGeometry lineGeometry = new LineGeometry(LineStart, LineEnd);

            // The hit band is LineHitTestWidth wide around the line's full span, with the same
            // geometry as IntersectsWith.
            Pen pen = Weldalio.UI.Factory.CreateFrozenPen(System.Windows.Media.Brushes.Black, LineHitTestWidth);
            bool contain = lineGeometry.StrokeContains(pen, point);

            if (contain)
            {
                show_blank = true;
                
                if (point.X < rect.Right/2.0)
                {
                    show_left = true;
                }
                else
                {
                    show_left = false;
                }

                RefreshDrawing();

            }
            else
            {
                this.show_blank = false;
                RefreshDrawing();
                return false;
            }

            return contain;
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsTrendOrderLine(this);
        }

        /// <summary>
        /// No handles are exposed, so the line can only be moved as a whole through Move.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取指定编号的调节手柄的位置
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            return this.LineStart;
        }

        /// <summary>
        /// Returns 0 for a hit on the line and -1 otherwise, with the same label toggling as
        /// Contains.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (Contains(point,true))
            {
                return 0;
            }
            return -1;

        }

        /// <summary>
        /// Widening the line with the hit-test pen lets a rectangle count as touching it when it
        /// comes within that band, not only when it crosses the exact line.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rectGeometry = new RectangleGeometry(rectangle);
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(rect.Left, this.LineStart.Y);
            Point end = new Point(rect.Right, this.LineStart.Y);
            LineGeometry lineGeometry = new LineGeometry(start, end);
            Pen pen = Weldalio.UI.Factory.CreateFrozenPen(System.Windows.Media.Brushes.Black, LineHitTestWidth);
            PathGeometry lineoutline = lineGeometry.GetWidenedPathGeometry(pen);
            return !Geometry.Combine(rectGeometry, lineoutline, GeometryCombineMode.Intersect, null).IsEmpty();
        }
        /// <summary>
        /// 鼠标滑过时切换鼠标样式
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.Hand;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            return;
        }
        
        /// <summary>
        /// IsCanMove is checked against the new X. When it refuses, neither coordinate changes.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            if (!this.IsCanMove(this.LineStart.X + deltaX))
            {
                return;
            }
            LineStart.X += deltaX;
            LineStart.Y += deltaY;
            RefreshDrawing();
        }

        /// <summary>
        /// A Y that doesn't parse as a price leaves 0. The format is "F" plus the security's
        /// decimal count: with 2 decimals, 12.3456 becomes "12.35".
        /// </summary>
        private string GetOrderPrice()
        {
            Security curSec = drawline_instance.get_instance().get_cur_security();
            double base_line_price = 0;
            double.TryParse(drawline_instance.get_instance()._Widget.get_y_price_from_point_to_string(this.LineStart.Y), out base_line_price);
            string format = "F" + collection_profile.GetCodeDecimal(curSec).ToString();
            return base_line_price.ToString(format);
        }

        /// <summary>
        /// Does nothing unless the manager holds an order record for the current security. The
        /// record's direction is sent together with the price read from the line's current Y.
        /// </summary>
        public void UpdateTrendOrderPrice()
        {
            // 更新画线下单的价格
            Security curSec = drawline_instance.get_instance().get_cur_security();
            var record = TrendOrderLineManager.Instanse.GetTrendOrderData(curSec);
            if (record != null)
            {
                var price = this.GetOrderPrice();
                trade_commands.instance.DoTrendOrder(curSec, record.Direction, price);
            }
        }
    }

    public class PropertiesGraphicsTrendOrderLine : PropertiesGraphicsBase
    {
        public PropertiesGraphicsTrendOrderLine()
        {
        }

        public PropertiesGraphicsTrendOrderLine(GraphicsTrendOrderLine line)
        {
        }

        /// <summary>
        /// Only the first entry of list_time_with_price positions the line; later entries are
        /// counted and ignored. The X is the plot area's midpoint despite the variable name. An
        /// empty list leaves the start at (-1, -1), so the line is not drawn.
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int count = 0;
            Point start = new Point(-1, -1);

            var rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            var right = (rect.Left + rect.Right) / 2;

            GraphicsBase graphics;
            foreach (var item in list_time_with_price)
            {

                if (count == 0)
                {
                    double item_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(item.price);
                    start =  new Point(right, item_y);
                }
                
                count++;
            }

            graphics = new GraphicsTrendOrderLine(start, lineWidth, objectColor, fuquan_state, version);
            if (this.ID != 0)
            {
                graphics.Id = this.ID;
            }
            return graphics;
        }
    }

}

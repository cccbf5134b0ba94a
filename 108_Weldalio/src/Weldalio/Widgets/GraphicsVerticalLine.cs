/*
 * Draws a vertical line that spans the current main chart's plot area from top to bottom at a
 * snapped X position, and supplies the hit testing, handle dragging, moving and serialization that
 * GraphicsBase expects. Only the start point's X shapes the line: Draw, Contains and
 * IntersectsWith each rebuild the endpoints from plot_area.Top and plot_area.Bottom at call time.
 * X values from the constructor or a handle drag pass through make_point_fix_line before being
 * stored, while a whole-line Move checks IsCanMove first and then asks the widget to save drawn
 * lines to XML for the current security and period.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class GraphicsVerticalLine : GraphicsBase
    {
        #region 属性

        /// <summary>
        /// Anchor point; X places the line, while Y is only carried along by handle moves and
        /// drags.
        /// </summary>
        protected Point lineStart;                                   // 起点

        // 位移调整垂直线
        public override void MoveLineWhenPush(double offset)
        {
            // Subtracts the offset, so a positive offset shifts the line toward smaller X; Y is
            // untouched.
            lineStart.X -= offset;
        }
        public GraphicsVerticalLine(Point start, double lineWidth, Color objectColor,int fuquan_state,int version,bool auto_resize = false)
        {
            // Snaps X through the same make_point_fix_line call MoveHandleTo uses, so created and
            // dragged lines land on the same positions.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);

            lineStart = start;
             
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
             
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 55;
            Name = "垂直线";
            RefreshDrawing();
        }
        public GraphicsVerticalLine() : this(new Point(0, 0), 1, Colors.Yellow, 0, 1, false)
        { }
        public Point Start
        {
            get { return lineStart; }
            set
            {
                lineStart = value;
            }
        }
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                throw new ArgumentNullException("drawingContext");
            // The plot area is read at draw time, so the line always spans the chart's current
            // height without storing it.
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
             
            
            Point p1 = new Point(lineStart.X, plot_area.Top);
            Point p2 = new Point(lineStart.X, plot_area.Bottom);
            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), p1, p2);
            base.Draw(drawingContext);
        }
         
        public override bool Contains(Point point, bool show_tip = false)
        {
            // before_contains acts as a pre-filter; a false result skips the geometry test
            // entirely.
            if(!before_contains(point))
                   return false;
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
         
            Point p1 = new Point(lineStart.X, plot_area.Top);
            Point p2 = new Point(lineStart.X, plot_area.Bottom);
            LineGeometry geomLine = new LineGeometry(p1, p2); 
            // The stroke is widened to LineHitTestWidth, so points near a thin line still count;
            // the brush colour plays no part in StrokeContains.
            return geomLine.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);

        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsVerticalLine(this);
        }
        #endregion

        #region GraphicsBase 实现
        public override int HandleCount
        {
            get
            {
                return 1;
            }
        }

        public override Point GetHandle(int handleNumber)
        {
            return lineStart;
        }



        /// <summary>
        /// Handle rectangles are checked before the body, so when selected a point over the handle
        /// returns 1 rather than 0; -1 means no hit.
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
                return 0;
            return -1;
        }

        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
         
            Point p1 = new Point(lineStart.X, plot_area.Top);
            Point p2 = new Point(lineStart.X, plot_area.Bottom);
            LineGeometry myLine = new LineGeometry(p1, p2);
            // Widening by LineHitTestWidth turns the zero-area line into a band that can overlap
            // the rectangle; a non-empty intersection means they touch.
            PathGeometry myPath = myLine.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
         
            PathGeometry c = Geometry.Combine(rg, myPath, GeometryCombineMode.Intersect, null);
            return !c.IsEmpty();
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            if (handleNumber == 1)
                return Cursors.SizeNWSE;
            return HelperFunctions.DefaultCursor;
        }
         

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // In ci_xi state with the candle canvas visible, the mouse point is first replaced by
            // get_cur_mouse_cixi_point and only then snapped.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }
             
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
          
            // Only handle 1 exists; any other number leaves the point unchanged and just redraws.
            if (handleNumber == 1)
            {
                lineStart = point;
            } 
            RefreshDrawing();
        }
         
        public override void Move(double deltaX, double deltaY)
        {
            // The proposed X is checked before applying; a rejected move changes nothing and skips
            // the save.
            if (!IsCanMove(lineStart.X + deltaX))
                return;
            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            
            // The flag is set before save_draw_line_to_xml so the save runs with it already
            // raised.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(),drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }
        #endregion
    }
}

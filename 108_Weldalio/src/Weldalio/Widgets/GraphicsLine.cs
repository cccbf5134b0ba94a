using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The line segment drawing (tool id 16, "线段"): ToolLine places it with
    /// a click and drags its end, ToolObject uses an empty one to show the dashed snapping guide, and
    /// PropertiesGraphicsLine saves and rebuilds it from its two ends. It draws, hits and moves as
    /// the other two-point drawings of this generation (GraphicsArrowLine without the arrowhead).
    /// </summary>
    public class GraphicsLine : GraphicsBase
    {
        protected Point lineStart;
        protected Point lineEnd;

        public GraphicsLine(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 16;
            Name = "线段";
            RefreshDrawing();
        }

        /// <summary>An empty drawing (ToolObject's dashed guide draws into it), placed nowhere.</summary>
        public GraphicsLine()
        {
            graphicsLineWidth = 1;
            graphicsObjectColor = Colors.Yellow;
            Id = 16;
            Name = "线段";
        }

        public Point Start
        {
            get { return lineStart; }
            set { lineStart = value; }
        }

        public Point End
        {
            get { return lineEnd; }
            set { lineEnd = value; }
        }

        public override void MoveLineWhenPush(double offset)
        {
            lineStart.X -= offset;
            lineEnd.X -= offset;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                throw new ArgumentNullException("drawingContext");
            drawingContext.DrawLine(UI.Factory.CreateFrozenPen(UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth, null), lineStart, lineEnd);
            base.Draw(drawingContext);
        }

        private Geometry HitGeometry => new LineGeometry(lineStart, lineEnd).GetWidenedPathGeometry(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null));

        public override bool Contains(Point point, bool show_tip = false)
        {
            return before_contains(point) && HitGeometry.FillContains(point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsLine(this);
        }

        public override int HandleCount => 2;

        public override Point GetHandle(int handleNumber)
        {
            return handleNumber == 1 ? lineStart : lineEnd;
        }

        public override int MakeHitTest(Point point)
        {
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                    if (GetHandleRectangle(i).Contains(point))
                        return i;
            }
            return Contains(point) ? 0 : -1;
        }

        public override bool IntersectsWith(Rect rectangle)
        {
            return !Geometry.Combine(new RectangleGeometry(rectangle), HitGeometry, GeometryCombineMode.Intersect, null).IsEmpty();
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return handleNumber == 1 || handleNumber == 2 ? Cursors.SizeNWSE : HelperFunctions.DefaultCursor;
        }

        /// <summary>Moves an end (snapped to a candle price in the snapping state on a candle chart, then to a bar's middle).</summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state
                && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            if (handleNumber == 1)
                lineStart = point;
            else
                lineEnd = point;
            RefreshDrawing();
        }

        /// <summary>Moves the whole line while its start stays over the plot area; each move saves the drawings.</summary>
        public override void Move(double deltaX, double deltaY)
        {
            if (!IsCanMove(lineStart.X + deltaX))
                return;
            lineStart.Offset(deltaX, deltaY);
            lineEnd.Offset(deltaX, deltaY);
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }
    }
}

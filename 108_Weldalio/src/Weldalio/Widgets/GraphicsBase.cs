using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A line drawn on a chart by the user (a trend line, a ruler, a channel, ...), the base of
    /// the drawings of this part: each draws itself into this visual, tells
    /// whether a point hits it, gives its grip handles (drawn while it is selected) and moves as a
    /// whole, by a handle, or left when new candles push the chart. Its saved form is a
    /// PropertiesGraphicsBase.
    /// </summary>
    public abstract class GraphicsBase : DrawingVisual
    {
        protected const double HitTestWidth = 8;
        protected const double HandleSize = 6;

        protected double graphicsLineWidth;
        protected Color graphicsObjectColor;
        protected bool selected;

        /// <summary>The points last saved, kept for a reload while none of the line's points is in view.</summary>
        public List<struct_time_price> last_list_time_with_price;

        protected GraphicsBase()
        {
            Id = -1;
            Name = "";
        }

        /// <summary>The tool the drawing was made with (not unique between drawings).</summary>
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>The price adjustment the drawing's prices are in.</summary>
        public int fuquan_state { get; set; }
        public int version { get; set; }
        /// <summary>Whether the user changed the line after it was loaded.</summary>
        public bool is_user_changed_drawline { get; set; }

        public bool IsSelected
        {
            get { return selected; }
            set
            {
                selected = value;
                RefreshDrawing();
            }
        }

        public double LineWidth
        {
            get { return graphicsLineWidth; }
            set
            {
                graphicsLineWidth = value;
                RefreshDrawing();
            }
        }

        public Color ObjectColor
        {
            get { return graphicsObjectColor; }
            set
            {
                graphicsObjectColor = value;
                RefreshDrawing();
            }
        }

        protected double ActualLineWidth => graphicsLineWidth;

        /// <summary>How far from the line a point still hits it: the line's width, at least HitTestWidth + 1.</summary>
        protected double LineHitTestWidth => Math.Max(HitTestWidth + 1, ActualLineWidth);

        private static Rect cur_plot_area => drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

        /// <summary>Whether the point lies in the current chart's plot area (a drawing is hit only there).</summary>
        public bool before_contains(Point point)
        {
            return cur_plot_area.Contains(point);
        }

        /// <summary>Whether a drawing whose first point is at this x can move (it lies over the plot area).</summary>
        public bool IsCanMove(double first_point_x)
        {
            Rect plot = cur_plot_area;
            return first_point_x >= plot.Left && first_point_x <= plot.Right;
        }

        /// <summary>Draws the grip handles while the drawing is selected; the drawings draw themselves first.</summary>
        public virtual void Draw(DrawingContext drawingContext)
        {
            if (!IsSelected)
                return;
            Brush handle = Theme.ResourceBrush(DrawingCanvas_instance.get_instance().handleBrushKey);
            for (int i = 1; i <= HandleCount; i++)
                drawingContext.DrawRectangle(handle, null, GetHandleRectangle(i));
        }

        public void RefreshDrawing()
        {
            using (DrawingContext dc = RenderOpen())
                Draw(dc);
        }

        /// <summary>The square of a handle, centred on it: HandleSize, or a little wider than a thick line.</summary>
        public Rect GetHandleRectangle(int handleNumber)
        {
            Point point = GetHandle(handleNumber);
            double size = Math.Max(HandleSize, ActualLineWidth * 1.10);
            return new Rect(point.X - size / 2, point.Y - size / 2, size, size);
        }

        /// <summary>Called when the mouse is released after drawing: the drawing is drawn again as it now stands.</summary>
        public virtual void Normalize()
        {
            RefreshDrawing();
        }

        /// <summary>
        /// The snapping line while a line is being placed on a candle chart: a dotted line in the
        /// drawing's colour from the point to the candle price it snaps to; none when is_clear, or
        /// when no candle price is near.
        /// </summary>
        public void DrawDashedLine(Point point, bool is_clear)
        {
            using (DrawingContext dc = RenderOpen())
            {
                if (is_clear)
                    return;
                Point snapped = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
                if (snapped.X < 0)
                    return;
                var pen = new Pen(new SolidColorBrush(graphicsObjectColor), 2.0) { DashStyle = DashStyles.Dot };
                dc.DrawLine(pen, point, snapped);
            }
        }

        public abstract bool Contains(Point point, bool show_tip = false);
        public abstract PropertiesGraphicsBase CreateSerializedObject();
        public abstract int HandleCount { get; }
        /// <summary>Handle 1 to HandleCount.</summary>
        public abstract Point GetHandle(int handleNumber);
        /// <summary>The handle the point hits, 0 for the drawing itself, -1 for a miss.</summary>
        public abstract int MakeHitTest(Point point);
        public abstract bool IntersectsWith(Rect rectangle);
        public abstract void Move(double deltaX, double deltaY);
        public abstract void MoveHandleTo(Point point, int handleNumber);
        public abstract Cursor GetHandleCursor(int handleNumber);
        /// <summary>New candles pushed the chart left by offset pixels: the drawing moves with them.</summary>
        public abstract void MoveLineWhenPush(double offset);
    }
}

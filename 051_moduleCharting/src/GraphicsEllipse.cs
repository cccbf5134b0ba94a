/*
 * Draws an ellipse inscribed in the rectangle held by GraphicsRectangleBase; the constructor snaps
 * its left and right edges with make_point_fix_line. Hit testing depends on selection. A selected
 * ellipse reacts anywhere in its bounding rectangle, an unselected one only near its outline, and
 * rectangle selection tests against the filled ellipse area.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Module.Charting
{
    public class GraphicsEllipse : GraphicsRectangleBase
    {
        public GraphicsEllipse(double left, double top, double right, double bottom, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
            : base()
        {
            left = drawline_instance.get_instance().make_point_fix_line(left);
            right = drawline_instance.get_instance().make_point_fix_line(right);
            rectangleLeft = left;
            rectangleTop = top;
            rectangleRight = right;
            rectangleBottom = bottom;

            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = (int)ToolType.Ellipse;
            Name = "圆";
            this.RefreshDrawing();
        }

        /// <summary>
        /// Builds a yellow, width-1 ellipse in the box from (0,0) to (100,100).
        /// </summary>
        public GraphicsEllipse()
            : this(0, 0, 100, 100, 1, Colors.Yellow, 0, 1, false)
        {
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new System.ArgumentNullException("drawingContext");
            }

            // The centre and radii come from the rectangle. For left 0, top 0, right 100 and
            // bottom 60, the centre is (50,30) and the radii are 50 and 30.
            Rect rect = Rectangle;
            Point center = new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
            double radiusX = (rect.Right - rect.Left) / 2;
            double radiusY = (rect.Bottom - rect.Top) / 2;
            drawingContext.DrawEllipse(null, new Pen(new SolidColorBrush(this.ObjectColor), ActualLineWidth), center, radiusX, radiusY);

            base.Draw(drawingContext);
        }

        #region ChangeGraphics methods

        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }
            // When selected, any point inside the bounding rectangle counts. When not selected,
            // only points within LineHitTestWidth of the outline count.
            if (IsSelected)
            {
                return this.Rectangle.Contains(point);
            }
            else
            {
                EllipseGeometry ellipseGeometry = new EllipseGeometry(Rectangle);
                return ellipseGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
            }
        }

        /// <summary>
        /// Uses the filled ellipse, so a rectangle lying wholly inside it still counts even though
        /// it touches no outline.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            Geometry rectGeometry = new RectangleGeometry(rectangle);
            Geometry ellipseGeometry = new EllipseGeometry(Rectangle);
            return !Geometry.Combine(rectGeometry, ellipseGeometry, GeometryCombineMode.Intersect, null).IsEmpty();
        }
        #endregion

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsEllipse(this);
        }
    }
}

/*
 * Represents a rectangle drawing object whose edges live in the rectangleLeft, rectangleTop,
 * rectangleRight and rectangleBottom fields. Draw strokes the Rectangle built from them with no
 * fill, Contains decides hits differently depending on whether the object is selected, and
 * serialization goes through PropertiesGraphicsRectangle.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Xml.Serialization;

namespace Weldalio.Widgets
{
    public class GraphicsRectangle : GraphicsRectangleBase
    {
        public GraphicsRectangle(double left,
                             double top,
                             double right,
                             double bottom,
                             double lineWidth,
                             Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // Only the left and right edges go through make_point_fix_line; top and bottom are
            // stored exactly as passed.
            left = drawline_instance.get_instance().make_point_fix_line(left);
            right = drawline_instance.get_instance().make_point_fix_line(right);
            rectangleLeft = left;
            rectangleTop = top;
            rectangleRight = right;
            rectangleBottom = bottom;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 20;                 //矩形
            Name = "矩形";
            RefreshDrawing();
        }

        /// <summary>
        /// Default rectangle from (0,0) to (100,100), width 1, yellow, fuquan_state 0, version 1.
        /// </summary>
        public GraphicsRectangle()
            : this(
                0, 0, 100, 100, 1, Colors.Yellow, 0, 1, false)
        {

        }

        /// <summary>
        /// Draws the rectangle.
        /// </summary>
        /// <param name="drawingContext">The drawing context into which the
        /// rectangle is drawn.</param>
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            // A null brush leaves the interior unfilled, so only the outline is drawn.
            drawingContext.DrawRectangle(
              null, new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), Rectangle);

            base.Draw(drawingContext);
        }
        public override bool Contains(Point pt, bool show_tip = false)
        {
            if (before_contains(pt) == false)
                return false;
            // A selected rectangle takes hits anywhere inside it, so it can be grabbed by its
            // interior. An unselected one only reacts within LineHitTestWidth of its outline, so
            // clicks in its middle miss.
            if (IsSelected)
            {
                return Rectangle.Contains(pt);
            }
            else
            {
                RectangleGeometry r = new RectangleGeometry(Rectangle);
                return r.StrokeContains(
                                                new Pen(Brushes.Black,LineHitTestWidth), pt);
            }
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsRectangle(this);
        }
    }
}

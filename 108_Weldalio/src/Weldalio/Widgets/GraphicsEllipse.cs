/*
 * Draws an unfilled ellipse inscribed in the drawing's rectangle. Hit testing covers only the
 * outline when unselected and the whole bounding rectangle when selected, while IntersectsWith
 * uses the filled ellipse area.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class GraphicsEllipse : GraphicsRectangleBase
    {
        public GraphicsEllipse(double left, double top, double right, double bottom, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // Only the left and right edges go through make_point_fix_line; top and bottom are
            // stored as given.
            left = drawline_instance.get_instance().make_point_fix_line(left);
            right = drawline_instance.get_instance().make_point_fix_line(right);
            rectangleLeft = left;
            rectangleTop =  top;
            rectangleRight =  right;
            rectangleBottom = bottom;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 70;
            Name = "圆";
            RefreshDrawing();
        }

        public GraphicsEllipse():this(0,0,100,100,1,Colors.Yellow,0,1)
        {
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            Rect rect = Rectangle;
            // Center and radii come from the rectangle; e.g. a Rectangle from 0,0 to 100,60 gives
            // center (50,30) and radii 50 and 30.
            Point center=new Point((rect.Left+rect.Right)/2,(rect.Top +rect.Bottom)/2);
            double width=(rect.Right -rect.Left)/2;
            double height=(rect.Bottom -rect.Top)/2;
            // The null brush leaves the interior unfilled, so only the outline is stroked.
            drawingContext.DrawEllipse(null, Factory.CreateFrozenPen(Factory .CreateFrozenSolidColorBrush(ObjectColor ),ActualLineWidth), center, width, height);
            
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point,bool show_tip=false)
        {
            if (!before_contains(point))
            {
                return false;
            }

            // Once selected, any point inside the bounding rectangle counts, including the corners
            // outside the ellipse.
            if (IsSelected)
            {
                return Rectangle.Contains(point);
            }

            // When unselected, only points within half of LineHitTestWidth of the outline count.
            EllipseGeometry eg = new EllipseGeometry(Rectangle);
            return eg.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            
        }

        public override bool IntersectsWith(Rect rectangle)
        {

            RectangleGeometry r = new RectangleGeometry(rectangle);
            EllipseGeometry eg = new EllipseGeometry(Rectangle);
            // The filled ellipse area is intersected, so a rectangle lying entirely inside the
            // ellipse still counts as intersecting.
            PathGeometry pg=Geometry.Combine(r,eg,GeometryCombineMode.Intersect,null);
            return !(pg.IsEmpty());
            
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsEllipse(this);
        }
    }
}

using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The base of the drawings kept as a box (GraphicsRectangle, GraphicsEllipse), also driven
    /// by ToolRectangleBase, which drags handle 5 (the corner opposite the first click)
    /// while a box is drawn: the box's four edges, its eight grip handles (corners and edge
    /// middles, clockwise from the top left), moves by a handle or as a whole. Subclasses draw and
    /// hit-test their shape inside the box.
    /// </summary>
    public abstract class GraphicsRectangleBase : GraphicsBase
    {
        protected double rectangleLeft;
        protected double rectangleTop;
        protected double rectangleRight;
        protected double rectangleBottom;

        public double Left { get { return rectangleLeft; } set { rectangleLeft = value; } }
        public double Top { get { return rectangleTop; } set { rectangleTop = value; } }
        public double Right { get { return rectangleRight; } set { rectangleRight = value; } }
        public double Bottom { get { return rectangleBottom; } set { rectangleBottom = value; } }

        /// <summary>The box with its edges in order, whichever way it was dragged.</summary>
        public Rect Rectangle => new Rect(new Point(rectangleLeft, rectangleTop), new Point(rectangleRight, rectangleBottom));

        public override int HandleCount => 8;

        public override Point GetHandle(int handleNumber)
        {
            double xCenter = (rectangleLeft + rectangleRight) / 2;
            double yCenter = (rectangleTop + rectangleBottom) / 2;
            switch (handleNumber)
            {
                case 2: return new Point(xCenter, rectangleTop);
                case 3: return new Point(rectangleRight, rectangleTop);
                case 4: return new Point(rectangleRight, yCenter);
                case 5: return new Point(rectangleRight, rectangleBottom);
                case 6: return new Point(xCenter, rectangleBottom);
                case 7: return new Point(rectangleLeft, rectangleBottom);
                case 8: return new Point(rectangleLeft, yCenter);
                default: return new Point(rectangleLeft, rectangleTop);
            }
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 5: return Cursors.SizeNWSE;
                case 2:
                case 6: return Cursors.SizeNS;
                case 3:
                case 7: return Cursors.SizeNESW;
                case 4:
                case 8: return Cursors.SizeWE;
                default: return HelperFunctions.DefaultCursor;
            }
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

        /// <summary>A corner moves both its edges, an edge middle only its edge; x is snapped to a bar's middle.</summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            if (handleNumber == 1 || handleNumber == 7 || handleNumber == 8)
                rectangleLeft = point.X;
            if (handleNumber == 3 || handleNumber == 4 || handleNumber == 5)
                rectangleRight = point.X;
            if (handleNumber == 1 || handleNumber == 2 || handleNumber == 3)
                rectangleTop = point.Y;
            if (handleNumber == 5 || handleNumber == 6 || handleNumber == 7)
                rectangleBottom = point.Y;
            RefreshDrawing();
        }

        public override bool IntersectsWith(Rect rectangle)
        {
            return Rectangle.IntersectsWith(rectangle);
        }

        /// <summary>Moves the box while its left edge stays over the plot area; each move saves the drawings.</summary>
        public override void Move(double deltaX, double deltaY)
        {
            if (!IsCanMove(rectangleLeft + deltaX))
                return;
            rectangleLeft += deltaX;
            rectangleRight += deltaX;
            rectangleTop += deltaY;
            rectangleBottom += deltaY;
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }

        public override void MoveLineWhenPush(double offset)
        {
            rectangleLeft -= offset;
            rectangleRight -= offset;
        }
    }
}

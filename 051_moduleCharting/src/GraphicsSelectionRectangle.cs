/*
 * Draws the rubber-band rectangle used for box selection. Its corners are stored in the
 * rectangleLeft/Top/Right/Bottom fields inherited from GraphicsRectangleBase. Left and right are
 * snapped the same way as line points. It is painted as a solid white outline with a black dashed
 * outline on top, so the dash gaps show white. It has no serialized form.
 */
using System;
using System.Windows.Media;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 框选矩形
    /// </summary>
    class GraphicsSelectionRectangle : GraphicsRectangleBase
    {
        /// <summary>基本函数</summary>
        public GraphicsSelectionRectangle(double left, double top, double right, double bottom,
         double actualScale, int fuquan_state, int version)
        {	//If fixed in x axis, modify x to the middle of a K-Bar.
            left = drawline_instance.get_instance().make_point_fix_line(left);
            right = drawline_instance.get_instance().make_point_fix_line(right);
            // The actualScale argument is not stored, and the line width is fixed at 1.
            rectangleLeft = left;
            rectangleTop = top;
            rectangleRight = right;
            rectangleBottom = bottom;            
            graphicsLineWidth = 1;
            this.fuquan_state = fuquan_state;
            this.version = version;

            RefreshDrawing();
        }

        public GraphicsSelectionRectangle()
            :
            this(0, 0, 100, 100,  1,0,1)
        {
        }

        /// <summary>绘制</summary>
        public override void Draw(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, new Pen(Brushes.White, ActualLineWidth),
                Rectangle);
            // A single dash length of 4 gives equal dashes and gaps, each 4 line-widths long.
            DashStyle d = new DashStyle();
            d.Dashes.Add(4);
            Pen border = new Pen(Brushes.Black, ActualLineWidth)
            { 
              DashStyle = d
            };
            drawingContext.DrawRectangle(null, border,
                Rectangle);
        }

        public override bool Contains(Point point,bool show_tip=false)
        {
            // A plain rectangle test with no hit-test widening, so the point counts when it is
            // inside or on the rectangle.
            return Rectangle.Contains(point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            // Returns null rather than a properties object.
            return null;
        }
    }
}

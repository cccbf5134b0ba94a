/*
 * Adds a statistic rectangle from supplied data rather than by mouse. ranctangle_drawing_data
 * carries a Rect into Add_Griphics, which pins both corners to the plot top and adds the graphic
 * through AddNewObject.
 */
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    public class ranctangle_drawing_data : basic_drawing_data
    {
        public Rect data;
        public ranctangle_drawing_data(Rect data)
        {
            this.data = data;
        }
    }
    class ToolRactange_Interval_Analysis : ToolObject
    {
        #region override function
        /// <summary>
        /// Data of any other type is ignored, and only the Rect's left and right X are used. For
        /// example, a Rect from (120, 300) to (260, 500) gives points at x 260 and 120, both at the
        /// plot top.
        /// </summary>
        public override void Add_Griphics(DrawingCanvas drawingCanvas, basic_drawing_data data)
        {
            var kxx_data = data as ranctangle_drawing_data;
            if (kxx_data != null)
            {
                Rect rc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
                Point p1 = new Point(kxx_data.data.TopLeft.X, rc.Top);
                Point p2 = new Point(kxx_data.data.BottomRight.X, rc.Top);
                GriaphicsStatisticRectangle l = new GriaphicsStatisticRectangle(p2, p1,
                    drawingCanvas.LineWidth, DrawingCanvas_instance.get_instance().ObjectColor, 1, 0, 1, true);
                l.parent_canvas = drawingCanvas;
                AddNewObject(drawingCanvas, l);
            }
        }
        #endregion
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
        }
        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
        }
    }
}

/*
 * Mouse tool that places a warning line on the chart. SetCursor turns on the current main chart
 * widget's cross line and gives both canvas and widget the tool cursor; OnMouseDown unhides
 * warning lines, clamps X to the real width and adds a GraphicsWarnLine at the press point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

//设置报警线
namespace Weldalio.Widgets {
    public class ToolWarnLine : ToolObject {
        #region 构造函数

        public ToolWarnLine() {
            try {
               System.IO.MemoryStream ms = new System.IO.MemoryStream(Module.Charting.Resource.pen);
                ToolCursor = new Cursor(ms);
            }
            catch (System.Exception ex) {
            }
        }

        #endregion

        public override void SetCursor(DrawingCanvas drawingCanvas) {
            var widget = drawline_instance.get_instance().get_cur_main_chart_widget();
            // With no current main chart widget, neither cursor changes.
            if (widget != null) {
                (widget as Sdk.IChartGroupConfigurable).menu_is_show_cross_line = true;
                drawingCanvas.Cursor = ToolCursor;
                widget.Cursor = ToolCursor;
            }
        }

        public override void OnMouseDown(DrawingCanvas drawingCanvas,MouseButtonEventArgs e) {
            Point point = e.GetPosition(drawingCanvas);
            if (!BaseOnMouseDown(ref point, true)) {
                return;
            }
            // Every accepted press clears the hide flag before the new line is added.
            Common.DrawLineTools_instance.instance.HideWarningLine = false;
            var real_width = drawline_instance.get_instance()._Widget.get_real_width();
            // A press right of the real width lands on its edge, so X 900 with a real width of 800
            // becomes 800.
            if (point.X > real_width) {
                point.X = real_width;
            }
            var line = new GraphicsWarnLine(point, 1, DrawingCanvas_instance.get_instance().ObjectColor,0,1);
            AddNewObject(drawingCanvas, line, true);            
        }
    }
}

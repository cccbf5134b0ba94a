/*
 * Mouse tool that places a time ruler: each press accepted by the base handler marks the shared
 * canvas state as adding a line, clamps X to the widget's real width and adds a GraphicsTimeRuler
 * whose second point sits one pixel right of and below the first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets {
    internal class ToolTimeRuler : ToolObject {
        #region 构造函数

        public ToolTimeRuler() {
            // If the cursor resource cannot be loaded, the exception is swallowed and the tool
            // cursor is left as it was.
            try {
               System.IO.MemoryStream ms = new System.IO.MemoryStream(Module.Charting.Resource.Line);
                ToolCursor = new Cursor(ms);
            }
            catch (System.Exception ex) {
            }
        }

        #endregion

        #region 事件操作

        public override void OnMouseDown(DrawingCanvas drawingCanvas,MouseButtonEventArgs e) {
            Point point = e.GetPosition(drawingCanvas);
            if (!BaseOnMouseDown(ref point, true)) {
                return;
            }
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            var real_width = drawline_instance.get_instance()._Widget.get_real_width();
            if (point.X > real_width) {
                point.X = real_width;
            }
            AddNewObject(drawingCanvas, new GraphicsTimeRuler(point, new Point(point.X + 1, point.Y + 1), drawingCanvas.LineWidth, DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
        }

        #endregion
    }
}

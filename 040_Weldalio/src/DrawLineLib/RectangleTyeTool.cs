/*
 * Draws rectangles, ellipses and the box-line shape. It picks its cursor from the tool type and
 * changes only how mouse moves are handled; pressing, placing and completing the shape stay with
 * the Tool base class. While the mouse moves, it drags handle 5 of the selected graphic, where the
 * base class drags handles 2 to 4, and then redraws the chart.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.Resource.Cursors;
using System.Windows;
using System.Windows.Input;
using Weldalio.DrawLineLib.Graphics;

namespace Weldalio.DrawLineLib
{
    public class RectangleTyeTool : Tool
    {
        public RectangleTyeTool(ToolType tool)
        {
            CurToolType = tool;
            // Any other tool type leaves ToolCursor at the base class default.
            if (CurToolType == ToolType.Rectangle || CurToolType == ToolType.NewBoxLine)
            {
                ToolCursor = CursorManager.Cursors.Rectangle;
            }
            else if (CurToolType == ToolType.Ellipse)
            {
                ToolCursor = CursorManager.Cursors.Ellipse;
            }
        }

        public override bool OnMouseMove(MouseEventArgs mouseArgs)
        {
            Point curPoint = mouseArgs.GetPosition(CurChartFunction.CurrentCanvas);
            // With the left button held the move is consumed and true is returned; every other
            // path here returns false.
            if (mouseArgs.LeftButton == MouseButtonState.Pressed)
            {
                GraphicsBase curGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (curGraphics == null) return false;
                curGraphics.MoveHandleTo(curPoint, 5);
                CurChartFunction.RefreshDrawing();
                return true;
            }
            // This is reached only without the left button, so in the Drawing state between clicks
            // the shape still follows the pointer.
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                GraphicsBase curGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (curGraphics == null) return false;
                curGraphics.MoveHandleTo(curPoint, 5);
                CurChartFunction.RefreshDrawing();
            }
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState)
            {
                CurChartFunction.DrawCiXiLine(curPoint, false);
            }
            return false;
        }
    }
}

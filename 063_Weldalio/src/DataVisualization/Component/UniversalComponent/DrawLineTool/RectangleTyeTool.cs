/*
 * Drawing tool for box-shaped figures. It replaces only mouse-move handling: the selected figure's
 * handle 5 follows the cursor while a figure is being drawn or while the left button is held.
 * Mouse-down handling and the click state machine come from Tool.
 */
using Weldalio.DataVisualization.Interface;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Core.DataModel;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class RectangleTyeTool : Tool
    {
        public RectangleTyeTool(ToolType tool)
        {
            CurToolType = tool;
            // Only Rectangle, NewBoxLine and Ellipse load a cursor here; any other type leaves
            // ToolCursor unchanged.
            if (CurToolType == ToolType.Rectangle || CurToolType == ToolType.NewBoxLine)
                this.ToolCursor = CommonHelpers.GetCursorByResource(DrawLineResource.Rectangle);
            else if (CurToolType == ToolType.Ellipse)
            {
                this.ToolCursor = CommonHelpers.GetCursorByResource(DrawLineResource.Ellipse);
            }
        }

        public override void OnMouseMove(ChartEventArgs e)
        {
            var mouseEventArgs = e.RealEventArgs as MouseEventArgs;
            Point Position = mouseEventArgs.GetPosition(this.CurChartFunction.CurrentCanvas);
            // A held left button takes precedence over the state check. In any state, as long as a
            // selected figure exists, the handle is moved and the event is marked done.
            if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
            {
                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (tempGraphics == null)
                    return;

                tempGraphics.MoveHandleTo(Position, 5);
                CurChartFunction.RefreshDrawing();

                e.IsDone = true;
            }
            else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                // While drawing with no button held, the same handle follows the cursor, but the
                // event is not marked done.
                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (tempGraphics == null)
                    return;
                tempGraphics.MoveHandleTo(Position, 5);
                CurChartFunction.RefreshDrawing();
                return;
            }
            else if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState)
            {
                // Before drawing starts, and only while the manager's IsCixiState is set, the
                // cursor position is just passed to DrawCiXiLine.
                CurChartFunction.DrawCiXiLine(Position);
            }
        }
    }
}

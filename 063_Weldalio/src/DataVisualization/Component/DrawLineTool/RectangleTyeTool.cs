/*
 * Draws and edits rectangle, box-line and ellipse shapes on a chart canvas. The constructor builds
 * a cursor from embedded resource bytes for the given tool type. Mouse moves drag handle number 5
 * of the selected graphic while the left button is held or while the chart is in the drawing
 * state, and refresh the drawing after each step.
 */
namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    using global::Weldalio.DataVisualization.Component.Properties;
    using global::Weldalio.Interface;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Shapes;

    public class RectangleTyeTool : Tool
    {
        /// <summary>
        /// Rectangle and NewBoxLine share one cursor and Ellipse has its own; any other tool type
        /// leaves ToolCursor unchanged.
        /// </summary>
        public RectangleTyeTool(ToolType tool)
        {
            CurToolType = tool;

            if (CurToolType == ToolType.Rectangle || CurToolType == ToolType.NewBoxLine)
            {
                MemoryStream stream = new MemoryStream(DrawLineResource.Rectangle);
                ToolCursor = new Cursor(stream);
            }
            else if (CurToolType == ToolType.Ellipse)
            {
                MemoryStream stream = new MemoryStream(DrawLineResource.Ellipse);
                ToolCursor = new Cursor(stream);
            }
        }

        public override void OnMouseMove(ChartEventArgs e)
        {
            MouseEventArgs rawarg = e.RealEventArgs as MouseEventArgs;
            Point point = rawarg.GetPosition(CurChartFunction.CurrentCanvas);
            if (rawarg.LeftButton == MouseButtonState.Pressed)
            {
                // Modify
                GraphicsBase graphicsBase = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                // Only the first selected graphic in list order is edited. With none selected the
                // move is ignored, and the early return also skips the CiXi check at the end.
                if (graphicsBase == null)
                {
                    return;
                }

                graphicsBase.MoveHandleTo(point, 5);
                CurChartFunction.RefreshDrawing();
                // Only this left-button branch marks the event done. The drawing-state branch
                // below leaves it unset and falls through to the CiXi check.
                e.IsDone = true;
                return;
            }
            else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                // Draw
                GraphicsBase graphicsBase = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (null == graphicsBase)
                {
                    return;
                }

                graphicsBase.MoveHandleTo(point, 5);
                CurChartFunction.RefreshDrawing();
            }

            // A drawing-state move also reaches this check, but that state is not
            // ButtonClickNotStart, so the call is skipped for it.
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState)
            {
                CurChartFunction.DrawCiXiLine(point, false);
            }
        }
    }
}

/*
 * Shared mouse-move handling for tools whose subclasses supply the starting shape through
 * GreateGraphics. A move with the left button pressed, or any move while the state is Drawing,
 * sends the pointer to MoveHandleTo with handle 5 on the first selected element in GraphicsList.
 * Only the pressed-button case marks the event done.
 */
using Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// Base class for rectangle-like tools
    /// </summary>
    public abstract class ToolRectangleBase : Tool
    {
        /// <summary>
        /// A mouse move event
        /// </summary>
        public override void OnMouseMove(ChartEventArgs e)
        {
            MouseEventArgs mouseButtonEventArgs = e.realEventArgs as MouseEventArgs;
            // Positions come from the element mask canvas, as in the other tools.
            Point currentPoint = mouseButtonEventArgs.GetPosition(chartFunction.Containers.GetElementMask().AsCanvas());
            if (mouseButtonEventArgs.LeftButton == MouseButtonState.Pressed)
            {
                //改变图形大小
                GraphicsBase selectedItem = chartFunction.GraphicsList.Find(item => item.IsSelected); // Only one item is selected 
                // Nothing is moved when no element is selected, and e.isDone then stays unset.
                if (selectedItem == null) return;

                selectedItem.MoveHandleTo(currentPoint, 5);
                e.isDone = true;
            }
            else
            {
                if (chartFunction.CurrentState == DrawLineState.Drawing)
                {
                    GraphicsBase selectedItem = chartFunction.GraphicsList.Find(item => item.IsSelected); // Only one item is selected 
                    if (selectedItem == null) return;
                    // Unlike the pressed-button branch, this path leaves e.isDone unset.
                    selectedItem.MoveHandleTo(currentPoint, 5);
                }
                if (chartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    // With no GraphicsCixi in the list, the null-conditional call does nothing.
                    if (DrawlineManager.GetInstance().IsCixiState == true)
                        (chartFunction.GraphicsList.Find(item => item is GraphicsCixi) as GraphicsCixi)?.DrawDashedLine(currentPoint, false);
                }
            }
        }
    }
}

/*
 * Draws a three-point GraphicsParallelLine by successive clicks. MouseDownStateChanged moves
 * chartFunction.CurrentState through ButtonClickNotStart, Drawing and DrawingThirdPoint, and the
 * element is created only on the click that enters Drawing. In non-continue mode the finishing
 * click selects the result, unchecks the toolbar button and switches the tool to Pointer. In
 * continue mode it goes back to ButtonClickNotStart for the next line.
 */
using Weldalio.DataVisualization.Interface;
using System;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// This tool inserts a GraphicsParallelLine.
    /// </summary>
    internal class ToolParallelLine : Tool
    {
        public ToolParallelLine()
        {
            // Exceptions from loading the cursor are swallowed, so construction always completes.
            try
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream(DrawLineResource.Line);
                this.ToolCursor = new Cursor(stream);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// A mouse down event
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point ptInContainer = StartMouseDown(e);
            MouseDownStateChanged();
            if (chartFunction.CurrentState == DrawLineState.Drawing)
            {
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                // The second and third points both start 1 unit right of the click, so (50, 80)
                // gives (51, 80) twice.
                GraphicsParallelLine newElement = new GraphicsParallelLine(ptInContainer, new Point(ptInContainer.X + 1, ptInContainer.Y), new Point(ptInContainer.X + 1, ptInContainer.Y));
                if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
                    newElement.IsCrossPeriodLine = true;
                newElement.chartFunction = chartFunction;
                newElement.IsSelected = true;
                chartFunction.Containers.AdjustVisuals(newElement, VisualType.DrawingObject, CurdType.Insert);
                newElement.isUpdateXmlPoint = true;
                // Appended without a Contains check.
                chartFunction.GraphicsList.Add(newElement);
            }
        }

        /// <summary>
        /// Mouse down state change
        /// </summary>
        public override void MouseDownStateChanged()
        {
            if (DrawlineManager.GetInstance().IsContinueState == false)
            {
                if (chartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    chartFunction.CurrentState = DrawLineState.Drawing;
                    return;
                }
                else if (chartFunction.CurrentState == DrawLineState.Drawing)
                {
                    chartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                    return;
                }
                else if (chartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    chartFunction.CurrentState = DrawLineState.OverAndSelected;
                    // Finishing in this mode unchecks the button and switches the manager to the
                    // Pointer tool.
                    DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                    return;
                }
                else if (chartFunction.CurrentState == DrawLineState.OverAndSelected)
                {
                    chartFunction.CurrentState = DrawLineState.None;
                    return;
                }
            }
            else
            {//继续绘制状态
                if (chartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    // Clearing selections leaves the new line as the selected element.
                    chartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                    chartFunction.CurrentState = DrawLineState.Drawing;
                    return;
                }
                else if (chartFunction.CurrentState == DrawLineState.Drawing)
                {
                    chartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                    return;
                }
                else if (chartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    // The state loops back to the start so that drawing can continue with another
                    // line.
                    chartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                }
            }
        }
    }
}

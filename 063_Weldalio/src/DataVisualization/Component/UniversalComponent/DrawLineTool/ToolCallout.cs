/*
 * Places a two-point GraphicsCallout with text and edits its text. Each mouse down steps
 * chartFunction.CurrentState through MouseDownStateChanged: ButtonClickNotStart, Drawing,
 * DrawingThirdPoint, OverAndSelected. The element is created on the first click, with its second
 * point offset a little from the click, and kept in EditedGraphicsText. InitTextBox is called from
 * the mouse up once the second click has reached DrawingThirdPoint. A double click in
 * ButtonClickNotStart finds the most recently added unlocked GraphicsCallout under the pointer and
 * passes it to InitTextBox.
 */
using System.Windows;
using System.Windows.Input;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// This tool inserts/edits text
    /// </summary>
    internal class ToolCallout : ToolTextBase
    {
        /// <summary>
        /// A mouse down event
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point ptInContainer = StartMouseDown(e);
            // The state changes first, so the element is created only on the click that moves into
            // Drawing.
            MouseDownStateChanged();
            if (chartFunction.CurrentState == DrawLineState.Drawing)
            {
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                // The second point is offset by 10 on both axes: a click at (100, 200) gives (110,
                // 210).
                GraphicsCallout newElement = new GraphicsCallout(string.Empty, ptInContainer, new Point(ptInContainer.X + 10, ptInContainer.Y + 10), FontStyles.Normal, FontStretches.Normal);
                if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
                    newElement.IsCrossPeriodLine = true;
                newElement.chartFunction = chartFunction;
                newElement.IsSelected = true;
                // The element is fully configured before it is inserted into the visuals and
                // appended to GraphicsList.
                chartFunction.Containers.AdjustVisuals(newElement, VisualType.DrawingObject, CurdType.Insert);
                newElement.isUpdateXmlPoint = true;
                chartFunction.GraphicsList.Add(newElement);
                // The stored element is what OnMouseUp later passes to InitTextBox.
                EditedGraphicsText = newElement;
            }
        }

        /// <summary>
        /// Mouse down state change
        /// </summary>
        public override void MouseDownStateChanged()
        {
            // Without continue mode, four clicks walk ButtonClickNotStart, Drawing,
            // DrawingThirdPoint, OverAndSelected and finally None.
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
                    // Only the non-continue finish hides the hover toolbar.
                    DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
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
                    // Clearing all selections leaves the callout created right after as the only
                    // one this code selects.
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
                    // Continue mode has no transition out of OverAndSelected here.
                    chartFunction.CurrentState = DrawLineState.OverAndSelected;
                }
            }
        }

        /// <summary>
        /// Mouse up handler
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            // This is reached on the mouse up of the second click, because the first click leaves
            // the state in Drawing.
            if (chartFunction.CurrentState == DrawLineState.DrawingThirdPoint && EditedGraphicsText != null)
            {
                this.InitTextBox(EditedGraphicsText);
            }
        }

        /// <summary>
        /// mouse double click
        /// </summary>
        public override void OnMouseDoubleClick(ChartEventArgs e)
        {
            // Measured on the element mask canvas, the same point that MakeHitTest receives.
            Point ptInContainer = (e.realEventArgs as MouseButtonEventArgs).GetPosition(chartFunction.Containers.GetElementMask().AsCanvas());
            // Scanning backwards means the last matching callout in GraphicsList wins.
            for (int iLoop = chartFunction.GraphicsList.Count - 1; iLoop >= 0; iLoop--)
            {
                GraphicsBase currentGraphics = chartFunction.GraphicsList[iLoop];
                // Locked elements and graphics of other types are ignored.
                if (currentGraphics.Locked || !(currentGraphics is GraphicsCallout))
                    continue;

                int hit = currentGraphics.MakeHitTest(ptInContainer);
                // Any nonzero hit-test result is skipped.
                if (hit != 0)
                    continue;

                if (chartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    // The user clicked the text element, so let the user edit the text...
                    EditedGraphicsText = currentGraphics as GraphicsCallout;
                    InitTextBox(EditedGraphicsText);
                }
                // Set for every match, including when the state did not allow editing.
                e.isDone = true;
                return;
            }
        }
    }
}

/*
 * Places and edits GraphicsText elements. Each mouse down runs MouseDownStateChanged first, and
 * only the click that moves chartFunction.CurrentState into Drawing creates an empty GraphicsText
 * at the click point. That click also inserts the element into the visuals and GraphicsList and
 * stores it in EditedGraphicsText. The mouse up of the same click passes it to InitTextBox. A
 * double click in ButtonClickNotStart finds the most recently added unlocked GraphicsText under
 * the pointer and passes it to InitTextBox for editing.
 */
using System.Windows;
using System.Windows.Input;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// This tool inserts/edits text
    /// </summary>
    public class ToolText : ToolTextBase
    {
        /// <summary>
        /// A mouse down event
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point ptInContainer = StartMouseDown(e);
            // The state is advanced before the Drawing test, so creation occurs on the click that
            // leaves ButtonClickNotStart.
            MouseDownStateChanged();
            if (chartFunction.CurrentState == DrawLineState.Drawing)
            {
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                // Empty text with normal style and stretch, anchored at the point from
                // StartMouseDown.
                GraphicsText newElement = new GraphicsText(string.Empty, ptInContainer, FontStyles.Normal, FontStretches.Normal);
                if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
                    newElement.IsCrossPeriodLine = true;
                newElement.chartFunction = chartFunction;
                newElement.IsSelected = true;
                // The owner, selection and cross-period flag are all set before the element is
                // inserted and listed.
                chartFunction.Containers.AdjustVisuals(newElement, VisualType.DrawingObject, CurdType.Insert);
                newElement.isUpdateXmlPoint = true;
                chartFunction.GraphicsList.Add(newElement);
                // OnMouseUp reads this field to pass the element to InitTextBox.
                EditedGraphicsText = newElement;
            }
        }

        /// <summary>
        /// Mouse down state changed
        /// </summary>
        public override void MouseDownStateChanged()
        {
            // Non-continue mode steps ButtonClickNotStart, Drawing, OverAndSelected, None, one
            // step per click.
            if (DrawlineManager.GetInstance().IsContinueState == false)
            {
                if (chartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    chartFunction.CurrentState = DrawLineState.Drawing;
                    return;
                }
                else if (chartFunction.CurrentState == DrawLineState.Drawing)
                {
                    chartFunction.CurrentState = DrawLineState.OverAndSelected;
                    // The hover toolbar is hidden when finishing here, but not in the continue
                    // branch.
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
                    // Every selection is cleared, so the text created right after is the one left
                    // selected.
                    chartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                    chartFunction.CurrentState = DrawLineState.Drawing;
                    return;
                }
                else if (chartFunction.CurrentState == DrawLineState.Drawing)
                {
                    // Continue mode stops in OverAndSelected; a click there changes nothing.
                    chartFunction.CurrentState = DrawLineState.OverAndSelected;
                }
            }
        }

        /// <summary>
        /// Mouse up handler
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            // This is true only between the creating click and the next mouse down.
            if (chartFunction.CurrentState == DrawLineState.Drawing && EditedGraphicsText != null)
            {
                this.InitTextBox(EditedGraphicsText);
            }
        }

        /// <summary>
        /// mouse double click
        /// </summary>
        public override void OnMouseDoubleClick(ChartEventArgs e)
        {
            // The point is measured on the element mask canvas and used for each hit test below.
            Point ptInContainer = (e.realEventArgs as MouseButtonEventArgs).GetPosition(chartFunction.Containers.GetElementMask().AsCanvas());
            // The backward scan picks the last matching GraphicsText in the list, and the loop
            // returns on the first match.
            for (int iLoop = chartFunction.GraphicsList.Count - 1; iLoop >= 0; iLoop--)
            {
                GraphicsBase currentGraphics = chartFunction.GraphicsList[iLoop];
                if (currentGraphics.Locked || !(currentGraphics is GraphicsText))
                    continue;

                int hit = currentGraphics.MakeHitTest(ptInContainer);
                // Any nonzero hit-test value means this element was not hit.
                if (hit != 0)
                    continue;

                if (chartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    // The user clicked the text element, so let the user edit the text...
                    EditedGraphicsText = currentGraphics as GraphicsText;
                    InitTextBox(EditedGraphicsText);
                }
                // Set on any match, even when the state prevented editing.
                e.isDone = true;
                return;
            }
        }
    }
}

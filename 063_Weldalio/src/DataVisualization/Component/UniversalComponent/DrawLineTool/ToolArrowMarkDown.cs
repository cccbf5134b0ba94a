/*
 * Places and edits the text of a GraphicsArrowMarkDown element on the chart. Every mouse down
 * first advances chartFunction.CurrentState through MouseDownStateChanged. Only the click that
 * lands in Drawing creates the element at the click point, inserts it into the visuals and
 * GraphicsList, and keeps it in EditedGraphicsText. The mouse up of that same click, with the
 * state still Drawing, passes the element to InitTextBox. A double click while in
 * ButtonClickNotStart picks the most recently added unlocked GraphicsArrowMarkDown under the
 * pointer and passes that to InitTextBox instead.
 */
using Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// This tool inserts/edits text
    /// </summary>
    internal class ToolArrowMarkDown : ToolTextBase
    {
        /// <summary>
        /// A mouse down event
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point ptInContainer = StartMouseDown(e);
            // The state is advanced before it is tested. A click from ButtonClickNotStart reaches
            // Drawing and creates the element in this same call, while the next click, which moves
            // Drawing on to OverAndSelected, creates nothing.
            MouseDownStateChanged();
            if (chartFunction.CurrentState == DrawLineState.Drawing)
            {
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                // The text starts empty and is anchored at the point StartMouseDown returned.
                GraphicsArrowMarkDown newElement = new GraphicsArrowMarkDown(string.Empty, ptInContainer, FontStyles.Normal, FontStretches.Normal);
                if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
                    newElement.IsCrossPeriodLine = true;
                newElement.chartFunction = chartFunction;
                newElement.IsSelected = true;
                // The cross-period flag, owner and selection are all set before the element enters
                // the visuals and GraphicsList.
                chartFunction.Containers.AdjustVisuals(newElement, VisualType.DrawingObject, CurdType.Insert);
                newElement.isUpdateXmlPoint = true;
                chartFunction.GraphicsList.Add(newElement);
                // Kept so that OnMouseUp of the same click can pass this element to InitTextBox.
                EditedGraphicsText = newElement;
            }
        }

        /// <summary>
        /// Mouse down state changed
        /// </summary>
        public override void MouseDownStateChanged()
        {
            // In non-continue mode each click moves one step: ButtonClickNotStart, then Drawing,
            // then OverAndSelected, then None. Any other state is left unchanged.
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
                    // Every existing selection is cleared, so the element created right after is
                    // the only one this code leaves selected.
                    chartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                    chartFunction.CurrentState = DrawLineState.Drawing;
                    return;
                }
                else if (chartFunction.CurrentState == DrawLineState.Drawing)
                {
                    // This branch has no step out of OverAndSelected, so a click in that state
                    // changes nothing.
                    chartFunction.CurrentState = DrawLineState.OverAndSelected;
                }
            }
        }

        /// <summary>
        /// Mouse up handler
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            // This holds right after the creating click, because the next mouse down moves the
            // state out of Drawing.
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
            // The pointer is measured against the element mask canvas, and this point is what
            // MakeHitTest receives.
            Point ptInContainer = (e.realEventArgs as MouseButtonEventArgs).GetPosition(chartFunction.Containers.GetElementMask().AsCanvas());
            // Scanning from the end checks the most recently added elements first, and the first
            // match ends the loop.
            for (int iLoop = chartFunction.GraphicsList.Count - 1; iLoop >= 0; iLoop--)
            {
                GraphicsBase currentGraphics = chartFunction.GraphicsList[iLoop];
                if (currentGraphics.Locked || !(currentGraphics is GraphicsArrowMarkDown))
                    continue;

                int hit = currentGraphics.MakeHitTest(ptInContainer);
                // Only a hit-test result of 0 is acted on; any other value moves on to the next
                // element.
                if (hit != 0)
                    continue;

                // Outside ButtonClickNotStart a hit starts no editing, yet still sets e.isDone
                // below.
                if (chartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    // The user clicked the text element, so let the user edit the text...
                    EditedGraphicsText = currentGraphics as GraphicsArrowMarkDown;
                    InitTextBox(EditedGraphicsText);
                }
                e.isDone = true;
                return;
            }
        }
    }
}

/*
 * Places a graphic with a single click. That click moves the state from ButtonClickNotStart to
 * OverAndSelected and adds the graphic at the click point. Continuous mode then rearms the tool;
 * otherwise the tool button is unchecked and the Pointer tool takes over.
 */
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class ToolVerticalAndHorizontal : Tool
    {
        public ToolVerticalAndHorizontal(ToolType tool)
        {
            CurToolType = tool;
            ToolCursor = Sdk.CommonHelpers.GetCursorByResource(DrawLineResource.Line);
        }

        public override void MouseDownStateChanged()
        {
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
            {
                CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
            }
            else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                CurChartFunction.CurrentState = DrawLineState.None;
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            var p = StartMouseDown(e);
            MouseDownStateChanged();
            if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                AddNewVisual(p);
                // Outside continuous mode the state stays at OverAndSelected, so the next click
                // through MouseDownStateChanged moves it to None.
                if (DrawlineManager.GetInstance().IsContinueState)
                {
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                }
                else
                {
                    DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                }
            }
        }
    }
}

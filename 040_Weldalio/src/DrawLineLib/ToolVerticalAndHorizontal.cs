/*
 * A one-click drawing tool. Its first mouse-down moves the shared state straight from
 * ButtonClickNotStart to OverAndSelected and adds the graphic at the clicked point. After that,
 * continue mode rearms for the next placement; otherwise the tool button is unchecked and the
 * pointer tool is restored.
 */
using System.Windows;
using System.Windows.Input;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.Resource.Cursors;

namespace Weldalio.DrawLineLib;

public class ToolVerticalAndHorizontal : Tool
{
    public ToolVerticalAndHorizontal(ToolType tool)
    {
        CurToolType = tool;
        ToolCursor = CursorManager.Cursors.Line;
    }

    /// <summary>
    /// Only two transitions exist, ButtonClickNotStart to OverAndSelected and OverAndSelected to
    /// None; any other state is left unchanged.
    /// </summary>
    public override void MouseDownStateChanged()
    {
        if (CurChartFunction.CurrentState is DrawLineState.ButtonClickNotStart)
        {
            CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
        }
        else if (CurChartFunction.CurrentState is DrawLineState.OverAndSelected)
        {
            CurChartFunction.CurrentState = DrawLineState.None;
        }
    }
    public override void OnMouseDown(MouseButtonEventArgs e)
    {
        var p0 = StartMouseDown(e);
        MouseDownStateChanged();
        // 画一个锚点，然后循环取消选择状态
        if (CurChartFunction.CurrentState is DrawLineState.OverAndSelected)
        {
            AddNewVisual(p0);
            if (DrawlineManager.GetInstance().IsContinueState)
                CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
            else
            {
                DrawlineManager.GetInstance().UnCheckZiZhuButton();
                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
            }
        }
    }
}

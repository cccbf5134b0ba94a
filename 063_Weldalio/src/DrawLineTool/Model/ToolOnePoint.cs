/*
 * Drives tools that place a graphic with a single click. Each press advances the chart state, and
 * a press that reaches Drag adds the graphic at the pressed point. The tool then either rearms for
 * another placement or leaves drawing mode.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Windows.Input;
using Weldalio.DrawLineTool.Graphics;

namespace Weldalio.DrawLineTool.Model
{
    public class ToolOnePoint : Tool
    {
        public ToolOnePoint(ToolType tool)
        {
            CurToolType = tool;

            try
            {
                ToolCursor = CursorManager.Line;
            }
            catch (Exception ex)
            {
                Util.APMLogger.AddQuoteExceptionAndLocal(ex, "ToolOnePoint.ToolOnePoint", $"Load {tool} Cursor error:{ex}");
            }
        }

        /// <summary>
        /// Advances Start to Drag and Drag to Exist; any other state is left unchanged.
        /// </summary>
        public override void MouseDownStateChanged()
        {
            if (CurChartFunction.CurrentState == DrawLineState.Start)
            {
                CurChartFunction.CurrentState = DrawLineState.Drag;
            }
            else if (CurChartFunction.CurrentState == DrawLineState.Drag)
            {
                CurChartFunction.CurrentState = DrawLineState.Exist;
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            var startPoint = StartMouseDown(e);
            MouseDownStateChanged();
            if (CurChartFunction.CurrentState == DrawLineState.Drag)
            {
                AddNewVisual(startPoint);
                // In continuous mode the state goes straight back to Start, so the next click
                // places another graphic; otherwise the tool button is unchecked and the tool type
                // is cleared.
                if (DrawlineManager.GetInstance().IsContinueState)
                {
                    CurChartFunction.CurrentState = DrawLineState.Start;
                }
                else
                {
                    DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                    DrawlineManager.GetInstance().ToolType = ToolType.None;
                }
            }
        }
    }
}

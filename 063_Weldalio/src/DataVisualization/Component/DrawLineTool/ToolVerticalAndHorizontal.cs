/*
 * Single-click tool for placing vertical and horizontal lines. The first click moves the state
 * directly from ButtonClickNotStart to OverAndSelected and adds the visual at the click point.
 * Continuous mode then rearms the tool; otherwise the tool switches back to the pointer.
 */
namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    using System.IO;
    using System.Windows;
    using System.Windows.Input;

    public class ToolVerticalAndHorizontal : Tool
    {
        public ToolVerticalAndHorizontal(ToolType tool)
        {
            this.CurToolType = tool;
            MemoryStream memStream = new MemoryStream(DrawLineResource.Line);
            this.ToolCursor = new Cursor(memStream);
            memStream.Close();
        }




        /// <summary>
        /// There is no Drawing state here. ButtonClickNotStart goes straight to OverAndSelected,
        /// and a later click in OverAndSelected goes to None.
        /// </summary>
        public override void MouseDownStateChanged()
        {
            if (this.CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
            {
                this.CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
            }
            else if (this.CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                this.CurChartFunction.CurrentState = DrawLineState.None;
            }
        }

        /// <summary>
        /// The visual is added only when this click produced OverAndSelected. A click that turned
        /// OverAndSelected into None adds nothing.
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point mouseDownPoint = StartMouseDown(e);
            this.MouseDownStateChanged();
            if (this.CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                this.AddNewVisual(mouseDownPoint);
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

/*
 * Freehand drawing tool in which one stroke is one press, drag and release. Mouse down runs the
 * base state machine, which creates the graffiti figure, and then captures the mouse. Mouse up
 * ends the stroke, stores its key points and may show a cancel tip. The tip popup and its
 * visibility flags are static, so every instance shares them.
 */
using System;
using System.Windows.Input;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System.Windows.Controls;
using System.Windows;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    class ToolGraffitiLine : Tool
    {
        public static readonly RectangleTipPopup CancelTipPopup = new RectangleTipPopup("按下【ESC】，取消自由画线状态") { HorizontalOffset = 300, VerticalOffset = 50 };
        /// <summary>
        /// Becomes false when the config key GraffitiEndTipVisible reads "false" or once the tip
        /// has been closed; while it is true, each finished stroke reopens the tip.
        /// </summary>
        private static bool PopupConfigVisible = true;
        public static bool PopupCurrentVisible = true;

        public ToolGraffitiLine()
        {
            this.CurToolType = ToolType.Graffiti;
            this.ToolCursor = CommonHelpers.GetCursorByResource(DrawLineResource.Line);
            if (DrawlineConfigSetting.GetInitProfile("GraffitiEndTipVisible") == "false")
            {
                PopupConfigVisible = false;
            }
            else
            {
                CancelTipPopup.Closed += CancelTipPopup_Closed;
            }
        }

        private void CancelTipPopup_Closed(object sender, EventArgs e)
        {
            // Only the first close while the tip is enabled saves the setting and unsubscribes.
            // Later constructors then read "false" from the config and do not subscribe again.
            if (PopupConfigVisible && PopupCurrentVisible)
            {
                PopupConfigVisible = false;
                PopupCurrentVisible = false;
                DrawlineConfigSetting.SaveInitProfile("GraffitiEndTipVisible", "false");
                CancelTipPopup.Closed -= CancelTipPopup_Closed;
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The capture happens after the base handler has created the figure, so moves and the
            // release keep arriving even when the pointer leaves the element.
            base.OnMouseDown(e);

            (e.Source as System.Windows.UIElement).CaptureMouse();
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            (e.Source as System.Windows.UIElement).ReleaseMouseCapture();

            //鼠标拖动结束，改为默认可选状态。
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                // Returning to ButtonClickNotStart here, rather than through
                // MouseDownStateChanged, makes the next press start a fresh stroke. The stroke's
                // key points are then stored with index -1 and reloaded.
                CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                tempGraphics.KeyPointToXmlPoint(-1);
                tempGraphics.ReloadKeyPointsList();
                //触发涂鸦结束的时候，如果搜索正在打开过程中，会被打断，需要特殊处理
                if (DrawlineAllToolPopup.GetInstance().PupopCurrentVisible)
                {
                    //搜索弹出隐藏下涂鸦画线的引导提示
                    DrawlineAllToolPopup.GetInstance().HideGraffitiPopup();
                }

                if (PopupConfigVisible)
                {
                    // Setting this flag lets the close handler save the dismissal after this
                    // showing.
                    PopupCurrentVisible = true;
                    CancelTipPopup.PlacementTarget = CurChartFunction.CurrentCanvas;
                    CancelTipPopup.IsOpen = true;
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                // A release after a completed figure resets the state to None.
                CurChartFunction.CurrentState = DrawLineState.None;
            }
        }
    }
}

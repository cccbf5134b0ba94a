/*
 * Freehand drawing tool. A press starts a stroke through the base Tool flow, the mouse is captured
 * while the button is down, and the release ends the stroke and records its final key point. After
 * each stroke a tip about ESC is shown until the user closes it once; that close saves a profile
 * flag, so the tip stays hidden in later sessions. The visibility flags and the tip are static and
 * shared by every instance.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.Resource.Cursors;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineLib
{
    public class ToolGraffitiLine : Tool
    {
        /// <summary>
        /// Becomes false when the profile says the tip was closed, and nothing here sets it back to
        /// true.
        /// </summary>
        private static bool PopupConfigVisible = true;

        public static bool PopupCurrentVisible = true;

        /// <summary>
        /// The most recently created tip; its Closed handler is detached after the first close that
        /// saves the setting.
        /// </summary>
        public static MildTip? CancelTipPopup;

        public ToolGraffitiLine()
        {
            CurToolType = ToolType.Graffiti;
            ToolCursor = CursorManager.Cursors.Line;
            if (DrawlineConfigSetting.GetInitProfile("GraffitiEndTipVisible") == "false")
            {
                PopupConfigVisible = false;
            }
        }

        private void CancelTipPopup_Closed(object? sender, EventArgs e)
        {
            // Only a close while both flags are true saves the profile setting and detaches the
            // handler.
            if (PopupConfigVisible && PopupCurrentVisible)
            {
                PopupConfigVisible = false;
                PopupCurrentVisible = false;
                DrawlineConfigSetting.SaveInitProfile("GraffitiEndTipVisible", "false");
                CancelTipPopup!.Closed -= CancelTipPopup_Closed;
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Base handling runs first, so the state advances and the stroke graphic exists.
            // Capturing the mouse then keeps moves and the release coming to this element even
            // outside its bounds.
            base.OnMouseDown(e);
            //鼠标捕获
            (e.Source as UIElement)?.CaptureMouse();
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            //释放鼠标捕获
            (e.Source as UIElement)?.ReleaseMouseCapture();
            // In the Drawing state the stroke ends. The state goes back to ButtonClickNotStart so
            // the next press starts a new stroke, and the selected graphic records its final key
            // point with -1 and reloads its key point list.
            if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                this.CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                var curObj = CurChartFunction.GraphicsList.Find(item => item.IsSelected)!;
                curObj.KeyPointToXmlPoint(-1);
                curObj.ReloadKeyPointsList();
                if (DrawlineAllToolPopup.GetInstance().PupopCurrentVisible)
                {
                    DrawlineAllToolPopup.GetInstance().HideGraffitiPopup();
                }
                //取消自由画线提示
                if (PopupConfigVisible)
                {
                    PopupCurrentVisible = true;
                    // A new tip is built at the end of every stroke while it is enabled.
                    // PopupCurrentVisible is set to true first so that closing this tip can save
                    // the setting.
                    CancelTipPopup = new(CurChartFunction.CurrentCanvas)
                    {
                        DirectionType = DirectionType.BottomLeft,
                        Text = "按下【ESC】，取消自由画线状态",
                        TipTypeKey = TipIconType.ToolTip,
                        TipOwnerWindow = System.Windows.Application.Current.MainWindow,
                        Offset = new(100, 50)
                    };
                    CancelTipPopup.Closed += CancelTipPopup_Closed;
                    CancelTipPopup.OpenTip();
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                // Releasing the button over a completed shape clears the state.
                CurChartFunction.CurrentState = DrawLineState.None;
            }
        }
    }
}

/*
 * Implements the free-drawing line tool: a press captures the mouse, and a release after a stroke
 * (state Hit) finalizes the selected graphic's key points, returns the chart to Start and may show
 * a tip popup. The popup and its two visibility flags are static, so all instances share them. A
 * configuration value of "false" suppresses the tip. Otherwise, the first close of the popup while
 * both flags are set turns the tip off and persists "false" to the configuration.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows.Controls;
using Weldalio.CompositeControl;
using Jalsavan.Sdk;
using Weldalio.Util;
using Flight.Base;
using Weldalio.DrawLineTool.UIControl;

namespace Weldalio.DrawLineTool.Model
{
    class ToolGraffitiLine : Tool
    {
        public ToolGraffitiLine()
        {
            CurToolType = ToolType.GraffitiLine;

            // Only the exact string "false" disables the tip; any other value subscribes this
            // instance to the shared popup's Closed event instead.
            if (Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty<DrawLineConfig, string>(s => s.Config.GraffitiEndTipVisible) == "false")
            {
                PopupConfigVisible = false;
            }
            else
            {
                CancelTipPopup.Closed += CancelTipPopup_Closed;
            }

            try
            {
                // A cursor load failure is logged and swallowed, so construction still completes
                // without this constructor setting ToolCursor.
                ToolCursor = CursorManager.Line;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "ToolGraffitiLine.ToolGraffitiLine", $"Load Graffiti Cursor error:{ex}");
            }
        }

        public static readonly RectangleTipPopup CancelTipPopup = new RectangleTipPopup("按下【ESC】，取消自由画线状态", false)
        {
            HorizontalOffset = 300,
            VerticalOffset = 50,
        };

        public static bool PopupConfigVisible = true;
        public static bool PopupCurrentVisible = true;

        private void CancelTipPopup_Closed(object sender, EventArgs e)
        {
            // Both flags must be true for the tip to be turned off and persisted; the handler then
            // detaches itself, so later closes no longer reach it.
            if (PopupConfigVisible && PopupCurrentVisible)
            {
                PopupConfigVisible = false;
                PopupCurrentVisible = false;
                Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<DrawLineConfig, string>(s => s.Config.GraffitiEndTipVisible, "false");
                CancelTipPopup.Closed -= CancelTipPopup_Closed;
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Capturing keeps mouse events, including the matching mouse up, routed to this
            // element even if the pointer leaves it during the stroke; OnMouseUp releases the
            // capture.
            base.OnMouseDown(e);

            (e.Source as UIElement).CaptureMouse();
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();

            if (CurChartFunction.CurrentState == DrawLineState.Hit)
            {
                CurChartFunction.CurrentState = DrawLineState.Start;
                GraphicsBase kLine = CurChartFunction.GraphicsList.Find(item => item.IsSelected) as GraphicsBase;

                // The selected graphic's key points are written with index -1, and its key point
                // list is then rebuilt from them.
                kLine.KeyPointToXmlPoint(-1);
                kLine.ReloadKeyPointsList();

                if (DrawlineAllToolPopup.GetInstance().PupopCurrentVisible)
                {
                    DrawlineAllToolPopup.GetInstance().HideGraffitiPopup();
                }
                // PopupCurrentVisible is reset to true before opening, so closing this showing
                // passes the Closed handler's check; the popup is anchored to the current canvas.
                if (PopupConfigVisible)
                {
                    PopupCurrentVisible = true;
                    CancelTipPopup.PlacementTarget = CurChartFunction.CurrentCanvas;
                    CancelTipPopup.IsOpen = true;
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.Drag)
            {
                // A release that ends a drag settles the chart into the Exist state.
                CurChartFunction.CurrentState = DrawLineState.Exist;
            }
        }

    }
}

/*
 * Polyline tool that places one vertex per single click and finishes on a double-click. It manages
 * CurrentState itself instead of using the base MouseDownStateChanged. The first click creates the
 * figure and enters Drawing, each further click appends a vertex and records it as a key point,
 * and mouse moves drag the figure's last handle. The double-click drops the trailing point, ends
 * or restarts drawing depending on continuous mode, and saves. A static tip popup opens once the
 * figure has more than one key point and is retired for good by the first finished figure.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System.Windows;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{

    class ToolPathLine : Tool
    {
        private static RectangleTipPopup drawlineTipPopup = new RectangleTipPopup("双击完成画线");

        /// <summary>
        /// Shared by all instances and only ever cleared. Once a figure is finished the tip is not
        /// shown again in this process, and the cleared state is also written to the config.
        /// </summary>
        private static bool _popupVisible = true;

        public ToolPathLine()
        {
            this.CurToolType = ToolType.PathLine;
            this.ToolCursor = CommonHelpers.GetCursorByResource(DrawLineResource.Line);
        }

        private void DrawlineTipPopup_Closed(object sender, EventArgs e)
        {
            if (_popupVisible)
            {
                _popupVisible = false;
                DrawlineConfigSetting.SaveInitProfile("PathLineDoubleClickTipVisible", "false");
            }
            drawlineTipPopup.Closed -= DrawlineTipPopup_Closed;
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The second press of a double-click is ignored here so that it adds no vertex;
            // OnMouseDoubleClick finishes the figure instead.
            if (e.ClickCount > 1)
                return;

            // StartMouseDown clamps and aligns the point, but no state transition runs before the
            // checks below.
            Point position = this.StartMouseDown(e);
            if (this.CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
            {
                // AddNewVisual records key point 0 and selects the figure, and later clicks look
                // it up by that selection.
                this.AddNewVisual(position);
                this.CurChartFunction.CurrentState = DrawLineState.Drawing;
            }
            else if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (tempGraphics != null && tempGraphics is GraphicsPathLine)
                {
                    (tempGraphics as GraphicsPathLine).AddLinePoint(position);
                    // The new vertex is recorded as key point Count - 1, its index in KeyPoints,
                    // through the cross-period variant when the figure was created in that mode.
                    if (tempGraphics.IsCrossPeriodLine)
                    {
                        tempGraphics.KeyPointToXmlPointCrossPeriod((tempGraphics as GraphicsPathLine).KeyPoints.Count-1);
                    }
                    else
                    {
                        tempGraphics.KeyPointToXmlPoint((tempGraphics as GraphicsPathLine).KeyPoints.Count - 1);
                    }
                  
                    // The tip opens once more than one key point is stored and is anchored to the
                    // element mask canvas.
                    if (_popupVisible && (tempGraphics as GraphicsPathLine).KeyPoints.Count > 1)
                    {
                        drawlineTipPopup.PlacementTarget = CurChartFunction.Containers.GetElementMask().AsCanvas();
                        drawlineTipPopup.IsOpen = true;
                    }
                }
            }
            // This check runs after the branches above, so a click in OverAndSelected only resets
            // the state to None without starting a figure.
            if (this.CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                this.CurChartFunction.CurrentState = DrawLineState.None;
            }
        }

        public override void OnMouseMove(ChartEventArgs e)
        {
            Point Position = (e.RealEventArgs as System.Windows.Input.MouseEventArgs).GetPosition(this.CurChartFunction.CurrentCanvas);
            if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (tempGraphics == null || !(tempGraphics is GraphicsPathLine))
                    return;
                // Uses the figure's own HandleCount, not the tool's, so the handle moved follows
                // the figure's handle count as vertices are added.
                int handleIndex = tempGraphics.HandleCount;
                tempGraphics.MoveHandleTo(Position, handleIndex);
                CurChartFunction.RefreshDrawing();
            }
            else if (this.CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState)
            {
                CurChartFunction.DrawCiXiLine(Position);
            }
        }

        public override void OnMouseDoubleClick(ChartEventArgs e)
        {
            // Double-clicks do nothing unless a path is being drawn.
            if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                Point Position = (e.RealEventArgs as MouseButtonEventArgs).GetPosition(this.CurChartFunction.CurrentCanvas);

                // The Cixi adjustment applies only on candle charts and is discarded when it
                // returns a negative X.
                if (DrawlineManager.GetInstance().IsCixiState && CurChartFunction.IsCandle())
                {
                    Point newPosition = CurChartFunction.GetCixiPoint(Position);
                    if (newPosition.X >= 0)
                    {
                        //注意此处赋值
                        Position = newPosition;
                    }
                }

                // LastPoint keeps the adjusted but unclamped position. The clamping below leaves a
                // 1-pixel margin only at the left edge, unlike StartMouseDown.
                LastPoint = Position;
                System.Windows.Rect plotArea = this.CurChartFunction.PlotAreaData().GetPlotArea();
                if (Position.X < plotArea.Left)
                {
                    Position.X = plotArea.Left+1;
                }
                else if (Position.X > plotArea.Right)
                {
                    Position.X = plotArea.Right;
                }
                if (Position.Y < plotArea.Top)
                {
                    Position.Y = plotArea.Top;
                }
                else if (Position.Y > plotArea.Bottom)
                {
                    Position.Y = plotArea.Bottom;
                }
                DateTime dt = CurChartFunction.GetDatetimeByMouseX(Position.X);
                if (dt.Year == 1)//1是当前系统未识别的时间值
                {
                    Position.X = CurChartFunction.PlotAreaData().PlotAreaWidth;
                }

                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
        

                // Only a selected GraphicsPathLine is finished; anything else leaves the state
                // untouched.
                if (tempGraphics == null || !(tempGraphics is GraphicsPathLine))
                    return;
              
                (tempGraphics as GraphicsPathLine).RemoveLastLinePoint();
                CurChartFunction.RefreshDrawing();
          
                // In continuous mode the figure is deselected and the tool waits for a new first
                // click. Otherwise drawing ends and the manager returns to the pointer tool.
                if (DrawlineManager.GetInstance().IsContinueState)
                {
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    tempGraphics.IsSelected = false;
                }
                else
                {
                    CurChartFunction.CurrentState = DrawLineState.None;
                    DrawlineManager.GetInstance().UnCheckZiZhuButton();
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                }

                // Finishing a figure retires the tip both in memory and in the config.
                if (_popupVisible)
                {
                    _popupVisible = false;
                    drawlineTipPopup.IsOpen = false;
                    DrawlineConfigSetting.SaveInitProfile("PathLineDoubleClickTipVisible", "false");
                }
                // The finished figure is saved before the event is marked handled.
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
                e.IsDone = true;
            }
        }
    }
}

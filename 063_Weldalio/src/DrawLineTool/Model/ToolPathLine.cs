/*
 * Draws a multi-segment path line by clicks. The first press in Start creates the graphic and
 * enters Hit, each later single press appends a point, and mouse moves drag a handle to the
 * cursor. A double-click removes the last point, sets the next state and saves the drawings to
 * XML; in continuous mode it returns to Start for a new line instead of leaving the tool.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Input;
using Weldalio.DrawLineTool.Graphics;

namespace Weldalio.DrawLineTool.Model
{
    class ToolPathLine : Tool
    {
        public ToolPathLine()
        {
            CurToolType = ToolType.PathLine;

            try
            {
                ToolCursor = CursorManager.Line;
            }
            catch (Exception ex)
            {
                Util.APMLogger.AddQuoteExceptionAndLocal(ex, "ToolPathLine.ToolPathLine", $"Load PathLine Cursor error:{ex}");
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The second press of a double-click is skipped here, so only the first press can
            // append a point before OnMouseDoubleClick finishes the line.
            if (e.ClickCount > 1)
            {
                return;
            }
            Point startPoint = StartMouseDown(e);
            if (CurChartFunction.CurrentState == DrawLineState.Start)
            {
                AddNewVisual(startPoint);
                CurChartFunction.CurrentState = DrawLineState.Hit;
            }
            else if (CurChartFunction.CurrentState == DrawLineState.Hit)
            {
                // The line being built is found as the selected graphic; the new point's index,
                // count minus one (3 for the fourth point), is written to the XML key points.
                GraphicsBase kLine = CurChartFunction.GraphicsList.Find(item => item.IsSelected) as GraphicsBase;
                if (kLine != null && kLine is GraphicsPathLine)
                {
                    (kLine as GraphicsPathLine).AddLinePoint(startPoint);
                    kLine.KeyPointToXmlPoint((kLine as GraphicsPathLine).KeyPoints.Count - 1);
                }
            }

            if (CurChartFunction.CurrentState == DrawLineState.Drag)
            {
                CurChartFunction.CurrentState = DrawLineState.Exist;
            }

        }

        public override void OnMouseMove(ChartEventArgs e)
        {
            MouseEventArgs me = e.RealEventArgs as MouseEventArgs;
            if (me != null)
            {
                var newPoint = me.GetPosition(CurChartFunction.CurrentCanvas);
                if (CurChartFunction.CurrentState == DrawLineState.Hit)
                {
                    GraphicsBase kLine = CurChartFunction.GraphicsList.Find(item => item.IsSelected) as GraphicsBase;
                    if (kLine == null || !(kLine is GraphicsPathLine))
                    {
                        return;
                    }

                    // HandleCount is passed as the handle number to move to the cursor, and the
                    // drawing is refreshed on every move.
                    int keyPoint = kLine.HandleCount;

                    kLine.MoveHandleTo(newPoint, keyPoint);

                    CurChartFunction.RefreshDrawing();
                }

                // Before the first point is placed, with the Cixi state on, the chart's
                // DrawCiXiLine is called with the cursor position.
                if (CurChartFunction.CurrentState == DrawLineState.Start && DrawlineManager.GetInstance().IsCixiState)
                {
                    CurChartFunction.DrawCiXiLine(newPoint);
                }
            }
        }

        public override void OnMouseDoubleClick(ChartEventArgs e)
        {
            if (CurChartFunction.CurrentState == DrawLineState.Hit)
            {
                var rightBtnEventArg = e.RealEventArgs as MouseButtonEventArgs;
                var startPoint = rightBtnEventArg.GetPosition(CurChartFunction.CurrentCanvas);

                if (DrawlineManager.GetInstance().IsCixiState && CurChartFunction.IsCandle())
                {
                    Point cixiPoint = CurChartFunction.GetCixiPoint(startPoint);

                    // A negative X from GetCixiPoint is treated as no snap point, so the raw click
                    // position is kept.
                    if (cixiPoint.X >= 0)
                    {
                        startPoint = cixiPoint;
                    }
                }

                // LastPoint takes the position before the clamping below.
                LastPoint = startPoint;

                Rect bounds = CurChartFunction.PlotAreaData().GetPlotArea();
                // 超出左右边界
                if (startPoint.X < bounds.Left)
                {
                    // Points outside the plot area are pulled inside: with Left 10, an X of 4
                    // becomes 11, while the right, top and bottom edges clamp exactly to the
                    // bound.
                    startPoint.X = bounds.Left + 1;
                }
                else if (startPoint.X > bounds.Right)
                {
                    startPoint.X = bounds.Right;
                }

                // 超出上下边界
                if (startPoint.Y < bounds.Top)
                {
                    startPoint.Y = bounds.Top;
                }
                else if (startPoint.Y > bounds.Bottom)
                {
                    startPoint.Y = bounds.Bottom;
                }

                DateTime dt = CurChartFunction.GetDatetimeByMouseX(startPoint.X);
                // Year 1 is DateTime's default value, taken here as no date for that X; X is then
                // set to the plot area width.
                if (dt.Year == 1)
                {
                    startPoint.X = CurChartFunction.PlotAreaData().PlotAreaWidth;
                }

                GraphicsBase kLine = CurChartFunction.GraphicsList.Find(item => item.IsSelected) as GraphicsBase;

                // Without a selected path line, nothing is removed or saved. Otherwise, the last
                // point, such as the one appended by the first press of this double-click, is
                // dropped.
                if (kLine == null || !(kLine is GraphicsPathLine))
                {
                    return;
                }

                (kLine as GraphicsPathLine).RemoveLastLinePoint();

                CurChartFunction.RefreshDrawing();

                if (DrawlineManager.GetInstance().IsContinueState)
                {
                    CurChartFunction.CurrentState = DrawLineState.Start;
                    // Deselecting matters because clicks and moves find the line under
                    // construction by searching for the selected graphic.
                    kLine.IsSelected = false;
                }
                else
                {
                    CurChartFunction.CurrentState = DrawLineState.Exist;
                    DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                    DrawlineManager.GetInstance().ToolType = ToolType.None;
                }
                // The save runs in both branches, and IsDone marks the double-click as handled.
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
                e.IsDone = true;
            }
        }
    }
}

/*
 * Implements a path-line drawing tool: a chart line built from one point per click and ended by a
 * double-click. OnMouseDown drives a state machine on CurChartFunction.CurrentState. The first
 * click creates the visual and enters Drawing, and later clicks append points to the selected
 * GraphicsPathLine. OnMouseMove drags its last handle to the cursor while drawing, and
 * OnMouseDoubleClick drops the last point, leaves Drawing and saves the drawings. A tip shown once
 * the path has two points, and the flag that suppresses it, are static and so shared by every
 * instance.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.Resource.Cursors;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.DrawLineLib
{
    class ToolPathLine : Tool
    {
        /// <summary>
        /// Static, so once either handler clears it, no instance offers the tip again. The cleared
        /// state is also written to the profile under PathLineDoubleClickTipVisible.
        /// </summary>
        private static bool _popupVisible = true;

        public ToolPathLine()
        {
            this.CurToolType = ToolType.PathLine;
            ToolCursor = CursorManager.Cursors.Line;
        }
        private static MildTip drawlineTipPopup;

        private void DrawlineTipPopup_Closed(object sender, EventArgs e)
        {
            // Runs when the tip closes by timeout or click, and only the first close records that
            // the tip should stay hidden. The handler then detaches itself from the static tip, so
            // a later tip gets a single subscription.
            if (_popupVisible)
            {
                _popupVisible = false;
                DrawlineConfigSetting.SaveInitProfile("PathLineDoubleClickTipVisible", "false");
            }
            drawlineTipPopup.Closed -= new EventHandler(this.DrawlineTipPopup_Closed);
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The second press of a double-click arrives with ClickCount 2 and is skipped here, so
            // it adds no point and OnMouseDoubleClick finishes the line. The first press has
            // already gone through as a normal click.
            if (e.ClickCount > 1)
                return;
            Point pFrom = this.StartMouseDown(e);
            if (this.CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
            {
                // The first click creates the visual at the press point and switches to Drawing,
                // so later clicks take the branch below.
                AddNewVisual(pFrom);
                this.CurChartFunction.CurrentState = DrawLineState.Drawing;
            }
            else if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                // Relies on the line being drawn being the selected item. With nothing selected,
                // or a graphic of another type, the click does nothing.
                GraphicsBase graphBase = this.CurChartFunction.GraphicsList.Find((Predicate<GraphicsBase>)(item => item.IsSelected));
                if (graphBase != null && graphBase is GraphicsPathLine)
                {
                    (graphBase as GraphicsPathLine).AddLinePoint(pFrom);
                    // Count - 1 is the index of the last key point, which is converted to its
                    // stored form. The cross-period variant is used when the line spans periods.
                    if (graphBase.IsCrossPeriodLine)
                        graphBase.KeyPointToXmlPointCrossPeriod((graphBase as GraphicsPathLine).KeyPoints.Count - 1);
                    else
                        graphBase.KeyPointToXmlPoint((graphBase as GraphicsPathLine).KeyPoints.Count - 1);
                    if (_popupVisible && (graphBase as GraphicsPathLine).KeyPoints.Count > 1)
                    {
                        // The != true test also covers a null tip, so a tip is created when none
                        // exists yet or when the previous one is no longer visible.
                        if (drawlineTipPopup?.IsVisible != true)
                        {
                            drawlineTipPopup = new MildTip(CurChartFunction.CurrentCanvas) {DirectionType = DirectionType.Left,TipTypeKey = TipIconType.Warn,CloseType = BubbleCloseType.OnTimeout| BubbleCloseType.OnClick,Text = "双击完成画线" };
                            drawlineTipPopup.Closed += new EventHandler(this.DrawlineTipPopup_Closed);
                            drawlineTipPopup.OpenTip();
                        }
                    }

                }
            }
            else if (this.CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
                this.CurChartFunction.CurrentState = DrawLineState.None;
        }

        public override bool OnMouseMove(MouseEventArgs mouseArgs)
        {
            Point mousePoint = mouseArgs.GetPosition(this.CurChartFunction.CurrentCanvas);
            if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                GraphicsBase graphBase = this.CurChartFunction.GraphicsList.Find((Predicate<GraphicsBase>)(item => item.IsSelected));
                if (graphBase == null || !(graphBase is GraphicsPathLine))
                    return false;
                // The handle count is passed as the handle number, so the last handle follows the
                // cursor and the pending segment is redrawn.
                int count = graphBase.HandleCount;
                graphBase.MoveHandleTo(mousePoint, count);
                this.CurChartFunction.RefreshDrawing();
            }
            // Before the first click in Cixi state, DrawCiXiLine is called with the cursor point
            // and false. This method returns false on every path.
            if (this.CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool.DrawlineManager.GetInstance().IsCixiState)
                this.CurChartFunction.DrawCiXiLine(mousePoint, false);
            return false;
        }

        public override bool OnMouseDoubleClick(MouseEventArgs mouseEventArgs)
        {
            if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                MouseEventArgs e = mouseEventArgs;
                Point p = (e as MouseButtonEventArgs).GetPosition(this.CurChartFunction.CurrentCanvas);
                // On candle charts in Cixi state, the point from GetCixiPoint replaces the mouse
                // point unless its X is negative.
                if (DrawlineManager.GetInstance().IsCixiState && this.CurChartFunction.IsCandle())
                {
                    Point absPoint = this.CurChartFunction.GetCixiPoint(p);
                    if (absPoint.X >= 0.0)
                        p = absPoint;
                }
                this.LastPoint = p;
                Rect rectPlotArea = this.CurChartFunction.GetPlotArea();
                if (p.X < rectPlotArea.Left)
                    p.X = rectPlotArea.Left + 1.0;
                else if (p.X > rectPlotArea.Right)
                    p.X = rectPlotArea.Right;
                if (p.Y < rectPlotArea.Top)
                    p.Y = rectPlotArea.Top;
                else if (p.Y > rectPlotArea.Bottom)
                    p.Y = rectPlotArea.Bottom;
                if (this.CurChartFunction.GetDatetimeByMouseX(p.X).Year == 1)
                    p.X = this.CurChartFunction.PlotAreaData().PlotAreaWidth;
                GraphicsBase graphBase = this.CurChartFunction.GraphicsList.Find((Predicate<GraphicsBase>)(item => item.IsSelected));
                if (graphBase == null || !(graphBase is GraphicsPathLine))
                    return false;
                (graphBase as GraphicsPathLine).RemoveLastLinePoint();
                this.CurChartFunction.RefreshDrawing();
                // In continue mode the state returns to ButtonClickNotStart and the line is
                // deselected, so the next click starts a new path instead of extending this one.
                // Otherwise drawing stops and the tool reverts to Pointer.
                if (DrawlineManager.GetInstance().IsContinueState)
                {
                    this.CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    graphBase.IsSelected = false;
                }
                else
                {
                    this.CurChartFunction.CurrentState = DrawLineState.None;
                    DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                }
                if (_popupVisible)
                {
                    _popupVisible = false;
                    // This runs only while the flag is true, and the tip is created only by a
                    // click. No tip may exist yet if none was opened before the double-click.
                    drawlineTipPopup?.CloseTip();
                    DrawlineConfigSetting.SaveInitProfile("PathLineDoubleClickTipVisible", "false");
                }
                
                // Saves the chart's drawings once the line is finished. True is returned only on
                // this path.
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this.CurChartFunction, true, true, true);
                return true;
            }
            return false;
        }
    }
}

/*
 * Implements a three-click tool that draws a GraphicsAndrewPichForkLine on a chart. The first
 * click creates the graphic, selects it, and adds it both to the chart's Layer2 visuals and to
 * GraphicsList. Every click advances chartFunction.CurrentState through MouseDownStateChanged.
 * After the third point, the tool either hands control back to the pointer tool or, in continuous
 * mode, returns to ButtonClickNotStart to start another graphic.
 */
using Weldalio.DataVisualization.Component;
using System;
using System.IO;
using System.Windows.Input;
using System.Windows;
using System.Windows.Ink;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 此Tool为平行光道线工具，拥有三个锚点，点击锚点，进行三个锚点绘制
    /// </summary>
    class ToolAndrewPichForkLine : Tool
    {
        /// <summary>
        ///构造函数
        /// </summary>
        public ToolAndrewPichForkLine()
        {
            // The cursor is built from the DrawLineResource.Line bytes; any failure is swallowed
            // and the tool keeps its existing ToolCursor.
            try
            {
                MemoryStream cursorStream = new MemoryStream(DrawLineResource.Line);
                this.ToolCursor = new Cursor(cursorStream);
            }
            catch (Exception)
            {

            }
            
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point point= this.StartMouseDown(e);
            // The state advances before the check below, so only the click that moves
            // ButtonClickNotStart to Drawing creates a graphic; later clicks only change state
            // here.
            this.MouseDownStateChanged();
            if (this.chartFunction.CurrentState == DrawLineState.Drawing)
            {
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                // The second anchor starts one unit right of the click, so the first two anchors
                // differ; the third is passed as (-1, -1).
                GraphicsAndrewPichForkLine graphicsAndrewPichForkLine = new GraphicsAndrewPichForkLine(point, new Point(point.X + 1, point.Y), new Point(-1, -1));
                
                //如果是跨周期线
                if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
                {
                    graphicsAndrewPichForkLine.IsCrossPeriodLine = true;
                }
                graphicsAndrewPichForkLine.chartFunction = this.chartFunction;
                graphicsAndrewPichForkLine.IsSelected = true;
                // Adding the graphic as a Layer2 visual and to GraphicsList lets the chart both
                // draw and track it.
                this.chartFunction.Containers.AdjustVisuals((IPaintDrawingVisual)graphicsAndrewPichForkLine, VisualType.Layer2, CurdType.Add);
                graphicsAndrewPichForkLine.isUpdateXmlPoint = true;
                this.chartFunction.GraphicsList.Add(graphicsAndrewPichForkLine);
            }
        }

        public override void MouseDownStateChanged()
        {
            // Single-shot mode goes Drawing, then DrawingThirdPoint, then OverAndSelected, where
            // the toolbar button is unchecked and the tool switches back to Pointer; one more
            // click goes to None.
            if (!DrawlineManager.GetInstance().IsContinueState)
            {
                if (this.chartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    this.chartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (this.chartFunction.CurrentState == DrawLineState.Drawing)
                {
                    this.chartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                }
                else if (this.chartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    this.chartFunction.CurrentState = DrawLineState.OverAndSelected;
                    DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                }
                else if (this.chartFunction.CurrentState == DrawLineState.OverAndSelected)
                {
                    this.chartFunction.CurrentState = DrawLineState.None;
                }
            }
            else
            {
                // Continuous mode deselects every existing graphic at the start, and finishing the
                // third point returns to ButtonClickNotStart, so the next click starts a new
                // graphic.
                if (this.chartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    this.chartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                    this.chartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (this.chartFunction.CurrentState == DrawLineState.Drawing)
                {
                    this.chartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                }
                else if (this.chartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    this.chartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                }

            }
        }

       
    }
}

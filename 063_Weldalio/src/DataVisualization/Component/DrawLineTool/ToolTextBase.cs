/*
 * Base tool for placing text-bearing drawings on a chart and editing their text in place.
 * OnMouseDown advances CurChartFunction.CurrentState through MouseDownStateChanged. It adds the
 * visual on the first click and, for two-handle tools, fixes the second key point on the next
 * click. OnMouseUp then opens a floating text box over the drawing. A double-click on an existing
 * drawing reopens the box when nothing is being drawn. While the box is shown, a window-level
 * PreviewMouseDown handler waits for a click outside it, then commits or discards the text and
 * restores the tool state.
 */
namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Weldalio.Bratenor;
    using Weldalio.Interface;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;

    public class ToolTextBase : Tool
    {
        /// <summary>
        /// A single input box is reused for every edit, so only one text can be edited at a time.
        /// </summary>
        private GraphicsTextInputTB _inpuTextBox = new GraphicsTextInputTB();
        /// <summary>
        /// The drawing whose text the box is editing; it is set when a visual is added and again in
        /// InitTextBox.
        /// </summary>
        protected GraphicsBase EditedGraphicsText;
        /// <summary>
        /// HandleCount is 1 or 2 in the checks below: 1 means placement ends on the first click, 2
        /// means a second click is needed. The cursor is built from an embedded resource, and the
        /// stream is closed once the Cursor has been created.
        /// </summary>
        public ToolTextBase(ToolType tool, int handleCount)
        {
            MemoryStream memStream = new MemoryStream(DrawLineResource.Text);
            this.ToolCursor = new Cursor(memStream);
            this.CurToolType = tool;
            HandleCount = handleCount;
            memStream.Close();
        }

        /// <summary>
        /// The state is advanced before it is tested. The first click therefore sees Drawing and
        /// adds the visual, and with two handles the second click sees DrawingThirdPoint.
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point mouseDownPoint = this.StartMouseDown(e);
            this.MouseDownStateChanged();
            if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                GraphicsBase graphicsText = this.AddNewVisual(mouseDownPoint);
                EditedGraphicsText = graphicsText;
            }
            else if (HandleCount == 2 && this.CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
            {
                // On the second click of a two-handle tool, the selected drawing's key point 1 is
                // stored. Cross-period lines use a separate conversion.
                GraphicsBase graphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (graphics != null)
                {
                    if (graphics.IsCrossPeriodLine)
                    {
                        graphics.KeyPointToXmlPointCrossPeriod(1);
                    }
                    else
                    {
                        graphics.KeyPointToXmlPoint(1);
                    }
                }
            }
        }


        /// <summary>
        /// Non-continuous mode: ButtonClickNotStart goes to Drawing, then to OverAndSelected (1
        /// handle) or DrawingThirdPoint (2 handles), then OverAndSelected, then None. The hover
        /// toolbar is hidden when placement finishes.
        /// </summary>
        public override void MouseDownStateChanged()
        {
            if (!(DrawlineManager.GetInstance().IsContinueState))
            {
                if (this.CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    this.CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    if (HandleCount == 1)
                    {
                        this.CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                        DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                    }
                    else if (HandleCount == 2)
                    {
                        this.CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;

                    }
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    this.CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                    DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
                {
                    this.CurChartFunction.CurrentState = DrawLineState.None;
                }
            }
            else //连续编辑状态
            {
                // Continuous mode clears every selection before a new placement starts. It never
                // moves to None, so the tool stays armed.
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    CurChartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                    this.CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    if (HandleCount == 1)
                    {
                        this.CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                    }
                    else if (HandleCount == 2)
                    {
                        this.CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    this.CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                }
            }
        }

        /// <summary>
        /// Opens the editor on the release of the click that completes placement. With one handle
        /// this is the first click, while the state is still Drawing. With two handles it is the
        /// second click, once the state is DrawingThirdPoint. On the first release of a two-handle
        /// tool the state is Drawing, so nothing opens.
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            // 如果是text类,则跳出文本编辑输入框
            if ((this.EditedGraphicsText != null) && (this.CurChartFunction.CurrentState == DrawLineState.Drawing
                && this.HandleCount == 1) || (this.CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint             
                && this.HandleCount == 2))
            {
                this.InitTextBox(this.EditedGraphicsText);                                             
            }
        }
        
        /// <summary>
        /// Drawings are tested from the end of the list backwards, and a MakeHitTest result of 0
        /// counts as a hit. The first hit stops the search and marks the event done. The text box
        /// opens and the edit is reported through BratenorControl only when the state is None.
        /// </summary>
        public override void OnMouseDoubleClick(ChartEventArgs e)
        {
            Point mousePoint = (e.RealEventArgs as MouseButtonEventArgs).GetPosition(this.CurChartFunction.CurrentCanvas);
            for (int index = this.CurChartFunction.GraphicsList.Count - 1; index >= 0; index--)
            {
                GraphicsBase graphics = this.CurChartFunction.GraphicsList[index];
                if (graphics.MakeHitTest(mousePoint) != 0)
                {
                    continue;
                }
                if ((this.CurChartFunction.CurrentState == DrawLineState.None))
                {
                    this.InitTextBox(graphics);
                    BratenorControl.SendActionInPage(0, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", graphics.Name, "文本修改");
                }
                e.IsDone = true;
                break;
            }
        }

        /// <summary>
        /// Attached to the owner window only while the box is on the mask canvas. Clicks inside the
        /// box are ignored; a click elsewhere ends the edit.
        /// </summary>
        void ToolTextBase_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._inpuTextBox.IsVisible)
            {
                if (!this._inpuTextBox.IsMouseOver)
                {
                    CurChartFunction.NotifyCrossLine();
                    //完成文本编辑

                    if ((!string.IsNullOrEmpty(_inpuTextBox.Text) || this.EditedGraphicsText is GraphicsArrowMarkUp
                        || this.EditedGraphicsText is GraphicsArrowMarkDown || this.EditedGraphicsText is GraphicsArrowMarker)
                        && _inpuTextBox.IsVisible)
                    {
                        this.EditedGraphicsText.TextContent = _inpuTextBox.Text;
                        //修改
                        if (EditedGraphicsText.CloudID!=-1)
                        {
                            this.EditedGraphicsText.Modified = true;
                        }
                        DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);                      
                        CurChartFunction.RefreshDrawing();
                    }
                    else
                    {
                        CurChartFunction.GraphicsList.Remove(this.EditedGraphicsText);
                        if (EditedGraphicsText.CloudID != -1)
                        {
                            List<GraphicsBase> listLineBase = new List<GraphicsBase> { EditedGraphicsText };
                            Dictionary<DrawLineChartFunction, List<GraphicsBase>> dicLineBase = new Dictionary<DrawLineChartFunction, List<GraphicsBase>> { { CurChartFunction, listLineBase } };
                            DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(dicLineBase, string.Empty, string.Empty, true, false, false);
                        
                        }
                    }
                    // Detaching the handler and removing the box undo what InitTextBox added, so
                    // the next InitTextBox attaches a fresh handler.
                    this.CurChartFunction.Containers.MasterChart.GetElementMask().AsCanvas().GetOwnerWindow().PreviewMouseDown -= new MouseButtonEventHandler(ToolTextBase_PreviewMouseDown);
                    this.CurChartFunction.Containers.MasterChart.GetElementMask().AsCanvas().Children.Remove(this._inpuTextBox);

                    // For text-placing tools, continuous mode rearms the tool for the next click.
                    // Otherwise the button is unchecked and the pointer tool restored. Marking the
                    // event handled keeps this click from being routed on to the chart.
                    if (DrawlineManager.GetInstance().ToolType == ToolType.Text || DrawlineManager.GetInstance().ToolType == ToolType.Callout
                        || DrawlineManager.GetInstance().ToolType == ToolType.ArrowMarkDown
                        || DrawlineManager.GetInstance().ToolType == ToolType.ArrowMarker
                        || DrawlineManager.GetInstance().ToolType == ToolType.ArrowMarkUp)
                    {
                        //连续编辑模式下
                        if (DrawlineManager.GetInstance().IsContinueState)
                        {
                            CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                        }
                        else//非连续编辑模式下
                        {
                            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                            CurChartFunction.CurrentState = DrawLineState.None;
                            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                        }
                        e.Handled = true;
                    }
                    EditedGraphicsText.IsEdittingText = false;
                }
            }
        }

        /// <summary>
        /// Returns early while the box is already shown. It copies the drawing's font settings into
        /// the box and clears the drawing's selection while its text is edited.
        /// </summary>
        private void InitTextBox(GraphicsBase graphicsText)
        {
            if (this._inpuTextBox.IsVisible)
            {
                return;
            }
            EditedGraphicsText = graphicsText;
            EditedGraphicsText.IsEdittingText = true;
            //画框编辑时文本编辑区域
            graphicsText.IsSelected = false;
            this._inpuTextBox.FontSize = graphicsText.TextFontSize;
            this._inpuTextBox.FontFamily = new FontFamily(graphicsText.TextFontFamilyName);
            this._inpuTextBox.FontStretch = FontStretches.Normal;
            this._inpuTextBox.FontStyle = FontStyles.Normal;
            this._inpuTextBox.FontWeight = graphicsText.TextBold ? FontWeights.Bold : FontWeights.Normal;
            this._inpuTextBox.Text = graphicsText.TextContent;
            this._inpuTextBox.TextSize = graphicsText.TextFontSize;

            // Height example: text rectangle height 30, top 100, plot bottom 400. That gives
            // maxHeight 42, maxHeightValue 295, MaxHeight 307 and MinHeight 42. MinHeight never
            // drops below 20.
            double maxHeight = graphicsText.TextTargetRectangle.Height + 12;
            //从文本框起始点到满屏底部PlotArea区域可以容纳的文本文字高度
            double maxHeightValue = this.CurChartFunction.PlotAreaData().GetPlotArea().Bottom - graphicsText.TextTargetRectangle.Top - 5;
            this._inpuTextBox.MaxHeight = maxHeightValue + 12;
            if (maxHeight > maxHeightValue)
            {
                maxHeight = maxHeightValue;
            }
            if (maxHeight < 20)
            {
                maxHeight = 20;
            }
            this._inpuTextBox.MinHeight = maxHeight;

            // Width example: left 100, width 80, plot right 500, so maxWidthValue is 395. For a
            // Text or Callout with a positive TextMaxLength whose rectangle ends inside the plot,
            // the value shrinks to 80, giving MinWidth and MaxWidth 86. For other drawings,
            // MinWidth is 86 and MaxWidth is 401, so the box can grow to near the plot edge.
            double maxWidthValue = this.CurChartFunction.PlotAreaData().GetPlotArea().Right - graphicsText.TextTargetRectangle.Left - 5;
            //text callout
            if (graphicsText.TextMaxLength > 0 && graphicsText.TextMaxLength > 0)
            {
                if (graphicsText is GraphicsText || graphicsText is GraphicsCallout)
                {
                    //还有空间
                    if (graphicsText.TextTargetRectangle.Right < this.CurChartFunction.PlotAreaData().GetPlotArea().Right)
                    {
                        maxWidthValue = graphicsText.TextTargetRectangle.Width;
                    }
                    else
                    {
                        this._inpuTextBox.MinWidth = maxWidthValue + 6;
                    }
                }
            }
  
            //太宽了,设置一个最小宽度
            if (maxWidthValue > graphicsText.TextTargetRectangle.Width + 6)
            {
                this._inpuTextBox.MinWidth = graphicsText.TextTargetRectangle.Width + 6;
            }
            else
            {
                this._inpuTextBox.MinWidth = maxWidthValue + 6;
            }
            this._inpuTextBox.MaxWidth = maxWidthValue + 6;
            // The box is added to the mask canvas, and the PreviewMouseDown handler is attached
            // only when the box is not already there.
            if (!(this.CurChartFunction.Containers.MasterChart.GetElementMask().AsCanvas().Children.Contains(this._inpuTextBox)))
            {
                //放于MaskCanvas上,避免像上次一样放到chart0Scope层上层级关系会受affiliate影响的
                this.CurChartFunction.Containers.MasterChart.GetElementMask().AsCanvas().Children.Add(this._inpuTextBox);
                this.CurChartFunction.Containers.MasterChart.GetElementMask().AsCanvas().GetOwnerWindow().PreviewMouseDown += new MouseButtonEventHandler(ToolTextBase_PreviewMouseDown);
            }
            // The 3-pixel offset here and the 6-pixel width padding above make the box surround
            // the text rectangle.
            Canvas.SetLeft(this._inpuTextBox, graphicsText.TextTargetRectangle.Left - 3);
            Canvas.SetTop(this._inpuTextBox, graphicsText.TextTargetRectangle.Top - 3);
            // Focus is given so typing goes straight into the box.
            this._inpuTextBox.Focus();
        }
    }
}

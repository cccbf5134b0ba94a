/*
 * Drives the drawing and in-place editing of chart graphics that carry text. Each mouse-down
 * advances the chart's DrawLineState: the first click creates the graphic, and for two-handle
 * tools the next click records a second key point. The matching mouse-up then opens a shared text
 * box over the graphic's text rectangle. While the box is open, a window-level PreviewMouseDown
 * handler waits for a click outside it; that click either commits and saves the text or discards
 * an empty graphic, and then resets the tool state. Double-clicking an existing graphic while no
 * drawing is in progress reopens the same box.
 */
using Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class ToolTextBase : Tool
    {
        /// <summary>
        /// One text box instance is reused for every edit by this tool. It sits on the canvas only
        /// while an edit is open, and its IsVisible flag is what both InitTextBox and the
        /// outside-click handler test to tell whether an edit is in progress.
        /// </summary>
        private GraphicsTextInputTB _inpuTextBox = new GraphicsTextInputTB();
        /// <summary>
        /// The graphic whose text is being drawn or edited. It is set when mouse-down creates a new
        /// graphic and again when the text box opens, and it is read when the edit is committed or
        /// discarded.
        /// </summary>
        protected GraphicsBase EditedGraphicsText;

        /// <summary>
        /// handleCount selects the click sequence: with 1 the graphic is finished after one click,
        /// and with 2 a second click moves the state to DrawingThirdPoint before the text box
        /// opens.
        /// </summary>
        public ToolTextBase(ToolType tool, int handleCount)
        {
            ToolCursor = Sdk.CommonHelpers.GetCursorByResource(DrawLineResource.Text);
            CurToolType = tool;
            HandleCount = handleCount;
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            var p = StartMouseDown(e);

            // The state is advanced before it is tested. So Drawing here means this click has just
            // started the drawing from ButtonClickNotStart, and DrawingThirdPoint means a
            // two-handle tool has just taken its second click.
            MouseDownStateChanged();

            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                var textGraphics = AddNewVisual(p);
                EditedGraphicsText = textGraphics;
            }
            else if (HandleCount == 2 && CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
            {
                // The graphic being drawn is found as the selected entry in GraphicsList. Its key
                // point 1 is then converted, using the cross-period variant when the graphic is a
                // cross-period line.
                var textGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (textGraphics != null)
                {
                    if (textGraphics.IsCrossPeriodLine)
                    {
                        textGraphics.KeyPointToXmlPointCrossPeriod(1);
                    }
                    else
                    {
                        textGraphics.KeyPointToXmlPoint(1);
                    }
                }
            }
        }

        /// <summary>
        /// Without continuous mode, each click makes one transition: ButtonClickNotStart goes to
        /// Drawing; Drawing goes to OverAndSelected for one handle or to DrawingThirdPoint for two;
        /// DrawingThirdPoint goes to OverAndSelected; OverAndSelected goes to None. Each transition
        /// into OverAndSelected also hides the hover toolbar.
        /// </summary>
        public override void MouseDownStateChanged()
        {
            if (DrawlineManager.GetInstance().IsContinueState == false)
            {
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    if (HandleCount == 1)
                    {
                        CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                        DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                    }
                    else if (HandleCount == 2)
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                    DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                }
                else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
                {
                    CurChartFunction.CurrentState = DrawLineState.None;
                }
            }
            else
            {
                // Continuous mode runs the same sequence, with three differences. Starting a
                // drawing first clears the selection on every existing graphic, the toolbar is
                // left alone, and OverAndSelected has no transition here.
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    CurChartFunction.GraphicsList.ForEach(item =>
                    {
                        item.IsSelected = false;
                    });
                    CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    if (HandleCount == 1)
                    {
                        CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                    }
                    else if (HandleCount == 2)
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                }
            }
        }

        /// <summary>
        /// The condition groups as (EditedGraphicsText set, Drawing, one handle) or
        /// (DrawingThirdPoint, two handles). So the box opens on the mouse-up of the first click
        /// for one-handle tools and of the second click for two-handle tools.
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            //查看语法树可知 && 优先级较高
            //if we finish drawing, then we will show the input text box
            if (EditedGraphicsText != null && CurChartFunction.CurrentState == DrawLineState.Drawing && HandleCount == 1
                || CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint && HandleCount == 2
            )
            {
                InitTextBox(EditedGraphicsText);
            }
        }

        /// <summary>
        /// when we finish drawing and double click on the tool, we will edit it
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseDoubleClick(ChartEventArgs e)
        {
            // Hit testing runs from the end of GraphicsList, so where entries overlap, the later
            // one is edited. The first hit stops the scan and marks the event done, even when the
            // state is not None and no box is opened.
            var mouseArgs = (e.RealEventArgs as MouseButtonEventArgs);
            var point = mouseArgs.GetPosition(CurChartFunction.CurrentCanvas);
            for (var i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--) //4.2 调整编辑双击的水平箭头选择为最上层
            {
                var item = CurChartFunction.GraphicsList[i];
                var result = item.MakeHitTest(point);

                if (result == HitTestType.HitOnItem)
                {
                    if (CurChartFunction.CurrentState == DrawLineState.None)
                    {
                        InitTextBox(item);
                    }
                    e.IsDone = true;

                    return;
                }
            }
        }

        /// <summary>
        /// Subscribed on the main window only while the box is open, so it sees every click in the
        /// window. Clicks inside the box are ignored.
        /// </summary>
        private void ToolTextBase_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //if the mouse click on the others place, then hide the input box
            if (_inpuTextBox.IsVisible && !_inpuTextBox.IsMouseOver)
            {
                CurChartFunction.NotifyCrossLine();
                // The text is kept when the box is non-empty, and the three arrow mark graphics
                // keep theirs even when the box is empty. Otherwise the graphic is removed.
                if ((!string.IsNullOrEmpty(_inpuTextBox.Text) || 
                    // 在水平箭头标注里，没有内容时，也不删除隐藏的_inpuTextBox
                    EditedGraphicsText is GraphicsArrowMarkUp || 
                    EditedGraphicsText is GraphicsArrowMarkDown || 
                    EditedGraphicsText is GraphicsArrowMarker) &&
                    _inpuTextBox.IsVisible)
                {
                    EditedGraphicsText.TextContent = _inpuTextBox.Text;
                    // A CloudID of -1 leaves Modified untouched; any other id is flagged before
                    // SaveDataToXml writes the chart out.
                    if (EditedGraphicsText.CloudID != -1)
                    {
                        EditedGraphicsText.Modified = true;
                    }
                    var drawlineCloudManager = DrawlineCloudStorageManager.GetInstance();
                    drawlineCloudManager.SaveDataToXml(CurChartFunction, true, true, true);
                }
                else
                {
                    // An empty graphic is dropped from the local list. If its CloudID is not -1,
                    // it is also passed to DeleteChartDrawlines inside a one-entry map from this
                    // chart to a one-item list.
                    CurChartFunction.GraphicsList.Remove(EditedGraphicsText);
                    if (EditedGraphicsText.CloudID != -1)
                    {
                        var list = new System.Collections.Generic.List<GraphicsBase>(){EditedGraphicsText};
                        var dic = new System.Collections.Generic.Dictionary<DrawLineChartFunction, System.Collections.Generic.List<GraphicsBase>>(){
                            { CurChartFunction, list }
                        };

                        var drawLineCloudStorageManager = DrawlineCloudStorageManager.GetInstance();
                        drawLineCloudStorageManager.DeleteChartDrawlines(dic,string.Empty, string.Empty, true, false, false);
                    }
                }
                // Taking the box off the canvas and unsubscribing ends the edit, so later clicks
                // no longer reach this handler.
                CurChartFunction.CurrentCanvas.Children.Remove(_inpuTextBox);
                Application.Current.MainWindow.PreviewMouseDown -= ToolTextBase_PreviewMouseDown;
                CurChartFunction.RefreshDrawing();

                // For the text, callout and arrow mark tools, continuous mode rearms the tool at
                // ButtonClickNotStart for another graphic. Otherwise the tool button is unchecked
                // and the manager returns to the Pointer tool with the state at None.
                if (DrawlineManager.GetInstance().ToolType == ToolType.Text
                    || DrawlineManager.GetInstance().ToolType == ToolType.Callout
                    || DrawlineManager.GetInstance().ToolType == ToolType.ArrowMarkDown
                    || DrawlineManager.GetInstance().ToolType == ToolType.ArrowMarker
                    || DrawlineManager.GetInstance().ToolType == ToolType.ArrowMarkUp)
                {
                    if (DrawlineManager.GetInstance().IsContinueState)
                    {
                        CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    }
                    else
                    {
                        DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                        CurChartFunction.CurrentState = DrawLineState.None;
                        DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                    }
                }

                EditedGraphicsText.IsEdittingText = false;

            }
        }

        /// <summary>
        /// init the input text box
        /// </summary>
        /// <param name="graphicsText"></param>
        private void InitTextBox(GraphicsBase graphicsText)
        {
            // An open edit is never interrupted: a call while the box is visible leaves the
            // current graphic and the box text untouched.
            if (_inpuTextBox.IsVisible)
            {
                return;
            }
            EditedGraphicsText = graphicsText;
            EditedGraphicsText.IsEdittingText = true;
            graphicsText.IsSelected = false; // whatif we last tool selected but double click on previous
            _inpuTextBox.FontSize = graphicsText.TextFontSize;
            _inpuTextBox.FontFamily = new FontFamily(graphicsText.TextFontFamilyName);
            _inpuTextBox.FontStretch = FontStretches.Normal;
            _inpuTextBox.FontStyle = FontStyles.Normal;
            _inpuTextBox.FontWeight = graphicsText.TextBold ? FontWeights.Bold : FontWeights.Normal;
            // The box takes the graphic's current text before TextContent is overwritten with a
            // fixed prompt string below. The commit handler later writes the box's text back into
            // TextContent.
            _inpuTextBox.Text = graphicsText.TextContent;
            _inpuTextBox.TextSize = graphicsText.TextFontSize;
            EditedGraphicsText.TextContent = "请输入文字";
            CurChartFunction.RefreshDrawing();

            // The box is at least 80 wide and 20 high even over a tiny text rectangle. For
            // example, a 50 by 12 rectangle gives minimums of 80 and 20, while a 120 by 30
            // rectangle keeps 120 and 30.
            var width = graphicsText.TextTargetRectangle.Width;
            if (width < 80)
            {
                width = 80;
            }
            var height = graphicsText.TextTargetRectangle.Height;
            if (height < 20)
            {
                height = 20;
            }
            _inpuTextBox.MinWidth = width;
            _inpuTextBox.MinHeight = height;

            // The box may widen only to 5 units short of the plot area's right edge, with a floor
            // of 0. With plot right 600 and text left 450 the maximum is 145; with text left 598
            // it would be -3, so it is clamped to 0.
            double maxWidth = CurChartFunction.PlotAreaData().GetPlotArea().Right - graphicsText.TextTargetRectangle.Left - 5d;
            _inpuTextBox.MaxWidth = System.Math.Max(0.0, maxWidth);

            // The handler is attached only when the box is newly added to the canvas.
            if (!CurChartFunction.CurrentCanvas.Children.Contains(_inpuTextBox))
            {
                CurChartFunction.CurrentCanvas.Children.Add(_inpuTextBox);

                //不加这句的话 PreviewMouseDown 会重复订阅 导致重复执行逻辑
                Application.Current.MainWindow.PreviewMouseDown -= ToolTextBase_PreviewMouseDown;
                Application.Current.MainWindow.PreviewMouseDown += ToolTextBase_PreviewMouseDown;
            }
            // The box is placed at the top-left corner of the graphic's text rectangle and
            // focused, so typing goes straight into it.
            Canvas.SetLeft(_inpuTextBox, graphicsText.TextTargetRectangle.Left);
            Canvas.SetTop(_inpuTextBox, graphicsText.TextTargetRectangle.Top);
            _inpuTextBox.Focus();

        }
    }
}

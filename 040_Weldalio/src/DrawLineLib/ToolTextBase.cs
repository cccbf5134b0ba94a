/*
 * Runs the text-style drawing tools on a chart. A mouse-down moves the shared
 * CurChartFunction.CurrentState machine forward, and when it enters Drawing it adds a new graphic;
 * the matching mouse-up then opens an inline text box over that graphic's text rectangle. In the
 * None state, a double-click on a graphic whose hit test returns 0 reopens the box for that
 * graphic. While the box is shown, a PreviewMouseDown handler on the main window waits for a click
 * outside it. That click either commits the text after a content check or removes the graphic,
 * then takes the box and handler away and either rearms the tool or returns to the pointer tool.
 * EditedGraphicsText carries the graphic through all of these steps.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Resource.Cursors;
using Weldalio.UI.Controls;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace Weldalio.DrawLineLib;

public class ToolTextBase : Tool
{
    /// <summary>
    /// One text box is reused for every edit; whether it is visible and on the canvas shows whether
    /// an edit is open.
    /// </summary>
    private WeldalioFuncButtonTextBox _inpuTextBox;
    /// <summary>
    /// The graphic being created or edited; set by OnMouseDown and InitTextBox and read by the
    /// outside-click handler.
    /// </summary>
    protected GraphicsBase EditedGraphicsText;

    /// <summary>
    /// handleCount selects the flow: 1 opens text input after the first click, 2 needs a second
    /// click (via DrawingThirdPoint) first.
    /// </summary>
    public ToolTextBase(ToolType tool, int handleCount)
    {
        // AcceptsReturn makes Enter insert a line break instead of ending input.
        _inpuTextBox = new WeldalioFuncButtonTextBox { PreviewText = "请输入文字", AcceptsReturn = true };
        ToolCursor = CursorManager.Cursors.Text;
        CurToolType = tool;
        HandleCount = handleCount;
    }

    public override void OnMouseDown(MouseButtonEventArgs e)
    {
        // The state moves before the branch below, so Drawing here can only mean this click just
        // left ButtonClickNotStart and started a new graphic.
        var p0 = StartMouseDown(e);
        MouseDownStateChanged();
        if (CurChartFunction.CurrentState == DrawLineState.Drawing)
        {
            var textGraphics = AddNewVisual(p0);
            EditedGraphicsText = textGraphics;
        }
        else
        {
            // A two-handle tool's second click lands here after Drawing became DrawingThirdPoint;
            // the selected graphic stores key point 1, using the cross-period conversion when
            // IsCrossPeriodLine is set.
            if (HandleCount == 2 && CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
            {
                var graphic = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (graphic is not null)
                {
                    if (graphic.IsCrossPeriodLine)
                    {
                        graphic.KeyPointToXmlPointCrossPeriod(1);
                    }
                    else
                    {
                        graphic.KeyPointToXmlPoint(1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Without continue mode the cycle is ButtonClickNotStart, Drawing, DrawingThirdPoint (two
    /// handles only), OverAndSelected, None, and the hover toolbar is hidden when drawing finishes.
    /// In continue mode, starting clears every graphic's selection, the toolbar is not hidden, and
    /// OverAndSelected is left unchanged.
    /// </summary>
    public override void MouseDownStateChanged()
    {
        if (!DrawlineManager.GetInstance().IsContinueState)
        {
            if (CurChartFunction.CurrentState is DrawLineState.ButtonClickNotStart)
            {
                CurChartFunction.CurrentState = DrawLineState.Drawing;
            }
            else if (CurChartFunction.CurrentState is DrawLineState.Drawing)
            {
                if (HandleCount is 1)
                {
                    CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                    DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                }
                else if (HandleCount is 2)
                {
                    CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                }
            }
            else if (CurChartFunction.CurrentState is DrawLineState.DrawingThirdPoint)
            {
                CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            }
            else if (CurChartFunction.CurrentState is DrawLineState.OverAndSelected)
            {
                CurChartFunction.CurrentState = DrawLineState.None;
            }
        }
        else if (CurChartFunction.CurrentState is DrawLineState.ButtonClickNotStart)
        {
            CurChartFunction.GraphicsList.ForEach(item => { item.IsSelected = false; });
            CurChartFunction.CurrentState = DrawLineState.Drawing;
        }
        else if (CurChartFunction.CurrentState is DrawLineState.Drawing)
        {
            if (HandleCount is 1)
            {
                CurChartFunction.CurrentState = DrawLineState.OverAndSelected;

            }
            else if (HandleCount is 2)
            {
                CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
            }
        }
        else if (CurChartFunction.CurrentState is DrawLineState.DrawingThirdPoint)
        {
            CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
        }
    }

    public override void OnMouseUp(MouseButtonEventArgs e)
    {
        // Opens the box once creation is complete: on the first release for one-handle tools, or
        // on the release after the second click for two-handle tools.
        if ((EditedGraphicsText is not null && CurChartFunction.CurrentState is DrawLineState.Drawing && HandleCount is 1) ||
            (CurChartFunction.CurrentState is DrawLineState.DrawingThirdPoint && HandleCount is 2))
        {
            InitTextBox(EditedGraphicsText);
        }
    }

    /// <summary>
    /// The scan runs from the end of GraphicsList, so the last-added graphic is tested first. Any
    /// hit at index 0 returns true, even outside the None state when no box opens.
    /// </summary>
    public override bool OnMouseDoubleClick(MouseEventArgs e)
    {
        var p0 = (e as MouseButtonEventArgs).GetPosition(CurChartFunction.CurrentCanvas);
        for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
        {
            var item = CurChartFunction.GraphicsList[i];
            var index = item.MakeHitTest(p0);
            if (index == 0)
            {
                if (CurChartFunction.CurrentState is DrawLineState.None)
                {
                    InitTextBox(item);
                }
                return true;
            }
        }
        return false;
    }

    private async void ToolTextBase_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // 点击输入框外部进行文本生成
        if (_inpuTextBox.IsVisible && !_inpuTextBox.IsMouseOver)
        {
            CurChartFunction.NotifyCrossLine();
            var result = false;
            // Non-empty text, or any arrow-marker graphic even with empty text, goes through
            // ContentSecurityTipAsync; empty text on other graphics leaves result false, so that
            // graphic is discarded below.
            if (string.IsNullOrEmpty(_inpuTextBox.Text) is false || EditedGraphicsText is GraphicsArrowMarkUp || EditedGraphicsText is GraphicsArrowMarkDown || EditedGraphicsText is GraphicsArrowMarker)
            {
                // 如果箭头标记文字内容为空, 则仍然显示箭头标记, 不显示敏感信息提示
                if (_inpuTextBox.IsVisible)
                {
                    result = await CurChartFunction.ContentSecurityTipAsync(_inpuTextBox.Text, _inpuTextBox, (0, 4));
                }
            }

            if (result)
            {
                // Only on success does the typed text replace the placeholder that InitTextBox
                // wrote into the graphic.
                EditedGraphicsText.TextContent = _inpuTextBox.Text;

                // Modified is set only for graphics whose CloudID is not -1; the XML save runs in
                // both cases.
                if (EditedGraphicsText.CloudID != -1)
                    EditedGraphicsText.Modified = true;
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction);
            }
            else
            {
                // A rejected or empty entry removes the graphic from the list, and when its
                // CloudID is not -1 it is also deleted through cloud storage, wrapped in the
                // per-chart dictionary that DeleteChartDrawlines takes.
                CurChartFunction.GraphicsList.Remove(EditedGraphicsText);
                if (EditedGraphicsText.CloudID != -1)
                {
                    var graphicsList1 = new List<GraphicsBase>() { EditedGraphicsText };
                    var graphicsDic = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>() { { CurChartFunction, graphicsList1 } };
                    DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(graphicsDic);
                }
            }

            // Pairs with InitTextBox, which adds both the box and the handler; if the handler
            // stayed attached it would keep responding to every main-window click.
            CurChartFunction.CurrentCanvas.Children.Remove(_inpuTextBox);
            Application.Current.MainWindow.PreviewMouseDown -= ToolTextBase_PreviewMouseDown;
            CurChartFunction.RefreshDrawing();

            // Only the five text-type tools reset here: continue mode rearms for another
            // placement, otherwise the tool button is unchecked and the pointer tool is restored.
            if (DrawlineManager.GetInstance().ToolType is ToolType.Text || DrawlineManager.GetInstance().ToolType is ToolType.Callout || 
                DrawlineManager.GetInstance().ToolType is ToolType.ArrowMarkDown || DrawlineManager.GetInstance().ToolType is ToolType.ArrowMarker || 
                DrawlineManager.GetInstance().ToolType is ToolType.ArrowMarkUp)
            {
                if (DrawlineManager.GetInstance().IsContinueState)
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                else
                {
                    DrawlineManager.GetInstance().UnCheckZiZhuButton();
                    CurChartFunction.CurrentState = DrawLineState.None;
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                }
            }
            EditedGraphicsText.IsEdittingText = false;
        }
    }

    /// <summary>
    /// A visible box means an edit is already open, so repeat calls do nothing. The real text moves
    /// into the box while the graphic shows the placeholder, and the drawing is refreshed before
    /// the text rectangle is read.
    /// </summary>
    private void InitTextBox(GraphicsBase graphicsText)
    {
        if (_inpuTextBox.IsVisible)
        {
            return;
        }

        EditedGraphicsText = graphicsText;
        EditedGraphicsText.IsEdittingText = true;
        graphicsText.IsSelected = false;
        _inpuTextBox.FontSize = graphicsText.TextFontSize;
        _inpuTextBox.FontFamily = new FontFamily(graphicsText.TextFontFamilyName);
        _inpuTextBox.FontStretch = FontStretches.Normal;
        _inpuTextBox.FontStyle = FontStyles.Normal;
        _inpuTextBox.FontWeight = graphicsText.TextBold ? FontWeights.Bold : FontWeights.Normal;
        _inpuTextBox.Text = graphicsText.TextContent;
        EditedGraphicsText.TextContent = "请输入文字";
        CurChartFunction.RefreshDrawing();
        // The minimum size is the text rectangle, but never less than 80 by 20; e.g. a 50 by 30
        // rectangle gives MinWidth 80 and MinHeight 30.
        var width = graphicsText.TextTargetRectangle.Width;
        if (width < 80) width = 80;
        var height = graphicsText.TextTargetRectangle.Height;
        if (height < 20) height = 20;
        _inpuTextBox.MinWidth = width;
        _inpuTextBox.MinHeight = height;

        // MaxWidth keeps the box inside the plot area with a 5-pixel margin: plot right 600 and
        // text left 400 give 195, and text left 598 gives -3, clamped to 0.
        var maxWidth = CurChartFunction.GetPlotArea().Right - graphicsText.TextTargetRectangle.Left - 5;
        _inpuTextBox.MaxWidth = Math.Max(0, maxWidth);

        if (!CurChartFunction.CurrentCanvas.Children.Contains(_inpuTextBox))
        {
            CurChartFunction.CurrentCanvas.Children.Add(_inpuTextBox);
            // Removing before adding ensures exactly one subscription, even if one was already
            // attached.
            Application.Current.MainWindow.PreviewMouseDown -= ToolTextBase_PreviewMouseDown;
            Application.Current.MainWindow.PreviewMouseDown += ToolTextBase_PreviewMouseDown;
        }
        // The box sits at the text rectangle's top-left in canvas coordinates.
        Canvas.SetLeft(_inpuTextBox, graphicsText.TextTargetRectangle.Left);
        Canvas.SetTop(_inpuTextBox, graphicsText.TextTargetRectangle.Top);
        _inpuTextBox.Focus();
    }
}

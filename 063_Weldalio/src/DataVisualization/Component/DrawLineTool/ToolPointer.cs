/*
 * Selects and edits the drawn lines on a chart canvas with the mouse. A left press hit-tests the
 * graphics, first for a resize handle on a selected unlocked graphic and then for a graphic body,
 * and records the outcome in _selectMode, _resizedObject, _resizedObjectHandle and _movedObjects.
 * Later moves either resize or drag by the offset from LastPoint while keeping the pointer inside
 * the plot area, or, with no button held, only update the cursor and the anchor value window. The
 * release writes changed key points back, shows the hover toolbar and resets the mode, and a right
 * release over a selected graphic opens a context menu whose items are reused between menus.
 */
namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    using global::Weldalio.Bratenor;
    using global::Weldalio.Common;
    using global::Weldalio.Interface;
    using global::Weldalio.Sdk;
    using global::Weldalio.UI.Theming;
    using global::Weldalio.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class ToolPointer : Tool
    {
        public ToolPointer()
        {
        }

        /// <summary>
        /// The per-gesture flags and state are reset before the plot-area check, so even a press
        /// outside the plot clears the previous gesture. Only the vertical plot bounds are tested,
        /// so a press beside the plot area still goes on.
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (!CurChartFunction.CurrentCanvas.IsVisible)
            {
                return;
            }

            _graphicResized = false;
            _graphicMoved = false;

            _selectMode = ActionMode.None;
            // OnMouseUp moves the chart to OverAndSelected only when the state is still None, and
            // this line sets None for every press on a visible canvas.
            CurChartFunction.CurrentState = DrawLineState.None;

            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);

            double plotBottom = CurChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Bottom;
            double plotTop = CurChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Top;

            if (point.Y < plotTop || point.Y > plotBottom)
            {
                return;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                // If some graphic is already selected, the cross line is notified before the hit
                // tests change the selection.
                GraphicsBase graphicsBase = CurChartFunction.GraphicsList.Find(item => item.IsSelected);

                if (graphicsBase != null)
                {
                    CurChartFunction.NotifyCrossLine();
                }

                // Resize is tested first. OnMouseDownHandleMove acts only while _selectMode is
                // still None, so a hit on a handle takes priority over a hit on a graphic body.
                OnMouseDownHandleResize(point);
                OnMouseDownHandleMove(point);
                HideHoverWindows();

                DrawlineManager.GetInstance().UnselectedOtherGraphics(CurChartFunction);

                // LastPoint is the base for the drag offsets computed in OnMouseMove.
                LastPoint = point;

                // The helpers set _needRedraw only when the selection or a selected handle
                // changes, so one refresh covers every change made by this press.
                if (_needRedraw)
                {
                    _needRedraw = false;
                    CurChartFunction.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// The drag code after MoveSetCursor runs only while the left button is held. Unchanged
        /// positions are dropped, a held middle or right button only resets the cursor, and with
        /// both left and right released MoveSetCursor does the hover work and returns true.
        /// </summary>
        public override void OnMouseMove(ChartEventArgs e)
        {
            MouseEventArgs mouseEventArgs = e.RealEventArgs as MouseEventArgs;

            if (CurChartFunction.GraphicsList.Count == 0)
            {
                return;
            }

            Point point = mouseEventArgs.GetPosition(CurChartFunction.CurrentCanvas);

            if (point.Equals(LastPoint))
            {
                return;
            }

            if (mouseEventArgs.MiddleButton == MouseButtonState.Pressed
                || mouseEventArgs.RightButton == MouseButtonState.Pressed)
            {
                CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                return;
            }

            if (MoveSetCursor(mouseEventArgs, point))
            {
                return;
            }

            // Clamping happens before the offsets are taken, so a drag cannot carry graphics past
            // the plot edges. With a plot left edge of 50 and the pointer at X 30, the point
            // becomes X 51.
            FixOutofPlotArea(ref point);

            // Offsets are measured from the previous event, not from the press point. LastPoint
            // (100, 200) and point (110, 195) give deltaX 10 and deltaY -5.
            double deltaX = point.X - LastPoint.X;
            double deltaY = point.Y - LastPoint.Y;
            LastPoint = point;

            if (_selectMode == ActionMode.ReSize && _resizedObject != null)
            {
                if (!_resizedObject.Locked)
                {
                    // The handle shown as selected is cleared during the drag, while
                    // _resizedObjectHandle keeps the grabbed handle for MoveHandleTo and for
                    // OnMouseUp.
                    _resizedObject.SelectedHandleNumber = -1;
                    DrawlineManager.GetInstance().IsSelectedMoving = true;
                    // A graffiti line is dragged as a whole even when a handle was grabbed. It
                    // counts as moved rather than resized, so OnMouseUp takes its moved branch.
                    if (_resizedObject is GraphicsGraffitiLine)
                    {
                        _graphicMoved = true;
                        _graphicResized = false;
                        _resizedObject.DragWholeDrawline(deltaX, deltaY);
                    }
                    else
                    {
                        _graphicResized = true;
                        _resizedObject.MoveHandleTo(point, _resizedObjectHandle);
                    }
                    AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                }
                else
                {
                    // A locked target is left unchanged; the unlock tip box and the default cursor
                    // are shown instead.
                    DrawlineManager.GetInstance().IsSelectedMoving = false;
                    DrawlineManager.GetInstance().ShowUnlockTipBox("Common.TipBox.UnLockDrawline", "");
                    CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                }
            }

            // Every object captured at press time is dragged by the same offset. Locked ones are
            // skipped one by one while the others still move, and IsSelectedMoving ends up
            // reflecting the last object in the list.
            if (_selectMode == ActionMode.Move)
            {
                // Move Objects
                foreach (GraphicsBase graphics in _movedObjects)
                {
                    if (!graphics.Locked)
                    {
                        DrawlineManager.GetInstance().IsSelectedMoving = true;
                        _graphicMoved = true;
                        graphics.DragWholeDrawline(deltaX, deltaY);
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    }
                    else
                    {
                        DrawlineManager.GetInstance().IsSelectedMoving = false;
                        DrawlineManager.GetInstance().ShowUnlockTipBox("Common.TipBox.UnLockDrawline", "");
                        CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                    }
                }
            }
            // Both flags stay set until OnMouseUp, so once anything has changed, every later move
            // in the gesture refreshes the drawing.
            if (_graphicResized || _graphicMoved)
            {
                CurChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// A right release that opens the context menu is consumed here and commits nothing.
        /// Otherwise every selected graphic that the gesture moved or resized is marked modified
        /// and has its key points written back. Moved graphics pass -1 to write all points, while
        /// resized ones pick the index by type.
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);
            if (OnMouseDownShowContextMenu(e, point))
            {
                e.Handled = true;
                return;
            }

            // get which graphics moved or resized
            List<GraphicsBase> graphicsList = new List<GraphicsBase>();
            for (int n = 0; n < CurChartFunction.GraphicsList.Count; n++)
            {
                GraphicsBase graphicsBase = CurChartFunction.GraphicsList[n];

                if (graphicsBase.IsSelected)
                {
                    if (_graphicMoved)
                    {
                        // set data to graphics modified
                        graphicsBase.Modified = true;

                        // set active graphics transfer data
                        if (graphicsBase.IsCrossPeriodLine)
                        {
                            graphicsBase.KeyPointToXmlPointCrossPeriod(-1);
                        }
                        else
                        {
                            graphicsBase.KeyPointToXmlPoint(-1);
                        }
                    }
                    else if (_graphicResized)
                    {
                        // set data to graphics modified
                        graphicsBase.Modified = true;

                        // Rectangle bases write all points with -1. The 3, 5 and 8 lang lines
                        // write all points for handle 2 and point handle minus one for other
                        // handles. The remaining types always write point handle minus one, so
                        // handle 3 gives index 2.
                        if (graphicsBase.IsCrossPeriodLine)
                        {
                            if (graphicsBase is GraphicsRectangleBase)
                            {
                                graphicsBase.KeyPointToXmlPointCrossPeriod(-1);
                            }
                            else if (graphicsBase is Graphics3LangLine || graphicsBase is Graphics5LangLine || graphicsBase is Graphics8LangLine)
                            {
                                if (_resizedObjectHandle == 2)
                                {
                                    graphicsBase.KeyPointToXmlPointCrossPeriod(-1);
                                }
                                else
                                {
                                    graphicsBase.KeyPointToXmlPointCrossPeriod(_resizedObjectHandle - 1);
                                }
                            }
                            // 指定周期线等，圆圈是由鼠标控制，添加monthline elline等无resize的指定周期线
                            else
                            {
                                graphicsBase.KeyPointToXmlPointCrossPeriod(_resizedObjectHandle - 1);
                            }
                        }
                        else
                        {
                            // For lines that are not cross-period, any resize writes all points.
                            graphicsBase.KeyPointToXmlPoint(-1);
                        }
                    }

                    // 不添加正在绘制中的线，因为这样会导致正在绘制的画线工具显示在画线工作栏
                    if (CurChartFunction.CurrentState != DrawLineState.Drawing && CurChartFunction.CurrentState != DrawLineState.DrawingThirdPoint)
                    {
                        graphicsList.Add(graphicsBase);
                    }
                }
            }

            // The chart switches to OverAndSelected only when the state is still the None set by
            // the press. The edit is then reported through BratenorControl with a fixed action
            // code and fixed strings.
            if (_graphicMoved || _graphicResized)
            {
                if (CurChartFunction.CurrentState == DrawLineState.None)
                {
                    CurChartFunction.CurrentState = DrawLineState.OverAndSelected;

                    BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey,
                        BratenorMouseInput.LeftButtonDown, new string[] { "画线", "移动" });
                }
            }

            Window window = Window.GetWindow(CurChartFunction.CurrentCanvas);

            DrawlineHoverToolBarWindow.GetInstance().ShowToolBar(graphicsList, CurChartFunction, window);

            // Clearing the mode and flags ends the gesture, so a later move without a new press
            // neither drags nor redraws.
            _graphicResized = false;
            _graphicMoved = false;
            _selectMode = ActionMode.None;
        }

        /// <summary>
        /// Called from OnMouseUp on release. Any right release clears selected handles and hides
        /// the anchor value window. It returns true and opens the menu only when the pointer lies
        /// inside a selected graphic; when several contain it, the last one in list order becomes
        /// the menu target.
        /// </summary>
        public bool OnMouseDownShowContextMenu(MouseButtonEventArgs e, Point point)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
                GraphicsBase curTopGraphics = null;
                for (int n = 0; n < CurChartFunction.GraphicsList.Count; n++)
                {
                    GraphicsBase item = CurChartFunction.GraphicsList[n];
                    if (item.IsSelected)
                    {
                        selectedGraphics.Add(item);

                        if (item.Contains(point))
                        {
                            curTopGraphics = item;
                        }

                        if (item.SelectedHandleNumber > 0)
                        {
                            item.SelectedHandleNumber = -1;
                            CurChartFunction.RefreshDrawing();
                        }
                    }
                }

                AnchorPointValueWindow.GetInstance().HidePointValueWindow();

                if (curTopGraphics != null)
                {
                    InitMenuItems(curTopGraphics, selectedGraphics);
                    return true;
                }
            }
            return false;
        }

        private void _copyMenu_Click(object sender, RoutedEventArgs e)
        {
            CurChartFunction.CopyDrawline();
        }

        /// <summary>
        /// The direction comes from the header text: only the plain lock header set by
        /// InitMenuItems means lock, and every unlock header, with or without a name, means unlock.
        /// Only graphics being unlocked go into the toolbar list, so locking shows the toolbar with
        /// an empty list. Every selected graphic is marked modified before the drawing is refreshed
        /// and saved.
        /// </summary>
        private void _lockMenu_Click(object sender, RoutedEventArgs e)
        {
            bool isLock = false;
            List<GraphicsBase> graphicsList = new List<GraphicsBase>();

            if ((sender as MenuItem).Header.ToString() == "锁定")
            {
                isLock = true;
            }
            else
            {
                isLock = false;
            }

            foreach (GraphicsBase graphicsBase in CurChartFunction.GraphicsList)
            {
                if (graphicsBase.IsSelected)
                {
                    if (isLock)
                    {
                        graphicsBase.Locked = true;
                    }
                    else
                    {
                        graphicsBase.Locked = false;
                        graphicsList.Add(graphicsBase);
                    }

                    graphicsBase.Modified = true;
                }
            }

            CurChartFunction.RefreshDrawing();

            DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);

            Window window = Window.GetWindow(CurChartFunction.CurrentCanvas);

            DrawlineHoverToolBarWindow.GetInstance().ShowToolBar(graphicsList, CurChartFunction, window);
        }

        /// <summary>
        /// Passes the graphic stored in Tag by InitMenuItems, which is the one under the pointer
        /// when the menu was built, to SetDrawlineProperty.
        /// </summary>
        private void PropertyMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;

            if (item != null)
            {
                GraphicsBase item1 = item.Tag as GraphicsBase;

                CurChartFunction.SetDrawlineProperty(item1);
            }
        }

        private void DeleteLineMenu_Click(object sender, RoutedEventArgs e)
        {
            CurChartFunction.DeleteGraphics();
        }

        /// <summary>
        /// Scans from the end of the list and hit-tests every selected unlocked graphic.
        /// MakeHitTest gives a handle number above 0 for a handle, 0 for the body and a negative
        /// value otherwise. A handle hit marks that handle and shows its anchor value, while a
        /// graphic whose earlier handle was not hit has it cleared.
        /// </summary>
        private void OnMouseDownHandleResize(Point point)
        {
            int n;

            for (n = CurChartFunction.GraphicsList.Count - 1; n >= 0; n--)
            {
                GraphicsBase graphicsBase = CurChartFunction.GraphicsList[n];

                if (graphicsBase.IsSelected && !graphicsBase.Locked)
                {
                    // determine if a resize handle was clicked i.e it hit test (not PtInFigure count)
                    int handleNumber = graphicsBase.MakeHitTest(point);
                    if (handleNumber > 0)
                    {
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();

                        graphicsBase.SelectedHandleNumber = handleNumber;

                        SetAnchorPointValue(handleNumber, graphicsBase);
                    }
                    else if (graphicsBase.SelectedHandleNumber > 0)
                    {
                        graphicsBase.SelectedHandleNumber = -1;
                        _needRedraw = true;
                    }
                    // Without Ctrl, the first handle hit from the end becomes the resize target
                    // and deselects all other graphics, so later iterations skip them. With Ctrl,
                    // the handle is only marked.
                    if (handleNumber > 0 && Keyboard.Modifiers != ModifierKeys.Control)
                    {
                        _selectMode = ActionMode.ReSize;
                        _resizedObject = graphicsBase;
                        _resizedObjectHandle = handleNumber;
                        UnSelectedOtherGraphics(graphicsBase);
                        _needRedraw = true;

                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.DrawLine;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when no resize target was found. The highest-index graphic whose body is hit
        /// becomes active, whatever its selection or lock. With Ctrl, a selected one is deselected
        /// and an unselected one is added; without Ctrl, it becomes the only selection. A Ctrl
        /// click that deselects still enters Move mode, but without that graphic in _movedObjects.
        /// </summary>
        private void OnMouseDownHandleMove(Point point)
        {
            GraphicsBase graphicActive = null;

            if (_selectMode == ActionMode.None)
            {
                _movedObjects.Clear();

                for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
                {
                    GraphicsBase item = CurChartFunction.GraphicsList[i];
                    if (item.MakeHitTest(point) == 0)
                    {
                        graphicActive = item;
                        break;
                    }
                }

                if (graphicActive != null)
                {
                    // Left mouse button pressed on object or handle, move all selected objects.
                    _selectMode = ActionMode.Move;

                    if (graphicActive.IsSelected)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            graphicActive.IsSelected = false;
                            _needRedraw = true;
                        }
                    }
                    else
                    {
                        graphicActive.IsSelected = true;

                        if (Keyboard.Modifiers != ModifierKeys.Control)
                        {
                            UnSelectedOtherGraphics(graphicActive);
                        }

                        _needRedraw = true;
                    }

                    CurChartFunction.SetCursor(Cursors.SizeAll);
                    _movedObjects = CurChartFunction.GraphicsList.FindAll(delegate (GraphicsBase g)
                    {
                        return g.IsSelected;
                    });
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.DrawLine;
                }
                else
                {
                    // left mouse down hit test is not done, unSelected object
                    if (Keyboard.Modifiers != ModifierKeys.Control)
                    {
                        // graphicActive is null here, so every selected graphic is deselected;
                        // with Ctrl the selection is kept.
                        UnSelectedOtherGraphics(graphicActive);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new ContextMenu on each call but reuses the same MenuItem objects. WPF lets an
        /// element have only one logical parent, so each item is first removed from its previous
        /// menu by clearing that menu's items. Each item's Tag holds the target graphic.
        /// </summary>
        private void InitMenuItems(GraphicsBase graphics, List<GraphicsBase> selectedGraphics)
        {
            ContextMenu menu = new ContextMenu();

            if (_copyMenu == null)
            {
                _copyMenu = new MenuItem();
                _copyMenu.Click += _copyMenu_Click;
            }
            if (_copyMenu.Parent != null)
            {
                (_copyMenu.Parent as ContextMenu).Items.Clear();
            }
            // The copy item is left out only when every selected graphic is a graffiti line. Two
            // graffiti lines give no copy item, while a graffiti line with a rectangle keeps it.
            // The header names the graphic only for a single selection.
            bool drawingTrendWithinThisChart = true;
            foreach (GraphicsBase graphic in selectedGraphics)
            {
                if (!(graphic is GraphicsGraffitiLine))
                {
                    drawingTrendWithinThisChart = false;
                }
            }
            if (!drawingTrendWithinThisChart)
            {
                if (graphics != null && selectedGraphics.Count == 1)
                {
                    _copyMenu.Header = "复制“" + graphics.Name + "”";
                }
                else
                {
                    _copyMenu.Header = "复制";
                }

                _copyMenu.Tag = graphics;
                menu.Items.Add(_copyMenu);
            }

            if (_lockMenu == null)
            {
                _lockMenu = new MenuItem();
                _lockMenu.Click += _lockMenu_Click;
            }

            // With one selection, the header follows that graphic's lock state. With several, it
            // offers locking if any is unlocked and unlocking only when all are locked. For
            // example, three selected with one unlocked offer lock, and the click then locks all
            // three.
            if (graphics != null && selectedGraphics.Count == 1)
            {
                if (graphics.Locked)
                {
                    _lockMenu.Header = "解锁“" + graphics.Name + "”";
                }
                else
                {
                    _lockMenu.Header = "锁定";
                }
            }

            // 多选时
            else
            {
                bool hasNotSelectedGraphic = false;

                foreach (GraphicsBase item in selectedGraphics)
                {
                    if (!item.Locked)
                    {
                        _lockMenu.Header = "锁定";
                        hasNotSelectedGraphic = true;
                        break;
                    }
                }

                if (!hasNotSelectedGraphic)
                {
                    _lockMenu.Header = "解锁";
                }
            }

            // 避免多次初始化子菜单时，上一菜单父alreayExist
            if (_lockMenu.Parent != null)
            {
                (_lockMenu.Parent as ContextMenu).Items.Clear();
            }

            _lockMenu.Tag = graphics;
            menu.Items.Add(_lockMenu);

            if (_deleteMenu == null)
            {
                _deleteMenu = new MenuItem();
                _deleteMenu.Header = "删除";
                _deleteMenu.Click += DeleteLineMenu_Click;
            }

            if (_deleteMenu.Parent != null)
            {
                (_deleteMenu.Parent as ContextMenu).Items.Clear();
            }
            _deleteMenu.Tag = graphics;
            menu.Items.Add(_deleteMenu);

            //separator bar
            menu.Items.Add(_separator);

            if (_propertyMenu == null)
            {
                _propertyMenu = new MenuItem();
                _propertyMenu.Header = "画线属性";
                _propertyMenu.Click += PropertyMenu_Click;
            }

            if (_propertyMenu.Parent != null)
            {
                (_propertyMenu.Parent as ContextMenu).Items.Clear();
            }
            _propertyMenu.Tag = graphics;
            menu.Items.Add(_propertyMenu);

            // For a multiple selection, the property item and separator are removed again after
            // being added, leaving delete, lock and, when present, copy.
            if (selectedGraphics.Count > 1)
            {
                menu.Items.Remove(_propertyMenu);
                menu.Items.Remove(_separator);
            }

            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            menu.IsOpen = true;
        }

        /// <summary>
        /// Called on each left press after the hit tests. The Contains check keeps a graphic from
        /// being listed twice. With nothing selected, the hover toolbar and anchor value window are
        /// hidden; otherwise the cross line is notified.
        /// </summary>
        private void HideHoverWindows()
        {
            List<GraphicsBase> graphicsList = new List<GraphicsBase>();
            for (int n = 0; n < CurChartFunction.GraphicsList.Count; n++)
            {
                GraphicsBase graphicsBase = CurChartFunction.GraphicsList[n];

                if (graphicsBase.IsSelected)
                {
                    if (!graphicsList.Contains(graphicsBase))
                    {
                        graphicsList.Add(graphicsBase);
                    }
                }
            }

            if (graphicsList.Count == 0)
            {
                // hide hot spot window and point value window
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
            else
            {
                CurChartFunction.NotifyCrossLine();
            }
        }

        /// <summary>
        /// OnMouseMove reads this to choose between moving one handle and dragging every captured
        /// selected object.
        /// </summary>
        private enum ActionMode
        {
            None,

            Move,     // Move one or more Objects

            ReSize    // Resize one Object & the handle of one Object is selected
        }

        /// <summary>
        /// Shows the chart value at a handle next to it. It does nothing on a deputy chart or while
        /// the window is already visible, and any exception hides the window. For a trend with a
        /// single multiple-trend count, the X label shows only the time. Candles show the date for
        /// over-day periods, seconds for second periods, and month, day and time otherwise.
        /// </summary>
        private void SetAnchorPointValue(int n, GraphicsBase graphic)
        {
            try
            {
                if (CurChartFunction.IsDeputyChart || AnchorPointValueWindow.GetInstance().IsVisible)
                {
                    return;
                }
                Point currHandlePoint = graphic.GetHandle(n).Point;
                string yAxisValue = CurChartFunction.GetYValueByMouseY(currHandlePoint.Y).ToString(CurChartFunction.GetDigit());
                DateTime xAxisDataTime = Convert.ToDateTime(CurChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(currHandlePoint.X));

                string xAxisValue = xAxisDataTime.ToString("MM-dd HH:mm");

                if (CurChartFunction.DataProvider.IsTrend && CurChartFunction.DataProvider.trendDataCollection.GetGlobalMultipleTrendCount() == 1)
                {
                    xAxisValue = xAxisDataTime.ToString("HH:mm");
                }
                if (CurChartFunction.DataProvider.IsCandle)
                {
                    if (CurChartFunction.DataProvider.candleDataCollection.KlinePeriod.IsOverDay)
                    {
                        xAxisValue = xAxisDataTime.ToString("yyyy-MM-dd");
                    }
                    else if (CurChartFunction.DataProvider.candleDataCollection.KlinePeriod.IsSecond)
                    {
                        xAxisValue = xAxisDataTime.ToString("HH:mm:ss");
                    }
                    else
                    {
                        xAxisValue = xAxisDataTime.ToString("MM-dd HH:mm");
                    }
                }

                AnchorPointValueWindow.GetInstance().SetValue(xAxisValue, yAxisValue);

                Canvas canvas = CurChartFunction.CurrentCanvas;
                // The screen point is divided by the system DPI scale read from the X axis, which
                // is used for both axes. At 144 DPI the scale is 1.5, so screen point (300, 450)
                // becomes (200, 300).
                System.Drawing.Graphics grfx = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                float dpiX = grfx.DpiX / 96.0f;
                grfx.Dispose();

                Point windowPosition = new Point(canvas.PointToScreen(currHandlePoint).X / dpiX, canvas.PointToScreen(currHandlePoint).Y / dpiX);

                // Before the window has been laid out its size is 0, so a 140 by 50 size is
                // assumed for the overlap and edge checks.
                double windowWidth = AnchorPointValueWindow.GetInstance().ActualWidth == 0 ? 140 : AnchorPointValueWindow.GetInstance().ActualWidth;
                double windowHeight = AnchorPointValueWindow.GetInstance().ActualHeight == 0 ? 50 : AnchorPointValueWindow.GetInstance().ActualHeight;
                // When the window would cover the graphic, it moves above the handle by its height
                // plus 5, and also left by its width plus 15 if the graphic reaches right just
                // above the handle. With a 140 by 50 window and a handle at (100, 100), this tests
                // (100, 100), (240, 150) and (240, 100), then (240, 95). The else branch repeats
                // the test 10 units right of the handle.
                if (graphic.Contains(currHandlePoint) || graphic.Contains(new Point(currHandlePoint.X + windowWidth, currHandlePoint.Y + windowHeight)) || graphic.Contains(new Point(currHandlePoint.X + windowWidth, currHandlePoint.Y)))
                {
                    windowPosition.Y -= windowHeight + 5;

                    if (graphic.Contains(new Point(currHandlePoint.X + windowWidth, currHandlePoint.Y - 5)))
                    {
                        windowPosition.X -= windowWidth + 15;
                    }
                }
                else if (graphic.Contains(new Point(currHandlePoint.X + 10, currHandlePoint.Y + windowHeight)))
                {
                    windowPosition.Y -= windowHeight + 5;

                    if (graphic.Contains(new Point(currHandlePoint.X + 10, currHandlePoint.Y - 5)))
                    {
                        windowPosition.X -= windowWidth + 15;
                    }
                }

                // The position is then kept inside the working area of the screen under that
                // point, with a 10-unit margin on the right and bottom.
                System.Drawing.Rectangle workArea = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)windowPosition.X, (int)windowPosition.Y));

                if (windowPosition.X + windowWidth > workArea.Right)
                {
                    windowPosition.X = workArea.Right - windowWidth - 10;
                }

                if (windowPosition.Y + windowHeight > workArea.Bottom)
                {
                    windowPosition.Y = workArea.Bottom - windowHeight - 10;
                }

                AnchorPointValueWindow.GetInstance().ShowPointValueWindow(windowPosition.X, windowPosition.Y);
            }
            catch
            {
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
        }

        /// <summary>
        /// Passing null, as OnMouseDownHandleMove does on a miss, deselects every graphic.
        /// </summary>
        private void UnSelectedOtherGraphics(GraphicsBase graphics)
        {
            foreach (GraphicsBase item in CurChartFunction.GraphicsList)
            {
                if (item != graphics && item.IsSelected)
                {
                    item.IsSelected = false;
                    _needRedraw = true;
                }
            }
        }

        /// <summary>
        /// Handles hover moves with both left and right buttons up and returns true so that
        /// OnMouseMove stops. A handle counts as being edited when any unlocked graphic has
        /// SelectedHandleNumber of 0 or more, and the anchor value window is then left alone. The
        /// scan stops at the first graphic hit with 0 or more; with no hit, the default cursor from
        /// the last graphic is kept.
        /// </summary>
        private bool MoveSetCursor(MouseEventArgs e, Point point)
        {
            if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released)
            {
                Cursor chartCursor = null;
                GraphicsBase graphic = null;
                bool isSelectedChanging = false;

                // 判断是否有画线正在修改状态
                for (int n = 0; n < CurChartFunction.GraphicsList.Count; n++)
                {
                    GraphicsBase item = CurChartFunction.GraphicsList[n];
                    if (!item.Locked && item.SelectedHandleNumber > -1)
                    {
                        isSelectedChanging = true;
                    }
                }

                for (int n = 0; n < CurChartFunction.GraphicsList.Count; n++)
                {
                    GraphicsBase graphics = CurChartFunction.GraphicsList[n];
                    int resizeHandleNumberTemp = graphics.MakeHitTest(point);

                    // when left mouse button is not pressed, just set the cursor
                    if (resizeHandleNumberTemp > 0)
                    {
                        chartCursor = graphics.GetHandleCursor(resizeHandleNumberTemp);

                        // set anchor point value
                        if (!isSelectedChanging)
                        {
                            SetAnchorPointValue(resizeHandleNumberTemp, graphics);
                        }
                    }
                    else if (resizeHandleNumberTemp == 0)
                    {
                        chartCursor = Cursors.SizeAll;

                        if (!isSelectedChanging)
                        {
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        }
                    }
                    else
                    {
                        chartCursor = HelperFunctions.DefaultCursor;

                        if (!isSelectedChanging)
                        {
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        }
                    }

                    // only the line overd highlight, not the line selected
                    if (resizeHandleNumberTemp >= 0)
                    {
                        graphic = graphics;
                        break;
                    }
                    else
                    {
                        graphic = null;
                    }
                }

                // if different,change the cursor
                if (graphic != _lastOverLine || (_lastSetCursor != chartCursor))
                {
                    // Reached only when the hovered graphic or the cursor differs from the
                    // previous move, so steady hovering does not set the cursor on every event.
                    CurChartFunction.SetCursor(chartCursor);
                    _lastSetCursor = chartCursor;
                }

                _lastOverLine = graphic;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Acts only during a drag. A point outside the plot area is pulled 1 unit inside each
        /// crossed edge, and the system cursor is moved there too. With a plot right edge of 800, X
        /// 820 becomes 799.
        /// </summary>
        private void FixOutofPlotArea(ref Point point)
        {
            if (_selectMode == ActionMode.ReSize || _selectMode == ActionMode.Move)
            {
                Rect plotArea = CurChartFunction.PlotAreaData().GetPlotArea();

                if (point.X < plotArea.Left || point.X > plotArea.Right || point.Y < plotArea.Top || point.Y > plotArea.Bottom)
                {
                    if (point.X < plotArea.Left)
                    {
                        point.X = plotArea.Left + 1;
                    }
                    if (point.X > plotArea.Right)
                    {
                        point.X = plotArea.Right - 1;
                    }

                    if (point.Y < plotArea.Top)
                    {
                        point.Y = plotArea.Top + 1;
                    }
                    if (point.Y > plotArea.Bottom)
                    {
                        point.Y = plotArea.Bottom - 1;
                    }

                    Point newPoint = CurChartFunction.CurrentCanvas.PointToScreen(point);
                    WinApi.SetCursorPos((int)newPoint.X, (int)newPoint.Y);
                }
            }
        }

        /// <summary>
        /// Menu items are created on first use and reused by every later context menu, so their
        /// Click handlers are attached only once.
        /// </summary>
        private MenuItem _copyMenu;

        private MenuItem _lockMenu;

        private MenuItem _deleteMenu;

        private MenuItem _propertyMenu;

        /// <summary>
        /// Set on press, read by OnMouseMove and FixOutofPlotArea, and reset to None on release.
        /// </summary>
        private ActionMode _selectMode = ActionMode.None;

        /// <summary>
        /// A single separator instance shared by every context menu built.
        /// </summary>
        private Separator _separator = new Separator();

        private GraphicsBase _resizedObject;

        /// <summary>
        /// Handle number grabbed at press; OnMouseUp derives the key point index from it.
        /// </summary>
        private int _resizedObjectHandle;

        /// <summary>
        /// Selected graphics captured at press for Move mode; later selection changes do not alter
        /// the current drag.
        /// </summary>
        private List<GraphicsBase> _movedObjects = new List<GraphicsBase>();

        /// <summary>
        /// Together with _lastSetCursor, records the last hovered graphic and cursor, so
        /// MoveSetCursor can skip repeated SetCursor calls.
        /// </summary>
        private GraphicsBase _lastOverLine;

        private Cursor _lastSetCursor;

        /// <summary>
        /// Set during a drag and reset on press and release; OnMouseUp uses these flags to decide
        /// which key points to write back.
        /// </summary>
        private bool _graphicMoved;

        private bool _graphicResized;

        /// <summary>
        /// Collects selection or handle changes made during a press, so OnMouseDown refreshes the
        /// drawing once.
        /// </summary>
        private bool _needRedraw;
    }
}

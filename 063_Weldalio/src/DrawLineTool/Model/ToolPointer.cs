/*
 * Implements a pointer tool that selects, moves and reshapes the drawn lines in
 * CurChartFunction.GraphicsList. A left press first hit-tests handles of selected unlocked lines
 * for a resize, and only if none claims the press does it hit-test line bodies for a move,
 * updating the selection along the way. While the left button is held, moves drag or reshape by
 * the pointer delta and refresh the chart. With no left or right button held, moves only update
 * the cursor and the anchor-value popup. Release marks changed lines modified and shows the hover
 * toolbar, or opens a context menu on a right click over a selected line. The fields for mode,
 * target lines, move flags and LastPoint carry state from press through moves to release, which
 * resets it.
 */
using Weldalio.DrawLineTool.Graphics;
using Weldalio.DrawLineTool.UIControl;
using Weldalio.DrawLineTool.Util;
using Weldalio.CompositeControl;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Theming;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;
using Point = System.Windows.Point;

namespace Weldalio.DrawLineTool.Model
{
    /// <summary>
    /// 鼠标指针工具
    /// </summary>
    public class ToolPointer : Tool
    {
        /// <summary>
        /// Drag kind chosen on mouse down and read by OnMouseMove and FixOutofPlotArea; None means
        /// moves do not edit any line.
        /// </summary>
        private enum ActionMode
        {
            None = 0,
            Move,
            ReSize
        };

        /// <summary>
        /// One separator instance shared by every context menu built in InitMenuItems, so it must
        /// be detached from the previous menu before it is added to a new one.
        /// </summary>
        private System.Windows.Controls.Separator _separator = new System.Windows.Controls.Separator();
        /// <summary>
        /// Menu items are created lazily on the first right-click menu and reused afterwards; each
        /// carries the clicked line in its Tag.
        /// </summary>
        private MenuItem _copyMenu;
        private MenuItem _lockMenu;
        private MenuItem _deleteMenu;
        private MenuItem _propertyMenu;

        /// <summary>
        /// Lines dragged together in Move mode: every line selected at mouse down, after the click
        /// has toggled or changed the selection.
        /// </summary>
        private List<GraphicsBase> _movedObjects = new List<GraphicsBase>();

        /// <summary>
        /// Set on left press, reset to None at the start of each left press and at the end of every
        /// mouse up.
        /// </summary>
        private ActionMode _selectMode = ActionMode.None;
        /// <summary>
        /// Line whose handle is being dragged; used only while _selectMode is ReSize.
        /// </summary>
        private GraphicsBase _resizedObject = null;
        /// <summary>
        /// Handle number passed to MoveHandleTo; -1 means no handle.
        /// </summary>
        private int _resizedObjectHandle = -1;

        /// <summary>
        /// Hover cache for MoveSetCursor: the line and cursor from the previous hover, so SetCursor
        /// runs only when either changes.
        /// </summary>
        private GraphicsBase _lastOverLine = null;
        private Cursor _lastSetCursor = null;
        /// <summary>
        /// Set during drags in OnMouseMove and read by OnMouseUp to decide whether to persist and
        /// report the edit; both are cleared on press and release.
        /// </summary>
        private bool _graphicMoved = false;
        private bool _graphicResized = false;
        /// <summary>
        /// Collects redraw requests from the mouse-down helpers so the chart is refreshed at most
        /// once per press.
        /// </summary>
        private bool _needRedraw = false;

        public ToolPointer()
        {
        }

        /// <summary>
        /// 鼠标按下拖动图形
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A hidden canvas ignores the press entirely, leaving the previous drag state
            // untouched.
            if (!CurChartFunction.CurrentCanvas.IsVisible)
            {
                return;
            }

            // State is reset before the plot-area check, so a press above or below the plot still
            // ends any previous drag mode.
            _graphicResized = false;
            _graphicMoved = false;
            _selectMode = ActionMode.None;

            //画线状态设置
            CurChartFunction.CurrentState = DrawLineState.None;

            //图形大小缩放
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);

            // Only the vertical range is checked: a press left or right of the plot but within its
            // height still goes on to hit-testing.
            double plotBottm = CurChartFunction.PlotAreaData().GetPlotArea().Bottom;
            double plotTop = CurChartFunction.PlotAreaData().GetPlotArea().Top;
            if (point.Y < plotTop || point.Y > plotBottm)
            {
                return;
            }

            // Only the left button selects or starts a drag; right clicks are handled on mouse up
            // through OnMouseDownShowContextMenu.
            if (e.ChangedButton == MouseButton.Left)
            {
                //取消十字线
                if (CurChartFunction.GraphicsList.Find(x => x.IsSelected) != null)
                {
                    // Runs when any line is selected before this press is processed.
                    CurChartFunction.NotifyCrossLine();
                }

                // Resize runs first so a handle hit takes precedence; OnMouseDownHandleMove only
                // acts when _selectMode is still None afterwards.
                OnMouseDownHandleResize(point);
                OnMouseDownHandleMove(point);

                // Runs after the selection has been updated, so the popups are hidden only when
                // the click left nothing selected.
                HideHoverWindows();

                DrawlineManager.GetInstance()
                    .UnselectedOtherGraphics(CurChartFunction);
                //设置最后一个点
                LastPoint = point;

                // A single refresh covers every selection or handle change flagged by the helpers
                // above.
                if (_needRedraw)
                {
                    _needRedraw = false;
                    CurChartFunction.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// 鼠标移动画线
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseMove(ChartEventArgs e)
        {
            MouseEventArgs eMargs = e.RealEventArgs as MouseEventArgs;
            // No lines means nothing to hover or drag, so cursor handling is skipped as well.
            if (CurChartFunction.GraphicsList.Count == 0)
            {
                return;
            }

            Point point = eMargs.GetPosition(CurChartFunction.CurrentCanvas);

            // Duplicate move events at the same position would give a zero delta, so they are
            // dropped before any cursor or drag work.
            if (point.Equals(LastPoint))
            {
                return;
            }

            //中键释放 右键释放
            if (eMargs.MiddleButton == MouseButtonState.Pressed ||
                eMargs.RightButton == MouseButtonState.Pressed)
            {
                CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                return;
            }

            // When both left and right buttons are up this is a hover: MoveSetCursor updates
            // cursor and popup and the drag code below is skipped.
            if (MoveSetCursor(eMargs, point))
            {
                return;
            }

            // Clamping happens before the delta, so a drag that leaves the plot moves the line
            // only up to one pixel inside the border.
            FixOutofPlotArea(ref point);

            // Example: LastPoint (100,50) and point (104,47) give deltaX 4 and deltaY -3, which
            // DragWholeDrawline applies to each moved line.
            double deltaX = point.X - LastPoint.X;
            double deltaY = point.Y - LastPoint.Y;

            //保存点
            LastPoint = point;

            // Resize path, entered only when a handle was hit on press without Control held.
            if (_selectMode == ActionMode.ReSize && _resizedObject != null)
            {
                if (CurChartFunction.IsAppliedLocalPlan)
                {
                    if (!_resizedObject.Locked)
                    {
                        // The selected handle is cleared while dragging, and IsSelectedMoving is
                        // set so other code can tell a drag is in progress.
                        _resizedObject.SelectedHandleNumber = -1;
                        DrawlineManager.GetInstance().IsSelectedMoving = true;
                        // A graffiti line is never reshaped by a handle; it is shifted whole, and
                        // the edit counts as a move so OnMouseUp runs the move-only correction.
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
                        // The anchor-value popup shows a value from press time, so it is hidden
                        // once the handle actually moves.
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    }
                    else
                    {
                        // A locked target stops the drag flag, shows the change-local-plan tip and
                        // restores the default cursor on this move event.
                        DrawlineManager.GetInstance().IsSelectedMoving = false;
                        CurChartFunction.ShowChangeLocalPlanTip();
                        CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                    }
                }
                else
                {
                    CurChartFunction.ShowChangeLocalPlanTip();
                }
            }

            // Move path: every line captured in _movedObjects is shifted by the same delta.
            if (_selectMode == ActionMode.Move)
            {
                if (CurChartFunction.IsAppliedLocalPlan)
                {
                    // Locked and unlocked lines are handled one by one, so unlocked ones still
                    // move while each locked one raises the warning tip on every move event;
                    // IsSelectedMoving ends with the value set for the last line in the list.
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
                            MessageTipWindowShow.GlobalTipShow("请先解锁画线", "GeometryGroup.Warning", null, 3);
                            CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                        }
                    }
                }
                else
                {
                    CurChartFunction.ShowChangeLocalPlanTip();
                }
            }

            // Refreshes only after a real edit, so a held button over empty space does not redraw
            // on every move.
            if (_graphicResized || _graphicMoved)
            {
                CurChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// 鼠标释放
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            // The context menu check comes first; a right click it handles returns before any
            // selection, toolbar or state reset below.
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);

            // 右键点击菜单
            if (OnMouseDownShowContextMenu(e, point))
            {
                e.Handled = true;
                return;
            }

            // Set only when a moved profit-loss line corrected its Y, which needs one extra
            // refresh after the loop.
            bool isSetDataCollection = false;
            List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
            for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++)
            {
                GraphicsBase curGraphics = CurChartFunction.GraphicsList[i];
                if (curGraphics.IsSelected)
                {
                    // Changed lines are marked Modified and their key points converted with
                    // KeyPointToXmlPoint(-1); unchanged selected lines are left as they are.
                    if (_graphicMoved || _graphicResized)
                    {
                        if (_graphicMoved)
                        {
                            // The Y correction applies only to profit-loss lines that were moved,
                            // not reshaped.
                            var graphicsProfitLoss = curGraphics as GraphicsProfitLossbase;
                            if (graphicsProfitLoss != null)
                            {
                                graphicsProfitLoss.CorrectMouseY();
                                isSetDataCollection = true;
                            }
                        }

                        curGraphics.Modified = true;
                        curGraphics.KeyPointToXmlPoint(-1);
                    }

                    // Selected lines are not passed to the toolbar while a dashboard or radar
                    // ruler state is active, so the toolbar receives an empty list then.
                    if (CurChartFunction.CurrentState != DrawLineState.DashBoardRuler && CurChartFunction.CurrentState != DrawLineState.RadarChartRuler)
                    {
                        selectedGraphics.Add(curGraphics);
                    }
                }
            }

            if (isSetDataCollection)
            {
                CurChartFunction.RefreshDrawing();
            }

            if (_graphicMoved || _graphicResized)
            {
                // OnMouseDown set the state to None, so after a drag this normally switches it to
                // MoveDrawline and reports one move action.
                if (CurChartFunction.CurrentState == DrawLineState.None)
                {
                    CurChartFunction.CurrentState = DrawLineState.MoveDrawline;
                    BratenorControl.SendActionInPage(1, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "移动");
                }
            }

            // AllowInitialization is set before GetInstance so the toolbar window can be returned
            // and shown for the current selection, which may be empty.
            var window = Window.GetWindow(CurChartFunction.CurrentCanvas);
            DrawlineHoverToolBarWindow.AllowInitialization = true;
            DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(selectedGraphics, CurChartFunction, window);

            // Clears the drag state so the next mouse move starts as a hover until another press
            // chooses a mode.
            _graphicResized = false;
            _graphicMoved = false;

            _selectMode = ActionMode.None;
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="e"></param>
        /// <param name="point"></param>
        public bool OnMouseDownShowContextMenu(MouseButtonEventArgs e, Point point)
        {
            // 右键事件
            if (e.ChangedButton == MouseButton.Right)
            {
                // Walks all lines; graphics ends as the highest-index selected line containing the
                // point, because the loop does not stop at the first match.
                List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
                GraphicsBase graphics = null;
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++)
                {
                    GraphicsBase curGraphics = CurChartFunction.GraphicsList[i];
                    if (curGraphics.IsSelected)
                    {
                        selectedGraphics.Add(curGraphics);
                        if (curGraphics.Contains(point))
                        {
                            graphics = curGraphics;
                        }
                        // Any active handle on a selected line is cleared before the menu opens,
                        // refreshing the chart once per such line.
                        if (curGraphics.SelectedHandleNumber > 0)
                        {
                            curGraphics.SelectedHandleNumber = -1;
                            CurChartFunction.RefreshDrawing();
                        }
                    }
                }
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                // The menu opens only over a selected line; a right click elsewhere returns false
                // and falls through to the normal mouse-up handling.
                if (graphics != null)
                {
                    if (CurChartFunction.IsAppliedLocalPlan)
                    {
                        InitMenuItems(graphics, selectedGraphics);
                    }
                    else
                    {
                        CurChartFunction.ShowChangeLocalPlanTip();
                    }

                    // True is returned even when the local plan blocks the menu, so the mouse-up
                    // event is still marked handled.
                    return true;
                }
            }
            return false;
        }

        //复制菜单
        private void _copyMenu_Click(object sender, RoutedEventArgs e)
        {
            CurChartFunction.CopyDrawline();
        }

        private void _lockMenu_Click(object sender, RoutedEventArgs e)
        {
            bool isLocked = false;
            List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
            // The header text is how lock and unlock are told apart: it is compared with the exact
            // text InitMenuItems gives the lock item, and any other header, with or without a line
            // name, means unlock.
            if ((sender as MenuItem).Header.ToString() == "锁定")
            {
                isLocked = true;
            }
            else
            {
                isLocked = false;
            }
            // Only unlocked lines are added for the toolbar, so after a lock the toolbar is shown
            // with an empty list.
            foreach (GraphicsBase curGraphics in CurChartFunction.GraphicsList)
            {
                if (curGraphics.IsSelected)
                {
                    if (isLocked)
                    {
                        curGraphics.Locked = true;

                    }
                    else
                    {
                        curGraphics.Locked = false;
                        selectedGraphics.Add(curGraphics);
                    }

                    curGraphics.Modified = true;
                }
            }

            CurChartFunction.RefreshDrawing();
            // Lock changes are saved right after the redraw.
            DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);

            var window = Window.GetWindow(CurChartFunction.CurrentCanvas);
            DrawlineHoverToolBarWindow.AllowInitialization = true;
            DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(selectedGraphics, CurChartFunction, window);
        }

        //画线属性菜单
        private void PropertyMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem pMenuItem = sender as MenuItem;
            if (pMenuItem != null)
            {
                // Tag holds the line that was under the cursor when InitMenuItems built the menu.
                GraphicsBase graphics = pMenuItem.Tag as GraphicsBase;
                CurChartFunction.SetDrawlineProperty(graphics);
            }
        }

        private void DeleteLineMenu_Click(object sender, RoutedEventArgs e)
        {
            CurChartFunction.DeleteGraphics(true);
        }

        #region private func

        /// <summary>
        /// 处理鼠标左键按下画线图形的大小重绘
        /// </summary>
        /// <param name="point"></param>
        private void OnMouseDownHandleResize(Point point)
        {
            // Iterates from the end with no break, so when several selected lines have a handle
            // under the point the lowest-index one ends up as _resizedObject.
            int handle;
            for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
            {
                GraphicsBase graphics = CurChartFunction.GraphicsList[i];
                if (graphics.IsSelected && !graphics.Locked)
                {
                    // MakeHitTest returns a handle number above zero for a handle, 0 for the line
                    // body, and a negative value for a miss.
                    handle = graphics.MakeHitTest(point);
                    if (handle > 0)
                    {
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        graphics.SelectedHandleNumber = handle;
                        // 存储锚点信息
                        SetAnchorPointValue(handle, graphics);
                    }
                    else
                    {
                        // A press away from this line's handles drops its previously selected
                        // handle and asks for a redraw.
                        if (graphics.SelectedHandleNumber > 0)
                        {
                            graphics.SelectedHandleNumber = -1;
                            _needRedraw = true;
                        }
                    }

                    // With Control held a handle is still marked selected but no resize starts,
                    // leaving the press to the move and toggle logic.
                    if (handle > 0 && Keyboard.Modifiers != ModifierKeys.Control)
                    {
                        // A resize deselects every other line, and the chart function is switched
                        // to the draw-line state while it runs.
                        _selectMode = ActionMode.ReSize;
                        _resizedObject = graphics;
                        _resizedObjectHandle = handle;
                        UnSelectedOtherGraphics(graphics);
                        _needRedraw = true;
                        // 调整大小的时候改为画线工具状态
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = Flight.Base.ChartFunctionName.DrawLine;

                    }
                }
            }
        }

        /// <summary>
        /// 处理鼠标左键按下画线图形的移动
        /// </summary>
        /// <param name="point"></param>     
        private void OnMouseDownHandleMove(Point point)
        {
            GraphicsBase graphics = null;
            // Skipped when a handle hit already chose ReSize, so the move branch never overrides a
            // resize.
            if (_selectMode == ActionMode.None)
            {
                _movedObjects.Clear();
                // Iterates from the end and stops at the first body hit, so the highest-index line
                // under the point wins.
                for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
                {
                    GraphicsBase curGraphics = CurChartFunction.GraphicsList[i];
                    if (curGraphics.MakeHitTest(point) == 0)
                    {
                        graphics = curGraphics;
                        break;
                    }
                }

                if (graphics != null)
                {
                    _selectMode = ActionMode.Move;

                    // Control-clicking a selected line toggles it off; a plain click on it keeps
                    // the current multi-selection so all of it can be dragged.
                    if (graphics.IsSelected)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            graphics.IsSelected = false;
                            _needRedraw = true;
                        }
                    }
                    else
                    {
                        // An unselected line becomes selected; without Control it becomes the only
                        // selection, with Control it is added to the others.
                        graphics.IsSelected = true;
                        // 按下Control的时候都可以移动，但单选
                        if (Keyboard.Modifiers != ModifierKeys.Control)
                        {
                            UnSelectedOtherGraphics(graphics);
                        }
                        _needRedraw = true;
                    }
                    
                    CurChartFunction.SetCursor(Cursors.SizeAll);

                    // Captured after the toggle, so a line just Control-deselected is not dragged
                    // while the rest of the selection is.
                    _movedObjects = CurChartFunction.GraphicsList.FindAll(g => g.IsSelected);

                    // 移动的时后改为画线工具状态
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = Flight.Base.ChartFunctionName.DrawLine;

                    return;
                }

                // Clicking empty space without Control deselects all lines, since graphics is null
                // here and no line equals it.
                if (Keyboard.Modifiers != ModifierKeys.Control)
                {
                    UnSelectedOtherGraphics(graphics);
                }
            }
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="selectedGraphics"></param>
        private void InitMenuItems(GraphicsBase graphics, List<GraphicsBase> selectedGraphics)
        {
            // A new ContextMenu is built on every right click while the menu items are reused.
            ContextMenu menu = new ContextMenu();

            // A WPF element can have only one logical parent, so each reused item's previous menu
            // is emptied before the item is added here; clearing that menu also detaches the
            // shared separator.
            if (_copyMenu.IsNull())
            {
                _copyMenu = new MenuItem();
                _copyMenu.Click += _copyMenu_Click;
            }

            if (_copyMenu.Parent.IsNotNull())
            {
                (_copyMenu.Parent as ContextMenu).Items.Clear();
            }

            // The copy item is left out when every selected line is a graffiti line.
            bool isAllGraffitiLine = true;
            foreach (GraphicsBase gg in selectedGraphics)
            {
                if (!(gg is GraphicsGraffitiLine))
                {
                    isAllGraffitiLine = false;
                }
            }

            if (!isAllGraffitiLine)
            {
                // With a single selection the copy header includes the line's name; with several
                // lines it is the plain copy text.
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

            if (_lockMenu.IsNull())
            {
                _lockMenu = new MenuItem();
                _lockMenu.Click += _lockMenu_Click;
            }

            // Single selection: the header offers to unlock the named line if it is locked,
            // otherwise to lock.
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
            else
            {
                // Multiple selection: lock is offered if any selected line is unlocked, unlock
                // only when all are locked. Example: three selected lines with one unlocked give
                // the lock header, and the click then locks all three.
                bool unLocked = false;
                foreach (GraphicsBase gg in selectedGraphics)
                {
                    if (!gg.Locked)
                    {
                        _lockMenu.Header = "锁定";
                        unLocked = true;
                        break;
                    }
                }

                if (!unLocked)
                {
                    _lockMenu.Header = "解锁";
                }
            }

            if (_lockMenu.Parent.IsNotNull())
            {
                (_lockMenu.Parent as ContextMenu).Items.Clear();
            }

            // Every item's Tag is set to the clicked line, though only the property handler reads
            // it.
            _lockMenu.Tag = graphics;
            menu.Items.Add(_lockMenu);

            if (_deleteMenu.IsNull())
            {
                _deleteMenu = new MenuItem();
                _deleteMenu.Header = "删除";
                _deleteMenu.Click += DeleteLineMenu_Click;
            }

            if (_deleteMenu.Parent.IsNotNull())
            {
                (_deleteMenu.Parent as ContextMenu).Items.Clear();
            }

            _deleteMenu.Tag = graphics;
            menu.Items.Add(_deleteMenu);
            // The separator sits between delete and the property item.
            menu.Items.Add(_separator);

            if (_propertyMenu.IsNull())
            {
                _propertyMenu = new MenuItem();
                _propertyMenu.Header = "画线属性";
                _propertyMenu.Click += PropertyMenu_Click;
            }

            if (_propertyMenu.Parent.IsNotNull())
            {
                (_propertyMenu.Parent as ContextMenu).Items.Clear();
            }

            _propertyMenu.Tag = graphics;
            menu.Items.Add(_propertyMenu);

            // The property item and its separator are removed for multi-selection, since
            // properties are edited for one line at a time.
            if (selectedGraphics.Count > 1)
            {
                menu.Items.Remove(_propertyMenu);
                menu.Items.Remove(_separator);
            }

            // Opening the menu at the mouse position is what displays it; no other code shows it.
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            menu.IsOpen = true;
        }

        /// <summary>
        /// 隐藏图形悬浮的窗体
        /// </summary>
        private void HideHoverWindows()
        {
            // The Contains check keeps each selected line in the list once.
            List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
            foreach (GraphicsBase graphics in CurChartFunction.GraphicsList)
            {
                if (graphics.IsSelected && !selectedGraphics.Contains(graphics))
                {
                    selectedGraphics.Add(graphics);
                }
            }

            // With nothing selected after the click both floating windows are hidden; otherwise
            // the crosshair is notified instead.
            if (selectedGraphics.Count == 0)
            {
                DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
            else
            {
                CurChartFunction.NotifyCrossLine();
            }
        }

        /// <summary>
        /// 设置锚点的信息
        /// </summary>
        private void SetAnchorPointValue(int n, GraphicsBase graphic)
        {
            // Skipped on deputy charts and while the popup is already visible, so a shown popup is
            // not repositioned; any exception below hides it.
            try
            {
                // 副图 用户手动删除悬浮框 宽高为0
                if (CurChartFunction.IsDeputyChart || AnchorPointValueWindow.GetInstance().IsVisible)
                {
                    return;
                }
                // The handle's canvas point supplies both values: Y becomes the price text
                // formatted with the chart's digit format, and X becomes the time.
                Point point = graphic.GetHandle(n).Point;
                string value = (CurChartFunction.GetYValueByMouseY(point.Y)).ToString(CurChartFunction.GetDigit());
                var curTime = GetKeyPointDateTime(point.X);
                // Default time format; trend charts with one trend count show time only, and
                // candle charts choose date, time with seconds, or month-day time from their
                // period.
                string time = curTime.ToString("MM-dd HH:mm");
                if (CurChartFunction.DataProvider.IsTrend)
                {
                    if (CurChartFunction.DataProvider.TrendDataCollection
                        .GetGlobalMultipleTrendCount() == 1)
                        time = curTime.ToString("HH:mm");
                }
                if (CurChartFunction.DataProvider.IsCandle)
                {
                    if (CurChartFunction.DataProvider.CandleDataCollection
                        .KlinePeriod.IsOverDay)
                        time = curTime.ToString("yyyy-MM-dd");
                    else if (CurChartFunction.DataProvider.CandleDataCollection
                        .KlinePeriod.IsSecond)
                        time = curTime.ToString("HH:mm:ss");
                    else time = curTime.ToString("MM-dd HH:mm");
                }
                AnchorPointValueWindow.GetInstance().SetValue(time, value);
                Canvas myCanvas = CurChartFunction.CurrentCanvas;
                // Dpi缩放比
                float scale = (float)Weldalio.UI.WeldalioOSHelpers.GetDpiScale();
                // Screen coordinates from PointToScreen are divided by the DPI scale to get the
                // position used for the popup.
                var ptWin = new System.Windows.Point(myCanvas.PointToScreen(point).X / scale, myCanvas.PointToScreen(point).Y / scale);

                // 悬浮框的宽高
                var AW = AnchorPointValueWindow.GetInstance().ActualWidth == 0 ? 140 : AnchorPointValueWindow.GetInstance().ActualWidth;
                var AH = AnchorPointValueWindow.GetInstance().ActualHeight == 0 ? 50 : AnchorPointValueWindow.GetInstance().ActualHeight;
                // 右上角、右下角、正下
                if (graphic.Contains(point) || graphic.Contains(new Point(point.X + AW, point.Y + AH)) || graphic.Contains(new Point(point.X + AW, point.Y)))
                {
                    // If the line passes through the popup's default area to the lower right, the
                    // popup is moved above the handle by its height plus 5, and also left by its
                    // width plus 15 when the line crosses the upper right too.
                    ptWin.Y = ptWin.Y - AH - 5;
                    if (graphic.Contains(new Point(point.X + AW, point.Y - 5)))
                        ptWin.X = ptWin.X - AW - 15;
                }
                // 左下角
                else if (graphic.Contains(new Point(point.X + 10, point.Y + AH)))
                {
                    // Same shift when the line crosses the area just below the handle.
                    ptWin.Y = ptWin.Y - AH - 5;
                    if (graphic.Contains(new Point(point.X + 10, point.Y - 5)))
                        ptWin.X = ptWin.X - AW - 15;
                }
                // 获取锚点的屏幕对象
                var rectScreen = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)ptWin.X, (int)ptWin.Y));

                // Keeps the popup inside the working area of the screen at the handle. Example:
                // right edge 1920, width 140 and X 1850 give 1990, which is past the edge, so X
                // becomes 1770.
                if (ptWin.X + AW > rectScreen.Right)
                    ptWin.X = rectScreen.Right - AW - 10;
                if (ptWin.Y + AH > rectScreen.Bottom)
                    ptWin.Y = rectScreen.Bottom - AH - 10;
                AnchorPointValueWindow.GetInstance().ShowPointValueWindow(ptWin.X, ptWin.Y);

            }
            catch
            {
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
        }

        /// <summary>
        /// 获取锚点的实际时间
        /// </summary>
        private System.DateTime GetKeyPointDateTime(double ptX)
        {
            // Only candle charts extrapolate into the future; other charts always use the axis
            // lookup.
            if (CurChartFunction.IsCandle())
            {
                // X of the last bar; a handle further right lies past the data.
                double x = CurChartFunction.GetMouseXByIndex(CurChartFunction.GetXAxisCount() - 1);

                // 光标移动至未来
                if (ptX > x)
                {
                    // 以最后一个周期计算
                    DateTime endtime = CurChartFunction.GetDateTimeByIndex(CurChartFunction.GetXAxisCount() - 2);
                    // Year 1 is DateTime's minimum value, so the extrapolation is skipped when the
                    // second-to-last bar has no real date.
                    if (endtime.Year > 1)
                    {
                        // Extrapolation counts periods from the second-to-last bar. Example: that
                        // bar at x 500, stick width 6 plus interval 2 gives 8, and ptX 530 gives
                        // Round(30 / 8) = 4 periods after its date.
                        double beginx = CurChartFunction.GetMouseXByIndex(CurChartFunction.GetXAxisCount() - 2);
                        // K线图宽 + K线图间隔
                        double interval = CurChartFunction.GetStickInterval() + CurChartFunction.GetStickWidth();
                        //计算需要移动的数量
                        int fixCount = (int)Math.Round((ptX - beginx) / interval);
                        // 获取周期标记
                        var mark = CurChartFunction.GetPeriod().GetRealId();
                        return CurChartFunction.GetFuturePeriodDate(endtime, endtime, fixCount, mark);
                    }
                }
            }
            // Handles inside the data range, non-candle charts, and candle charts whose
            // second-to-last bar has no real date.
            return CurChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(ptX);
        }

        /// <summary>
        /// 设置为未选中状态
        /// </summary>
        /// <param name="graphics"></param>
        private void UnSelectedOtherGraphics(GraphicsBase graphics)
        {
            // Passing null deselects every line; _needRedraw is set only when a selection actually
            // changed.
            foreach (GraphicsBase gra in CurChartFunction.GraphicsList)
            {
                if (gra != graphics && gra.IsSelected)
                {
                    gra.IsSelected = false;
                    _needRedraw = true;
                }
            }
        }

        /// <summary>
        /// 鼠标移动设置不同的光标
        /// </summary>
        /// <param name="e"></param>
        /// <param name="point"></param>
        private bool MoveSetCursor(MouseEventArgs e, Point point)
        {
            // Runs only when neither left nor right button is held; the true return tells
            // OnMouseMove to stop before drag handling.
            if (e.LeftButton == MouseButtonState.Released
                && e.RightButton == MouseButtonState.Released)
            {
                Cursor retCursor = null;
                GraphicsBase retGraphics = null;
                bool selectedHandle = false;
                // If any unlocked line has a selected handle, the anchor popup is left as it is
                // during hover.
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++)
                {
                    GraphicsBase graphics = CurChartFunction.GraphicsList[i];
                    if (!graphics.Locked && graphics.SelectedHandleNumber > -1)
                    {
                        selectedHandle = true;
                    }
                }

                // Scans forward and stops at the first hit, so the lowest-index line under the
                // pointer decides the cursor: its handle cursor, SizeAll for the body, or the
                // default for a miss.
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++)
                {
                    GraphicsBase graphics = CurChartFunction.GraphicsList[i];

                    int handle = graphics.MakeHitTest(point);
                    if (handle > 0)
                    {
                        retCursor = graphics.GetHandleCursor(handle);
                        // 未选中直线显示锚点值
                        if (!selectedHandle)
                        {
                            SetAnchorPointValue(handle, graphics);
                        }
                    }
                    else if (handle == 0)
                    {
                        retCursor = Cursors.SizeAll;
                        // 未选中直线隐藏锚点值
                        if (!selectedHandle)
                        {
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        }
                    }
                    else
                    {
                        retCursor = HelperFunctions.DefaultCursor;

                        // 未选中直线且光标移出画线隐藏锚点值
                        if (!selectedHandle)
                        {
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        }
                    }
                    // When no line is hit, the default cursor from the last miss remains and the
                    // hovered line becomes null.
                    if (handle >= 0)
                    {
                        retGraphics = graphics;
                        break;
                    }
                    else
                    {
                        retGraphics = null;
                    }
                }

                // SetCursor runs only when the hovered line or the cursor changed since the last
                // hover event.
                if (retGraphics != _lastOverLine || _lastSetCursor != retCursor)
                {
                    CurChartFunction.SetCursor(retCursor);
                    _lastSetCursor = retCursor;
                }
                _lastOverLine = retGraphics;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 画线超出图表区域处理（不算X轴和Y轴区域）
        /// </summary>
        /// <param name="point"></param>
        private void FixOutofPlotArea(ref Point point)
        {
            // Clamping applies only during a drag; hover positions are left unchanged.
            if (_selectMode == ActionMode.ReSize || _selectMode == ActionMode.Move)
            {
                Rect rect = CurChartFunction.PlotAreaData().GetPlotArea();
                // Each out-of-range coordinate is pulled one pixel inside the plot rectangle.
                // Example: left edge 60 and X 40 give X 61.
                if (point.X < rect.Left || point.X > rect.Right
                    || point.Y < rect.Top || point.Y > rect.Bottom)
                {
                    if (point.X < rect.Left)
                    {
                        point.X = rect.Left + 1;
                    }

                    if (point.X > rect.Right)
                    {
                        point.X = rect.Right - 1;
                    }

                    if (point.Y < rect.Top)
                    {
                        point.Y = rect.Top + 1;
                    }

                    if (point.Y > rect.Bottom)
                    {
                        point.Y = rect.Bottom - 1;
                    }

                    // 移动鼠标到指定点
                    var p2 = CurChartFunction.CurrentCanvas.PointToScreen(point);
                    // The system cursor is moved to the clamped point so the pointer stays over
                    // the plot and the next delta starts from there.
                    WinApi.SetCursorPos((int)p2.X, (int)p2.Y);
                }
            }
        }
        #endregion
    }
}

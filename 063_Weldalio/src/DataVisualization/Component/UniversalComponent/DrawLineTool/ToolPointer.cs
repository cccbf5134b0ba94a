/*
 * Implements the pointer tool for chart drawing lines: selecting, dragging, resizing, the
 * right-click menu, and the hover cursor with its time/price tip. A left press hit-tests the
 * graphics in CurChartFunction.GraphicsList, checking handles before bodies. It records the result
 * in _selectMode, _resizedObject, _resizedObjectHandle and _movedObjects. Mouse moves then drag by
 * the pointer delta from LastPoint, or only update the cursor while no button is held. The release
 * writes the changed key points back, sets the drawing state, shows the toolbar and resets the
 * flags, so each drag depends on the down, move, up order.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.Sdk;
using Weldalio.UI.Theming;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 指针对象的画线工具 包括 移动和调整大小
    /// </summary>
    public class ToolPointer : Tool
    {
        /// <summary>
        /// One separator shared by every context menu built in InitMenuItems; it is added and
        /// removed by reference.
        /// </summary>
        private Separator _separator = new Separator();
        /// <summary>
        /// 鼠标动作类型
        /// </summary>
        private enum ActionMode
        {
            None,    //无动作
            Move,    //移动
            ReSize   //调整大小
        }

        /// <summary>
        /// Menu items are created once and reused; InitMenuItems clears their previous ContextMenu
        /// before adding them to a new one, because a WPF element can belong to only one parent.
        /// </summary>
        private MenuItem _copyMenu;
        private MenuItem _lockMenu;
        private MenuItem _deleteMenu;
        private MenuItem _propertyMenu;

        /// <summary>
        /// Set by OnMouseDown, read by OnMouseMove and FixOutofPlotArea, and reset to None by
        /// OnMouseUp.
        /// </summary>
        private ActionMode _selectMode = ActionMode.None;							//鼠标动作类型
        /// <summary>
        /// Filled on a body hit with every selected graphic, so one drag moves the whole selection.
        /// </summary>
        private List<GraphicsBase> _movedObjects = new List<GraphicsBase>(); //用鼠标拖动移动的图形
        private GraphicsBase _resizedObject = null;                     //用鼠标拖动调整大小的图形
        /// <summary>
        /// Kept until the next resize hit; OnMouseUp uses it to choose which key point to write for
        /// cross-period lines.
        /// </summary>
        private int _resizedObjectHandle = -1;                          //调整大小的句柄

        /// <summary>
        /// Remembered between moves so MoveSetCursor calls SetCursor only when the hovered graphic
        /// or the chosen cursor changes.
        /// </summary>
        private GraphicsBase _lastOverLine = null;
        private Cursor _lastSetCursor = null;

        /// <summary>
        /// Both flags are cleared on mouse down and mouse up; if either is true, OnMouseUp marks
        /// the selection modified and writes its points.
        /// </summary>
        private bool _graphicMoved = false;
        private bool _graphicResized = false;

        // 标记是否需要重绘，用于控制 CurChartFunction.RefreshDrawing() 的调用频率
        private bool _needRedraw = false;

        #region IChartFunction 成员
        /// <summary>
        /// Left-button handling happens here rather than on release, so that pressing to draw a
        /// line does not resize one.
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A hidden canvas means the chart is covered, so the press is ignored entirely.
            if (!CurChartFunction.CurrentCanvas.IsVisible) return; //被遮挡

            // Resets state from any earlier gesture, including CurrentState, which OnMouseUp later
            // compares with None.
            _graphicResized = false;
            _graphicMoved = false;
            _selectMode = ActionMode.None;
            CurChartFunction.CurrentState = DrawLineState.None;

            Point mousePresentPoint = e.GetPosition(CurChartFunction.CurrentCanvas);
            double plotAreaBottom = CurChartFunction.Containers.GetPlotAreaData().GetPlotArea().Bottom;
            double plotAreaTop = CurChartFunction.Containers.GetPlotAreaData().GetPlotArea().Top;
            // Only the vertical range is checked; a press above or below the plot area is dropped
            // before any hit test.
            if (mousePresentPoint.Y < plotAreaTop || mousePresentPoint.Y > plotAreaBottom) return; //超出绘图区

            if (e.ChangedButton == MouseButton.Left) //画线对象处理放到OnMouseDown中，避免左键画线时画线被调整大小
            {
                var selectedGraphic = CurChartFunction.GraphicsList.Find(x => x.IsSelected);
                if (selectedGraphic != null)
                {
                    CurChartFunction.NotifyCrossLine();
                }
                // Resize runs first and may set _selectMode to ReSize; OnMouseDownHandleMove acts
                // only while it is still None, so a handle hit wins over a body hit.
                OnMouseDownHandleResize(mousePresentPoint);
                OnMouseDownHandleMove(mousePresentPoint);
                //拖动时隐藏图形对象工具窗口
                HideHoverWindows();
                //点击空白处 隐藏画线tip
                DrawlineManager.GetInstance().UnselectedOtherGraphics(CurChartFunction);

                // Baseline for the first drag delta in OnMouseMove.
                LastPoint = mousePresentPoint;

                // 解决被选中的画线变成非选中状态时画线外观不刷新的问题
                if (_needRedraw)
                {
                    // The down handlers set _needRedraw whenever a selection or handle state
                    // changed, so one refresh covers them all.
                    _needRedraw = false;
                    CurChartFunction.RefreshDrawing();
                }
            }
        }

        public override void OnMouseMove(ChartEventArgs e)
        {
            // RealEventArgs is expected to hold WPF mouse arguments, since the position and button
            // states are read from it.
            MouseEventArgs mouseArg = e.RealEventArgs as MouseEventArgs;
            
            //1. 如果 GraphicsList 为空就没必要进行后续操作
            if (CurChartFunction.GraphicsList.Count == 0) return;
            
            // Uses the same canvas coordinates as LastPoint, so the difference is a canvas-space
            // delta.
            Point mousePresentPoint = mouseArg.GetPosition(CurChartFunction.CurrentCanvas);

            //避免在同一位置的鼠标移动事件还要进行这部分的操作
            if (mousePresentPoint.Equals(LastPoint)) return;
            
            // Becomes true when the middle or right button is down; the hover and drag paths are
            // then both skipped.
            var mouseOperationHandled = false;

            #region HandleOthersOperation
            // 如果按下了中键或右键，则返回默认光标
            if (mouseArg.MiddleButton == MouseButtonState.Pressed ||
                mouseArg.RightButton == MouseButtonState.Pressed)
            {
                // A middle or right drag only restores the default cursor; no graphic is touched.
                CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                mouseOperationHandled = true;
            }
            #endregion

            #region MouseHoverAndSetCursor
            // MoveSetCursor returns true whenever both left and right are released, so the drag
            // code below runs only while the left button is held.
            if (!mouseOperationHandled && MoveSetCursor(mouseArg, mousePresentPoint))
            {//当鼠标移动到画线对象上时会改变光标样式，所以函数不为空
                //dont'RefreshDrawing为了画线对象干扰，只是设置指针
                return;
            }
            #endregion

            // Each call adds the delta since the last move event. For example, LastPoint (100,200)
            // and a clamped pointer at (110,195) give deltaX 10 and deltaY -5.
            if (!mouseOperationHandled)
            {
                // Clamping comes before the delta, so a pointer dragged outside the plot area
                // moves the graphic only up to the edge.
                FixOutofPlotArea(ref mousePresentPoint);
                var deltaX = mousePresentPoint.X - LastPoint.X;
                var deltaY = mousePresentPoint.Y - LastPoint.Y;

                // Updated before the graphics move, so the next event measures from this clamped
                // point.
                LastPoint = mousePresentPoint;
                #region 1. 如果 _selectMode 是 ReSize 且 _resizedObject 不为空，这次的大部分操作都是重复的
                
                // _resizedObject is set only by a handle hit in OnMouseDownHandleResize.
                if (_selectMode == ActionMode.ReSize && _resizedObject != null)
                {
                    if (!_resizedObject.Locked)
                    {
                        // Clears the shown handle while dragging; OnMouseDownShowContextMenu and
                        // MoveSetCursor read SelectedHandleNumber.
                        _resizedObject.SelectedHandleNumber = -1;
                        DrawlineManager.GetInstance().IsSelectedMoving = true;

                        // A graffiti line is translated as a whole even when grabbed by a handle,
                        // and it is flagged as moved so OnMouseUp takes the move branch and writes
                        // all its points.
                        if (_resizedObject is GraphicsGraffitiLine)
                        {
                            /*修复Bug：182469 【画线工具】【360测试】【7.7.11】【A7】【】【】【拖动时会拖动到下个周期和个股上】【拖动时会拖动到下个周期和个股上】
                             * 画线不是自动计算出来的，所以需要重新dragWholeDrawline
                             **/
                            _graphicMoved = true;
                            // Keeps OnMouseUp out of the resize branch for graffiti lines.
                            _graphicResized = false; // 去掉 resize，保留前面两个 Bug 处理修复效果
                           
                            _resizedObject.DragWholeDrawline(deltaX, deltaY);
                        }
                        else
                        {
                            _graphicResized = true;
                            
                            // Other line types move only the grabbed handle to the clamped pointer
                            // position.
                            _resizedObject.MoveHandleTo(mousePresentPoint, _resizedObjectHandle);
                        }
                        // The handle's time/price tip is hidden while the handle moves, since its
                        // values are stale.
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    }
                    else
                    {
                        // A locked graphic does not change; a tip box asks to unlock it, and this
                        // repeats on every move event of the drag.
                        DrawlineManager.GetInstance().IsSelectedMoving = false;
                        DrawlineManager.GetInstance().ShowUnlockTipBox("Common.TipBox.UnLockDrawline", "");
                        CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                    }
                }
                #endregion

                #region 2.如果 _selectMode 是 Move
                //mouseDown之后，执行此流程
                //2. 画线对象可能会有多个
                if (_selectMode == ActionMode.Move)
                {
                    // Locked graphics in the selection show the unlock tip, while unlocked ones
                    // still move by the same delta.
                    foreach (GraphicsBase graphic in _movedObjects)
                    {
                        if (!graphic.Locked)
                        {
                            DrawlineManager.GetInstance().IsSelectedMoving = true;
                            _graphicMoved = true; // 记录已经移动的标记
                            graphic.DragWholeDrawline(deltaX, deltaY);
                            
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
                #endregion

                // The chart redraws only after a graphic actually changed, not on every move
                // event.
                if ((_graphicResized || _graphicMoved))
                    CurChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Finishes a gesture: handles the right-click menu, saves the geometry of selected
        /// graphics, and rebuilds the hover toolbar.
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            // When the context menu opens, the save and toolbar steps are skipped, and so is the
            // flag reset at the end.
            Point mousePresentPoint = e.GetPosition(CurChartFunction.CurrentCanvas);
            //如果画的是等轨线或平行四边形,则按下鼠标右键不需要进入以下情况,直接走是否OnMouseDownShowContextMenu里的代码进行处理
            if (OnMouseDownShowContextMenu(e, mousePresentPoint))
            {
                e.Handled = true;
                return;
            }

            // Collects the selection for the toolbar, unless a line is still being drawn.
            List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
            //更新graphic 的坐标
            foreach (GraphicsBase graphic in CurChartFunction.GraphicsList)
            {
                if (graphic.IsSelected)
                {
                    // A move shifts every point, so all key points are written, using the
                    // cross-period form for cross-period lines.
                    if (_graphicMoved)
                    {
                        //被创建过画线，所有的画线对象都需要保存
                        graphic.Modified = true;
                        // The cross-period choice repeats in the resize branch; both flags cannot
                        // be true together, so the move branch wins.
                        if (graphic.IsCrossPeriodLine)
                        {
                            graphic.KeyPointToXmlPointCrossPeriod(-1);
                        }
                        else
                        {
                            graphic.KeyPointToXmlPoint(-1);
                        }                       
                    }
                    else if (_graphicResized)
                    {
                        // For a resize of a cross-period line, only the grabbed point is written,
                        // at handle minus one; for example, handle 3 writes index 2.
                        graphic.Modified = true;
                        if (graphic.IsCrossPeriodLine)
                        {
                            // Rectangle-based shapes pass -1, like the move path, since one handle
                            // changes more than one stored point.
                            if (graphic is GraphicsRectangleBase)
                            {
                                graphic.KeyPointToXmlPointCrossPeriod(-1);
                            }
                            else if (graphic is Graphics3LangLine || graphic is Graphics5LangLine || graphic is Graphics8LangLine)
                            {
                                // On the 3-, 5- and 8-line shapes, handle 2 passes -1 and every
                                // other handle maps to handle minus one.
                                if (_resizedObjectHandle == 2)
                                {
                                    graphic.KeyPointToXmlPointCrossPeriod(-1);
                                }
                                else
                                {
                                    graphic.KeyPointToXmlPointCrossPeriod(_resizedObjectHandle - 1);
                                }
                            }
                            else
                            {
                                graphic.KeyPointToXmlPointCrossPeriod(_resizedObjectHandle - 1);
                            }
                        }
                        else
                        {
                            // Non-cross-period lines always pass -1 after a resize.
                            graphic.KeyPointToXmlPoint(-1);
                        }
                    }

                    // Graphics are left out of the toolbar while CurrentState is Drawing or
                    // DrawingThirdPoint.
                    if (CurChartFunction.CurrentState != DrawLineState.Drawing && CurChartFunction.CurrentState != DrawLineState.DrawingThirdPoint)
                        selectedGraphics.Add(graphic);
                }
            }
            if (_graphicMoved || _graphicResized)
            {
                // Only a state still at None (as set on mouse down) becomes OverAndSelected; a
                // state set during the gesture is kept.
                if (CurChartFunction.CurrentState == DrawLineState.None)
                    CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
            }
            //移动或者调整大小之后再显示工具栏
            Window wind = Window.GetWindow(CurChartFunction.CurrentCanvas);
            //调整大小或移动后则重新显示
            DrawlineHoverToolBarWindow.GetInstance().ShowToolBar(selectedGraphics, CurChartFunction, wind);
            // Reset so the next hover or move starts with no drag in progress.
            _graphicResized = false;
            _graphicMoved = false;
            _selectMode = ActionMode.None;
        }

        //按鼠标右键显示菜单
        public bool OnMouseDownShowContextMenu(MouseButtonEventArgs e, Point point)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                // The menu acts on every selected graphic, not only the one under the pointer.
                List<GraphicsBase> graphics = new List<GraphicsBase>();
                GraphicsBase selectgraphic = null;
                foreach (GraphicsBase graphic in CurChartFunction.GraphicsList)
                {
                    if (graphic.IsSelected)
                    {
                        graphics.Add(graphic);
                        // If several selected graphics contain the point, the last one in list
                        // order becomes the menu target.
                        if (graphic.Contains(point))
                        {
                            selectgraphic = graphic;
                        }

                        // Any shown handle on a selected graphic is cleared, with a redraw each
                        // time, before the menu opens.
                        if (graphic.SelectedHandleNumber > 0)
                        {
                            graphic.SelectedHandleNumber = -1;
                            CurChartFunction.RefreshDrawing();
                        }
                    }
                }
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                // A right-click away from every selected graphic returns false, so OnMouseUp goes
                // on with its normal release handling.
                if (selectgraphic != null)
                {
                    InitMenuItems(selectgraphic,graphics);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region 右键菜单
        /// <summary>
        /// Copies through the chart function, then sends action code 25203 with the path of menu
        /// labels ending in the copy label.
        /// </summary>
        private void _copyMenu_Click(object sender, RoutedEventArgs e)
        {
            CurChartFunction.CopyDrawline();
            // The last element names the action; the other handlers build the same array with a
            // different last label.
            var eventValue = new[]
            {
                "个股",
                "图表",
                "画线",
                "右键菜单",
                "复制"
            };
            WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, eventValue);
        }

        /// <summary>
        /// The menu header decides the action: only the exact header "锁定" locks, and any other
        /// header, such as "解锁" with or without a quoted name, unlocks.
        /// </summary>
        private void _lockMenu_Click(object sender, RoutedEventArgs e)
        {
            bool isLock = false;
            List<GraphicsBase> unLockedGraphics = new List<GraphicsBase>();
            if ((sender as MenuItem).Header.ToString() == "锁定")
            {
                isLock = true;
            }
            else
            {
                isLock = false;
            }

            // Applies to every selected graphic, not just the right-clicked one, and marks each
            // modified so it is saved.
            foreach (GraphicsBase graphic in CurChartFunction.GraphicsList)
            {
                if (graphic.IsSelected)
                {
                    if (isLock)
                    {
                        graphic.Locked = true;
                    }
                    else
                    {
                        graphic.Locked = false;
                        // Only unlocked graphics are collected; locking passes an empty list, so
                        // the toolbar gets no graphics.
                        unLockedGraphics.Add(graphic);
                    }
                    graphic.Modified = true;
                }
            }

            CurChartFunction.RefreshDrawing();
            // Saves right away instead of waiting for a later mouse-up.
            DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
            Window wind = Window.GetWindow(CurChartFunction.CurrentCanvas);
            DrawlineHoverToolBarWindow.GetInstance().ShowToolBar(unLockedGraphics, CurChartFunction, wind);
            var eventValue = new[]
            {
                "个股",
                "图表",
                "画线",
                "右键菜单",
                isLock ? "锁定" : "解锁"
            };
            WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, eventValue);
        }

        /// <summary>
        /// The target graphic comes from the item's Tag, set in InitMenuItems to the graphic under
        /// the pointer.
        /// </summary>
        private void PropertyMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mItem = sender as MenuItem;
            if (mItem != null)
            {
                // If Tag is not a GraphicsBase, null is passed on to SetDrawlineProperty.
                GraphicsBase graphics = mItem.Tag as GraphicsBase;
                CurChartFunction.SetDrawlineProperty(graphics);
            }
            var eventValue = new[]
            {
                "个股",
                "图表",
                "画线",
                "右键菜单",
                "画线属性"
            };
            WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, eventValue);
        }

        /// <summary>
        /// DeleteGraphics(true) is called on the chart function; which graphics it removes is
        /// decided there.
        /// </summary>
        private void DeleteLineMenu_Click(object sender, RoutedEventArgs e)
        {
            CurChartFunction.DeleteGraphics(true);
            var eventValue = new[]
            {
                "个股",
                "图表",
                "画线",
                "右键菜单",
                "删除"
            };
            WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, eventValue);
        }
        #endregion

        #region OnMouseDown各个行为

        /// <summary>
        /// Hit-tests selected, unlocked graphics from the end of the list, so the last added
        /// graphic is tested first.
        /// </summary>
        private void OnMouseDownHandleResize(Point point)
        {
            int resizeHandle = -1;

            for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
            {
                GraphicsBase graphic = CurChartFunction.GraphicsList[i];
                if (graphic.IsSelected && !graphic.Locked)
                {
                    // A result above zero is a handle number, and zero is a body hit;
                    // OnMouseDownHandleMove relies on that zero.
                    resizeHandle = graphic.MakeHitTest(point);

                    // The tip window is hidden and then rebuilt for the grabbed handle, because
                    // SetAnchorPointValue does nothing while the window is still visible.
                    if (resizeHandle > 0) //如果鼠标在句柄上 显示句柄点坐标
                    {
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        graphic.SelectedHandleNumber = resizeHandle;
                        this.SetAnchorPointValue(resizeHandle, graphic);
                    }
                    else if (graphic.SelectedHandleNumber > 0)
                    { //当开始点击的时候，就直接需要将其余被选中的画线对象隐藏句柄
                        graphic.SelectedHandleNumber = -1;
                        _needRedraw = true;
                    }

                    // With Ctrl held, a handle hit shows its handle but does not start a resize.
                    if (resizeHandle > 0 && Keyboard.Modifiers != ModifierKeys.Control)
                    {
                        _selectMode = ActionMode.ReSize;
                        // The loop keeps going, but UnSelectedOtherGraphics clears IsSelected on
                        // the rest. So for any two hits, the one later in the list is the one
                        // resized.
                        _resizedObject = graphic;
                        _resizedObjectHandle = resizeHandle;

                        //如果是调整大小的对象，取消其他对象的选择
                        UnSelectedOtherGraphics(graphic);
                        _needRedraw = true;
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.Selected;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when no resize started; it picks the last added graphic whose body (hit result
        /// 0) is under the point.
        /// </summary>
        private void OnMouseDownHandleMove(Point point)
        {
            GraphicsBase graphic = null;
            if (_selectMode == ActionMode.None)
            {
                _movedObjects.Clear();
                for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
                {
                    GraphicsBase tmpGraphic = CurChartFunction.GraphicsList[i];
                    if (tmpGraphic.MakeHitTest(point) == 0)
                    {
                        graphic = tmpGraphic;
                        break;
                    }
                }

                // A body hit starts a move even if Ctrl deselects the graphic; _movedObjects then
                // holds only the graphics still selected.
                if (graphic != null) //如果冗余的有多条线 则移动最后添加的那条线
                {
                    _selectMode = ActionMode.Move;
                    if (graphic.IsSelected)
                    {
                        //如果已被选择，取消其选择状态
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            // Ctrl-click on a selected graphic toggles it off; without Ctrl it
                            // stays selected and the whole selection moves.
                            graphic.IsSelected = false;
                            _needRedraw = true;
                        }
                    }
                    else
                    {
                        //如果未被选择，设为被选择状态
                        graphic.IsSelected = true;
                        // A plain click replaces the selection with this graphic, and Ctrl-click
                        // adds it to the selection.
                        if (Keyboard.Modifiers != ModifierKeys.Control)
                        {
                            UnSelectedOtherGraphics(graphic);
                        }
                        _needRedraw = true;
                    }
                    ///修改问题: [【画线功能】【bug】鼠标移动到线条上再移开，线条就消失了]
                    CurChartFunction.SetCursor(Cursors.SizeAll);
                    // Replaces the list cleared above with the selection as it stands after the
                    // toggle.
                    _movedObjects =
                       CurChartFunction.GraphicsList.FindAll(g => g.IsSelected == true);
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.Selected;
                }
                else
                {
                    // Clicking empty space without Ctrl passes null, so no graphic matches and
                    // every selected graphic is unselected.
                    if (Keyboard.Modifiers != ModifierKeys.Control)
                    {
                        UnSelectedOtherGraphics(graphic);
                    }
                }
            }
        }

        #endregion

        #region 右键菜单初始化

        /// <summary>
        /// Builds a new ContextMenu on each right-click: copy, lock/unlock, delete, then a
        /// separator and properties; the menu opens at the mouse.
        /// </summary>
        private void InitMenuItems(GraphicsBase graphics , List<GraphicsBase> selectedGraphics)
        {
            ContextMenu menu = new ContextMenu();
            if (_copyMenu == null)
            {
                _copyMenu = new MenuItem();
                _copyMenu.Click += _copyMenu_Click;              
            }
            // The item is detached from its last menu before reuse; otherwise adding it again
            // would fail because it still has a parent.
            if (_copyMenu.Parent != null)
                (_copyMenu.Parent as ContextMenu).Items.Clear();
            // Copy is offered unless every selected graphic is a graffiti line.
            bool isAllGraffiti = true;
            foreach (var graphic in selectedGraphics)
            {
                if (!(graphic is GraphicsGraffitiLine))
                {
                    isAllGraffiti = false;
                }
            }
            if (!isAllGraffiti)
            {
                if (graphics != null && selectedGraphics.Count == 1)
                    _copyMenu.Header = "复制“" + graphics.Name + "”";
                else
                    _copyMenu.Header = "复制";
                _copyMenu.Tag = graphics;
                menu.Items.Add(_copyMenu);
            }
            //锁定菜单
            if (_lockMenu == null)
            {
                _lockMenu = new MenuItem();
                _lockMenu.Click += _lockMenu_Click;
            }
            // With one selected graphic, the header follows its own lock state and names it when
            // offering unlock. With several, "锁定" is shown if any is unlocked, and "解锁" only if
            // all are locked.
            if (graphics != null && selectedGraphics.Count == 1)
            {
                if (graphics.Locked)
                {
                    _lockMenu.Header = "解锁" + "“" + graphics.Name + "”";
                }
                else
                {
                    _lockMenu.Header = "锁定";
                }
            }
            else
            {
                // The name reads as the reverse of its meaning: it becomes true as soon as one
                // unlocked graphic is found.
                bool isAllUnLocked = false;
                foreach (GraphicsBase graphic in selectedGraphics)
                {
                    if (!graphic.Locked)
                    {
                        _lockMenu.Header = "锁定";
                        isAllUnLocked = true;
                        break; 
                    }
                }
                if (!isAllUnLocked)
                    _lockMenu.Header = "解锁";
            }
            if (_lockMenu.Parent != null)
                (_lockMenu.Parent as ContextMenu).Items.Clear();
            _lockMenu.Tag = graphics;
            menu.Items.Add(_lockMenu);
            //删除菜单
            if (_deleteMenu == null)
            {
                _deleteMenu = new MenuItem();
                // Fixed headers are set only when the item is first created; copy and lock headers
                // are set again on each build.
                _deleteMenu.Header = "删除";
                _deleteMenu.Click += DeleteLineMenu_Click;
            }
            if (_deleteMenu.Parent != null)
                (_deleteMenu.Parent as ContextMenu).Items.Clear();
            _deleteMenu.Tag = graphics;
            menu.Items.Add(_deleteMenu);
            //增加分割线
            menu.Items.Add(_separator);
            //画线属性                   
            if (_propertyMenu == null)
            {
                _propertyMenu = new MenuItem();
                _propertyMenu.Header = "画线属性";
                _propertyMenu.Click += PropertyMenu_Click;
            }
            if (_propertyMenu.Parent != null)
                (_propertyMenu.Parent as ContextMenu).Items.Clear();
            _propertyMenu.Tag = graphics;
            menu.Items.Add(_propertyMenu);

            //隐藏不支持画线属性的画线属性菜单
            if (selectedGraphics.Count > 1 || graphics is GraphicsGraffitiLine)
            {
                menu.Items.Remove(_propertyMenu);
                menu.Items.Remove(_separator);
            }

            menu.Placement = PlacementMode.MousePoint;
            menu.IsOpen = true;
        }

        #endregion

        /// <summary>
        /// With nothing selected, it hides the toolbar and tip windows; otherwise it calls
        /// NotifyCrossLine instead.
        /// </summary>
        private void HideHoverWindows()
        {
            List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
            foreach (GraphicsBase graphics in CurChartFunction.GraphicsList)
            {
                // The Contains check keeps a graphic listed twice in GraphicsList from being
                // counted twice.
                if (graphics.IsSelected && !selectedGraphics.Contains(graphics))
                {
                    selectedGraphics.Add(graphics);
                }
            }
            if (selectedGraphics.Count == 0)
            {
                //进入画线状态，隐藏画线调整窗口
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
            else
            {
                CurChartFunction.NotifyCrossLine();
            }
        }

        // 显示当前控制点时间和价格
        private void SetAnchorPointValue(int n, GraphicsBase graphic)
        {
            try
            {
                // 在体验区域或者AnchorPointValueWindow已经显示时不显示句柄时间价格
                if (CurChartFunction.IsDeputyChart || AnchorPointValueWindow.GetInstance().IsVisible)
                    return;
                Point point = graphic.GetHandle(n).Point;
                string price = CurChartFunction.GetYValueByMouseY(point.Y).ToString(CurChartFunction.GetDigit());
                DateTime date = CurChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(point.X);
                var strDate = date.ToString("MM-dd HH:mm");
                // Default format is month-day and time. A single-day trend view shows time only,
                // and candle periods show a date for periods of a day or more, or seconds for
                // second periods.
                if (CurChartFunction.DataProvider.IsTrend && CurChartFunction.DataProvider.trendDataCollection.GetGlobalMultipleTrendCount() == 1)
                {
                    strDate = date.ToString("HH:mm");
                }
                if (CurChartFunction.DataProvider.IsCandle)
                {
                    if (CurChartFunction.DataProvider.candleDataCollection.KlinePeriod.IsOverDay)
                    {
                        strDate = date.ToString("yyyy-MM-dd");
                    }
                    else if (CurChartFunction.DataProvider.candleDataCollection.KlinePeriod.IsSecond)
                    {
                        strDate = date.ToString("HH:mm:ss");
                    }
                    else
                    {
                        strDate = date.ToString("MM-dd HH:mm");
                    }
                }
                List<AnchorPointValueModel> anchorValue = new List<AnchorPointValueModel>();
                anchorValue.Add(new AnchorPointValueModel { Name = "时间：", Value = strDate }); // 时间放到第一行，价格放到第二行
                anchorValue.Add(new AnchorPointValueModel { Name = "价格：", Value = price });
                AnchorPointValueWindow.GetInstance().SetContentStyle(Orientation.Vertical); //纵向显示
                AnchorPointValueWindow.GetInstance().SetValue(anchorValue);

                var hoverDisplayContainer = CurChartFunction.CurrentCanvas;
                //屏幕分辨率
                float dpi = (float)WeldalioOSHelpers.GetDpiScale();

                // Screen coordinates are divided by the DPI scale; for example, a screen X of 300
                // at scale 1.5 becomes 200.
                Point screenPoint = new Point( hoverDisplayContainer.PointToScreen(point).X / dpi,
                                               hoverDisplayContainer.PointToScreen(point).Y / dpi);
                
                // Before the window is first measured its size reads 0, so 140 by 50 is used for
                // placement.
                double width = AnchorPointValueWindow.GetInstance().ActualWidth == 0 ? 140 : AnchorPointValueWindow.GetInstance().ActualWidth;
                double height = AnchorPointValueWindow.GetInstance().ActualHeight == 0 ? 50 : AnchorPointValueWindow.GetInstance().ActualHeight;

                // If the graphic covers the point or the tip's right-hand corners, the tip moves
                // up by its height plus 5. It also shifts left by width plus 15 when the spot just
                // above on the right is covered too.
                if (graphic.Contains(point)
                    || graphic.Contains(new Point(point.X + width, point.Y + height))
                    || graphic.Contains(new Point(point.X + width, point.Y)))
                {
                    screenPoint.Y -= height + 5;//画线占用空间则向其上方移动
                    if (graphic.Contains(new Point(point.X + width, point.Y - 5)))
                    {
                        screenPoint.X -= width + 15; //右上方有画线则再往左移动
                    }
                }
                else if (graphic.Contains(new Point(point.X + 10, point.Y + height)))
                {
                    screenPoint.Y -= height + 5;
                    if (graphic.Contains(new Point(point.X + 10, point.Y - 5)))
                    {
                        screenPoint.X -= width + 15;
                    }
                }
                /// 修改问题: [【画线工具】【BUG】数值显示在屏幕外] 因为最后返回的是rect, 所以加上Screen.Width 和 Screen.Height
                System.Drawing.Rectangle screenRect = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y));

                // Keeps the tip inside the working area with a 10 margin. For example, with Right
                // 1920, width 140 and X 1850, X becomes 1920 - 140 - 10 = 1770.
                if (screenPoint.X + width > screenRect.Right)
                {
                    screenPoint.X = screenRect.Right - width - 10; //距离右侧10的边距
                }
                if (screenPoint.Y + height > screenRect.Bottom)
                {
                    screenPoint.Y = screenRect.Bottom - height - 10;
                }
                AnchorPointValueWindow.GetInstance().ShowPointValueWindow(screenPoint.X, screenPoint.Y);
            }
            catch 
            {
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
        }


        /// <summary>
        /// 取消其他画线对象的选择
        /// </summary>
        /// <param name="graphics">需要保留选择状态的对象</param>
        private void UnSelectedOtherGraphics(GraphicsBase graphics)
        {
            foreach (GraphicsBase item in CurChartFunction.GraphicsList)
            {
                if (item != graphics)
                {
                    if (item.IsSelected)
                    {
                        item.IsSelected = false;
                        _needRedraw = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true, and handles hovering, whenever both left and right are released; with
        /// either pressed it returns false so OnMouseMove can drag.
        /// </summary>
        private bool MoveSetCursor(MouseEventArgs e, Point point)
        {
            //Left、Right 鼠标左、右键是否按下   鼠标移动(需要设置鼠标位置未鼠标放下的点吧)再设置鼠标样式
            if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released)
            {
                Cursor cur = null;
                GraphicsBase overGraphics = null;
                //如果有画线对象选中，画线工具点击再拖动再离开后画线工具窗口隐藏、光标变为指针工具光标、画线工具窗口显示一条线都没被选中
                //指针工具 鼠标是光标移动到画线对象上
                bool isSelect = false;
                // isSelect becomes true if any unlocked graphic has SelectedHandleNumber of 0 or
                // more; the tip window is then left alone.
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++)
                {
                    GraphicsBase graphic = CurChartFunction.GraphicsList[i];
                    if ( !graphic.Locked && graphic.SelectedHandleNumber > -1)
                    {
                        isSelect = true;
                    }
                }
                // Scans in list order and stops at the first handle or body hit. With no hit, cur
                // is the default cursor from the last graphic tested and overGraphics stays null.
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++)
                {
                    GraphicsBase graphic = CurChartFunction.GraphicsList[i];
                    int handle = graphic.MakeHitTest(point);
                    if (handle > 0)
                    {
                        // Each graphic supplies the cursor for its own handle; a body hit uses the
                        // four-way move cursor.
                        cur = graphic.GetHandleCursor(handle);
                        if (!isSelect)
                            SetAnchorPointValue(handle, graphic);
                    }
                    else if (handle == 0)
                    {
                        cur = Cursors.SizeAll;
                        if (!isSelect)
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    }
                    else
                    {
                        cur = HelperFunctions.DefaultCursor;
                        if(!isSelect)
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    }
                    if (handle >= 0)
                    {
                        overGraphics = graphic;
                        break;
                    }
                    overGraphics = null;
                }

                //指明光标要改变样式
                if (overGraphics != _lastOverLine || _lastSetCursor != cur)
                {
                    CurChartFunction.SetCursor(cur);
                    _lastSetCursor = cur;
                }
                _lastOverLine = overGraphics; //最近一次鼠标经过的画线对象

                
                return true;
            }

            return false;
        }

        /// <summary>
        /// 修改画线超出时的位置
        /// </summary>
        /// <param name="point"></param>
        private void FixOutofPlotArea(ref Point point)
        {
            if (_selectMode == ActionMode.ReSize || _selectMode == ActionMode.Move)
            {
                Rect rect = CurChartFunction.PlotAreaData().GetPlotArea();
                //如果鼠标现在的位置，移动到了图形区域的外面
                if (point.X < rect.Left || point.X > rect.Right || point.Y < rect.Top || point.Y > rect.Bottom)
                {
                    if (point.X < rect.Left) point.X = rect.Left + 1;
                    if (point.X > rect.Right) point.X = rect.Right - 1;
                    if (point.Y < rect.Top) point.Y = rect.Top + 1;
                    if (point.Y > rect.Bottom) point.Y = rect.Bottom - 1;

                    // The clamped canvas point is converted to screen coordinates because
                    // SetCursorPos works in screen space.
                    Point presentPoint = CurChartFunction.CurrentCanvas.PointToScreen(point);
                    WinApi.SetCursorPos((int)presentPoint.X, (int)presentPoint.Y);
                }
            }
        }
    }
}

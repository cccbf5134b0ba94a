/*
 * Provides the pointer tool of the chart's line-drawing layer, which selects, moves and resizes
 * drawn graphics with the mouse and opens a right-click menu for them. A press hit-tests the
 * graphics list, first for handles and then for bodies, to choose a resize or move mode and the
 * objects affected. A move with no left or right button held only updates the cursor and the
 * anchor-value popup. A move with the left button held drags by the offset from LastPoint and
 * keeps the pointer inside the plot area. A release writes moved or resized graphics back to their
 * stored points, updates the drawing state and shows the hover toolbar for the selection. The
 * mode, the dragged objects and the moved/resized flags are set on press or move and cleared on
 * release, and _needRedraw collects selection changes so that a press refreshes the drawing only
 * once.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.UI.Theming;
using Weldalio.Util;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.Measurablity;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Uses the base Tool members CurChartFunction, the chart it edits, and LastPoint, the
    /// reference position for drag offsets.
    /// </summary>
    public class ToolPointer : Tool
    {
        #region Private fields

        /// <summary>
        /// The menu items are created on the first right-click in InitMenuItems and reused
        /// afterwards. Each new menu first clears the items of the menu that held them, because a
        /// WPF element can be in only one parent's items at a time.
        /// </summary>
        private MenuItem _copyMenu;

        private MenuItem _lockMenu;

        private MenuItem _deleteMenu;

        private MenuItem _propertyMenu;

        /// <summary>
        /// Chosen on mouse down. While it is None, neither drag branch in OnMouseMove runs, and
        /// OnMouseUp resets it to None.
        /// </summary>
        private ActionMode _selectMode;

        /// <summary>
        /// The graphic whose handle was grabbed when the ReSize mode was chosen.
        /// </summary>
        private GraphicsBase _resizedObject;

        /// <summary>
        /// Positive handle number from MakeHitTest. OnMouseUp reads it to choose the point index
        /// written back for cross-period lines.
        /// </summary>
        private int _resizedObjectHandle;

        /// <summary>
        /// Shared by every menu, and removed together with the property item when that item is not
        /// offered.
        /// </summary>
        private Separator _separator = new Separator();

        /// <summary>
        /// Holds all graphics that are selected once a body hit starts a move, including graphics
        /// selected earlier. It is rebuilt with FindAll, so a Ctrl-click that deselects the hit
        /// graphic leaves that graphic out.
        /// </summary>
        private List<GraphicsBase> _movedObjects = new List<GraphicsBase>();

        /// <summary>
        /// Together with _lastSetCursor, lets MoveSetCursor call SetCursor only when the hovered
        /// graphic or the chosen cursor changes.
        /// </summary>
        private GraphicsBase _lastOverLine;

        private Cursor _lastSetCursor = null;

        /// <summary>
        /// Set during a drag and read on mouse up to decide whether selected graphics must be
        /// written back.
        /// </summary>
        private bool _graphicMoved;
        private bool _graphicResized;
        /// <summary>
        /// Raised by the selection helpers when IsSelected or SelectedHandleNumber changes, so
        /// OnMouseDown refreshes the drawing once at the end.
        /// </summary>
        private bool _needRedraw;
        #endregion

        /// <summary>
        /// Action mode.
        /// </summary>
        private enum ActionMode
        {
            None,
            Move,
            ReSize
        }

        #region Event handlers

        /// <summary>
        /// Handle mouse down event to select graphics.
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A press on a hidden canvas is ignored, and the flags from the last gesture are left
            // untouched.
            if (CurChartFunction.CurrentCanvas.IsVisible == false)
            {
                return;
            }
            // Clears the per-gesture state first, so a drag from an earlier press cannot reach
            // this one. The early return below on a vertical miss still leaves this state cleared.
            _graphicResized = false;
            _graphicMoved = false;
            _selectMode = ActionMode.None;
            // The state is reset to None here. OnMouseUp raises it to OverAndSelected only if this
            // press leads to a move or resize.
            CurChartFunction.CurrentState = DrawLineState.None;
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);
            double yMax = CurChartFunction.GetPlotArea().Bottom;
            double yMin = CurChartFunction.GetPlotArea().Top;
            // Only the vertical range of the plot area is checked, so a press left or right of it
            // still goes on.
            if (point.Y < yMin || point.Y > yMax)
            {
                return;
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                // Notifies the cross line once if any graphic was already selected before this
                // press, and stops at the first one found.
                foreach (var chartFunction in CurChartFunction.GraphicsList)
                {
                    if (chartFunction.IsSelected)
                    {
                        CurChartFunction.NotifyCrossLine();
                        break;
                    }
                }
                // Resize is tested first. A handle hit sets ReSize, and OnMouseDownHandleMove acts
                // only while the mode is still None, so a handle wins over a body under the same
                // point.
                OnMouseDownHandleResize(point);
                OnMouseDownHandleMove(point);
                // Runs after both handlers so that hiding or keeping the toolbar follows the
                // selection as this press left it.
                HideHoverWindows();
                DrawlineManager.GetInstance().UnselectedOtherGraphics(CurChartFunction);
                // Becomes the origin for the first offset in OnMouseMove.
                LastPoint = point;
                if (_needRedraw)
                {
                    _needRedraw = false;
                    CurChartFunction.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// Handle mouse move event to resize or move graphics.
        /// </summary>
        /// <param name="mouseArgs"></param>
        public override bool OnMouseMove(MouseEventArgs mouseArgs)
        {
            // With no graphics there is nothing to hover over or drag.
            if (CurChartFunction.GraphicsList.Count == 0)
            {
                return false;
            }
            Point currentPoint = mouseArgs.GetPosition(CurChartFunction.CurrentCanvas);
            // A move event at the position already stored gives a zero offset, so it is skipped.
            if (currentPoint.Equals(LastPoint))
            {
                return false;
            }

            // A middle or right drag never edits graphics, and it puts the default cursor back.
            if (mouseArgs.MiddleButton == MouseButtonState.Pressed || mouseArgs.RightButton == MouseButtonState.Pressed)
            {
                CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                return false;
            }

            // MoveSetCursor returns true whenever the left and right buttons are both released.
            // Since the middle button was handled above, dragging goes on only while the left
            // button is held.
            if (MoveSetCursor(mouseArgs, currentPoint))
            {
                return false;
            }

            //如果超出Plot Area，将Mouse的位置指向PlotArea边界
            FixOutofPlotArea(ref currentPoint);

            // Offsets come from the clamped point. For example, LastPoint (100,50) and a current
            // point (112,47) give (12,-3), and storing the current point makes the next move
            // relative to it.
            double offsetX = currentPoint.X - LastPoint.X;
            double offsetY = currentPoint.Y - LastPoint.Y;
            LastPoint = currentPoint;

            // Resize
            if (_selectMode == ActionMode.ReSize && _resizedObject != null)
            {
                // A locked graphic is not changed. Instead each move event while the button is
                // held shows the unlock tip and the default cursor.
                if (!_resizedObject.Locked)
                {
                    // Clears the handle selection while dragging. MoveSetCursor treats any value
                    // above -1 as a handle in use.
                    _resizedObject.SelectedHandleNumber = -1;
                    DrawlineManager.GetInstance().IsSelectedMoving = true;
                    //拖动涂鸦线
                    if (_resizedObject is GraphicsGraffitiLine)
                    {
                        // A graffiti line moves as a whole even when it was grabbed by a handle.
                        // It counts as moved, so mouse up writes all its points back with -1.
                        _graphicMoved = true;
                        _graphicResized = false;
                        _resizedObject.DragWholeDrawline(offsetX, offsetY);
                    }
                    else
                    {
                        // Other graphics move only the grabbed handle, and they move it to the
                        // absolute clamped point rather than by the offset.
                        _graphicResized = true;
                        _resizedObject.MoveHandleTo(currentPoint, _resizedObjectHandle);
                    }

                    // Hides the value popup while a handle is dragged, because its figures no
                    // longer match the handle.
                    AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    
                }
                else
                {
                    DrawlineManager.GetInstance().IsSelectedMoving = false;
                    DrawlineManager.GetInstance().ShowUnlockTipBox("Common.TipBox.UnLockDrawline", "");
                    CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                }
            }
            //move
            if (_selectMode == ActionMode.Move)
            {
                // Every graphic taken when the move began gets the same offset. Locked members
                // trigger the unlock tip on each move event instead.
                foreach (GraphicsBase selectedGraphics in _movedObjects)
                {
                    if (!selectedGraphics.Locked)
                    {
                        DrawlineManager.GetInstance().IsSelectedMoving = true;
                        _graphicMoved = true;
                        selectedGraphics.DragWholeDrawline(offsetX, offsetY);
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
            // Redraws only when this or an earlier move in the same gesture changed a graphic.
            if (_graphicResized || _graphicMoved)
            {
                CurChartFunction.RefreshDrawing();
            }
            
            // Returns false on every path.
            return false;
        }

        /// <summary>
        /// Handle mouse up event.
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);

            // A right-button release inside a selected graphic opens the menu, marks the event
            // handled and skips the write-back below.
            if (OnMouseDownShowContextMenu(e, point))
            {
                e.Handled = true;
                return;
            }

            // Collects the selected graphics for the hover toolbar, which is shown even when the
            // list is empty.
            List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
            foreach (var graphic in CurChartFunction.GraphicsList)
            {
                if (graphic.IsSelected)
                {
                    // After a move, each selected graphic is flagged as modified and written back
                    // with -1, and cross-period lines use their own conversion.
                    if (_graphicMoved)
                    {
                        graphic.Modified = true;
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
                        // After a resize, a non-cross-period line is always written back with -1.
                        // A cross-period line uses -1 if it is a rectangle. Lang lines use -1 when
                        // handle 2 was dragged and the handle minus one otherwise, so handle 3
                        // gives 2. Any other cross-period line uses the handle minus one, so
                        // handle 1 gives 0.
                        graphic.Modified = true;
                        if (graphic.IsCrossPeriodLine)
                        {
                            if (graphic is GraphicsRectangleBase)
                            {
                                graphic.KeyPointToXmlPointCrossPeriod(-1);
                            }
                            else if (graphic is Graphics3LangLine || graphic is Graphics5LangLine || graphic is Graphics8LangLine)
                            {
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
                            graphic.KeyPointToXmlPoint(-1);
                        }
                    }
                    //drawing-done 状态画线不进入工具条
                    if (CurChartFunction.CurrentState != DrawLineState.Drawing && CurChartFunction.CurrentState != DrawLineState.DrawingThirdPoint)
                    {
                        // Graphics stay out of the toolbar list while the chart is in a drawing
                        // state.
                        selectedGraphics.Add(graphic);
                    }
                }
            }
            if (_graphicMoved || _graphicResized)
            {
                // Pairs with OnMouseDown, which set the state to None. After a drag that state is
                // promoted, but a state some other code set during the gesture is kept.
                if (CurChartFunction.CurrentState == DrawLineState.None)
                {
                    CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                }
            }
            Window parentWindow = Window.GetWindow(CurChartFunction.CurrentCanvas);
            DrawlineHoverToolBarWindow.GetInstance().ShowToolBar(selectedGraphics, CurChartFunction, parentWindow);
            // Ends the gesture, so the next OnMouseMove without a new press neither drags nor
            // writes back.
            _graphicResized = false;
            _graphicMoved = false;
            _selectMode = ActionMode.None;
        }

        /// <summary>
        /// Show the right mouse button context menu.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="point"></param>
        public bool OnMouseDownShowContextMenu(MouseButtonEventArgs e, Point point)
        {
            // Only the right button opens the menu. Otherwise false is returned and OnMouseUp
            // handles the release as usual.
            if (e.ChangedButton == MouseButton.Right)
            {
                // Gathers every selected graphic for the menu's wording. The graphic under the
                // pointer ends as the last selected one in list order that contains the point.
                List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
                GraphicsBase graphics = null;
                foreach (GraphicsBase g in CurChartFunction.GraphicsList)
                {
                    // Test the point whether contained in selected graphic's area.
                    if (g.IsSelected)
                    {
                        selectedGraphics.Add(g);
                        if (g.Contains(point))
                        {
                            graphics = g;
                        }
                        // Clears any handle selection on the selected graphics and redraws once
                        // for each cleared graphic.
                        if (g.SelectedHandleNumber > 0)
                        {
                            g.SelectedHandleNumber = -1;
                            CurChartFunction.RefreshDrawing();
                        }
                    }
                }
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                // The menu opens only when the pointer is inside a selected graphic. A right-click
                // anywhere else still hides the value popup.
                if (graphics != null)
                {
                    InitMenuItems(graphics, selectedGraphics);
                    return true;
                }
            }
            return false;
        }

        private void _copyMenu_Click(object sender, RoutedEventArgs e)
        {
            // Delegates the copy to the chart function; the item's Tag is not read here.
            CurChartFunction.CopyDrawline();
            // Records the click through the optional BratenorControl, and the null-conditional
            // call skips it when no control is set.
            ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Mouse, BratenorUserInput.None, BratenorBuryingType.Click, "个股", "图表", "画线", "右键菜单", "复制");
        }

        /// <summary>
        /// Handle the click event of lock menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _lockMenu_Click(object sender, RoutedEventArgs e)
        {
            bool isLock = false;
            List<GraphicsBase> unLockedGraphics = new List<GraphicsBase>();
            // The action is chosen from the header text. Only the exact lock caption locks, and
            // any other header unlocks, including the single-graphic unlock caption that carries
            // the name.
            string headerName = (sender as MenuItem).Header.ToString();
            if (headerName == "锁定")
            {
                isLock = true;
            }

            // Applies to every selected graphic, not only the one under the pointer, and marks
            // each as modified so the save below includes it.
            foreach (var g in CurChartFunction.GraphicsList)
            {
                if (g.IsSelected)
                {
                    if (isLock)
                    {
                        g.Locked = true;
                    }
                    else
                    {
                        g.Locked = false;
                        unLockedGraphics.Add(g);
                    }
                    g.Modified = true;
                }
            }
            CurChartFunction.RefreshDrawing();
            // Saves right after the redraw, so the new lock state is stored straight away.
            DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);

            Window parentWindow = Window.GetWindow(CurChartFunction.CurrentCanvas);
            // The toolbar gets only the graphics that were just unlocked. After a lock the list is
            // empty.
            DrawlineHoverToolBarWindow.GetInstance().ShowToolBar(unLockedGraphics, CurChartFunction, parentWindow);
            ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Mouse, BratenorUserInput.None, BratenorBuryingType.Click, "个股", "图表", "画线", "右键菜单", isLock ? "锁定" : "解锁");
        }

        /// <summary>
        /// Show Drawline Property.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu != null)
            {
                // Tag was set in InitMenuItems to the graphic under the pointer when the menu
                // opened.
                GraphicsBase graphicsBase = (menu.Tag as GraphicsBase);
                CurChartFunction.SetDrawlineProperty(graphicsBase);
            }
            ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Mouse, BratenorUserInput.None, BratenorBuryingType.Click, "个股", "图表", "画线", "右键菜单", "画线属性");
        }

        /// <summary>
        /// Handle the click event of delete line menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteLineMenu_Click(object sender, RoutedEventArgs e)
        {
            // Delegates deletion to the chart function; the item's Tag is not read here.
            CurChartFunction.DeleteGraphics(true);
            ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Mouse, BratenorUserInput.None, BratenorBuryingType.Click, "个股", "图表", "画线", "右键菜单", "删除");
        }

        #endregion

        #region Mouse click handle private methods

        /// <summary>
        /// Handle mouse down event when user want to resize the graphics.
        /// </summary>
        /// <param name="point"></param>
        private void OnMouseDownHandleResize(Point point)
        {
            int hitTest = -1;
            // Tests from the end of the list. Without Ctrl, the first handle hit deselects all
            // other graphics, so graphics still to be tested fail the IsSelected check, and the
            // highest-index hit becomes the resize target.
            for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
            {
                GraphicsBase g = CurChartFunction.GraphicsList[i];
                // Selected, unlocked graphics are the only ones tested for handles.
                if (g.IsSelected && !g.Locked)
                {
                    // The code treats a positive result as a handle number, 0 as a hit on the body
                    // and a negative result as a miss.
                    hitTest = g.MakeHitTest(point);
                    if (hitTest > 0)
                    {
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        g.SelectedHandleNumber = hitTest;
                        // Shows the time and price of the grabbed handle, or of a handle clicked
                        // with Ctrl.
                        SetAnchorPointValue(hitTest, g);
                    }
                    else if (g.SelectedHandleNumber > 0)
                    {
                        // Clears a handle left selected by an earlier press on this graphic.
                        g.SelectedHandleNumber = -1;
                        _needRedraw = true;
                    }
                    // With Ctrl held, a handle hit only selects the handle and shows its value.
                    // Resize needs a press without modifiers, because the test compares the
                    // modifiers exactly with Control.
                    if (hitTest > 0 && Keyboard.Modifiers != ModifierKeys.Control)
                    {
                        _selectMode = ActionMode.ReSize;
                        _resizedObject = g;
                        _resizedObjectHandle = hitTest;
                        UnSelectedOtherGraphics(g);
                        _needRedraw = true;
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.Drawline;
                    }
                }
            }
        }

        
        /// <summary>
        /// Handle mouse down event when user want to move graphics.
        /// </summary>
        /// <param name="point"></param>
        private void OnMouseDownHandleMove(Point point)
        {
            GraphicsBase existGraphics = null;
            // Runs only when no handle hit chose ReSize.
            if (_selectMode == ActionMode.None)
            {
                _movedObjects.Clear();
                // Scans from the end and stops at the first body hit (result 0), so the
                // highest-index graphic under the point is the one taken.
                for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
                {
                    GraphicsBase g = CurChartFunction.GraphicsList[i];
                    if (g.MakeHitTest(point) == 0)
                    {
                        existGraphics = g;
                        break;
                    }
                }
                if (existGraphics != null)
                {
                    // The mode becomes Move even after a Ctrl-click deselects the hit graphic. The
                    // graphics still selected are the ones dragged.
                    _selectMode = ActionMode.Move;

                    if (existGraphics.IsSelected)
                    {
                        // A Ctrl-click on a selected graphic takes it out of the selection.
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            existGraphics.IsSelected = false;
                            _needRedraw = true;
                        }
                    }
                    else
                    {
                        // A click on an unselected graphic selects it. Without Ctrl it becomes the
                        // only selection, and with Ctrl it is added to the others.
                        existGraphics.IsSelected = true;
                        if (Keyboard.Modifiers != ModifierKeys.Control)
                        {
                            UnSelectedOtherGraphics(existGraphics);
                        }
                        _needRedraw = true;
                    }
                    CurChartFunction.SetCursor(Cursors.SizeAll);
                    _movedObjects = CurChartFunction.GraphicsList.FindAll(g => g.IsSelected);
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.Drawline;
                }
                else
                {
                    // A click on empty space without Ctrl passes null, which deselects every
                    // graphic.
                    if (Keyboard.Modifiers != ModifierKeys.Control)
                    {
                        UnSelectedOtherGraphics(existGraphics);
                    }
                }
            }
        }

        /// <summary>
        /// Initialize context menu items on the specified graphics.
        /// </summary>
        /// <param name="graphics">The selected graphics.</param>
        private void InitMenuItems(GraphicsBase graphics, List<GraphicsBase> selectedGraphics)
        {
            // A new ContextMenu is built each time, but the menu items inside it are reused.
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
            // When every selected graphic is a graffiti line, the copy item is left out. The list
            // cannot be empty here, because a graphic under the pointer was found among the
            // selected ones.
            bool isAllGraffiti = true;
            foreach (var graphicsBase in selectedGraphics)
            {
                if (!(graphicsBase is GraphicsGraffitiLine))
                {
                    isAllGraffiti = false;
                }
            }
            if (!isAllGraffiti)
            {
                // With exactly one graphic selected the caption includes its name, and otherwise a
                // plain caption is used.
                _copyMenu.Header = graphics != null && selectedGraphics.Count == 1 ? "复制“" + graphics.Name + "”" : "复制";
                _copyMenu.Tag = graphics;
                menu.Items.Add(_copyMenu);
            }
            if (_lockMenu == null)
            {
                _lockMenu = new MenuItem();
                _lockMenu.Click += _lockMenu_Click;
            }
            // For one graphic, the caption offers unlock with its name if it is locked, and lock
            // otherwise. For several, lock is offered if any of them is unlocked, and unlock only
            // when all of them are locked.
            if (graphics != null && selectedGraphics.Count == 1)
            {
                _lockMenu.Header = graphics.Locked ? "解锁“" + graphics.Name + "”" : "锁定";
            }
            else
            {
                bool isAllLock = false;
                foreach (GraphicsBase g in selectedGraphics)
                {
                    if (!g.Locked)
                    {
                        _lockMenu.Header = "锁定";
                        isAllLock = true;
                        break;
                    }
                }
                if (!isAllLock)
                {
                    _lockMenu.Header = "解锁";
                }
            }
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
            // Tag records the graphic under the pointer. Only the property handler reads it.
            _deleteMenu.Tag = graphics;
            menu.Items.Add(_deleteMenu);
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
            // Multi-selections and graffiti lines get no property item. The shared separator goes
            // with it, so no separator is left at the end of the menu.
            if (selectedGraphics.Count > 1 || graphics is GraphicsGraffitiLine)
            {
                menu.Items.Remove(_propertyMenu);
                menu.Items.Remove(_separator);
            }
            // Opens at the mouse position.
            menu.Placement = PlacementMode.MousePoint;
            menu.IsOpen = true;
        }
        #endregion

        /// <summary>
        /// Hide hover windows when no graphics is selected.
        /// </summary>
        private void HideHoverWindows()
        {
            List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
            foreach (GraphicsBase graphics in CurChartFunction.GraphicsList)
            {
                if (graphics.IsSelected)
                {
                    // The Contains check keeps the list free of duplicates, which matters only for
                    // the count test below.
                    if (!selectedGraphics.Contains(graphics))
                    {
                        selectedGraphics.Add(graphics);
                    }
                }
            }
            // With nothing selected, the toolbar and the value popup are hidden. Otherwise the
            // cross line is notified again.
            if (selectedGraphics.Count == 0)
            {
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
            else
            {
                CurChartFunction.NotifyCrossLine();
            }
        }

        /// <summary>
        /// Shows handle n's time and price in the shared popup, placed next to the handle so that
        /// it overlaps the graphic as little as possible. Any exception hides the popup.
        /// </summary>
        private void SetAnchorPointValue(int n, GraphicsBase graphic)
        {
            try
            {
                // Nothing is shown on a deputy chart. A popup that is already visible is not
                // refilled or moved.
                if (CurChartFunction.IsDeputyChart || AnchorPointValueWindow.GetInstance().IsVisible)
                {
                    return;
                }
                Point point = graphic.GetHandle(n).Point;
                // The price is formatted with the digit format string returned by GetDigit.
                string yValue = CurChartFunction.GetYValueByMouseY(point.Y).ToString(CurChartFunction.GetDigit());
                DateTime xValue = CurChartFunction.GetDatetimeByMouseX(point.X);
                // The default time format shows month, day, hour and minute. A non-candle chart
                // with a trend count of 1 shows the time only. Candle charts use a date for
                // over-day periods, seconds for second periods and the default format otherwise.
                string xValueStr = xValue.ToString("MM-dd HH:mm");//格式
                if (!CurChartFunction.IsCandle() && CurChartFunction.GetGlobalMultipleTrendCount() == 1)
                {
                    xValueStr = xValue.ToString("HH:mm");
                }
                if (CurChartFunction.IsCandle())
                {
                    if (CurChartFunction.GetPeriod().IsOverDay)
                    {
                        xValueStr = xValue.ToString("yyyy-MM-dd");
                    }
                    else if (CurChartFunction.GetPeriod().IsSecond)
                    {
                        xValueStr = xValue.ToString("HH:mm:ss");
                    }
                    else
                    {
                        xValueStr = xValue.ToString("MM-dd HH:mm");
                    }
                }
                
                List<AnchorPointValueModel> valueList = new List<AnchorPointValueModel>();
                valueList.Add(new AnchorPointValueModel() { Name = "时间：", Value = xValueStr });
                valueList.Add(new AnchorPointValueModel() { Name = "价格：", Value = yValue });
                AnchorPointValueWindow.GetInstance().SetContentStyle(Orientation.Vertical);
                AnchorPointValueWindow.GetInstance().SetValue(valueList);
                Canvas currentCanvas = CurChartFunction.CurrentCanvas;
                // PointToScreen returns device pixels, and dividing by the DPI scale gives the
                // units ShowPointValueWindow receives. For example, screen (300,150) at scale 1.5
                // becomes (200,100).
                float dpiRatio = (float)WeldalioOSHelpers.GetDpiScale();
                Point pointOfWindow = new Point(currentCanvas.PointToScreen(point).X / dpiRatio, currentCanvas.PointToScreen(point).Y / dpiRatio);//鼠标位置
                // Before the popup has been laid out its actual size is 0, so a 140 by 50 estimate
                // is used.
                double windowWidth = AnchorPointValueWindow.GetInstance().ActualWidth == 0 ? 140 : AnchorPointValueWindow.GetInstance().ActualWidth;
                double windowHeight = AnchorPointValueWindow.GetInstance().ActualHeight == 0 ? 50 : AnchorPointValueWindow.GetInstance().ActualHeight;

                //判断窗口位置包含点或者被包含
                if (graphic.Contains(point) || graphic.Contains(new Point(point.X + windowWidth, point.Y + windowHeight)) || graphic.Contains(new Point(point.X + windowWidth, point.Y)))
                {
                    // If the handle, or the popup's right corners probed beside it, fall inside
                    // the graphic, the popup goes above the handle, its height plus 5 higher. If
                    // the top-right probe there still hits the graphic, the popup also moves left
                    // by its width plus 15.
                    pointOfWindow.Y = pointOfWindow.Y - windowHeight - 5;
                    if (graphic.Contains(new Point(point.X + windowWidth, point.Y - 5)))
                    {
                        pointOfWindow.X = pointOfWindow.X - windowWidth - 15;
                    }
                }
                else if (graphic.Contains(new Point(point.X + 10, point.Y + windowHeight)))
                {
                    // A narrower probe 10 pixels right of the handle gives the same above-and-left
                    // placement.
                    pointOfWindow.Y = pointOfWindow.Y - windowHeight - 5;
                    if (graphic.Contains(new Point(point.X + 10, point.Y - 5)))
                    {
                        pointOfWindow.X = pointOfWindow.X - windowWidth - 15;
                    }
                }
                System.Drawing.Rectangle dpiAdaptiveWorkingAreaRectangle = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)pointOfWindow.X, (int)pointOfWindow.Y));
                // Keeps the popup 10 pixels inside the working area of the screen under it. For
                // example, with the right edge at 1920, width 140 and X 1850, X becomes 1770.
                if (pointOfWindow.X + windowWidth > dpiAdaptiveWorkingAreaRectangle.Right)
                {
                    pointOfWindow.X = dpiAdaptiveWorkingAreaRectangle.Right - windowWidth - 10;
                }
                if (pointOfWindow.Y + windowHeight > dpiAdaptiveWorkingAreaRectangle.Bottom)
                {
                    pointOfWindow.Y = dpiAdaptiveWorkingAreaRectangle.Bottom - windowHeight - 10;
                }
                AnchorPointValueWindow.GetInstance().ShowPointValueWindow(pointOfWindow.X, pointOfWindow.Y);
            }
            catch
            {
                // Any failure while finding values or placing the popup only hides it.
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
        }

        /// <summary>
        /// Deselects every graphic except the one given, so null deselects all. It raises
        /// _needRedraw only when something changed.
        /// </summary>
        private void UnSelectedOtherGraphics(GraphicsBase graphics)
        {
            foreach (GraphicsBase g in CurChartFunction.GraphicsList)
            {
                if (g != graphics)
                {
                    if (g.IsSelected)
                    {
                        g.IsSelected = false;
                        _needRedraw = true;
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标移动时设置cursor
        /// </summary>
        /// <param name="e"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool MoveSetCursor(MouseEventArgs e, Point point)
        {
            // The hover path runs while neither the left nor the right button is held. Its true
            // result makes OnMouseMove stop before any dragging.
            if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released)
            {
                Cursor overLineCurosr = null;
                GraphicsBase currectOverLine = null;
                bool haveResize = false;
                // Finds whether any unlocked graphic still has a handle selected. While one does,
                // hovering leaves the value popup alone.
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++)
                {
                    GraphicsBase g = CurChartFunction.GraphicsList[i];
                    if (!g.Locked && g.SelectedHandleNumber > -1)
                    {
                        haveResize = true;
                    }
                }
                // Unlike the press handlers, this scan runs from the start of the list, and the
                // first graphic with a hit of 0 or more decides the cursor.
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++)
                {
                    GraphicsBase g = CurChartFunction.GraphicsList[i];
                    // Test whether the cursor is over one or more graphic.
                    int hitTest = g.MakeHitTest(point);
                    if (hitTest > 0)
                    {
                        // A handle hit uses the graphic's own cursor for that handle.
                        overLineCurosr = g.GetHandleCursor(hitTest);
                        if (!haveResize)
                        {
                            SetAnchorPointValue(hitTest, g);
                        }
                    }
                    else if (hitTest == 0)
                    {
                        // Change the cursor to sizeall if user want to move a graphic.
                        overLineCurosr = Cursors.SizeAll;
                        if (!haveResize)
                        {
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        }
                    }
                    else
                    {
                        // Reset cursor.
                        overLineCurosr = HelperFunctions.DefaultCursor;
                        // A miss sets the default cursor. If no graphic is hit, the cursor chosen
                        // for the last graphic tested stays.
                        if (!haveResize)
                        {
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        }
                    }
                    // If test positive, then break.
                    if (hitTest >= 0)
                    {
                        currectOverLine = g;
                        break;
                    }
                    else
                    {
                        currectOverLine = null;
                    }
                }
                // SetCursor is called only when the hovered graphic or the cursor changes.
                if (currectOverLine != _lastOverLine || _lastSetCursor != overLineCurosr)
                {
                    CurChartFunction.SetCursor(overLineCurosr);
                    _lastSetCursor = overLineCurosr;
                }
                _lastOverLine = currectOverLine;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only during a drag, a point outside the plot area is set one pixel inside the edge it
        /// crossed. For example, with Left 50, X 30 becomes 51. The system cursor is then moved
        /// there, so the pointer stays over the plot.
        /// </summary>
        private void FixOutofPlotArea(ref Point point)
        {
            if (_selectMode == ActionMode.ReSize || _selectMode == ActionMode.Move)//move && reszie
            {
                Rect plotArea = CurChartFunction.GetPlotArea();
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
                    Point pointTemp = CurChartFunction.CurrentCanvas.PointToScreen(point);
                    // PointToScreen gives device-pixel screen coordinates, which are truncated to
                    // integers for SetCursorPos.
                    WinApi.SetCursorPos((int)pointTemp.X, (int)pointTemp.Y);
                }
            }
        }
    }
}

/*
 * Lists market names as rows the user can reorder, either by dragging a row or by clicking its
 * icon to move it to the top. MarketList holds the rows in display order, and each row's Index is
 * renumbered after a move. A drag begins on row mouse-down, which records the start index and
 * captures the mouse. Each move with the left button held shows a popup with the row name and
 * moves the dragged row live to the row under the pointer. Mouse-up closes the popup and raises
 * MarketSortedChangedEvent with the start and end indices. Height and hit testing both use 28
 * pixels per row.
 */
using Jalsavan.Sdk;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 市场选择排序控件
    /// </summary>
    public partial class MartketSortCtl : Grid
    {
        /// <summary>
        /// Row being dragged; set on row mouse-down and cleared on mouse-up, and MainGrid_MouseMove
        /// does nothing while it is null.
        /// </summary>
        public NameSelectedModel _selectedRow { get; set; } = null;
        System.Windows.Input.Cursor _grabCursor = null;
        /// <summary>
        /// Start and end positions of a drag; both are reset to -1 on each row mouse-down.
        /// _newIndex stays -1 unless the pointer reaches a different row, which blocks the event on
        /// mouse-up.
        /// </summary>
        int _oldIndex = 0;
        int _newIndex = 0;
        bool _isRowMouseDown = false;
        /// <summary>
        /// 市场选择排序发生改变时触发
        /// </summary>
        public event Action<int, int> MarketSortedChangedEvent;

        /// <summary>
        /// Display order of the rows; every reorder is a Move on this collection.
        /// </summary>
        public ObservableCollection<NameSelectedModel> MarketList { get; set; } = new ObservableCollection<NameSelectedModel>();

        public MartketSortCtl(List<string> markets)
        {
            // Index starts as the position in the given list.
            int i = 0;
            foreach (var item in markets)
            {
                this.MarketList.Add(new NameSelectedModel() { Name = item, Index = i });
                ++i;
            }
            // 28 pixels per row plus one, so three markets give a height of 85;
            // SetDefaultMarketList replaces the rows but leaves this height as it is.
            this.Height = 28 * markets.Count + 1; 
            InitializeComponent();
            // The control is its own DataContext, so bindings resolve against MarketList.
            this.DataContext = this;
        }
        /// <summary>
        /// 更新默认顺序
        /// </summary>
        /// <param name="markets"></param>
        public void SetDefaultMarketList(List<string> markets) 
        {
            this.MarketList.Clear();
            int i = 0;
            foreach (var item in markets)
            {
                this.MarketList.Add(new NameSelectedModel() { Name = item, Index = i });
                ++i;
            }
        }
        /// <summary>
        /// 配置文件中读取市场选择排序
        /// </summary>
        /// <param name="oldIndex"></param>
        /// <param name="newIndex"></param>
        public void UpdateMarketSortList(int oldIndex, int newIndex)
        {
            // Move takes positions in the current order, so a caller replaying saved changes must
            // apply them in the order they were made; UpdateListIndex then rewrites Index to
            // match.
            this.MarketList.Move(oldIndex, newIndex);
            this.UpdateListIndex();
        }
        /// <summary>
        /// 市场选择排序，从列表中置顶
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeldalioIcon_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = sender as WeldalioIcon;
            if (item != null)
            {
                var test = item.DataContext as NameSelectedModel;
                if (test != null)
                {
                    // A row already at the top (0) or not found (-1) gives no move and no event.
                    var currentIndex = this.MarketList.IndexOf(test);
                    if (currentIndex > 0)
                    {
                        this.UpdateMarketSortList(currentIndex, 0);
                        // Reports the same old and new positions that UpdateMarketSortList just
                        // applied.
                        this.MarketSortedChangedEvent?.Invoke(currentIndex, 0);
                    }
                }
            }
            // Marking the preview event handled keeps the MouseDown that follows from reaching
            // ordinary handlers on the route, even when the row was already at the top.
            e.Handled = true;
        }
        /// <summary>
        /// 修改鼠标光标为拖拽光标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RowBorder_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The grab cursor is fetched once and cached, Cursor is assigned only when it differs,
            // and MainGrid_MouseUp sets it back to the arrow.
            if (this._grabCursor == null)
            {
                this._grabCursor = Weldalio.Resource.Cursors.CursorManager.HandGrab;
            }
            if (this.Cursor != this._grabCursor)
            {
                this.Cursor = this._grabCursor;
            }
        }
        /// <summary>
        /// 市场选择排序，左键按下判断是否可以进行拖拽移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RowBorder_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this._oldIndex = -1;
            this._newIndex = -1;
            var item = sender as Border;
            if (item != null)
            {
                var test = item.DataContext as NameSelectedModel;
                if (test != null)
                {
                    // Start position of the drag, compared with _newIndex on mouse-up.
                    this._oldIndex = this.MarketList.IndexOf(test);
                    test.IsSelected = true;
                    this._selectedRow = test;
                    this.MarketPopupNameTb.Text = test.Name;
                    // Capturing on MainGrid makes later moves and the release arrive there even
                    // when the pointer leaves the control.
                    this.MainGrid.CaptureMouse();
                }
            }
        }
        /// <summary>
        /// 移动市场选择列表中的selectedRow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && this._selectedRow != null)
            {
                if (this._isRowMouseDown)
                {
                    this._isRowMouseDown = false;
                    return;
                }
                // The popup opens on the first move with the button held, so a press and release
                // without moving leaves it closed and takes the no-reorder branch of
                // MainGrid_MouseUp.
                if (!this.MarketRowPopup.IsOpen)
                {
                    this.MarketRowPopup.IsOpen = true;
                }
                var point = System.Windows.Input.Mouse.GetPosition(this.MainGrid);
                // Places the popup at the pointer height, 11 pixels up, using a zero-size
                // rectangle.
                this.MarketRowPopup.PlacementRectangle = new System.Windows.Rect(0, point.Y - 11, 0, 0);
                this.DealMoveIcon();
            }
        }
        /// <summary>
        /// mouseup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The cursor returns to the arrow whether or not a drag took place.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            if (this.MarketRowPopup.IsOpen)
            {
                this.MarketRowPopup.IsOpen = false;
                this.MainGrid.ReleaseMouseCapture();
                this.MainGrid.Focus();
                if (this._selectedRow != null)
                {
                    this._selectedRow.IsSelected = false;
                    this._selectedRow = null;
                    // An event is raised only when the row ended at a different valid position.
                    // The rows were already moved during the drag, so only Index needs renumbering
                    // here. Dragging row 0 over rows 1 and 2 moves it twice and reports (0, 2),
                    // the same order a single Move(0, 2) gives.
                    if (this._oldIndex != this._newIndex && this._oldIndex >= 0 && this._oldIndex < this.MarketList.Count && this._newIndex >= 0 && this._newIndex < this.MarketList.Count)
                    {
                        this.UpdateListIndex();
                        this.MarketSortedChangedEvent?.Invoke(this._oldIndex, this._newIndex);
                    }
                }
            }
            else
            {
                // No open popup means no drag took place: capture is released and the selection
                // cleared, with no renumbering or event.
                this.MainGrid.ReleaseMouseCapture();
                if (this._selectedRow != null)
                {
                    this._selectedRow.IsSelected = false;
                    this._selectedRow = null;
                }
            }
        }
        /// <summary>
        /// 更新排序后的index
        /// </summary>
        private void UpdateListIndex()
        {
            // Rewrites each row's Index to its position, so after Move(0, 2) on A, B, C the rows
            // B, C, A get 0, 1, 2.
            var oldCount = 0;
            foreach (var row in this.MarketList)
            {
                row.Index = oldCount;
                ++oldCount;
            }
        }
        /// <summary>
        /// 判断列表中移动的行为
        /// </summary>
        private void DealMoveIcon()
        {
            // Pointer position relative to the row list, used by both the bounds check and the row
            // lookup.
            var point = System.Windows.Input.Mouse.GetPosition(this.MarketRowList);
            // Outside the list area nothing moves, so the dragged row keeps its last position.
            if (this.IsStayItemsControl(point))
            {
                var overRow = this.GetMouseOverItem(point);
                if (overRow != null && this._selectedRow != null)
                {
                    if (this._selectedRow != null)
                    {
                        // The dragged row's position changes with every Move, so it is looked up
                        // on each call rather than taken from _oldIndex.
                        var curentIndex = this.MarketList.IndexOf(this._selectedRow);
                        var overIndex = this.MarketList.IndexOf(overRow);
                        if (curentIndex != overIndex)
                        {
                            // _newIndex follows the last row the pointer moved over.
                            this._newIndex = overIndex;
                            if (overIndex >= 0 && overIndex < this.MarketList.Count && curentIndex >= 0 && curentIndex < this.MarketList.Count)
                            {
                                this.MarketList.Move(curentIndex, overIndex);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 判断鼠标是否在list的范围内
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsStayItemsControl(Point point)
        {
            // Five pixels of slack on the left edge; the right, top and bottom edges are exact.
            if (point.X < -5 || point.X > MarketRowList.ActualWidth)
            {
                return false;
            }
            if (point.Y < 0 || point.Y > MarketRowList.ActualHeight)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取鼠标实时移动的对应行
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private NameSelectedModel GetMouseOverItem(Point point)
        {
            // Row number from the pointer height with 28-pixel rows, so a Y of 60 gives row 2;
            // results out of range are clamped to the first or last row.
            int y = (int)point.Y / 28;
            if (y < 0)
            {
                y = 0;
            }
            else if (y >= this.MarketList.Count)
            {
                y = this.MarketList.Count - 1;
            }
            return this.MarketList[y];
        }
    }
}

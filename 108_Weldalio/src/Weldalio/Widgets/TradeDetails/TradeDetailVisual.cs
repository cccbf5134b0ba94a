/*
 * Draws a column-major grid of trade detail rows on a canvas and turns mouse, wheel and keyboard
 * input into highlights, tooltips and callbacks. Four DrawingVisual layers are its only visual
 * children: hover highlight, select highlight, layer content and table content, each replotted on
 * its own. Geometry set through ResetTableProperty drives every hit test, which maps a point to
 * index = column * RowCount + row. A single-row selection, tracked by _curSelectIndex, drives
 * arrow-key and wheel stepping, and at the ends of the rows the step is handed to
 * ToggleUpDownHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Widgets.TradeDetails
{
    public class TradeDetailVisual : Canvas
    {
        /// <summary>
        /// Kept after PlotTable so clicks and hovers can be hit-tested against item areas;
        /// _layerItems is only drawn, never hit-tested.
        /// </summary>
        private List<TradeDetailBaseItem> _tableItems;
        private List<TradeDetailBaseItem> _layerItems;

        private List<DrawingVisual> _series { get; set; } = new List<DrawingVisual>();
        private TradeDetailSeries _hoverSeries = new TradeDetailSeries();
        private TradeDetailSeries _selectSeries = new TradeDetailSeries();
        /// <summary>
        /// Added to the visual children in this order, so the hover and select highlights render
        /// beneath the layer and table content.
        /// </summary>
        private TradeDetailSeries _layerSeries = new TradeDetailSeries();
        private TradeDetailSeries _tableSeries = new TradeDetailSeries();

        /// <summary>
        /// Delays the tooltip: it opens only once the pointer has rested 500 ms over a hoverable
        /// item, because every mouse move restarts the timer.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        private ToolTip _toolTip = new ToolTip { Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse };

        /// <summary>
        /// -1 means no single-row selection; keyboard stepping is ignored while it is -1.
        /// </summary>
        private int _curSelectIndex = -1;
        private int _curHoverIndex = -1;

        public int ColCount { get; set; } = 1;

        public TradeDetailVisual()
        {
            Focusable = true;
            Background = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Transparent];

            ToolTipService.SetToolTip(this, _toolTip);

            MouseMove += OnMouseMoveHandler;
            MouseLeave += OnMouseLeaveHandler;
            MouseLeftButtonDown += OnClickHandler;
            LostFocus += OnLostFocus;

            _timer.Tick += OnTimerEvent;

            AddSeries(_hoverSeries);
            AddSeries(_selectSeries);
            AddSeries(_layerSeries);
            AddSeries(_tableSeries);
        }

        #region plot

        public void PlotTable(List<TradeDetailBaseItem> tableItem, List<TradeDetailBaseItem> layerItem)
        {
            // The tooltip is dismissed unless the pointer is inside the header band, because the
            // new items may no longer match the old tooltip content.
            var pos = Mouse.GetPosition(this);
            if (pos.Y < 0 || pos.Y > HeaderHeight)
            {
                _timer.Stop();
                _toolTip.IsOpen = false;
            }

            _tableItems = tableItem;
            _layerItems = layerItem;

            _tableSeries.Plot(_tableItems);
            _layerSeries.Plot(_layerItems);
        }

        public void ReplotTable()
        {
            //先最简单处理，拿一下最早的数据，再重新绘制一道
            _tableSeries.Plot(_tableItems);
        }

        public void PlotSelect(int startIndex, int endIndex)
        {
            // An end index at or past Count clears any selection instead of drawing a partial
            // range.
            if (RowCount <= 0 || ColCount <= 0 || startIndex < 0 || endIndex >= Count)
            {
                ClearSelect();
                return;
            }

            // Resetting _curSelectIndex to -1 turns off arrow-key stepping while a range is shown,
            // and IsSelected false keeps OnLostFocus from clearing the range.
            IsSelected = false;   //切换标签，防止之前选中状态不一致，这里先取消选中
            _curSelectIndex = -1;

            var selectItems = new List<TradeDetailBaseItem>();
            // Despite the names, startCol and endCol hold the position inside a column and
            // startRow and endRow hold the column number, since items run down each column first.
            var startCol = startIndex % RowCount;
            var startRow = startIndex / RowCount;

            var endCol = endIndex % RowCount;
            var endRow = endIndex / RowCount;

            // One rectangle per column: the first starts at the start position, the last ends
            // below the end position, and those in between span the full height. Example with
            // RowCount 10, start 7, end 23: column 0 covers rows 7–9, column 1 rows 0–9, and
            // column 2 rows 0–3.
            for (int row = startRow; row <= endRow; ++row)
            {
                var beginY = row == startRow ? (HeaderHeight + (double)startCol * RowHeight) : HeaderHeight;
                var endY = row == endRow ? (HeaderHeight + (endCol + 1) * RowHeight) : (HeaderHeight + RowCount * RowHeight);
                selectItems.Add(new TradeDetailRectItemBuilder().WithArea(new Rect(row * (RowWidth + ColMargin), beginY, RowWidth, endY - beginY))
                                                                .WithFillColor(SelectRowFillKey).Build());
            }

            _selectSeries.Plot(selectItems);
        }

        public void ReplotSelect()
        {
            // Clamps the selection after Count shrinks and forces a redraw so the highlight
            // follows new geometry; with no selection, or Count 0, the index is negative and
            // nothing is drawn.
            _curSelectIndex = Math.Min(_curSelectIndex, Count - 1);
            PlotSelect(_curSelectIndex, true);
        }

        #endregion

        #region public

        public bool IsMouseWheel { get; set; }
        public bool IsRowHoverable { get; set; }
        public bool IsRowSelectable { get; set; }

        public string SelectRowFillKey { get; set; }
        public string HoverRowFillKey { get; set; }

        public double HeaderHeight { get; set; }
        public double RowWidth { get; set; }
        public double ColMargin { get; set; }
        public double RowHeight { get; set; }
        public int Count { get; set; }
        public int Capacity { get; set; }
        public int RowCount { get; set; }
        public bool IsSelected { get; set; }

        public Action<ToggleLevel> ToggleUpDownHandler { get; set; }

        public Action FocusChangeHandler { get; set; }

        public void ClearSelect()
        {
            _curSelectIndex = -1;
            IsSelected = false;
            _selectSeries.Plot(null);
        }

        /// <summary>
        /// Only the counts are reset here; row size, header height, margin, width and ColCount keep
        /// their values.
        /// </summary>
        public void ClearAll()
        {
            ClearHover();
            ClearSelect();

            Count = 0;
            Capacity = 0;
            RowCount = 0;

            _tableItems = null;
            _layerItems = null;
            _tableSeries.Plot(null);
            _layerSeries.Plot(null);

            StopTimer();
        }

        /// <summary>
        /// Stores the geometry only; nothing is redrawn until a plot or replot call follows.
        /// </summary>
        public void ResetTableProperty(int rowCount, int count, int capacity, double rowHeight, double headerHeight, double colMargin, double rowWdith, int colCount)
        {
            RowCount = rowCount;
            Count = count;
            Capacity = capacity;
            RowHeight = rowHeight;
            HeaderHeight = headerHeight;
            ColMargin = colMargin;
            RowWidth = rowWdith;
            ColCount = colCount;
        }
        #endregion

        #region event handler

        private void OnClickHandler(object sender, MouseButtonEventArgs e)
        {
            var p = e.GetPosition(this);
            // Clicks on the header band are ignored.
            if (p.Y <= HeaderHeight)
            {
                return;
            }

            // In WPF the second press of a double click also raises a press with ClickCount 1
            // first, so the row is selected before the double-click handler runs.
            if (e.ClickCount == 2)
            {
                OnDoubleClick(p);
                return;
            }

            if (e.ClickCount == 1)
            {
                OnSingleClick(p);
            }
        }

        private void OnDoubleClick(Point p)
        {
            if (_tableItems?.Count > 0)
            {
                // When item areas overlap, the first item in the list that has a handler wins.
                var item = _tableItems.FirstOrDefault(item => item.DoubleClickHandler != null && item.Area.Contains(p));
                if (item != null)
                {
                    item.DoubleClickHandler(item.DoubleClickIndex);
                }
            }
        }

        private void OnSingleClick(Point p)
        {
            if (IsRowSelectable && RowCount > 0 && RowHeight > 0 && RowWidth > 0)
            {
                // Example with RowWidth 100 and ColMargin 20: x = 230 gives column 1 with an
                // offset of 110, which is inside the gap between columns, so the click is ignored
                // and the selection stays as it was.
                var col = (int)Math.Floor(p.X / (RowWidth + ColMargin));
                if (p.X - col * (RowWidth + ColMargin) > RowWidth)
                {
                    return;
                }
                var row = (int)Math.Floor((p.Y - HeaderHeight) / RowHeight);
                var index = col * RowCount + row;
                // Clicking an empty cell past Count, or below the last row, drops the current
                // selection.
                if (row >= 0 && row < RowCount && index >= 0 && index < Count)
                {
                    IsSelected = true;
                    // Taking focus lets arrow keys reach OnKeyDown and lets a later loss of focus
                    // clear this selection.
                    Focus();
                    PlotSelect(index, false);
                    FocusChangeHandler?.Invoke();
                }
                else
                {
                    ClearSelect();
                }
            }
        }

        private void OnMouseMoveHandler(object sender, MouseEventArgs e)
        {
            var pos = e.GetPosition(this);

            OnUpdateToolTip(pos);

            OnUpdateHoverRow(pos);
        }

        private void OnUpdateToolTip(Point p)
        {
            // Every move hides the tooltip and restarts the delay, so the tooltip follows the item
            // currently under the pointer.
            StopTimer();

            if (_tableItems?.Count > 0)
            {
                var item = _tableItems.FirstOrDefault(item => item.HoverHandler != null && item.Area.Contains(p));
                if (item != null)
                {
                    _toolTip.Content = item.HoverHandler(item.HoverIndex);
                    _timer.Start();
                }
            }
        }

        private void StopTimer()
        {
            _timer.Stop();
            _toolTip.Content = null;
            _toolTip.IsOpen = false;
            // Visibility is set as well as IsOpen, as explained in OnTimerEvent.
            _toolTip.Visibility = Visibility.Hidden;
        }

        private void OnUpdateHoverRow(Point p)
        {
            if (!IsRowHoverable)
            {
                return;
            }

            if (RowHeight <= 0 || RowCount <= 0 || ColCount <= 0 || p.Y <= HeaderHeight)
            {
                ClearHover();
                return;
            }

            var maxCol = (int)Math.Floor(p.X / (RowWidth + ColMargin));
            var row = (int)Math.Floor((p.Y - HeaderHeight) / RowHeight);
            var index = maxCol * RowCount + row;

            // Unlike the click path, hover also rejects columns at or past ColCount and points in
            // the gap between columns.
            if (maxCol < 0 || maxCol >= ColCount || p.X - maxCol * (RowWidth + ColMargin) > RowWidth || row < 0 || row >= RowCount || (index < 0 || index >= Count))
            {
                ClearHover();
            }
            else
            {
                PlotHover(index);
            }
        }

        private void PlotHover(int index)
        {
            // Staying on the same row returns early, so mouse moves inside a row do not replot the
            // highlight.
            if (index < 0 || index >= Count || RowCount <= 0 || ColCount <= 0 || _curHoverIndex == index)
            {
                return;
            }

            _curHoverIndex = index;

            var col = (int)Math.Floor((double)index / RowCount);
            var row = index % RowCount;

            var rect = new Rect(col * (RowWidth + ColMargin), HeaderHeight + RowHeight * row, RowWidth, RowHeight);
            var rectItem = new TradeDetailRectItem { Area = rect, FillColor = HoverRowFillKey };
            var rectItems = new List<TradeDetailBaseItem> { rectItem };
            _hoverSeries.Plot(rectItems);
        }

        private void ClearHover()
        {
            // Replots only when a highlight exists, so repeated leaves or moves over the header do
            // not redraw.
            if (_curHoverIndex != -1)
            {
                _curHoverIndex = -1;
                _hoverSeries.Plot(null);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keys act only on a single-row selection, not on a range drawn by the public
            // PlotSelect.
            if (_curSelectIndex == -1)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.PageUp:
                    e.Handled = true;
                    ToggleUpDownHandler?.Invoke(ToggleLevel.UpPage);
                    break;
                case Key.PageDown:
                    e.Handled = true;
                    ToggleUpDownHandler?.Invoke(ToggleLevel.DownPage);
                    break;
                case Key.Up:
                    e.Handled = true;
                    // At the first row the step goes to the handler, which is expected to load
                    // earlier data, instead of moving the highlight.
                    if (_curSelectIndex == 0)
                    {
                        ToggleUpDownHandler?.Invoke(ToggleLevel.UpOne);
                    }
                    else
                    {
                        PlotSelect(_curSelectIndex - 1);
                    }
                    break;
                case Key.Down:
                    e.Handled = true;
                    // The bound is Capacity, not Count: if Count < Capacity and the last filled
                    // row is selected, Down hits the Count guard in PlotSelect and does nothing.
                    if (_curSelectIndex == Capacity - 1)
                    {
                        ToggleUpDownHandler?.Invoke(ToggleLevel.DownOne);
                    }
                    else
                    {
                        PlotSelect(_curSelectIndex + 1);
                    }
                    break;
            }
        }

        private void PlotSelect(int index, bool forceUpdate = false)
        {
            // forceUpdate lets ReplotSelect redraw the same index after the geometry has changed;
            // otherwise reselecting the same row is skipped.
            if (index < 0 || index >= Count || RowCount <= 0 || ColCount <= 0 || (_curSelectIndex == index && !forceUpdate))
            {
                return;
            }

            _curSelectIndex = index;
            var col = (int)Math.Floor((double)index / RowCount);
            var row = index % RowCount;

            var rect = new Rect(col * (RowWidth + ColMargin), HeaderHeight + RowHeight * row, RowWidth, RowHeight);
            var rectItem = new TradeDetailRectItem { Area = rect, FillColor = SelectRowFillKey };
            var rectItems = new List<TradeDetailBaseItem> { rectItem };
            _selectSeries.Plot(rectItems);
        }

        private void OnTimerEvent(object sender, EventArgs e)
        {
            // Stopping here makes the timer fire once per rest of the pointer.
            _timer.Stop();

            //说明是有内容的，控件重新计算宽高, tooltip中内容有变化时调用刷新
            if (_toolTip.Content != null && !string.IsNullOrEmpty(_toolTip.Content.ToString()))
            {
                _toolTip.IsOpen = true;
                _toolTip.Visibility = Visibility.Visible;
            }
            else
            {
                _toolTip.IsOpen = false;
                //这里主要是要隐藏tooltip，这是因为tooltip中设置了背景颜色，且不为透明，我们这里会看到一个很小的框子；IsOpen设置为false不会生效，所以额外设置了Visibility
                _toolTip.Visibility = Visibility.Hidden;
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Only a single-row selection made by click is cleared; a range keeps IsSelected false
            // and so survives the loss of focus.
            if (IsSelected)
            {
                ClearSelect();
            }

            FocusChangeHandler?.Invoke();
        }

        private void OnMouseLeaveHandler(object sender, MouseEventArgs e)
        {
            ClearHover();
            StopTimer();
        }
        #endregion

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Marking the event handled even when the wheel is disabled stops it from routing on
            // to parent elements.
            e.Handled = true;

            //如果是增减股票的时候才支持鼠标滑轮
            if (!IsMouseWheel)
            {
                return;
            }

            if (e.Delta > 0)    //上一只 or 上一分钟 or 前一天
            {
                // With no selection, the wheel always steps through the handler instead of moving
                // a highlight.
                if (!IsSelected || _curSelectIndex == 0)
                {
                    ToggleUpDownHandler?.Invoke(ToggleLevel.UpOne);
                }
                else
                {
                    PlotSelect(_curSelectIndex - 1);
                }
            }
            else    //下一只 or 下一分钟 or 后一天
            {
                if (!IsSelected || _curSelectIndex == Capacity - 1)
                {
                    ToggleUpDownHandler?.Invoke(ToggleLevel.DownOne);
                }
                else
                {
                    PlotSelect(_curSelectIndex + 1);
                }
            }
        }

        #region 绘制相关函数

        /// <summary>
        /// Registering the visual as both a visual and a logical child and tracking it in _series
        /// is what makes the overrides below render it.
        /// </summary>
        private void AddSeries(DrawingVisual visual)
        {
            AddVisualChild(visual);
            AddLogicalChild(visual);
            _series.Add(visual);
        }
        protected override int VisualChildrenCount
        {
            // Only the drawing layers are reported, so any UIElements added to the Canvas Children
            // would not be rendered.
            get { return _series.Count; }
        }
        protected override Visual GetVisualChild(int index)
        {
            if (index >= 0 && index < _series.Count)
            {
                return _series[index];
            }
            return null;
        }

        #endregion
    }
}

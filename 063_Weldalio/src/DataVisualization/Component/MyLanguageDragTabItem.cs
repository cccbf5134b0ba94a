/*
 * Lets a tab header be dragged sideways to a new position among its siblings. Pressing the mouse
 * records the start point, the tab's slot and how far it may travel, then captures the mouse.
 * Moves past a 20-pixel threshold shift the tab through its RenderTransform, clamped to the
 * control's edges. Each move recomputes CurrentIndex, which during a drag swaps places with the
 * tab registered at that slot in the panel's ItemDic. On release the tab snaps to the slot its
 * left edge is nearest to. TabPanel and TabControlParent are found in OnApplyTemplate and must
 * exist before any mouse handler runs.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    public partial class MyLanguageDragTabItem : System.Windows.Controls.TabItem
    {
        public double ItemWidth { get; internal set; }

        /// <summary>
        /// The horizontal offset this tab was last sent to, either by a swap or by CreateAnimation;
        /// swaps build the neighbour's new offset on top of it.
        /// </summary>
        internal double TargetOffsetX { get; set; }

        /// <summary>
        /// Negative or unchanged values are ignored. Outside a drag the value is only stored;
        /// during a drag it also moves the displaced neighbour.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return this._currentIndex;
            }
            set
            {
                if (this._currentIndex == value || value < 0)
                {
                    return;
                }
                var oldIndex = this._currentIndex;
                this._currentIndex = value;
                if (this._isDragging)
                {
                    this.UpdateItemOffsetX(oldIndex);
                }
            }
        }



        /// <summary>
        /// Swaps this tab with the tab stored at its new index. The neighbour moves by the index
        /// difference times this tab's width. For example, dragging from slot 1 to 2 with ItemWidth
        /// 100 shifts the neighbour by -100, into slot 1. Both ItemDic entries are then rewritten
        /// so the lookup matches the new order.
        /// </summary>
        private void UpdateItemOffsetX(int oldIndex)
        {
            MyLanguageDragTabItem item;
            if (!this.TabPanel.ItemDic.TryGetValue(this.CurrentIndex, out item))
            {
                return;
            }
            if (!this.TabPanel.Children.Contains(this))
            {
                return;
            }
            item.CurrentIndex = oldIndex;
            var offsetX = item.TargetOffsetX + (oldIndex - this.CurrentIndex) * this.ItemWidth;
            this.TabPanel.ItemDic[this.CurrentIndex] = this;
            this.TabPanel.ItemDic[item.CurrentIndex] = item;
            item.TargetOffsetX = offsetX;
            item.RenderTransform = new TranslateTransform(offsetX, 0);
        }

        /// <summary>
        /// _isDragging is set on press when dragging is allowed; _isDragged is set only once the
        /// pointer has moved past WaitLength, and decides whether release snaps the tab.
        /// </summary>
        private bool _isDragging;

        private bool _isDragged;

        /// <summary>
        /// Static, so it is shared by every tab instance and ends the drag state for all of them
        /// when any tab is released.
        /// </summary>
        private static bool ItemIsDragging;

        /// <summary>
        /// The last pointer position applied, used for per-move deltas; _mouseDownPoint stays fixed
        /// so total travel can be checked against the limits.
        /// </summary>
        private Point _dragPoint;

        private int _mouseDownIndex;

        private double _mouseDownOffsetX;

        private Point _mouseDownPoint;

        private double _maxMoveRight;

        private double _maxMoveLeft;

        /// <summary>
        /// Pixels the pointer must move from the press point before the tab starts following it, so
        /// plain clicks do not shift the tab.
        /// </summary>
        private const double WaitLength = 20;

        private bool _isWaiting;

        private int _currentIndex;

        internal MyLanguageDragTabPanel TabPanel;

        internal MyLanguageDragTabControl TabControlParent;

        public MyLanguageDragTabItem()
        {
            this.PreviewMouseLeftButtonDown += this.OnTabItemMouseLeftButtonDown;
            this.MouseMove += this.OnTabItemMouseMove;
            this.PreviewMouseLeftButtonUp += this.OnTabItemPreviewMouseLeftButtonUp;
        }



        /// <summary>
        /// The base template logic is not called here; this only walks up the visual tree to find
        /// the owning panel and control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            TabPanel = Weldalio.Sdk.Helpers.FindVisualParent<MyLanguageDragTabPanel>(this);
            TabControlParent = Weldalio.Sdk.Helpers.FindVisualParent<MyLanguageDragTabControl>(this);
        }


        private int _zIndex;

        private void OnTabItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source != this)
            {
                return;
            }
            // Remembers the current Z order and raises the tab to the top so it draws over its
            // siblings while dragged; release restores the saved value.
            _zIndex = Panel.GetZIndex(this);
            Panel.SetZIndex(this, int.MaxValue);
            if (this.TabControlParent.IsDraggable)
            {
                this._mouseDownOffsetX = this.RenderTransform.Value.OffsetX;
                var left = this.TranslatePoint(new Point(), this.TabControlParent).X;
                this._mouseDownIndex = this.CalLocationIndex(left);
                // Travel limits are relative to the press point. For example, with 100-wide tabs
                // at slot 2, the slot's left edge is 200, so _maxMoveLeft is -200. In an 800-wide
                // control with a 100-wide tab, _maxMoveRight is 800 - 100 - 200 = 500.
                this._maxMoveLeft = -this.GetItemLeft(this._mouseDownIndex);
                this._maxMoveRight = this.TabControlParent.ActualWidth - this.ActualWidth + this._maxMoveLeft;

                this._isDragging = true;
                MyLanguageDragTabItem.ItemIsDragging = true;
                this._isWaiting = true;
                this._dragPoint = e.GetPosition(this.TabControlParent);
                this._mouseDownPoint = this._dragPoint;
                this.CaptureMouse();
            }
        }

        private void OnTabItemMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Source != this)
            {
                return;
            }


            if (MyLanguageDragTabItem.ItemIsDragging && this._isDragging)
            {
                // The index is recomputed before the threshold check, from the tab's visual left
                // edge including its current offset.
                var left = this.TranslatePoint(new Point(), this.TabControlParent).X;
                this.CurrentIndex = this.CalLocationIndex(left);
                var position = e.GetPosition(this.TabControlParent);
                var deltaX = position.X - this._dragPoint.X;
                var totalDeltaX = position.X - this._mouseDownPoint.X;
                // _dragPoint is not updated while waiting, so deltaX here is the distance from the
                // press point. After the first real move, moves of any size are applied.
                if (Math.Abs(deltaX) <= WaitLength && this._isWaiting)
                {
                    return;
                }

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this._isWaiting = false;
                    this._isDragged = true;
                    var thisMove = deltaX + this.RenderTransform.Value.OffsetX;
                    // When total travel passes a limit, the offset is pinned to that limit plus
                    // the offset at press, so the tab cannot leave the control.
                    if (totalDeltaX < this._maxMoveLeft)
                    {
                        thisMove = this._maxMoveLeft + this._mouseDownOffsetX;
                    }
                    else if (totalDeltaX > this._maxMoveRight)
                    {
                        thisMove = this._maxMoveRight + this._mouseDownOffsetX;
                    }

                    TranslateTransform render = new TranslateTransform(thisMove, 0);
                    this.RenderTransform = render;
                    this._dragPoint = position;
                }
                else
                {
                    // The button is no longer down although no button-up reached this tab, so the
                    // drag ends here. Here the tab always snaps, while a normal release snaps only
                    // if it moved.
                    this._isDragging = false;
                    MyLanguageDragTabItem.ItemIsDragging = false;
                    this._isDragged = false;
                    this.MoveTabItemToMousePointIndex();
                    Panel.SetZIndex(this, this._zIndex);
                    this.ReleaseMouseCapture();
                }
            }
        }

        private void OnTabItemPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.Source != this)
            {
                return;
            }
            Panel.SetZIndex(this, this._zIndex);
            // Only a tab that actually moved past the threshold is snapped; a simple click keeps
            // its position.
            if (this._isDragged)
            {
                this.MoveTabItemToMousePointIndex();
            }
            this._isDragging = false;
            MyLanguageDragTabItem.ItemIsDragging = false;
            this._isDragged = false;
            this.ReleaseMouseCapture();
        }

        /// <summary>
        /// Aligns the tab's left edge with the slot it is nearest to by shifting its offset by
        /// (slot left - current left). For example, offset 130 and left 330 with slot 3 at 300 give
        /// a new offset of 100.
        /// </summary>
        private void MoveTabItemToMousePointIndex()
        {
            var left = this.TranslatePoint(new Point(), this.TabControlParent).X;
            var index = this.CalLocationIndex(left);
            var itemLocation = this.GetItemLeft(index);
            var mouseOffset = this.RenderTransform.Value.OffsetX;
            this.CreateAnimation(mouseOffset - left + itemLocation);
        }

        /// <summary>
        /// TargetOffsetX is recorded even when no parent control is found.
        /// </summary>
        internal void CreateAnimation(double resultX)
        {
            this.TargetOffsetX = resultX;

            var parent = Weldalio.Sdk.Helpers.FindVisualParent<MyLanguageDragTabControl>(this);
            if (parent == null)
            {
                return;
            }
            //不添加动画方便计算偏移
            if (!parent.IsEnableAnimation)
            {
                this.RenderTransform = new TranslateTransform(resultX, 0);
                this.TabPanel.ForceMeasure(new Size(this.TabPanel.ActualRemainForLayout, this.ActualHeight));
            }
        }

        /// <summary>
        /// 计算需要换到的位置，一个简单的线性算法
        /// </summary>
        /// <param name="left"></param>
        /// <returns></returns>
        private int CalLocationIndex(double left)
        {
            if (this.TabPanel == null || this.TabPanel.Children == null || this.TabPanel.Children.Count == 0)
            {
                return 0;
            }

            var elements = this.TabPanel.Children.OfType<MyLanguageDragTabItem>()?.OrderBy(r => r.CurrentIndex)?.ToList();
            if (elements == null || !elements.Any())
            {
                return 0;
            }

            var widthArr = elements.Select(r => r.ItemWidth).ToArray();

            var locationIndex = 0;
            for (int i = 0; i < widthArr.Length; i++)
            {
                locationIndex = i;
                if (left <= widthArr[i])
                {
                    break;
                }
                else
                {
                    left -= widthArr[i];
                }
            }
            var destIndex = left / this.ItemWidth > 0.5 ? locationIndex + 1 : locationIndex;
            var maxIndex = widthArr.Length - 1;

            return destIndex > maxIndex ? maxIndex : destIndex;
        }

        /// <summary>
        /// Sums the widths of the first index tabs in CurrentIndex order; index 0 gives 0.
        /// </summary>
        private double GetItemLeft(int index)
        {
            return this.TabPanel.Children.OfType<MyLanguageDragTabItem>().OrderBy(r => r.CurrentIndex).ToList().Take(index).Sum(r => r.ItemWidth);
        }
    }
}

/*
 * Lets the user drag items inside a Grid to reorder strategy groups in a ListBox. Left-button down
 * hit-tests for the nearest draggable IDragMoveAble and captures the mouse. Moves past a 4-pixel
 * vertical threshold show the item's DragControl in a popup that follows the cursor. Over a
 * StrategyGroupListBoxItem, a move computes an insertion index and shows a separator line, and
 * near the list's top or bottom edge it auto-scrolls in 50 ms steps. Releasing while the separator
 * is visible asks LocalStrategyManager to move the group to that index. Fields such as
 * IsMouseDown, IsMoving, target_item, DeviationIndex and KeepingDrag carry the drag state between
 * these handlers.
 */
using System;
using System.Data.Common;
using System.Diagnostics.SymbolStore;
using Weldalio.Sdk.Util;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Weldalio.Sdk;
using Weldalio.UI;
using Microsoft.Xaml.Behaviors;
using Weldalio.UI.Controls;
using System.Threading.Tasks;

namespace Weldalio.Widgets
{
    public class DragLocalStrategListBoxBehavior : Behavior<Grid>
    {
        public bool IsMouseDown { get; private set; }//是否进入拖拽状态

        /// <summary>
        /// Cursor to restore on release. It is captured at mouse-down and never overwritten with
        /// the Hand cursor this behavior sets itself.
        /// </summary>
        private Cursor OldCursor;

        private IDragMoveAble target_item;//当前拖拽的组件
        private bool IsMoving { get; set; }// 正在移动

        private Popup Popup { get; set; }// 移动时展示的控件

        private Popup MSeperator { get; } = new Popup();// 移动时分割线

        private Point offPoint = new Point(0, 0);//拖动UI到指定位置偏离的坐标

        /// <summary>
        /// -1 means no drop position has been computed yet. It is reset on each mouse-down.
        /// </summary>
        private Int32 DeviationIndex { get; set; } = -1;//拖动UI到指定位置偏离的索引

        public ListBox ParrentListBox { get; }//策略组列表

        /// <summary>
        /// Taken once in the constructor from the list's visual tree. If none is found it stays
        /// null, and auto-scroll then does nothing.
        /// </summary>
        public ScrollViewer ParrentScroll { get; }

        /// <summary>
        /// Time of the last auto-scroll step, used to allow at most one step per 50 ms.
        /// </summary>
        private DateTime ScrollTime { get; set; } = DateTime.Now;

        public DragLocalStrategListBoxBehavior(ListBox listbox)
        {
            // The separator is a 3-unit-high label whose top and bottom borders draw the insertion
            // line.
            Label label = new Label()
            {
                BorderThickness = new Thickness(0, 1, 0, 1),
                Height = 3,
                Padding = ThickNessHelper.zero,
                Margin = ThickNessHelper.zero
            };
            label.SetBorderBrushKey(BrushKeys.L3);
            label.SetBackgroundKey(BrushKeys.T4);
            MSeperator.Child = label;
            ParrentListBox = listbox;
            ParrentScroll = VirtualTreeHelpers.FindVisualChildren<ScrollViewer>(ParrentListBox).FirstOrDefault();
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            Popup = new Popup()
            {
                AllowsTransparency = true,
            };

            // Registered with handledEventsToo set to true, so drags still start when a child
            // control has already handled the button press.
            this.AssociatedObject.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(mouse_left_button_down), true);
            this.AssociatedObject.MouseLeftButtonUp += mouse_left_button_up;
            this.AssociatedObject.MouseMove += mouse_move;
        }


        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(mouse_left_button_down));
            this.AssociatedObject.MouseLeftButtonUp -= mouse_left_button_up;
            this.AssociatedObject.MouseMove -= mouse_move;
        }

        /// <summary>
        /// Last group item the cursor passed over during this drag. It must be non-null for a drop
        /// to be committed.
        /// </summary>
        private StrategyGroupListBoxItem? SelectedGroupItem { get; set; } = null;

        /// <summary>
        /// Press position in Grid coordinates, compared against later moves for the start
        /// threshold.
        /// </summary>
        private Point MouseDownPoint { get; set; }

        /// <summary>
        /// True while an auto-scroll loop is pending. Every mouse move clears it, so the loop
        /// continues only if the edge checks restart it.
        /// </summary>
        private bool KeepingDrag { get; set; }

        /// <summary>
        /// 鼠标左键按下事件
        /// </summary>
        public void mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {
            // Presses with left Ctrl or left Shift held, or on an icon, never start a drag.
            if (e.OriginalSource is not DependencyObject || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift) || e.Source is WeldalioIcon)
                return;
            MouseDownPoint = e.GetPosition(AssociatedObject);
            IInputElement result = AssociatedObject.InputHitTest(MouseDownPoint);
            if (result != null)
            {
                if (result is not DependencyObject targetElement)
                    return;
                //获取当前操作用户控制
                if (targetElement.get_nearest_parent_with_type<IDragMoveAble>() is not IDragMoveAble target_item || !target_item.dragable)
                    return;
                // Presses that land inside an icon within the draggable item are also ignored.
                if (targetElement.get_nearest_parent_with_type<WeldalioIcon>() != null)
                    return;
                if (target_item is IInputElement)
                {
                    // Grab offset inside the item, subtracted later so the popup keeps the same
                    // spot under the cursor.
                    this.offPoint = e.GetPosition(target_item as IInputElement);
                }
                this.target_item = target_item;
                this.SelectedGroupItem = null;
                DeviationIndex = -1;
                //进入拖拽状态
                IsMouseDown = true;
                if (AssociatedObject.Cursor != WeldalioCours.Hand)
                {
                    this.OldCursor = AssociatedObject.Cursor;
                }
                // Capturing keeps move and release events coming even when the cursor leaves the
                // Grid.
                AssociatedObject.CaptureMouse();
            }
        }
        
        /// <summary>
        /// 组件移动
        /// </summary>
        private void mouse_move(object sender, MouseEventArgs e)
        {
            // Cleared first so that any pending auto-scroll stops unless ScrollUp or ScrollDown
            // below restarts it.
            KeepingDrag = false;
            // A move with the button already up ends the drag through the release handler, passing
            // null event args.
            if (IsMouseDown && e.LeftButton != MouseButtonState.Pressed)
            {
                MSeperator.IsOpen = false;
                mouse_left_button_up(sender, null);
            }
            if (!IsMouseDown)
                return;
            var mousePos = e.GetPosition(AssociatedObject);
            if (!IsMoving)
            {
                // Until moving starts, vertical travel under 4 pixels is ignored. After that, no
                // threshold applies.
                if (Math.Abs(mousePos.Y - MouseDownPoint.Y) < 4)
                    return;
            }
            IsMoving = true;
            MSeperator.Width = this.AssociatedObject.ActualWidth;
            MSeperator.PlacementTarget = AssociatedObject;

            var displaysize = new Size(Popup.ActualWidth, Popup.ActualHeight);
            var halfHeight = displaysize.Height / 2;
            //展示UI更新
            FrameworkElement dragControlClone = this.target_item.DragControl;
            this.Popup.Child = dragControlClone;
            Popup.PlacementTarget = this.AssociatedObject;
            if (!Popup.IsOpen)
            {
                Popup.IsOpen = true;
            }
            // Centres the popup vertically on the cursor, minus the grab offset. For example, with
            // the mouse at (100,200), offPoint (10,5) and a popup 30 high, the popup is placed at
            // (90,180).
            Popup.PlacementRectangle = new Rect(mousePos.X - offPoint.X, mousePos.Y - halfHeight - offPoint.Y, displaysize.Width, displaysize.Height);
            IInputElement result = AssociatedObject.InputHitTest(mousePos);
            if (result != null)
            {
                if (result is DependencyObject target)
                {
                    if (target.get_nearest_parent_with_type<StrategyGroupListBoxItem>() is StrategyGroupListBoxItem group_item)
                    {
                        SelectedGroupItem = group_item;
                        //移动超出列表，滚动条滚动
                        var dragEleScrollPosition = e.GetPosition(ParrentListBox);
                        // Within 20 units of the list's top edge the list scrolls up, and within
                        // 20 of its bottom (ActualASHeight minus Y ≤ 20) it scrolls down. Either
                        // way the drop position is then recomputed.
                        if (dragEleScrollPosition.Y <= 20)
                        {
                            ScrollUp();
                        }
                        else if (ParrentListBox.ActualASHeight() - dragEleScrollPosition.Y <= 20)
                        {
                            ScrollDown();
                        }
                        //更新拖动目标位置
                        DragGroupMove(target, mousePos, e);
                    }
                }
            }
        }
        private void DragGroupMove(DependencyObject dependency, Point point, MouseEventArgs e)
        {
            // Only StrategyGroupListBoxItem drags produce a drop position. Other draggable items
            // just show the popup.
            if (this.target_item is not StrategyGroupListBoxItem target)
                return;
            if (dependency is null)
                return;
            if (dependency.get_nearest_parent_with_type<StrategyGroupListBoxItem>() is not StrategyGroupListBoxItem dropTarget)
                return;

            var displaysize = new Size(Popup.ActualWidth, Popup.ActualHeight);
            var targetPos = e.GetPosition(dropTarget);
            var halfHeight = dropTarget.ActualASHeight() * 1 / 2;
            // point.Y - targetPos.Y is the drop target's top edge in Grid coordinates. The 3-unit
            // line is drawn 4 units above that edge.
            Rect rect = new Rect(0, point.Y - targetPos.Y - 4, displaysize.Width, 3);
            DeviationIndex = this.ParrentListBox.Items.IndexOf(dropTarget);
            // The lower half inserts after the target. For example, with the target at Items index
            // 2 and 30 high, a cursor at Y 20 within it (greater than 15) gives index 3 and moves
            // the line to the target's bottom edge.
            if (targetPos.Y > halfHeight)
            {
                DeviationIndex += 1;
                rect = new Rect(0, point.Y - targetPos.Y + dropTarget.ActualASHeight() - 4, displaysize.Width, 3);
            }

            AssociatedObject.Cursor = WeldalioCours.Hand;
            MSeperator.PlacementRectangle = rect;
            MSeperator.IsOpen = true;
        }
        
        private void ScrollUp()
        {
            if (this.ParrentScroll is not null)
            {
                // Scrolls one VerticalOffset unit per step, at most every 50 ms. The separator is
                // hidden because its position is stale until the next move recomputes it.
                if (this.ParrentScroll.VerticalOffset > 0)
                {
                    DateTime date = DateTime.Now;
                    if ((date - ScrollTime).TotalMilliseconds > 50)
                    {
                        MSeperator.IsOpen = false;
                        this.ParrentScroll.ScrollToVerticalOffset(this.ParrentScroll.VerticalOffset - 1);
                        ScrollTime = date;
                    }
                    // Not awaited. It schedules the next step so scrolling goes on while the
                    // cursor rests in the edge zone.
                    this.KeepScrolling(ScrollUp);
                }
                else
                {
                    // At the top the loop stops. ScrollDown does the same at ScrollableHeight.
                    KeepingDrag = false;
                }
            }
        }

        private void ScrollDown()
        {
            if (this.ParrentScroll is not null)
            {
                if (this.ParrentScroll.ScrollableHeight > this.ParrentScroll.VerticalOffset)
                {
                    DateTime date = DateTime.Now;
                    if ((date - ScrollTime).TotalMilliseconds > 50)
                    {
                        MSeperator.IsOpen = false;
                        this.ParrentScroll.ScrollToVerticalOffset(this.ParrentScroll.VerticalOffset + 1);
                        ScrollTime = date;
                    }
                    this.KeepScrolling(ScrollDown);
                }
                else
                {
                    KeepingDrag = false;
                }
            }
        }

        /// <summary>
        /// Re-invokes the scroll action after 50 ms, but only if the button is still down and no
        /// mouse move has cleared KeepingDrag in the meantime.
        /// </summary>
        private async Task KeepScrolling(Action? action)
        {
            if (!this.IsMouseDown || this.ParrentScroll == null)
            {
                return;
            }
            this.KeepingDrag = true;
            // Resumes on the captured UI context, so the flags are read on the UI thread.
            await Task.Delay(50).ConfigureAwait(continueOnCapturedContext: true);
            if (this.KeepingDrag && this.IsMouseDown)
            {
                // Queued at ApplicationIdle so the repeated step runs after pending input and
                // rendering.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(delegate
                {
                    action?.Invoke();
                }));
            }
        }

        /// <summary>
        /// 鼠标左键松开事件
        /// </summary>
        private void mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            // Also reached from mouse_move with null args. Because e is never used, that call is
            // harmless.
            KeepingDrag = false;
            this.IsMoving = false;
            if (IsMouseDown)
            {
                IsMouseDown = false;
                this.AssociatedObject.Cursor = this.OldCursor;
                AssociatedObject.ReleaseMouseCapture();
            }
            //拖动组件
            if (MSeperator.IsOpen == false)
            {   
                // A closed separator means no drop position is shown, for example right after an
                // auto-scroll step, so the release only ends the drag.
                this.target_item = null;
                Popup.IsOpen = false;
            }else
            {
                //拖拽移动
                DragGroupToIndex(this.target_item as StrategyGroupListBoxItem);
                MSeperator.IsOpen = false;
                this.target_item = null;
                Popup.IsOpen = false;
            }
        }

        private void DragGroupToIndex(StrategyGroupListBoxItem group_item)
        {
            // Commits only if a group was hovered, the dragged item is a group and an index was
            // computed. The manager receives the group id and the insertion index computed while
            // hovering.
            if (this.SelectedGroupItem == null || group_item == null || DeviationIndex < 0)
                return;
            ((IStrategyDragSetable)LocalStrategyManager.Instanse).DragGroupToIndex(group_item.GroupId, DeviationIndex);
        }
    }
}

/*
 * Lets the user drag a strategy group or a strategy block within a scrolling list and drop it at a
 * new position. A left-button press on a draggable item records that item and captures the mouse.
 * Once the pointer moves 4 pixels vertically, a copy of the item follows the pointer in one popup,
 * and a thin separator popup marks the drop slot, with auto-scroll near the top and bottom edges.
 * The move handlers set DeviationIndex and SelectedGroupItem, and on release the move is sent to
 * the local strategy manager, but only if the separator is still open.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Xaml.Behaviors;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Control = System.Windows.Controls.Control;

namespace Weldalio.Widgets
{
    //策略列表拖拽模块，支持策略拖拽上下移动，组下拖拽到另外一个组中
    public class DragLocalStrategyBehavior : Behavior<ScrollViewer>
    {
        /// <summary>
        /// True from an accepted press until release; it gates move handling and the auto-scroll
        /// loop.
        /// </summary>
        public bool IsMouseDown { get; private set; }
        /// <summary>
        /// Set once the pointer passes the 4-pixel threshold, so later moves skip that check;
        /// cleared on release.
        /// </summary>
        private bool IsMoving { get; set; }
        /// <summary>
        /// Created in OnAttached; holds the drag copy that follows the pointer.
        /// </summary>
        private Popup Popup { get; set; }
        /// <summary>
        /// A 3-pixel line marking the insert slot. Whether it is open at release decides if the
        /// drop is applied, so closing it cancels the move.
        /// </summary>
        private Popup MSeperator { get; } = new Popup();
        /// <summary>
        /// Target insert index; -1 means no slot, and both drop methods ignore negative values.
        /// </summary>
        private int DeviationIndex { get; set; } = -1;
        /// <summary>
        /// Its Children order gives the index used for group moves.
        /// </summary>
        public DockPanel ParrentPanel { get; }
        /// <summary>
        /// Scrolled during edge auto-scroll; its height sets the bottom scroll zone.
        /// </summary>
        public ScrollViewer ParrentScroll { get; }
        /// <summary>
        /// Last group under the pointer during the drag; a dropped block goes into this group.
        /// </summary>
        private StrategyGroupTreeViewItem SelectedGroupItem { get; set; }

        //位于父容器里的位置
        Point offPoint = new Point(0, 0);
        /// <summary>
        /// Press position in AssociatedObject coordinates, used for the 4-pixel drag threshold.
        /// </summary>
        private Point MouseDownPoint { get; set; }
        /// <summary>
        /// Cursor restored on release.
        /// </summary>
        private Cursor OldCursor;
        /// <summary>
        /// Cleared by every move and release, so a queued auto-scroll step runs only if nothing
        /// happened in between.
        /// </summary>
        private bool KeepingDrag { get; set; } 
        /// <summary>
        /// Item being dragged; null when no drag is in progress.
        /// </summary>
        private IDragMoveAble target_item;
        /// <summary>
        /// Bumped by each KeepScrolling call, so a delayed step runs only if no newer call has
        /// started.
        /// </summary>
        private int scrollGeneration;
        
        /// <summary>
        /// Builds the separator as a label with 1-pixel top and bottom borders and a height of 3,
        /// and stores the panel used for group indexes and the viewer used for scrolling.
        /// </summary>
        public DragLocalStrategyBehavior(DockPanel panel, ScrollViewer scroll)
        {
            var label = new Label
            {
                BorderThickness = new Thickness(0, 1, 0, 1)
            };
            label.SetBorderBrushKey(BrushKeys.L3);
            label.Height = 3;
            label.SetBackgroundKey(BrushKeys.T4);
            label.Padding = ThickNessHelper.zero;
            label.Margin = ThickNessHelper.zero;
            MSeperator.Child = label;
            ParrentPanel = panel;
            ParrentScroll = scroll;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Popup = new Popup { AllowsTransparency = true };
            // Passing true as the last argument means the press arrives even when a child control
            // has already marked it handled.
            AssociatedObject.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(mouse_left_button_down), true);
            AssociatedObject.MouseLeftButtonUp += new MouseButtonEventHandler(mouse_left_button_up);
            AssociatedObject.MouseMove += new MouseEventHandler(mouse_move);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // A new delegate instance still removes the handler, because delegates compare equal
            // by target and method.
            AssociatedObject.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(mouse_left_button_down));
            AssociatedObject.MouseLeftButtonUp -= new MouseButtonEventHandler(mouse_left_button_up);
            AssociatedObject.MouseMove -= new MouseEventHandler(mouse_move);
        }


        /// <summary>
        /// Ignores presses with left Ctrl or left Shift held, and presses on icons. Otherwise it
        /// hit-tests the point, finds the nearest IDragMoveAble ancestor and, if that item is
        /// draggable, resets the drag state and captures the mouse.
        /// </summary>
        public void mouse_left_button_down(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is DependencyObject) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift) ||e.Source is WeldalioIcon)
            {
                return;
            }
            MouseDownPoint = e.GetPosition(AssociatedObject);
            var item = AssociatedObject.InputHitTest(MouseDownPoint);
            if (item != null)
            {
                if (item is DependencyObject dependency)
                {
                    var drag_item = dependency.get_nearest_parent_with_type<IDragMoveAble>();
                    if (drag_item != null)
                    {
                        if (!drag_item.dragable)
                        {
                            return;
                        }
                        // Also checks ancestors, because the hit element can be a part inside a
                        // WeldalioIcon rather than the icon itself.
                        if (dependency.get_nearest_parent_with_type<WeldalioIcon>() != null)
                        {
                            return;
                        }
                        if (drag_item is IInputElement)
                        {
                            // Grip offset inside the item, so the copy keeps the same spot under
                            // the pointer: pressing at (30,10) inside the item keeps the popup's
                            // left edge 30 pixels left of the pointer.
                            offPoint = e.GetPosition(drag_item as IInputElement);
                        }
                        target_item = drag_item;
                        SelectedGroupItem = null;
                        DeviationIndex = -1;
                        IsMouseDown = true;
                        // Only a cursor other than the drag Hand cursor is saved, so release does
                        // not restore Hand.
                        if (AssociatedObject.Cursor != WeldalioCours.Hand)
                        {
                            OldCursor = AssociatedObject.Cursor;
                        }
                        // Capture keeps moves and the release arriving even when the pointer
                        // leaves the viewer.
                        AssociatedObject.CaptureMouse();
                    }
                }
            }
        }

        private void mouse_move(object sender, MouseEventArgs e)
        {
            // Any real move stops a pending auto-scroll step; ScrollUp or ScrollDown below starts
            // it again if the pointer is still in an edge zone.
            KeepingDrag = false;
            // The button was released without an up event reaching here; closing the separator
            // first makes the up handler cancel instead of drop.
            if (IsMouseDown && e.LeftButton != MouseButtonState.Pressed)
            {
                MSeperator.IsOpen = false;
                mouse_left_button_up(sender, null);
            }
            if (!IsMouseDown)
            {
                return;
            }
            var point = e.GetPosition(AssociatedObject);
            if (!IsMoving)
            {
                // Press at Y=100 and move to Y=103: no drag. At Y=104 the drag starts.
                if (Math.Abs(point.Y - MouseDownPoint.Y) < 4)
                {
                    return;
                }
            }
            IsMoving = true;
            MSeperator.Width = AssociatedObject.ActualWidth;
            MSeperator.PlacementTarget = AssociatedObject;
            // Uses the popup's size from its last layout. Example: pointer (50,200), grip (30,10),
            // popup height 24 places the copy at (20,178).
            Size size = new Size(Popup.ActualWidth, Popup.ActualHeight);
            double halfHeight = size.Height / 2;
            // For a block this returns a fresh copy each time it is read.
            var element = target_item.DragControl;
            Popup.Child = element;
            Popup.PlacementTarget = AssociatedObject;
            if (!Popup.IsOpen)
            {
                Popup.IsOpen = true;
            }

            Popup.PlacementRectangle = new Rect(point.X - offPoint.X, point.Y - halfHeight - offPoint.Y, size.Width, size.Height);

            // Scrolling and slot calculation happen only over a group item; elsewhere the
            // separator keeps its last placement.
            IInputElement item = AssociatedObject.InputHitTest(point);
            if (item != null)
            {
                if (item is DependencyObject dependency)
                {
                    var group_item = dependency.get_nearest_parent_with_type<StrategyGroupTreeViewItem>();
                    if (group_item != null)
                    {
                        SelectedGroupItem = group_item;
                        // Edge zones are 20 pixels high: with a 400-pixel viewer, a pointer at
                        // Y=385 is 15 pixels from the bottom and scrolls down.
                        if (point.Y <= 20)
                        {
                            ScrollUp();
                        }
                        else if (ParrentScroll.ActualHeight - point.Y <= 20)
                        {
                            ScrollDown();
                        }
                        // A block drag picks a slot among blocks; anything else is treated as a
                        // group drag.
                        if(target_item is StrategyBlockContentItem)
                        {
                            DragBlockMove(dependency, point,e);
                        }
                        else
                        {
                            DragGroupMove(dependency,point,e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a dragged group is handled. The slot is the hovered group's index in ParrentPanel,
        /// plus 1 when the pointer is in its lower half, so the drop goes before or after that
        /// group. The line is drawn 4 pixels above the group's top or bottom edge, in viewer
        /// coordinates.
        /// </summary>
        private void DragGroupMove(DependencyObject dependency,Point point,MouseEventArgs e)
        {
            //是否拖拽的是分组
            var drag_group_item = target_item as StrategyGroupTreeViewItem;
            Size size = new Size(Popup.ActualWidth, Popup.ActualHeight);
            if (drag_group_item == null || dependency == null)
            {
                return;
            }
            var group = dependency.get_nearest_parent_with_type<StrategyGroupTreeViewItem>();
            if (group == null)
            {
                return;
            }

            var group_point = e.GetPosition(group);
            double halfHight = group.ActualHeight * 1 / 2;//一半高度
            var rect = new Rect(0, point.Y - group_point.Y - 4, size.Width, 3);//要想插入的分组位置
            // A group that is not a direct child of ParrentPanel gives -1, so in its upper half
            // the drop is ignored.
            DeviationIndex = ParrentPanel.Children.IndexOf(group);
            // A group 40 pixels high with the pointer 30 into it gives 30 > 20, so the slot is
            // after the group and the line sits at its bottom.
            if (group_point.Y > halfHight)
            {
                DeviationIndex += 1;
                rect = new Rect(0, point.Y - group_point.Y + group.ActualHeight - 4, size.Width, 3);//要想插入的分组位置

            }
            AssociatedObject.Cursor = WeldalioCours.Hand;
            MSeperator.PlacementRectangle = rect;
            MSeperator.IsOpen = true;
        }

        /// <summary>
        /// Only a dragged block is handled. Over a block the slot is the group's index for that
        /// block plus 1; over group space with no block the slot is 0. The line sits 4 pixels above
        /// the bottom of the block, or of the group's info area.
        /// </summary>
        private void DragBlockMove(DependencyObject dependency, Point point, MouseEventArgs e)
        {
            //是否拖拽的是策略
            var drag_block_item = target_item as StrategyBlockContentItem;
            Size size = new Size(Popup.ActualWidth, Popup.ActualHeight);
            if (drag_block_item == null || dependency == null)
            {
                return;
            }
            var group = dependency.get_nearest_parent_with_type<StrategyGroupTreeViewItem>();
            if (group == null)
            {
                return;
            }
            double height;
            Point block_point;
            var block_item = dependency.get_nearest_parent_with_type<IDragMoveAble>() as StrategyBlockContentItem;
            if(block_item != null)
            {
                height = block_item.ActualHeight;
                block_point = e.GetPosition(block_item);
                DeviationIndex = group.IndexOf(block_item) + 1;
            }
            //如果没有block=>移动到组底下
            else
            {
                DeviationIndex = 0;
                height = group.InfoHeight;
                block_point = e.GetPosition(group);
            }
            // Pointer at Y=105 and 5 pixels into a block 24 pixels high: the block top is 100, so
            // the line is at 100+24-4=120.
            var rect = new Rect(0, point.Y - block_point.Y + height - 4, size.Width, 3);//要想插入的分组位置
            AssociatedObject.Cursor = WeldalioCours.Hand;
            MSeperator.PlacementRectangle = rect;
            MSeperator.IsOpen = true;
        }

        /// <summary>
        /// Scrolls 10 pixels per step and hides the separator, whose placement is out of date after
        /// scrolling. At the top it stops the loop.
        /// </summary>
        private void ScrollUp()
        {
            if (ParrentScroll.VerticalOffset > 0)
            {
                MSeperator.IsOpen = false;
                ParrentScroll.ScrollToVerticalOffset(ParrentScroll.VerticalOffset - 10);
                KeepScrolling(ScrollUp);
            }
            else
            {
                KeepingDrag = false;
            }
        }

        /// <summary>
        /// Same loop downward; it stops once VerticalOffset reaches ScrollableHeight.
        /// </summary>
        private void ScrollDown()
        {
            if (ParrentScroll.ScrollableHeight > ParrentScroll.VerticalOffset)
            {
                MSeperator.IsOpen = false;
                ParrentScroll.ScrollToVerticalOffset(ParrentScroll.VerticalOffset + 10);
                KeepScrolling(ScrollDown);
            }
            else
            {
                KeepingDrag = false;
            }
        }

        /// <summary>
        /// Runs on its own while the caller continues. It waits 20 ms, then queues the next step at
        /// ApplicationIdle, but only if no move or release has cleared KeepingDrag and no newer
        /// call has bumped the generation.
        /// </summary>
        private async Task KeepScrolling(Action action)
        {
            if (!IsMouseDown)
            {
                return;
            }
            KeepingDrag = true;
            int generation = ++scrollGeneration;
            await Task.Delay(20);
            if (KeepingDrag && IsMouseDown && generation == scrollGeneration)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                    new Action(() =>
                    {
                        action?.Invoke();
                    }));
            }
        }

        /// <summary>
        /// Also called from mouse_move with null args; the body never reads e. It ends the drag,
        /// releases capture and restores the cursor.
        /// </summary>
        private void mouse_left_button_up(object sender, MouseButtonEventArgs e)
        {
            KeepingDrag = false;
            IsMoving = false;
            if (IsMouseDown)
            {
                IsMouseDown = false;
                AssociatedObject.ReleaseMouseCapture();
                AssociatedObject.Cursor = OldCursor;
            }
            // A closed separator means no slot is shown (no hover yet, scrolling, or release
            // elsewhere), so the drag ends without a move.
            if (!MSeperator.IsOpen)
            {
                target_item = null;
                Popup.IsOpen = false;
                return;
            }
            if(target_item is StrategyGroupTreeViewItem drag_group_item)
            {
                DragGroupToIndex(drag_group_item);
            }
            else if(target_item is StrategyBlockContentItem drag_block_item)
            {
                DragBlockToIndex(drag_block_item);
            }
            MSeperator.IsOpen = false;
            target_item = null;
            Popup.IsOpen = false;
        }

        /// <summary>
        /// Needs a hovered group and a slot; sends the dragged group's ID and the slot index to the
        /// manager.
        /// </summary>
        private void DragGroupToIndex(StrategyGroupTreeViewItem group_item)
        {
            if (SelectedGroupItem == null || group_item == null || DeviationIndex < 0)
            {
                return;
            }
            ((IStrategyDragSetable)LocalStrategyManager.Instanse).DragGroupToIndex(group_item.GroupID, DeviationIndex);
        }

        /// <summary>
        /// The target group is the last one hovered, so a block can move into a different group.
        /// </summary>
        private void DragBlockToIndex(StrategyBlockContentItem block_item)
        {
            if (SelectedGroupItem == null || block_item == null || DeviationIndex < 0)
            {
                return;
            }
            ((IStrategyDragSetable)LocalStrategyManager.Instanse).DragBlockToIndex(SelectedGroupItem.GroupID,block_item.BlockID, DeviationIndex);
        }
    }
}

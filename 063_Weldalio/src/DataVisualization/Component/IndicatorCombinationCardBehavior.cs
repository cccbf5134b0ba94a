/*
 * Lets the user drag IDragMoveAble children of a Grid into other cells while the remaining
 * children shift along. On a left press, the handler hit-tests the grid, finds the draggable
 * element, hides it, shows its DragControl in a Popup under the pointer, and captures the mouse.
 * On each move, the popup follows the pointer. When the pointer is over another draggable element,
 * the children between the two cells move one cell in row-major order, and the dragged element
 * takes the other element's cell. Releasing the button raises PosChanged if anything moved,
 * restores the cursor, shows the element again and closes the popup. IsMouseDown, TargetItem,
 * OffPoint and isChanged carry the state of one drag from press, through moves, to release.
 */
using System;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 准备拖拽的单元卡片Grid装配
    /// </summary>
    public class IndicatorCombinationCardBehavior : Behavior<System.Windows.Controls.Grid>
    {
        /// <summary>
        /// These hold the cell where the dragged element will land. They start at its own cell and
        /// take the target's cell on every reorder.
        /// </summary>
        private int RowIndex;
        private int ColumnIndex;
        private bool IsMouseDown
        {
            get;
            set;
        }
        /// <summary>
        /// This is set when any reorder happens during the current drag and cleared on release. It
        /// decides whether PosChanged is raised.
        /// </summary>
        private bool isChanged;
        /// <summary>
        /// This is the pointer position inside the dragged element at press time, so the preview
        /// keeps the same grip point while it moves.
        /// </summary>
        private Point OffPoint
        {
            get;
            set;
        } = new Point(0, 0);
        private Point MouseDownPoint
        {
            get;
            set;
        } = new Point(0, 0);
        /// <summary>
        /// Position changed
        /// </summary>
        public event EventHandler PosChanged;

        public IndicatorCombinationCardBehavior()
        {
        }

        /// <summary>
        /// The grid's cursor is saved at press time and restored on release.
        /// </summary>
        private Cursor OldCursor;

        protected override void OnAttached()
        {
            base.OnAttached();
            // The popup is created on attach, so the mouse handlers can use it without a null
            // check.
            Popup = new Popup()
            {
                AllowsTransparency = true
            };
            AssociatedObject.MouseLeftButtonDown += MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp += MouseLeftButtonUp;
            AssociatedObject.MouseMove += MouseMove;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp -= MouseLeftButtonUp;
            AssociatedObject.MouseMove -= MouseMove;
        }

        /// <summary>
        /// This is the element being dragged. It is set on press, and its visibility is restored on
        /// release.
        /// </summary>
        private IDragMoveAble TargetItem
        {
            get; set;
        }
        /// <summary>
        /// 鼠标按下操作动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MouseDownPoint = e.GetPosition(AssociatedObject);
            // The hit test returns the deepest element under the point. When that element is not
            // itself IDragMoveAble, get_nearest_parent_with_type is asked for one.
            var res = AssociatedObject.InputHitTest(MouseDownPoint);
            if (res != null)
            {
                var temp = res as DependencyObject;
                if (temp != null)
                {
                    IDragMoveAble target = null;
                    var tempDragAble = temp as IDragMoveAble;
                    if (tempDragAble != null)
                    {
                        target = tempDragAble;
                    }
                    else
                    {
                        target = temp.get_nearest_parent_with_type<IDragMoveAble>();
                    }
                    // An element whose dragable is false starts no drag, and the press does
                    // nothing.
                    if (target != null && target.dragable)
                    {
                        if (target is IInputElement)
                        {
                            // This offset is relative to the element, and later moves subtract it
                            // from the pointer position.
                            OffPoint = e.GetPosition(target as IInputElement);
                        }

                        TargetItem = target;
                        var dragControl = target.DragControl;

                        // For IndicatorCombinationCard, DragControl builds a new card sized to the
                        // original's actual width and height.
                        Popup.Child = dragControl;

                        Popup.PlacementTarget = AssociatedObject;
                        IsMouseDown = true;
                        var item = target as FrameworkElement;
                        // Hidden, unlike Collapsed, keeps the element's cell in the layout.
                        // Because a Hidden element is not hit-testable, later hit tests find the
                        // cards under it instead of the dragged one.
                        item.Visibility = System.Windows.Visibility.Hidden;
                        RowIndex = System.Windows.Controls.Grid.GetRow(item);
                        ColumnIndex = System.Windows.Controls.Grid.GetColumn(item);
                        if (!Popup.IsOpen)
                        {
                            Popup.IsOpen = true;
                        }

                        var witdh = new System.Windows.Size((target as FrameworkElement).ActualWidth,
                            (target as FrameworkElement).ActualHeight);
                        var point = e.GetPosition(AssociatedObject);
                        // The first placement puts the preview at the pointer itself. MouseMove
                        // then corrects it by OffPoint.
                        Popup.PlacementRectangle = new Rect(point.X, point.Y, witdh.Width,
                            witdh.Height);
                        OldCursor = AssociatedObject.Cursor;
                        AssociatedObject.Cursor = WeldalioCours.Hand;
                        // Capturing the mouse keeps move and release events coming to the grid
                        // even when the pointer leaves it.
                        AssociatedObject.CaptureMouse();
                    }
                }
            }
        }
        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseMove(object sender, MouseEventArgs e)
        {
            // Moves are ignored unless a drag started with a press.
            if (!IsMouseDown)
            {
                return;
            }
            if (!Popup.IsOpen)
            {
                Popup.IsOpen = true;
            }
            var witdh = new System.Windows.Size(Popup.ActualWidth, Popup.ActualHeight);
            var point = e.GetPosition(AssociatedObject);
            // For example, a pointer at (200,150) that gripped the card at (30,20) places the
            // preview at (170,130).
            Popup.PlacementRectangle = new Rect(point.X - OffPoint.X, point.Y - OffPoint.Y, witdh.Width, witdh.Height);
            //需要实时排序
            var res = AssociatedObject.InputHitTest(e.GetPosition(AssociatedObject));
            if (res != null)
            {
                var temp = res as DependencyObject;
                if (temp != null)
                {
                    var target = temp as IDragMoveAble ?? temp.get_nearest_parent_with_type<IDragMoveAble>();
                    //Row,Column属性只存在Grid的子元素中，只需要明白Index就可以
                    if (target != null && target.dragable && target != TargetItem)
                    {
                        var item = target as FrameworkElement;
                        // Indexes are row-major, computed by GetIndex.
                        var TargetIndex = this.GetIndex(item);
                        var Index = this.GetIndex(TargetItem as UIElement);
                        RowIndex = System.Windows.Controls.Grid.GetRow(item);
                        ColumnIndex = System.Windows.Controls.Grid.GetColumn(item);
                        // Example with 2 columns, dragging index 1 onto index 3: the element at 2
                        // moves to 1, the element at 3 moves to 2, and the dragged element goes to
                        // cell 3 (row 1, column 1). Each lookup is for a cell ahead of the ones
                        // already shifted, so a cell shared by two elements is never searched.
                        if (Index < TargetIndex)
                        {
                            for (int i = Index; i < TargetIndex; i++)
                            {
                                var frameworkElement = GetItemByRowAndIndex(GetRow(i + 1), GetColumn(i + 1));
                                var row = GetRow(i);
                                var column = GetColumn(i);
                                System.Windows.Controls.Grid.SetRow(frameworkElement as FrameworkElement, row);
                                System.Windows.Controls.Grid.SetColumn(frameworkElement as FrameworkElement, column);
                            }
                            System.Windows.Controls.Grid.SetRow(TargetItem as UIElement, RowIndex);
                            System.Windows.Controls.Grid.SetColumn(TargetItem as UIElement, ColumnIndex);
                        }
                        else if (Index > TargetIndex)
                        {
                            // This mirrors the forward case. Dragging index 3 onto index 1 moves
                            // the element at 2 to 3 and the element at 1 to 2, and the dragged
                            // element goes to cell 1.
                            for (int i = Index; i > TargetIndex; i--)
                            {
                                var frameworkElement = GetItemByRowAndIndex(GetRow(i - 1), GetColumn(i - 1));
                                var row = GetRow(i);
                                var column = GetColumn(i);
                                System.Windows.Controls.Grid.SetRow(frameworkElement as FrameworkElement, row);
                                System.Windows.Controls.Grid.SetColumn(frameworkElement as FrameworkElement, column);
                            }
                            System.Windows.Controls.Grid.SetRow(TargetItem as UIElement, RowIndex);
                            System.Windows.Controls.Grid.SetColumn(TargetItem as UIElement, ColumnIndex);
                        }
                        // The flag stays set until release, so one PosChanged covers all the
                        // reorders in a single drag.
                        isChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// With 3 columns, row 1 and column 2 give index 1*3+2 = 5.
        /// </summary>
        public int GetIndex(UIElement targetUIElement)
        {
            var cols = AssociatedObject.ColumnDefinitions.Count;
            var row = System.Windows.Controls.Grid.GetRow(targetUIElement);
            var col = System.Windows.Controls.Grid.GetColumn(targetUIElement);
            var index = row * cols + col;
            return index;
        }

        /// <summary>
        /// This is the inverse of GetIndex: with 3 columns, index 5 gives row 1. At least one
        /// ColumnDefinition is needed, because the column count is the divisor.
        /// </summary>
        public int GetRow(int Index)
        {
            var cols = AssociatedObject.ColumnDefinitions.Count;
            var row = Index / cols;
            return row;
        }

        /// <summary>
        /// With 3 columns, index 5 gives column 2.
        /// </summary>
        public int GetColumn(int Index)
        {
            var cols = AssociatedObject.ColumnDefinitions.Count;
            var column = Index % cols;
            return column;
        }

        /// <summary>
        /// This returns the first child whose Row and Column match, or null when the cell is empty.
        /// </summary>
        public UIElement GetItemByRowAndIndex(int Row, int Column)
        {
            foreach (var child in AssociatedObject.Children)
            {
                if (System.Windows.Controls.Grid.GetColumn(child as FrameworkElement) == Column
                    && System.Windows.Controls.Grid.GetRow(child as FrameworkElement) == Row)
                {
                    return child as UIElement;
                }
            }
            return null;
        }
        /// <summary>
        /// 鼠标松开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Capture, cursor and change notification are handled only for a drag that actually
            // started with a press.
            if (IsMouseDown)
            {
                IsMouseDown = false;
                if (isChanged)
                {
                    if (PosChanged != null)
                    {
                        // The grid is passed as the sender, so listeners can read the new Row and
                        // Column of its children.
                        PosChanged(this.AssociatedObject, new EventArgs());
                    }
                    isChanged = false;
                }
                AssociatedObject.ReleaseMouseCapture();
                AssociatedObject.Cursor = OldCursor;
            }
            // The element is made visible again even when no drag was active.
            if (TargetItem != null)
            {
                (TargetItem as FrameworkElement).Visibility = System.Windows.Visibility.Visible;
            }

            // The preview is closed on every release.
            Popup.IsOpen = false;
        }

        private Popup Popup { get; set; }
    }
}

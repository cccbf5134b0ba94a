/*
 * Lets a TabControl accept TabItems dragged in from another TabControl and drop them at a chosen
 * position. Setting IsDropTarget hooks up DragOver, DragLeave and Drop. DragOver works out an
 * insert index from the mouse X against each tab's midpoint, stores it in the static _insertIndex
 * and draws a vertical marker through an adorner. Drop takes the item out of its old TabControl
 * and inserts it at that index. The adorner, its layer and the index are static, so every attached
 * TabControl shares them and only one drag is handled at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 挂在 TabControl 上，接收 TabItem 的拖放。
    /// 拖动过程中记录插入位置 _insertIndex 并显示指示线，放下时将 TabItem 插入到该位置。
    /// </summary>
    public static class DropTargetBehavior
    {
        /// <summary>
        /// The property only has an effect on a TabControl, and OnIsDropTargetChanged ignores any
        /// other element.
        /// </summary>
        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool),
                typeof(DropTargetBehavior),
                new PropertyMetadata(false, OnIsDropTargetChanged));

        private static InsertionAdorner _insertionAdorner;
        private static AdornerLayer _adornerLayer;

        public static bool GetIsDropTarget(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDropTargetProperty, value);
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TabControl tabControl)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // Setting the property to true twice subscribes each handler twice. Setting it to
                // false removes one subscription per handler.
                tabControl.AllowDrop = true;
                tabControl.DragOver += TabControl_DragOver;
                tabControl.DragLeave += TabControl_DragLeave;
                tabControl.Drop += TabControl_Drop;
            }
            else
            {
                tabControl.AllowDrop = false;
                tabControl.DragOver -= TabControl_DragOver;
                tabControl.DragLeave -= TabControl_DragLeave;
                tabControl.Drop -= TabControl_Drop;
            }
        }

        private static void TabControl_DragOver(object sender, DragEventArgs e)
        {
            // Only drags that carry a TabItem are accepted. Anything else is marked as
            // DragDropEffects.None, and the marker is not updated.
            if (!e.Data.GetDataPresent(typeof(TabItem)))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            e.Effects = DragDropEffects.Move;
            e.Handled = true;

            var tabControl = sender as TabControl;
            if (tabControl == null)
            {
                return;
            }

            // The dragged tab is passed to GetInsertIndex so that it is skipped when the drag
            // happens over its own TabControl.
            var draggedItem = (TabItem)e.Data.GetData(typeof(TabItem));

            Point mousePos = e.GetPosition(tabControl);
            // The index is kept in a static field because Drop reads it later, and no state
            // travels with the drag data.
            _insertIndex = GetInsertIndex(tabControl, draggedItem, mousePos);

            ShowInsertionAdorner(tabControl, _insertIndex);
        }

        private static void TabControl_DragLeave(object sender, DragEventArgs e)
        {
            RemoveInsertionAdorner();
        }

        private static void TabControl_Drop(object sender, DragEventArgs e)
        {
            // The marker is removed before any check, so it never outlasts a drop, even an ignored
            // one.
            RemoveInsertionAdorner();

            if (!e.Data.GetDataPresent(typeof(TabItem)))
            {
                return;
            }

            var targetTabControl = sender as TabControl;
            if (targetTabControl == null)
            {
                return;
            }

            var existingItem = (TabItem)e.Data.GetData(typeof(TabItem));
            var sourceTabControl = existingItem.Parent as TabControl;

            // A drop onto the TabControl the item came from changes nothing, even though DragOver
            // still showed a marker.
            if (sourceTabControl == targetTabControl)
            {
                // 同一 TabControl 内的拖拽，不处理
                return;
            }

            // The item has to leave its old TabControl before it can be inserted into another one.
            sourceTabControl?.Items.Remove(existingItem);

            // 插入到目标位置
            int insertAt = _insertIndex >= 0 && _insertIndex <= targetTabControl.Items.Count
                ? _insertIndex
                : targetTabControl.Items.Count;

            // A stored index of -1, or one larger than Items.Count, falls back to appending. For
            // example, with 3 items, an index of 5 inserts at 3.
            targetTabControl.Items.Insert(insertAt, existingItem);
            // The moved tab is selected in its new TabControl.
            existingItem.IsSelected = true;

            e.Handled = true;
        }

        /// <summary>
        /// 根据鼠标横坐标计算插入位置索引。
        /// 遍历所有 Tab，找到鼠标 x 坐标落在哪个 Tab 的左半部分。
        /// </summary>
        private static int GetInsertIndex(TabControl tabControl, TabItem draggedItem, Point mousePos)
        {
            // If the mouse lies past the midpoint of every tab, the result is Items.Count, which
            // means appending at the end.
            int insertIndex = tabControl.Items.Count;

            for (int i = 0; i < tabControl.Items.Count; i++)
            {
                var tab = tabControl.Items[i] as TabItem;
                // Items that are not TabItems, and the dragged tab itself, never decide the
                // position.
                if (tab == null || tab == draggedItem)
                {
                    continue;
                }

                // 获取 Tab 相对于 TabControl 的坐标
                var tabPoint = tab.TranslatePoint(new Point(0, 0), tabControl);
                double midX = tabPoint.X + tab.ActualWidth / 2;

                // Example: tabs spanning 0 to 100 and 100 to 180 have midpoints at 50 and 140. A
                // mouse at X 120 passes the first and stops at the second, so the index is 1.
                if (mousePos.X < midX)
                {
                    insertIndex = i;
                    break;
                }
            }

            return insertIndex;
        }

        /// <summary>
        /// 显示插入位置指示线（Adorner 装饰器）。
        /// </summary>
        private static void ShowInsertionAdorner(TabControl tabControl, int insertIndex)
        {
            if (_adornerLayer == null)
            {
                // The layer is looked up from the window's content, or from the TabControl if that
                // fails, and then cached until RemoveInsertionAdorner clears it.
                _adornerLayer = AdornerLayer.GetAdornerLayer(System.Windows.Window.GetWindow(tabControl)?.Content as UIElement ?? (UIElement)tabControl);
            }

            if (_adornerLayer == null)
            {
                return;
            }

            // The adorner is created once per drag, for the first TabControl that reaches this
            // point, and is only moved after that.
            if (_insertionAdorner == null)
            {
                _insertionAdorner = new InsertionAdorner(tabControl);
                _adornerLayer.Add(_insertionAdorner);
            }

            // 计算指示线位置
            double x = GetInsertX(tabControl, insertIndex);
            double y = 0; // 在 TabControl 顶部
            double height = GetTabStripHeight(tabControl);

            // The marker runs from the top of the TabControl down through the height of the tab
            // strip, at the X of the insertion gap.
            _insertionAdorner.Update(x, y, height);
        }

        /// <summary>
        /// 根据插入索引计算指示线的 X 坐标。
        /// </summary>
        private static double GetInsertX(TabControl tabControl, int insertIndex)
        {
            // Index 0, or a negative index, puts the marker 2 px in from the left edge.
            if (insertIndex <= 0)
            {
                return 2;
            }

            // The marker sits at the right edge of the tab just before the index, clamped to the
            // last item. Example: index 2 with tabs ending at 100 and 180 gives X 180.
            int refIndex = Math.Min(insertIndex - 1, tabControl.Items.Count - 1);
            var refTab = tabControl.Items[refIndex] as TabItem;
            if (refTab != null)
            {
                var point = refTab.TranslatePoint(new Point(refTab.ActualWidth, 0), tabControl);
                return point.X;
            }

            return 2;
        }

        /// <summary>
        /// 获取 Tab 标题栏高度。
        /// </summary>
        private static double GetTabStripHeight(TabControl tabControl)
        {
            // The height of the first tab stands for the whole tab strip. Without a first TabItem,
            // 30 is used.
            if (tabControl.Items.Count > 0)
            {
                var tab = tabControl.Items[0] as TabItem;
                if (tab != null)
                {
                    return tab.ActualHeight;
                }
            }

            return 30; // 默认高度
        }

        /// <summary>
        /// 移除插入指示线。
        /// </summary>
        private static void RemoveInsertionAdorner()
        {
            // The layer is forgotten together with the adorner, so the next drag looks up the
            // layer again, possibly for another TabControl.
            if (_insertionAdorner != null && _adornerLayer != null)
            {
                _adornerLayer.Remove(_insertionAdorner);
                _insertionAdorner = null;
                _adornerLayer = null;
            }
        }

        /// <summary>
        /// Starts at -1, which Drop turns into appending at the end. The field is never reset, so
        /// it keeps the last index that DragOver computed.
        /// </summary>
        private static int _insertIndex = -1;

        /// <summary>
        /// 插入位置指示线的自定义 Adorner。
        /// </summary>
        private class InsertionAdorner : Adorner
        {
            private double _insertX;
            private double _insertY;
            private double _insertHeight;

            public InsertionAdorner(UIElement adornedElement) : base(adornedElement)
            {
                // Hit testing is turned off so the marker never takes the drag events away from
                // the TabControl below it.
                IsHitTestVisible = false;
            }

            /// <summary>
            /// The coordinates are relative to the adorned TabControl. InvalidateVisual makes
            /// OnRender draw again with them.
            /// </summary>
            public void Update(double x, double y, double height)
            {
                _insertX = x;
                _insertY = y;
                _insertHeight = height;
                InvalidateVisual();
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                // The pen and brush are frozen so they become read-only and can be rendered
                // without change tracking.
                var pen = new Pen(new SolidColorBrush(Color.FromRgb(0x00, 0x78, 0xD7)), 2.5);
                pen.Freeze();

                drawingContext.DrawLine(pen,
                    new Point(_insertX, _insertY),
                    new Point(_insertX, _insertY + _insertHeight));

                var brush = new SolidColorBrush(Color.FromRgb(0x00, 0x78, 0xD7));
                brush.Freeze();

                // The top triangle is 8 px wide and 6 px tall and points down into the line from
                // the top end.
                var headGeometry = new StreamGeometry();
                using (var ctx = headGeometry.Open())
                {
                    ctx.BeginFigure(new Point(_insertX - 4, _insertY), true, true);
                    ctx.LineTo(new Point(_insertX + 4, _insertY), true, false);
                    ctx.LineTo(new Point(_insertX, _insertY + 6), true, false);
                }
                headGeometry.Freeze();

                drawingContext.DrawGeometry(brush, null, headGeometry);

                // The bottom triangle mirrors the top one and points up from the line's lower end.
                var bottomHead = new StreamGeometry();
                using (var ctx = bottomHead.Open())
                {
                    ctx.BeginFigure(new Point(_insertX - 4, _insertY + _insertHeight), true, true);
                    ctx.LineTo(new Point(_insertX + 4, _insertY + _insertHeight), true, false);
                    ctx.LineTo(new Point(_insertX, _insertY + _insertHeight - 6), true, false);
                }
                bottomHead.Freeze();

                drawingContext.DrawGeometry(brush, null, bottomHead);
            }
        }
    }
}

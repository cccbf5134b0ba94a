/*
 * Lets a PageTag accept a TabItem being dragged over it and passes the item on when it is dropped.
 * While an item hovers over a tag that is not checked, the tag's background is tinted and its
 * earlier brush is kept in a private attached property. DragLeave and Drop restore that brush. The
 * drop itself goes to TabDragBehavior.RaiseDroppedOnPageTag together with the tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 拖拽 TabItem 移动到 PageTag 表示的文档上时，若需要将拖拽的内容移动到该按钮对应的窗口内部，则使用此 DragDrop 处理工具。
    /// </summary>
    public static class PageTagDropBehavior
    {
        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool),
                typeof(PageTagDropBehavior),
                new PropertyMetadata(false, OnIsDropTargetChanged));

        /// <summary>
        /// Holds the tag's background from before the first tinted DragOver. A null value means
        /// nothing is saved, so it can be told apart from a saved brush.
        /// </summary>
        private static readonly DependencyProperty OriginalBackgroundProperty =
            DependencyProperty.RegisterAttached("OriginalBackground", typeof(Brush),
                typeof(PageTagDropBehavior));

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
            if (!(d is PageTag pageTag))
            {
                return;
            }

            // Handlers are always removed before being added again, so setting true repeatedly
            // never subscribes them twice.
            pageTag.AllowDrop = false;
            pageTag.DragOver -= PageTag_DragOver;
            pageTag.DragLeave -= PageTag_DragLeave;
            pageTag.Drop -= PageTag_Drop;

            if ((bool)e.NewValue)
            {
                pageTag.AllowDrop = true;
                pageTag.DragOver += PageTag_DragOver;
                pageTag.DragLeave += PageTag_DragLeave;
                pageTag.Drop += PageTag_Drop;
            }
        }

        private static void PageTag_DragOver(object sender, DragEventArgs e)
        {
            // A drag without a TabItem, or one over the checked tag, is marked handled and left
            // without a tint.
            if (!e.Data.GetDataPresent(typeof(TabItem)) ||
                (sender is PageTag currentDragOverTag && currentDragOverTag.IsChecked == true))
            {
                e.Handled = true;
                return;
            }

            e.Handled = true;

            var pageTag = sender as PageTag;
            if (pageTag == null || pageTag.IsChecked == true)
            {
                return;
            }

            // The brush is saved only once per hover. Repeated DragOver events would otherwise
            // save the tint over the real background. A null background is saved as Transparent so
            // the slot counts as filled.
            if (pageTag.GetValue(OriginalBackgroundProperty) == null)
            {
                pageTag.SetValue(OriginalBackgroundProperty, pageTag.Background ?? Brushes.Transparent);
            }

            // The tint uses alpha 80 of 255, roughly 31% opacity.
            pageTag.Background = new SolidColorBrush(Color.FromArgb(80, 0, 120, 215));
        }

        private static void PageTag_DragLeave(object sender, DragEventArgs e)
        {
            var pageTag = sender as PageTag;
            if (pageTag == null)
            {
                return;
            }

            RestoreBackground(pageTag);
        }

        private static void PageTag_Drop(object sender, DragEventArgs e)
        {
            var pageTag = sender as PageTag;
            if (pageTag == null)
            {
                return;
            }

            RestoreBackground(pageTag);

            if (!e.Data.GetDataPresent(typeof(TabItem)))
            {
                return;
            }

            var draggedItem = (TabItem)e.Data.GetData(typeof(TabItem));

            // The tag reacts no further; the dragged TabItem and the tag are handed to
            // TabDragBehavior.RaiseDroppedOnPageTag.
            TabDragBehavior.RaiseDroppedOnPageTag(draggedItem, pageTag);

            e.Handled = true;
        }

        private static void RestoreBackground(PageTag pageTag)
        {
            // Without a saved brush, for example when the tag was checked during DragOver, the
            // background is left as it is.
            var originalBg = pageTag.GetValue(OriginalBackgroundProperty) as Brush;
            if (originalBg == null)
            {
                return;
            }

            // A saved Transparent is turned back into null, since that is how a missing background
            // was stored. Clearing the slot lets the next hover save again.
            pageTag.Background = originalBg == Brushes.Transparent ? null : originalBg;
            pageTag.SetValue(OriginalBackgroundProperty, null);
        }
    }
}

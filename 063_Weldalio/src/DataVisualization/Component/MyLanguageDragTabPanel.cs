using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The header panel (PART_HeaderPanel) of MyLanguageDragTabControl: its tab items side by side in
    /// their CurrentIndex order. Each item keeps the place of its child order and is moved to its slot
    /// by its offset (TargetOffsetX), which the items' drag code shifts as they swap.
    /// </summary>
    public class MyLanguageDragTabPanel : Panel
    {
        /// <summary>The item at each slot index.</summary>
        public Dictionary<int, MyLanguageDragTabItem> ItemDic { get; } = new Dictionary<int, MyLanguageDragTabItem>();

        /// <summary>The width left for the tabs beside the control's side contents.</summary>
        public double ActualRemainForLayout { get; set; }

        /// <summary>
        /// While true (the editor sets it false once it has loaded), tabs keep their full width and
        /// those that do not fit in the width left are not shown; after that all tabs share the width,
        /// down to the control's TabItemMinWidth.
        /// </summary>
        public bool JustShowVisiableItem { get; set; } = true;

        /// <summary>Lays the tabs out again in the given size.</summary>
        public void ForceMeasure(Size size)
        {
            Measure(size);
            Arrange(new Rect(new Point(), new Size(size.Width, DesiredSize.Height)));
        }

        private List<MyLanguageDragTabItem> OrderedItems()
        {
            var items = Children.OfType<MyLanguageDragTabItem>().ToList();
            var ordered = items.OrderBy(r => r.CurrentIndex).ThenBy(r => items.IndexOf(r)).ToList();
            // A new or removed tab leaves the indexes unnumbered (all 0 at first) or with a gap:
            // they are numbered again in their order.
            if (ordered.Select(r => r.CurrentIndex).Where((index, i) => index != i).Any())
            {
                for (int i = 0; i < ordered.Count; i++)
                    ordered[i].CurrentIndex = i;
            }
            ItemDic.Clear();
            foreach (var item in ordered)
                ItemDic[item.CurrentIndex] = item;
            return ordered;
        }

        private double ItemWidthFor(int count, double available)
        {
            var owner = TemplatedParent as MyLanguageDragTabControl ?? Weldalio.Sdk.Helpers.FindVisualParent<MyLanguageDragTabControl>(this);
            double width = owner == null ? 0 : (owner.TabItemWidth > 0 ? owner.TabItemWidth : owner.TabItemMaxWidth);
            if (width <= 0 || count == 0)
                width = count == 0 ? 0 : available / count;
            if (!JustShowVisiableItem && count * width > available)
                width = Math.Max(owner?.TabItemMinWidth ?? 0, available / count);
            return double.IsInfinity(width) || double.IsNaN(width) ? 0 : width;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var ordered = OrderedItems();
            double available = double.IsInfinity(availableSize.Width) ? ActualRemainForLayout : availableSize.Width;
            double width = ItemWidthFor(ordered.Count, available);
            double height = 0;
            foreach (var item in ordered)
            {
                item.ItemWidth = width;
                item.Measure(new Size(width, availableSize.Height));
                height = Math.Max(height, item.DesiredSize.Height);
            }
            return new Size(Math.Min(available, width * ordered.Count), height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            OrderedItems();
            var children = Children.OfType<MyLanguageDragTabItem>().ToList();
            for (int i = 0; i < children.Count; i++)
            {
                var item = children[i];
                double place = i * item.ItemWidth;
                double slot = item.CurrentIndex * item.ItemWidth;
                bool shown = !JustShowVisiableItem || slot + item.ItemWidth <= finalSize.Width;
                item.Arrange(shown ? new Rect(place, 0, item.ItemWidth, finalSize.Height) : new Rect());
                // The tab being dragged (it holds the mouse) keeps the offset the pointer gives it.
                if (item.IsMouseCaptured)
                    continue;
                item.TargetOffsetX = slot - place;
                item.RenderTransform = new TranslateTransform(item.TargetOffsetX, 0);
            }
            return finalSize;
        }
    }
}

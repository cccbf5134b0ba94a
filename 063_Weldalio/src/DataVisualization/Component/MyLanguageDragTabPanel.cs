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
    /// their CurrentIndex order. Each item is placed in its child order and moved to its slot by its
    /// offset (TargetOffsetX), which the items' drag code shifts as they swap.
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

        /// <summary>
        /// A tab is the control's TabItemWidth wide, else its TabItemMaxWidth, else as wide as its
        /// header; once JustShowVisiableItem is false, tabs that do not fit together share the width,
        /// each not below TabItemMinWidth.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var ordered = OrderedItems();
            var owner = TemplatedParent as MyLanguageDragTabControl ?? Weldalio.Sdk.Helpers.FindVisualParent<MyLanguageDragTabControl>(this);
            double fixedWidth = owner == null ? 0 : (owner.TabItemWidth > 0 ? owner.TabItemWidth : owner.TabItemMaxWidth);
            double available = double.IsInfinity(availableSize.Width) && ActualRemainForLayout > 0 ? ActualRemainForLayout : availableSize.Width;
            double height = 0;
            foreach (var item in ordered)
            {
                item.Measure(new Size(fixedWidth > 0 ? fixedWidth : double.PositiveInfinity, availableSize.Height));
                item.ItemWidth = fixedWidth > 0 ? fixedWidth : item.DesiredSize.Width;
            }
            double total = ordered.Sum(r => r.ItemWidth);
            if (!JustShowVisiableItem && ordered.Count > 0 && total > available)
            {
                double share = Math.Max(owner?.TabItemMinWidth ?? 0, available / ordered.Count);
                foreach (var item in ordered)
                    item.ItemWidth = share;
                total = share * ordered.Count;
            }
            foreach (var item in ordered)
            {
                item.Measure(new Size(item.ItemWidth, availableSize.Height));
                height = Math.Max(height, item.DesiredSize.Height);
            }
            return new Size(double.IsInfinity(available) ? total : Math.Min(available, total), height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var ordered = OrderedItems();
            var children = Children.OfType<MyLanguageDragTabItem>().ToList();
            double place = 0;
            foreach (var item in children)
            {
                double slot = ordered.TakeWhile(r => r != item).Sum(r => r.ItemWidth);
                bool shown = !JustShowVisiableItem || slot + item.ItemWidth <= finalSize.Width;
                item.Arrange(shown ? new Rect(place, 0, item.ItemWidth, finalSize.Height) : new Rect());
                // The tab being dragged (it holds the mouse) keeps the offset the pointer gives it.
                if (!item.IsMouseCaptured)
                {
                    item.TargetOffsetX = slot - place;
                    item.RenderTransform = new TranslateTransform(item.TargetOffsetX, 0);
                }
                place += item.ItemWidth;
            }
            return finalSize;
        }
    }
}

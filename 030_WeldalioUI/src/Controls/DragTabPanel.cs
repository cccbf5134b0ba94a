/*
 * Lays out tab items in a single row, in the order given by Sort, and shrinks them when their
 * combined maximum widths do not fit. MeasureOverride decides each visible tab's Width and
 * subtracts the owning DragTabControl's add-button width, which is read only once. ArrangeOverride
 * places tabs left to right by the indices in Sort, writes each tab's ItemWidth, and keeps the
 * final size for Rewire. Sort holds indices into the list of non-collapsed children, and each
 * index must be below that list's count. ReSort, raised through OnReSort, restyles the tab
 * borders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Weldalio.UI.Controls
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Code Quality", "IDE0052:删除未读的私有成员", Justification = "<挂起>")]
    public class DragTabPanel : Panel
    {


        /// <summary>
        /// Each entry is the position of a visible tab, counted among non-collapsed children, and
        /// the list order is the left-to-right arrangement order. For example, [2,0,1] draws the
        /// third visible tab first.
        /// </summary>
        public List<int> Sort { get; internal set; } = new List<int>();

        private Size _finalSize = default;
        /// <summary>
        /// Stays NaN until MeasureOverride finds a templated DragTabControl parent with an
        /// AddButton. After that the cached width is reused and never read again.
        /// </summary>
        private double _addButtonActualWidth = double.NaN;

        public DragTabPanel()
        {
            FlowDirection = FlowDirection.LeftToRight;
            // The panel subscribes to its own ReSort event, so OnReSort always has at least this
            // handler.
            this.ReSort += new Action(DragTabPanel_OnSort);
        }

        /// <summary>
        /// Loop positions are compared with Sort's first and last values. The tab whose position
        /// equals Sort.First() gets no border, and the one equal to Sort.Last() gets borders on
        /// both sides. Every other tab gets only a left border.
        /// </summary>
        private void DragTabPanel_OnSort()
        {
            if (Sort.Count >= 1)
            {
                List<DragTabItem> listTab = Children.Cast<DragTabItem>().Where(ch => ch.Visibility != Visibility.Collapsed).ToList();
                for (int i = 0; i < Sort.Count; i++)
                {
                    listTab[i].BorderThickness = (i == Sort.First() ? new Thickness(0, 0, 0, 0) : new Thickness(1, 0, 0, 0));
                    if (i == Sort.Last())
                    {
                        listTab[i].BorderThickness = new Thickness(1, 0, 1, 0);
                    }
                }
            }

        }


        public Visibility AddButtonVisibility { get; internal set; }
     

        public event Action ReSort;

        protected override Size MeasureOverride(Size availableSize)
        {
            double total = 0d;
            IEnumerable<DragTabItem> visualChildren = Children.Cast<DragTabItem>().Where(ch => ch.Visibility != Visibility.Collapsed);
            // Falls back to 23 when no tab is visible; otherwise starts from the first tab's
            // Height, or from 0 when Height is not set.
            double firstHeight = visualChildren.FirstOrDefault()?.Height ?? 23d;
            if (double.IsNaN(firstHeight)) firstHeight = 0d;

            foreach (var child in visualChildren)
            {
                // Desired width is the sum of MaxWidth rather than of measured sizes. Height grows
                // to the tallest tab's measured height.
                total += child.MaxWidth;
                firstHeight = Math.Max(firstHeight, child.DesiredSize.Height);
            }
            if (double.IsNaN(_addButtonActualWidth) && this.TemplatedParent is DragTabControl owner && owner.AddButton != null)
            {
                // factor in the AddButton element,because DragTabControl.HeaderPanel make
                // the total width:all childeren + AddButton
                _addButtonActualWidth = owner.AddButton.ActualWidth;
            }


            double realAvailableWidth = availableSize.Width - _addButtonActualWidth;
            realAvailableWidth = realAvailableWidth < 0 ? 0 : realAvailableWidth;

            // Example: 500 available minus a 30 add button leaves 470. Three tabs with MaxWidth
            // 200 total 600, so each is set to about 156.7. In this branch only Width is assigned,
            // and the tabs are not measured here.
            if (total > realAvailableWidth)
            {
                double each = realAvailableWidth / visualChildren.Count();
                foreach (var child in visualChildren)
                    child.Width = each;
            }
            else
            {
                foreach (var child in visualChildren)
                {
                    child.Width = child.MaxWidth;
                    child.Measure(new Size(child.MaxWidth, availableSize.Height));
                }
            }

            // The panel never asks for more than the room left after the add button.
            return new Size(Math.Min(realAvailableWidth, total), firstHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _finalSize = finalSize;
            List<DragTabItem> listTab = Children.Cast<DragTabItem>().Where(ch => ch.Visibility != Visibility.Collapsed).ToList();
            double total_width = finalSize.Width;
            double summary = listTab.Sum<DragTabItem>(ch => ch.MaxWidth);
            double left = 0;
            // When everything fits, each tab gets exactly its MaxWidth, placed in Sort order.
            if (finalSize.Width > summary)
            {
                foreach (int i in Sort)
                {
                    double maxWidth = listTab[i].MaxWidth;
                    listTab[i].Arrange(new Rect(left, 0, maxWidth, finalSize.Height));
                    listTab[i].ItemWidth = maxWidth;
                    left += maxWidth;
                }
            }
            else
            {

                // Example: 300 wide with three tabs whose MinWidth is 120. The share of 100 is
                // raised to 120, so tabs land at 0 and 120. The third would reach 360, so it is
                // clipped to 60. Once left reaches the edge, any later tab gets zero width.
                double calc_width = total_width / listTab.Count;

                foreach (int i in Sort)
                {
                    double itemWidth = calc_width < listTab[i].MinWidth ? listTab[i].MinWidth : calc_width;

                    if (left + itemWidth > finalSize.Width)
                    {
                        itemWidth = finalSize.Width - left;

                        listTab[i].Arrange(new Rect(left, 0, itemWidth, finalSize.Height));

                        listTab[i].ItemWidth = itemWidth;
                    }
                    else
                    {
                        listTab[i].Arrange(new Rect(left, 0, itemWidth, finalSize.Height));
                        listTab[i].ItemWidth = itemWidth;
                    }

                    left += itemWidth;
                }

            }








            return finalSize;
        }


        /// <summary>
        /// Re-places the tabs in the current Sort order using their present ActualWidth and the
        /// height from the last arrange, without a new layout pass. It should be called only after
        /// ArrangeOverride has stored _finalSize.
        /// </summary>
        public void Rewire()
        {
            List<DragTabItem> listTab = Children.Cast<DragTabItem>().Where(ch => ch.Visibility != Visibility.Collapsed).ToList();
            double left = 0;
            foreach (int i in Sort)
            {
                double maxWidth = listTab[i].ActualWidth;
                listTab[i].Arrange(new Rect(left, 0, maxWidth, _finalSize.Height));
                listTab[i].ItemWidth = maxWidth;
                left += maxWidth;
            }
        }


        internal void OnReSort()
        {
            ReSort.Invoke();
        }
    }
}

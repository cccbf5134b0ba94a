/*
 * Lays out treemap items with a squarified scheme. Items are sorted by Size, largest first, then
 * strips are cut from the remaining rectangle. A strip grows by one item as long as that lowers
 * the worst aspect ratio inside it. Every trial split writes Bounds onto the items as a side
 * effect, so the final layout is whatever the last SplitBoundArea call wrote for each item. Sizes
 * are expected in the same area units as the bounds, as TreeMapModel produces them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets.DiyHeatRectangleMap
{
    public class TreeMapSquarified
    {
        /// <summary>
        /// Shared across the recursive SplitArea calls. An inner call leaves it at the inner end,
        /// which is also the outer end, so the outer loop stops when the recursion returns.
        /// </summary>
        private int _mid;

        /// <summary>
        /// Sorts the caller's list in place; an empty list lays out nothing.
        /// </summary>
        public void Squarified(List<TreeMapItem> items, RectModel bounds)
        {
            SplitArea(SortDescending(items), 0, items.Count - 1, bounds);
        }

        private void SplitArea(List<TreeMapItem> items, int start, int end, RectModel bounds)
        {
            if (start > end)
            {
                return;
            }

            // A single item takes the whole remaining rectangle; the loop below then does not run.
            if (start == end)
            {
                items[start].Bounds = bounds;
            }
            _mid = start;
            while (_mid < end)
            {
                // Compares the strip start.._mid with the same strip extended by one item; each
                // call rewrites those items' bounds.
                double aspectRatioCurrent = GetMaxAspectRatio(items, start, _mid, bounds);
                double aspectRatioNext = GetMaxAspectRatio(items, start, _mid + 1, bounds);

                // Adding the next item lowered the worst ratio, so it joins the strip. If the loop
                // ends this way, the last trial split, which reached end, is the layout.
                if (aspectRatioCurrent > aspectRatioNext)
                {
                    _mid += 1;
                }
                else
                {
                    // Otherwise the strip is fixed at start.._mid and the rest is laid out in the
                    // leftover rectangle.
                    RectModel boundsLast = SplitBoundArea(items, start, _mid, bounds);
                    SplitArea(items, _mid + 1, end, boundsLast);
                }
            }
        }

        private double GetMaxAspectRatio(List<TreeMapItem> items, int start, int end, RectModel bounds)
        {

            #region 在当前bound内分割一块出来

            // Assigns trial bounds to items start..end; the returned leftover rectangle is
            // discarded.
            SplitBoundArea(items, start, end, bounds);
            #endregion

            #region 得到最大的AspectRatio
            var maxAspectRatio = double.MinValue;
            for (int i = start; i <= end; i++)
            {
                if (items[i].Bounds.AspectRatio() > maxAspectRatio)
                {
                    maxAspectRatio = items[i].Bounds.AspectRatio();
                }
            }
            #endregion

            return maxAspectRatio;
        }

        private RectModel SplitBoundArea(List<TreeMapItem> items, int start, int end, RectModel bounds)
        {
            // A rectangle wider than it is tall gets a strip along its left edge with items
            // stacked vertically; otherwise it gets a strip along its top with items side by side.
            bool isSlipToVertical = bounds.Width > bounds.Heighth;
            var areaOfBounds = bounds.Width * bounds.Heighth;
            var rangeTotal = items.GetRange(start, end - start + 1).Sum(p => p.Size);
            // Fraction of the rectangle the strip covers, which sets the strip's width or height.
            var ratioOfArea = rangeTotal / areaOfBounds;
            var beginPoint = 0d;
            for (int i = start; i <= end; i++)
            {
                var num = items[i].Size / rangeTotal;
                var rect = new RectModel();

                if (isSlipToVertical)
                {
                    rect.OffsetX = bounds.OffsetX;
                    // A strip that contains the last item spans the full width, whatever
                    // ratioOfArea is.
                    rect.Width = end == items.Count - 1 ? bounds.Width : bounds.Width * ratioOfArea;
                    rect.OffsetY = bounds.OffsetY + bounds.Heighth * beginPoint;
                    rect.Heighth = bounds.Heighth * num;
                }
                else
                {
                    rect.OffsetX = bounds.OffsetX + bounds.Width * beginPoint;
                    rect.Width = bounds.Width * num;
                    rect.OffsetY = bounds.OffsetY;
                    rect.Heighth = end == items.Count - 1 ? bounds.Heighth : bounds.Heighth * ratioOfArea;
                }

                items[i].Bounds = rect;
                beginPoint += num;
            }

            RectModel boundsLast;
            // Example: bounds 100x50 and sizes 1500 and 1000 give area 5000 and ratio 0.5. The
            // strip is 50 wide, with item heights 30 and 20, and the leftover bounds start at
            // OffsetX+50, 50 wide and 50 high.
            if (isSlipToVertical)
            {
                boundsLast = new RectModel
                {
                    OffsetX = bounds.OffsetX + bounds.Width * ratioOfArea,
                    OffsetY = bounds.OffsetY,
                    Width = bounds.Width - bounds.Width * ratioOfArea,
                    Heighth = bounds.Heighth
                };
            }
            else
            {
                boundsLast = new RectModel
                {
                    OffsetX = bounds.OffsetX,
                    OffsetY = bounds.OffsetY + bounds.Heighth * ratioOfArea,
                    Width = bounds.Width,
                    Heighth = bounds.Heighth - bounds.Heighth * ratioOfArea
                };
            }

            return boundsLast;
        }

        private List<TreeMapItem> SortDescending(List<TreeMapItem> items)
        {
            // Null or empty input is returned unchanged, since QuickSortDesc needs at least one
            // element to pick a pivot.
            if (items == null || items.Count == 0)
            {
                return items;
            }
            QuickSortDesc(items, 0, items.Count - 1);
            return items;
        }


        /// <summary>
        /// In-place quicksort by Size, descending, using the middle element's Size as pivot. i
        /// skips larger sizes, j skips smaller ones, and out-of-place pairs are swapped until the
        /// indices cross. Equal sizes can end up in either order.
        /// </summary>
        private void QuickSortDesc(List<TreeMapItem> inputArr, int lowerIndex, int higherIndex)
        {
            int i = lowerIndex;
            int j = higherIndex;
            var pivot = inputArr[lowerIndex + (higherIndex - lowerIndex) / 2].Size;
            while (i <= j)
            {
                while (inputArr[i].Size > pivot)
                {
                    i++;
                }

                while (inputArr[j].Size < pivot)
                {
                    j--;
                }

                if (i <= j)
                {
                    //Swap
                    var temp = inputArr[i];
                    inputArr[i] = inputArr[j];
                    inputArr[j] = temp;
                    i++;
                    j--;
                }
            }

            if (lowerIndex < j)
            {
                QuickSortDesc(inputArr, lowerIndex, j);
            }

            if (i < higherIndex)
            {
                QuickSortDesc(inputArr, i, higherIndex);
            }
        }
    }
}

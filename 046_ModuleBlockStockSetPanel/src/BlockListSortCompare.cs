/*
 * Orders left-module items by where their blockid first appears in a supplied id list, so sorting
 * with this comparer follows that list's order.
 */
using System;
using System.Collections.Generic;

namespace Module.BlockStockSetPanel
{
    public class BlockListSortCompare : IComparer<BlockStockLeftModuleItem>
    {
        private List<int> sort_ids = new List<int>();
        public BlockListSortCompare(List<int> ids)
        {
            // Keeps the caller's list itself, so later changes to that list change the sort order.
            sort_ids = ids;
        }
        public int Compare(BlockStockLeftModuleItem x, BlockStockLeftModuleItem y)
        {
            int result = 0;
            int x_id = x.blockid;
            int y_id = y.blockid;
            // Ids absent from the list get -1 and sort before every listed id; items with the same
            // index compare as 0.
            int x_ind = sort_ids.IndexOf(x_id);
            int y_ind = sort_ids.IndexOf(y_id);
            if (x_ind > y_ind)
                result = 1;
            if (x_ind < y_ind)
                result = -1;
            return result;
        }
    }

}

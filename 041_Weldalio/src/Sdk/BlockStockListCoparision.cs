/*
 * Orders block items by the position of their ids in a caller-supplied id list, so List.Sort can
 * reproduce a given order.
 */
namespace Weldalio.Sdk
{
    using System.Collections.Generic;

    public class BlockStockListCoparision : IComparer<BlockStockSubItem>
    {
        private List<int> sort_ids;

        public BlockStockListCoparision(List<int> ids)
        {
            sort_ids = ids;
        }

        public int Compare(BlockStockSubItem x, BlockStockSubItem y)
        {
            int re = 0;
            // An id missing from sort_ids gets -1 and sorts ahead of every listed id. With ids
            // [7,3], item 3 (position 1) follows item 7 (position 0).
            int left = sort_ids.IndexOf(x.id);
            int right = sort_ids.IndexOf(y.id);

            if (left > right)
            {
                re = 1;
            }

            if (left < right)
            {
                re = -1;
            }

            return re;
        }
    }
}

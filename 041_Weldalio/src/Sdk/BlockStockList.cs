/*
 * Holds an ordered list of block items and a dirty flag, bChanged, that most mutating calls set so
 * a caller can tell the list has been edited. Clear, SortWithoutStateChanged and the Add and
 * Insert overloads given false change the list without setting the flag, and nothing here resets
 * it. Ordering is either by item id through the items' IComparable, or by a caller's id sequence
 * through BlockStockListCoparision.
 */
namespace Weldalio.Sdk
{
    using System.Collections.Generic;
    using System.Linq;

    internal class BlockStockList
    {
        /// <summary>
        /// This field is public, so code that edits it directly leaves bChanged untouched.
        /// </summary>
        public List<BlockStockSubItem> blocklist = new List<BlockStockSubItem>();

        public BlockStockList()
            : base()
        {
            bChanged = false;
            Version = 0;
        }

        public bool bChanged { get; set; }

        public long Version { get; set; }

        public void Clear()
        {
            blocklist.Clear();
        }

        public void Sort()
        {
            bChanged = true;
            blocklist.Sort();
        }

        /// <summary>
        /// Gives the same ordering as Sort(ids) but leaves bChanged as it was, for reorders that
        /// should not count as edits.
        /// </summary>
        public void SortWithoutStateChanged(List<int> ids)
        {
            BlockStockListCoparision sortCompare = new BlockStockListCoparision(ids);
            blocklist.Sort(sortCompare);
        }

        public void Sort(List<int> ids)
        {
            bChanged = true;
            BlockStockListCoparision sortCompare = new BlockStockListCoparision(ids);
            blocklist.Sort(sortCompare);
        }

        public void Add(BlockStockSubItem item, bool changed)
        {
            if (changed)
            {
                bChanged = true;
            }

            blocklist.Add(item);
        }

        public void Insert(BlockStockSubItem item, int index, bool changed = true)
        {
            // An out-of-range index is ignored silently, with no insert and no flag change. An
            // index equal to Count appends: with Count 3, index 3 adds at the end.
            if (index < 0 || index > blocklist.Count)
            {
                return;
            }

            if (changed)
            {
                bChanged = true;
            }

            blocklist.Insert(index, item);
        }

        public void Add(BlockStockSubItem item)
        {
            Add(item, true);
        }

        public void Remove(BlockStockSubItem item)
        {
            if (item == null)
            {
                return;
            }

            bChanged = true;
            // List.Remove uses Equals, which BlockStockSubItem defines by id alone, so another
            // instance with the same id removes the stored one. bChanged is set even when nothing
            // matched.
            blocklist.Remove(item);
            Weldalio.Core.Protocols.Logger.Info(string.Format("remove block:{0}", item.id), true);
        }

        public int GetCount()
        {
            return blocklist.Count;
        }

        public bool Exis(BlockStockSubItem item)
        {
            // IndexOf also matches by id through BlockStockSubItem.Equals.
            int index = blocklist.IndexOf(item);
            return index >= 0;
        }

        public List<BlockStockSubItem> GetList()
        {
            if (blocklist.Count > 0)
            {
                // Returns a shallow copy, so callers can add or remove entries without altering
                // blocklist, though the items themselves are shared.
                return blocklist.GetRange(0, blocklist.Count);
            }
            else
            {
                return new List<BlockStockSubItem>();
            }
        }

        public int GetUnSystemBlockCount()
        {
            // Counts items whose id is at or above PartTwoStartId (232). For ids 35, 40, 232 and
            // 300 the result is 2.
            return blocklist.Where(item => item.id >= SelfAndStrategyBlockId.PartTwoStartId).Count();
        }
    }
}

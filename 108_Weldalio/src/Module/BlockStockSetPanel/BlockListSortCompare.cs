/*
 * Orders left-module block items by the position of each item's blockid in an id list given at
 * construction, for any sort that takes an IComparer. The list is held by reference, so later
 * changes to it change the order.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Image = System.Windows.Controls.Image;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using Weldalio.Sdk.Controls.Basic;
using System.Windows.Threading;

namespace Module.BlockStockSetPanel
{
    public class BlockListSortCompare : IComparer<BlockStockLeftModuleItem>
    {
        private List<int> sort_ids = new List<int>();
        public BlockListSortCompare(List<int> ids)
        {
            sort_ids = ids;
        }
        public int Compare(BlockStockLeftModuleItem x, BlockStockLeftModuleItem y)
        {
            int ret = 0;
            int xid = x.blockid;
            int yid = y.blockid;
            // IndexOf gives -1 for absent ids, so they sort first and tie with each other; with
            // ids [7, 3], blockid 3 gets 1 and blockid 9 gets -1, so that pair returns 1.
            int xindex = sort_ids.IndexOf(xid);
            int yindex = sort_ids.IndexOf(yid);
            if (xindex > yindex)
            {
                ret = 1;
            }
            if (xindex < yindex)
            {
                ret = -1;
            }
            return ret;
        }
    }
}

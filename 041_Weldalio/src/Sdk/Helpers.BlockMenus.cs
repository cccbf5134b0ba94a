using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The "add to my block" submenu of the quote tables and widgets: one item per user block
    /// (adds the selected securities to it), and the "new block" item that makes a block for them.
    /// </summary>
    public static partial class Helpers
    {
        /// <summary>
        /// Each block submenu's way to read the selected securities when an item is clicked (a class
        /// of its own, so Helpers' fields name no WPF type).
        /// </summary>
        private static class BlockMenuReaders
        {
            internal static readonly ConditionalWeakTable<MenuItem, Func<List<Security>>> Table = new ConditionalWeakTable<MenuItem, Func<List<Security>>>();
        }

        /// <summary>
        /// Adds an item for each user block (up to the list's maximum) to the submenu; the securities
        /// are read from getSecurities when an item is clicked.
        /// </summary>
        public static void CreateBlockMenuItems(MenuItem menuItem, Func<List<Security>> getSecurities)
        {
            BlockMenuReaders.Table.Remove(menuItem);
            BlockMenuReaders.Table.Add(menuItem, getSecurities);
            foreach (var block in BlockStockManager.current.GetBlockList().Take(BlockStockManager.current.MaxCount))
            {
                MenuItem item = new MenuItem { Header = block.name, Tag = block };
                item.Click += AddSecurityToBlock;
                menuItem.Items.Add(item);
            }
        }

        /// <summary>The click of a block item: its block gets the selected securities.</summary>
        public static void AddSecurityToBlock(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            if (!(item?.Tag is BlockStockSubItem block)) return;
            var securities = SelectedSecuritiesOf(item);
            if (securities.Count == 0) return;
            BlockStockManager.current.AddSecurityToBlock(block.id, securities);
            WeldalioBratenor.Current.SendActionInPage(24995, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Click, "加入板块股", "右键");
            BlockStockManager.current.NotifyUpdate();
        }

        /// <summary>
        /// The click of the "new block" item: at the block list's limit only the tip shows; else the
        /// new-block dialog makes a block, which gets the selected securities.
        /// </summary>
        public static void CreateNewBlockFromMenuItem(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            var owner = Window.GetWindow(get_nearest_logical_parent_with_type<ContextMenu>(item)?.PlacementTarget ?? item);
            if (BlockStockManager.current.GetAllBlockListCount() >= BlockStockManager.current.MaxCount)
            {
                owner.ShowMaxBlockTip();
                return;
            }
            var block = owner.ShowCreateNewBlockWindow();
            if (block.IsBad) return;
            BlockStockManager.current.AddBlock(block.name, block.id);
            var securities = SelectedSecuritiesOf(item);
            if (securities.Count > 0)
            {
                BlockStockManager.current.AddSecurityToBlock(block.id, securities);
                BlockStockManager.current.NotifyUpdate();
            }
            WeldalioBratenor.Current.SendActionInPage(25017, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Click, "新建板块", "右键");
        }

        /// <summary>The securities of the block submenu that holds the item (none when it has no reader).</summary>
        private static List<Security> SelectedSecuritiesOf(MenuItem item)
        {
            for (var parent = item?.Parent as MenuItem; parent != null; parent = parent.Parent as MenuItem)
            {
                if (BlockMenuReaders.Table.TryGetValue(parent, out var getSecurities))
                    return getSecurities?.Invoke() ?? new List<Security>();
            }
            return new List<Security>();
        }
    }
}

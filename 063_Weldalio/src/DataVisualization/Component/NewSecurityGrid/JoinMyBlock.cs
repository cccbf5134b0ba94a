/*
 * Adds a context-menu entry whose submenu lists the user's blocks, adds the selected securities to
 * a chosen block, and offers to create a new block. The submenu is built from
 * BlockStockManager.current. It holds one item per block up to MaxCount, each carrying its
 * BlockStockSubItem in Tag, followed by a separator and a create-new item. The constructor
 * registers a handler with the manager that rebuilds the submenu whenever the block list is
 * reported, and Dispose removes that registration. OnNotifyContextMenuOpening only records the
 * selection that both item handlers use.
 */
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    public class JoinMyBlock : MenuItem, IPaintGridMenuItem, IDisposable
    {
        /// <summary>
        /// Starts empty, so picking a block before any menu opening adds nothing.
        /// </summary>
        List<Security> _selectedSecurities = new List<Security>();
        private string _headerTextKey = "SecurityGrid.AddToMyBlocks";

        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set { _headerTextKey = value; this.SetHeaderText(value); }
        }

        public JoinMyBlock()
        {
            HeaderTextKey = _headerTextKey;
            CreateBlockMenuItems();

            Separator separator = new Separator { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
            SeparatorExtension.SetBackgroundKey(separator, BrushKeys.L2);
            Items.Add(separator);

            MenuItem newBlockMenuItem = new MenuItem();
            newBlockMenuItem.SetHeaderText("SecurityGrid.CreatNewBlock");
            newBlockMenuItem.Click += CreateNewBlockFromMenuItem;
            Items.Add(newBlockMenuItem);
            BlockStockManager.current.RegistorBlockList(ReCreateStockBlockItemsHandler);
        }

        public void OnNotifyContextMenuOpening(List<Security> SelectedSecurities, Block block)
        {
            _selectedSecurities = SelectedSecurities;
        }

        private void CreateBlockMenuItems()
        {
            List<Jalsavan.Sdk.BlockStockSubItem> blockStocks = BlockStockManager.current.GetBlockList();
            int i = 0;
            foreach (var item in blockStocks)
            {
                // Item creation stops once MaxCount items exist. For example, with MaxCount 10 and
                // 12 blocks, only the first 10 are listed.
                if (i >= BlockStockManager.current.MaxCount) { return; }
                MenuItem blockItem = new MenuItem();
                blockItem.Click += AddSecurityToBlock;
                Items.Add(blockItem);
                blockItem.Header = item.name;
                // AddSecurityToBlock reads the block back from Tag to get its id.
                blockItem.Tag = item;
                i++;
            }
        }

        private void AddSecurityToBlock(object sender, System.EventArgs e)
        {
            // Without a recorded selection the click neither adds nor reports anything.
            if (_selectedSecurities != null && _selectedSecurities.Count > 0)
            {
                Jalsavan.Sdk.BlockStockSubItem blockItem = (sender as MenuItem).Tag as Jalsavan.Sdk.BlockStockSubItem;
                BlockStockManager.current.AddSecurityToBlock(blockItem.id, _selectedSecurities);
                BratenorControl.SendActionInPage(24995, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "右键", "加入板块股");
                BlockStockManager.current.NotifyUpdate();
            }
        }

        private void CreateNewBlockFromMenuItem(object sender, System.EventArgs e)
        {
            // The host widget is the PlacementTarget of the ContextMenu that owns the clicked
            // item. Its parent window owns the dialogs below.
            Widget m = ((sender as MenuItem).GetNearestLogicalParentWithType<ContextMenu>()).PlacementTarget as Widget;
            // When the count of all blocks has reached MaxCount, a tip is shown instead of the
            // creation window.
            if (BlockStockManager.current.GetAllBlockListCount() >= BlockStockManager.current.MaxCount)
            {
                Weldalio.CompositeControl.WebIntegration.CefWindowHelper.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(m));
                return;
            }
            Block block = Weldalio.CompositeControl.WebIntegration.CefWindowHelper.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(m));
            // A block reported as bad is ignored: no block is added and no action is reported.
            if (!block.IsBad)
            {
                BlockStockManager.current.AddBlock(block.name, block.id);
                // The new block is registered first, and the selection is added to it only when
                // one exists.
                if (_selectedSecurities != null && _selectedSecurities.Count > 0)
                {
                    BlockStockManager.current.AddSecurityToBlock(block.id, _selectedSecurities);
                    BlockStockManager.current.NotifyUpdate();
                }
                BratenorControl.SendActionInPage(25017, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "新建板块", "右键");
            }

        }

        void ReCreateStockBlockItemsHandler(Weldalio.Core.ReplyData data)
        {
            ReCreateStockBlockItems();
        }

        void ReCreateStockBlockItems()
        {
            // AddSecurityToBlock is detached from each MenuItem before the list is cleared, so the
            // dropped items no longer reference this handler.
            foreach (var item in Items)
            {
                if (item is MenuItem)
                {
                    (item as MenuItem).Click -= AddSecurityToBlock;
                }
            }
            Items.Clear();
            // The submenu is rebuilt in the same order as in the constructor: block items, then
            // the separator, then the create-new item.
            CreateBlockMenuItems();

            Separator separator = new Separator { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
            SeparatorExtension.SetBackgroundKey(separator, BrushKeys.L2);
            Items.Add(separator);

            MenuItem newBlockMenuItem = new MenuItem();
            newBlockMenuItem.SetHeaderText("SecurityGrid.CreatNewBlock");
            newBlockMenuItem.Click += CreateNewBlockFromMenuItem;
            Items.Add(newBlockMenuItem);
        }

        public void Dispose()
        {
            // This removes the handler registered in the constructor, so later block-list updates
            // no longer rebuild this submenu.
            BlockStockManager.current.UnRegistorBlockList(ReCreateStockBlockItemsHandler);
        }
    }
}

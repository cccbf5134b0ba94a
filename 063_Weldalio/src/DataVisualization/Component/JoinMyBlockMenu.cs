/*
 * Builds a submenu for adding the selected securities to a user block. It holds one item per block
 * from BlockStockManager, capped at MaxCount, followed by a separator and a create-new-block item.
 * The constructor builds these items and registers OnBlockListChanged, which rebuilds the whole
 * submenu whenever the block list changes; Dispose removes that registration. Clicking the parent
 * entry does nothing itself, because all the work happens in the two sub-item Click handlers, and
 * both of them log their failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Bratenor;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Jalsavan.Sdk;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.DataVisualization.Component
{
    public class JoinMyBlockMenu : BaseSecurityGridMenuItem, IDisposable
    {
        public JoinMyBlockMenu()
            : base("SecurityGrid.AddToMyBlocks", "")
        {
            CreateBlockMenuItems();
            CreateNewBlockMenuItem();
            // Registered after the items exist; each change notification rebuilds them from
            // scratch.
            BlockStockManager.current.RegistorBlockList(OnBlockListChanged);
        }

        protected override bool ShouldShowMenuItem()
        {
            return SelectedSecurities.Count > 0;
        }

        protected override async Task ExecuteActionAsync()
        {
            // Does nothing here, because the sub-items' Click handlers add securities or create
            // blocks.
            await Task.CompletedTask;
        }

        private void CreateBlockMenuItems()
        {
            List<BlockStockSubItem> blockList = BlockStockManager.current.GetBlockList();
            var count = 0;
            foreach (var item in blockList)
            {
                // Stops once MaxCount items are listed. For example, with MaxCount 3 and five
                // blocks, only the first three blocks appear.
                if (count >= BlockStockManager.current.MaxCount)
                {
                    return;
                }

                var menuItem = new MenuItem
                {
                    Header = item.name,
                    Tag = item
                };
                menuItem.Click += OnAddSecurityToBlock;
                Items.Add(menuItem);
                count++;
            }
        }

        private void CreateNewBlockMenuItem()
        {
            Separator separator = new Separator
            {
                Height = 1,
                Margin = new Thickness(0, 2, 0, 2)
            };
            // The separator is a 1-unit line with 2 units of space above and below, coloured by
            // brush key L2.
            separator.SetBackgroundKey(BrushKeys.L2);
            Items.Add(separator);
            var item = new MenuItem();
            item.SetHeaderText("SecurityGrid.CreatNewBlock");
            item.Click += OnCreateNewBlock;
            Items.Add(item);
        }

        private void OnAddSecurityToBlock(object sender, EventArgs e)
        {
            try
            {
                // The selection is checked again at click time.
                if (!SelectedSecurities.Any())
                {
                    return;
                }

                // Only a MenuItem whose Tag holds a BlockStockSubItem goes on; any other sender is
                // ignored.
                if (sender is not MenuItem { Tag: BlockStockSubItem blockStockSubItem })
                {
                    return;
                }

                BlockStockManager.current.AddSecurityToBlock(blockStockSubItem.id, SelectedSecurities);
                BlockStockManager.current.NotifyUpdate();
                BratenorControl.SendActionInPage(24995, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "右键", "加入板块股" });
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $"{GetType().Name}.OnAddSecurityToBlock", "");
            }
        }

        private void OnCreateNewBlock(object sender, EventArgs e)
        {
            try
            {
                if (sender is not MenuItem menuItem)
                {
                    return;
                }

                // The context menu's PlacementTarget must be a Widget, because its parent window
                // shows both the limit tip and the create dialog.
                if (menuItem.GetNearestLogicalParentWithType<ContextMenu>()?.PlacementTarget is not Widget widget)
                {
                    return;
                }

                // The limit uses GetAllBlockListCount, not the number of items listed. At or above
                // MaxCount, a tip is shown instead of the dialog.
                if (BlockStockManager.current.GetAllBlockListCount() >= BlockStockManager.current.MaxCount)
                {
                    WeldalioWindow.GetParentWindow(widget).ShowMaxBlockTip();
                    return;
                }

                var block = WeldalioWindow.GetParentWindow(widget).ShowCreateNewBlockWindow();
                // A block reported as bad stops the handler here without adding anything.
                if (block.IsBad)
                {
                    return;
                }

                // The block is added first, so the securities below have a block id to go into.
                // With no selection, an empty block is still created and the action is still
                // reported.
                BlockStockManager.current.AddBlock(block.name, block.id);
                if (SelectedSecurities.Any())
                {
                    BlockStockManager.current.AddSecurityToBlock(block.id, SelectedSecurities);
                    BlockStockManager.current.NotifyUpdate();
                }

                BratenorControl.SendActionInPage(25017, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "新建板块", "右键" });
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $"{GetType().Name}.OnCreateNewBlock", "");
            }
        }

        private void OnBlockListChanged(Weldalio.Sdk.ReplyData data)
        {
            ReCreateBlockItems();
        }

        private void ReCreateBlockItems()
        {
            // Both handlers are detached from every MenuItem before clearing, and detaching a
            // handler that was never attached has no effect. The Separator is skipped because it
            // is not a MenuItem.
            foreach (var item in Items.OfType<MenuItem>())
            {
                item.Click -= OnAddSecurityToBlock;
                item.Click -= OnCreateNewBlock;
            }

            // The items are rebuilt in the constructor's order: block items first, then the
            // separator and the create item.
            Items.Clear();
            CreateBlockMenuItems();
            CreateNewBlockMenuItem();
        }

        public void Dispose()
        {
            // Removes the constructor's registration, so later block list changes no longer
            // rebuild this menu.
            BlockStockManager.current.UnRegistorBlockList(OnBlockListChanged);
        }
    }
}

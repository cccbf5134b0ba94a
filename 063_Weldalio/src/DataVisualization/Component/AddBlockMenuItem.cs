/*
 * Builds a context-menu submenu that adds the right-clicked security to blocks kept by
 * BlockStockManager.current, removes it from them, or creates a new block holding it.
 * OnNotifyContextMenuOpening runs as the menu opens. It rebuilds Items as MaxCount checkable
 * slots, then a separator, then a create-block item, and its click handlers capture that opening's
 * security and period. ResetStockBlockItems, hooked to SubmenuOpened, fills those slots from
 * GetBlockList, ticks the blocks that already hold the security and hides unused slots. It relies
 * on that exact item layout, so OnNotifyContextMenuOpening must have run before the submenu opens.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class AddBlockMenuItem : MenuItem , IMenuItem
    {
        /// <summary>
        /// 表示，当前的右键菜单状态下的股票
        /// </summary>
        public Security security { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Resource key for the header. The constructor assigns it through the setter so that
        /// set_header_text runs once at creation.
        /// </summary>
        private string _HeaderTextKey = "Charting.AddToBlock.Futures";
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                // Keeps the displayed header in step with the key on every assignment.
                this.set_header_text(value);
            }
        }
        public AddBlockMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += AddBlockMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }
        private void AddBlockMenuItem_Click(object sender, RoutedEventArgs e)
        {
            return;
        }

        public void OnNotifyContextMenuOpening(Security security, Core.Period period)
        {
            // Items are rebuilt on every opening, so the click handlers from the previous build
            // leave with the old items.
            this.Items.Clear();

            // Unhooked before the rebuild and hooked again at the end, so repeated openings leave
            // a single ResetStockBlockItems subscription.
            SubmenuOpened -= ResetStockBlockItems;

            this.security = security;
            // One slot is created for each possible block. For example, MaxCount 10 gives slots at
            // indexes 0 to 9, which ResetStockBlockItems later fills and shows or hides.
            for (int i = 0; i < BlockStockManager.current.MaxCount; i++)
            {
                CheckAbleMenuItem checkableMenuItem = new CheckAbleMenuItem();
                Items.Add(checkableMenuItem);
                // The handler closes over the security and period parameters of this opening, not
                // over the property.
                checkableMenuItem.Click += delegate (object sender, RoutedEventArgs e)
                {
                    CheckAbleMenuItem item = sender as CheckAbleMenuItem;
                    // Tag holds the BlockStockSubItem that ResetStockBlockItems assigned when the
                    // submenu opened.
                    BlockStockSubItem bs_item = item.Tag as BlockStockSubItem;
                    if (item.IsChecked)//表示已经添加至该板块了
                    {
                        BlockStockManager.current.DelSecurityToBlock(bs_item.id, new List<Security> { security });

                        WeldalioBratenor.Current.SendActionNew(25212, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表",(period == Periods.trend)?"分时": "K线", "右键菜单", "添加至板块", "删除" });
                    }
                    else
                    {
                        BlockStockManager.current.AddSecurityToBlock(bs_item.id, new List<Security> { security });
                        WeldalioBratenor.Current.SendActionNew(25212, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表",(period == Periods.trend)?"分时": "K线", "右键菜单", "添加至板块", "添加" });
                    }
                    // Called once after either branch, so listeners see the changed membership.
                    BlockStockManager.current.NotifyUpdate();
                    
                    // The check mark flips locally to match the new membership. StaysOpenOnClick
                    // keeps the submenu open, so several blocks can be toggled in one visit.
                    item.IsChecked = !item.IsChecked;

                    return;
                };
            }

            // This separator must stay second to last, because ResetStockBlockItems finds it at
            // Items.Count - 2.
            Separator seperator = new Separator { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
            Items.Add(seperator);
            MenuItem CreateItem = new MenuItem();
            CreateItem.SetResourceReference(HeaderedContentControl.HeaderProperty, "Charting.CreateNewBlock");//创建新板块
            CreateItem.Click += delegate (object sender, RoutedEventArgs e)
            {
                // Creation is refused once the block count reaches MaxCount, the same number as
                // the slots built above.
                if (BlockStockManager.current.GetAllBlockListCount() >=
                                        BlockStockManager.current.MaxCount)
                {
                    Helpers.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(this));
                    return;
                }
                Block newblock = Helpers.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(this));
                // When IsBad is set nothing is stored. Otherwise the block is inserted first, so
                // the security can then be added to it by id.
                if (!newblock.IsBad)
                {
                    BlockStockManager.current.InsertBlock(newblock.name, newblock.id);
                    BlockStockManager.current.AddSecurityToBlock(newblock.id, new List<Security> { security });
                    BlockStockManager.current.NotifyUpdate();
                    WeldalioBratenor.Current.SendActionNew(25212, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", (period == Periods.trend) ? "分时" : "K线", "右键菜单", "添加至板块", "添加" });
                }
                return;
            };

            Items.Add(CreateItem);

            SubmenuOpened += ResetStockBlockItems;
        }

        /// <summary>
        /// Maps the block list onto the slots in order: slot i shows block i and is ticked when
        /// that block's securities contain the security. It stops at MaxCount even when more blocks
        /// exist. With 3 blocks and MaxCount 10, slots 0 to 2 are shown, slots 3 to 9 are collapsed
        /// and the separator is visible. With no blocks, all slots and the separator are collapsed.
        /// </summary>
        private void ResetStockBlockItems(object sender, RoutedEventArgs e)
        {
            //重置板块
            int i = 0;
            List<BlockStockSubItem> bss =
                BlockStockManager.current.GetBlockList();

            foreach (BlockStockSubItem bs in bss)
            {
                if (i >= BlockStockManager.current.MaxCount)
                    break;
                CheckAbleMenuItem item = Items[i] as CheckAbleMenuItem;
                item.Visibility = Visibility.Visible;
                item.SetHeader(bs.name, 130);
                item.Tag = bs;
                {
                    item.StaysOpenOnClick = true;
                    item.IsChecked = bs.securities.Contains(security);
                    ++i;
                }
            }

            Separator seperator = Items[Items.Count - 2] as Separator;
            if (seperator != null)//当至少有一个板块显示时
                seperator.Visibility = (i == 0) ? Visibility.Collapsed : Visibility.Visible;

            //将多余的板块项隐藏
            while (i < BlockStockManager.current.MaxCount)
            {
                (Items[i] as MenuItem).Visibility = Visibility.Collapsed;
                ++i;
            }

        }

    }
}

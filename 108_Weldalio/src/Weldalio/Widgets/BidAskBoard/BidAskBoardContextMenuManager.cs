using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets.BidAskBoard
{
    /// <summary>
    /// The trade menus of the bid/ask boards' level lists (108's NewBidAskBoardWidget, 089's NewBidAskBoardMTPlugin)
    /// and their double-click quick orders. The menu of a list holds the entries BidAskBoardMenuConfig keeps for the
    /// page type of the board's security (each entry the buy and the sell command of the trade client, as the
    /// Battlefield bid/ask board's menu sends them); a click orders the chosen level (the list item's Tag, its price
    /// field) of that security.
    /// </summary>
    public class BidAskBoardContextMenuManager
    {
        public static BidAskBoardContextMenuManager Instance { get; } = new BidAskBoardContextMenuManager();

        /// <summary>The menu entries of each item type: header resource key and trade-client command.</summary>
        private static readonly Dictionary<BidAskBoardMenuItemType, (string Header, string Command)[]> Entries =
            new Dictionary<BidAskBoardMenuItemType, (string Header, string Command)[]>
            {
                { BidAskBoardMenuItemType.Quick, new[] { ("BidAskBoard.QuickBid", "XD_MAIRU"), ("BidAskBoard.QuickAsk", "XD_MAICHU") } },
                { BidAskBoardMenuItemType.Shijia, new[] { ("BidAskBoard.ShijiaBid", "XD_SJMAIRU"), ("BidAskBoard.ShijiaAsk", "XD_SJMAICHU") } },
                { BidAskBoardMenuItemType.PiLiang, new[] { ("BidAskBoard.PiLiangBid", "XD_PLMAIRU"), ("BidAskBoard.PiLiangAsk", "XD_PLMAICHU") } },
                { BidAskBoardMenuItemType.RongZi, new[] { ("BidAskBoard.RongZiBid", "XD_RZMAIRU"), ("BidAskBoard.RongQuanAsk", "XD_RQMAICHU") } },
                { BidAskBoardMenuItemType.XingYong, new[] { ("BidAskBoard.XingYongBid", "XD_XYMAIRU"), ("BidAskBoard.XingYongAsk", "XD_XYMAICHU") } },
                { BidAskBoardMenuItemType.MaiQuan, new[] { ("BidAskBoard.MaiQuanHK", "XD_MQHK"), ("BidAskBoard.MaiQuanHQ", "XD_MQHQ") } },
                { BidAskBoardMenuItemType.PuTong, new[] { ("BidAskBoard.PuTongBid", "XD_PTMAIRU"), ("BidAskBoard.PuTongAsk", "XD_PTMAICHU") } },
                { BidAskBoardMenuItemType.Confition, new[] { ("BidAskBoard.ConditionBid", "XD_TIAOJIAN_MAIRU"), ("BidAskBoard.ConditionAsk", "XD_TIAOJIAN_MAICHU") } },
                { BidAskBoardMenuItemType.CheDan, new[] { ("BidAskBoard.CheDan", "XD_CHEDAN") } },
                { BidAskBoardMenuItemType.BDKCPC, new[] { ("BidAskBoard.BDKCPC", "XD_BDKCPC") } },
                { BidAskBoardMenuItemType.MRKCPC, new[] { ("BidAskBoard.MRKCPC", "XD_MRKCPC") } },
                { BidAskBoardMenuItemType.MCKCPC, new[] { ("BidAskBoard.MCKCPC", "XD_MCKCPC") } },
            };

        /// <summary>
        /// Gives the list its trade menu, filled on each opening for the page type of the board's security at that
        /// moment; a menu with no entries (no board for that security) closes at once.
        /// </summary>
        public void CreateBidAskContextMenu(ListBox list_box)
        {
            var menu = new ContextMenu();
            menu.Opened += (sender, e) =>
            {
                Fill(menu, list_box, BidAskBoardMenuConfig.GetPageType(SecurityOf(list_box)));
                if (menu.Items.Count == 0)
                {
                    menu.IsOpen = false;
                }
            };
            list_box.ContextMenu = menu;
        }

        /// <summary>The menu of an option's board (its open/close entries).</summary>
        public ContextMenu CreateOptionContextMenu(ListBox list_box)
        {
            var menu = new ContextMenu();
            Fill(menu, list_box, BidAskBoardPageType.Option);
            return menu;
        }

        /// <summary>The menu of a Beijing bond's board.</summary>
        public ContextMenu CreateBJBondsContextMenu(ListBox list_box)
        {
            var menu = new ContextMenu();
            Fill(menu, list_box, BidAskBoardPageType.BJBonds);
            return menu;
        }

        /// <summary>A quick buy at the chosen level (a double click on the ask list).</summary>
        public void QuickMaiRu(ListBox list_box)
        {
            QuickXiaDan(list_box, "XD_MAIRU");
        }

        /// <summary>A quick sell at the chosen level (a double click on the bid list).</summary>
        public void QuickMaiChu(ListBox list_box)
        {
            QuickXiaDan(list_box, "XD_MAICHU");
        }

        /// <summary>
        /// Sends the command for the list's chosen level of the board's security; nothing without a security, a
        /// chosen level or a good price field, nor for a B share that the trade client does not trade.
        /// </summary>
        public bool QuickXiaDan(ListBox list_box, string cmd)
        {
            var security = SecurityOf(list_box);
            if (Security.IsNullOrBad(security) || (security.Market.IsOneOfStockB() && !trade_commands.instance.IsSupportMarketB))
            {
                return false;
            }
            if (!((list_box.SelectedItem as ListBoxItem)?.Tag is QuoteField field) || field.IsBad)
            {
                return false;
            }
            trade_commands.instance.DoPKXiadan(cmd, security, field.FieldID);
            return true;
        }

        private void Fill(ContextMenu menu, ListBox list_box, BidAskBoardPageType page_type)
        {
            menu.Items.Clear();
            foreach (var type in BidAskBoardMenuConfig.GetConfig(page_type))
            {
                if (!Entries.TryGetValue(type, out var entries))
                {
                    continue;
                }
                if (menu.Items.Count > 0)
                {
                    var separator = new Separator();
                    separator.SetResourceReference(Control.BackgroundProperty, Weldalio.UI.BrushKeys.Border);
                    menu.Items.Add(separator);
                }
                foreach (var (header, command) in entries)
                {
                    var item = new MenuItem();
                    item.SetResourceReference(HeaderedItemsControl.HeaderProperty, header);
                    item.Click += (sender, e) => QuickXiaDan(list_box, command);
                    menu.Items.Add(item);
                }
            }
        }

        private static Security SecurityOf(ListBox list_box)
        {
            return Helpers.get_nearest_parent_with_type<ISecuritySettable>(list_box)?.Security;
        }
    }
}

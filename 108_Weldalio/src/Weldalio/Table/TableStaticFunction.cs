/*
 * Static helpers called from quote tables for user actions on a row or a context menu. One opens
 * the notes window for a security, two send the table's ordered list to the quotation page so it
 * can step through the same securities, one fills a block menu and one opens the window that
 * removes a security from blocks. Each helper returns early on a null list or an invalid security.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Sdk.Config;
using Weldalio.Context.Misc;

namespace Weldalio.Table
{
    public static class TableStaticFunction
    {
        public static WeldalioWindow ShowStickyWindow(Security security, Func<Task> handler)
        {
            // Null or invalid securities open nothing and return null.
            if (Security.IsNullOrBad(security)) {
                return null;
            }
            return WeldalioMarkHelper.ShowStickyWindow(security, "Common.Module.MyNotes", Application.Current.MainWindow);
        }

        /// <summary>
        /// With codes [A, B, C] and security B, index is 1 and total_count is 3. If security is not
        /// in the list, IndexOf gives -1, so the security itself is sent with index 0. Any
        /// exception is logged and swallowed, which may leave the page switched without the command
        /// having run.
        /// </summary>
        public static void HandleGoToQuotationPage(Block OnBlock, List<Security> codes, Security security, SortOrder sortOrder, Field sortField, Security linkSecurity = null)
        {
            try {
                if (codes == null) {
                    return;
                }

                var index = codes.IndexOf(security);
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                if (codes != null && index < codes.Count && index >= 0) {
                    args.new_security = codes[index];
                    args.index = index;
                } else {
                    args.new_security = security;
                    args.index = 0;
                }
                args.order = sortOrder;
                args.sort_id = sortField;
                // BadSecurity stands in for a missing link security, so the args never carry null
                // here.
                args.link_security = linkSecurity ?? Security.BadSecurity;
                args.from_type = where_from_type.GRID_COLLECTION;
                args.total_count = codes.Count;
                args.block = OnBlock;
                args.securities = codes;
                // The quotation page is opened before the command is executed against the main
                // window.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                // Records the double-click with the block's name and ID and the clicked code.
                WeldalioContextHelper.WeldalioContext.GetInterface<Context.IClientContextManager>().OnUserActionPush($"用户双击行情表格跳转个股分时页面 板块名称：{OnBlock.name}, 板块ID: {OnBlock.id}, 双击代码: {security}", null);
            } catch (Exception) {
                Logger.Error("HandleGoToQuotationPage error");
            }
        }

        /// <summary>
        /// Both calls below pass data itself. An empty list is still forwarded, so the clicked
        /// security goes out with index 0 and total_count 0.
        /// </summary>
        public static void HandleGotoSecurityList(List<Security> data, Block OnBlock,
            Security security, SortOrder sortOrder, Field sortField, Security linkSecurity, bool is_reply_sorted_collection = true)
        {
            if (data == null) {
                return;
            }

            List<Security> res = null;
            if (data.Count > 0) {
                res = data;
            }
            Block block = OnBlock;

            if (is_reply_sorted_collection && res != null && data.Count != res.Count) {
                HandleGoToQuotationPage(block, res, security, sortOrder, sortField, linkSecurity);
                return;
            }
            HandleGoToQuotationPage(block, data, security, sortOrder, sortField, linkSecurity);
        }

        /// <summary>
        /// Items are appended in this order: the block entries built from func, a separator, then
        /// the create-new-block entry.
        /// </summary>
        public static void InitStockBlockItems(System.Windows.Controls.MenuItem menuItem, Func<List<Security>> func)
        {
            //股票板块
            Helpers.CreateBlockMenuItems(menuItem, func);
            // 分割线
            var seperator = new System.Windows.Controls.Separator() { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
            seperator.SetBackgroundKey(BrushKeys.L2);
            menuItem.Items.Add(seperator);
            //新建板块
            System.Windows.Controls.MenuItem newBlock = new System.Windows.Controls.MenuItem() { };
            newBlock.set_header_text("SecurityGrid.CreatNewBlock");
            newBlock.Click += Helpers.CreateNewBlockFromMenuItem;
            menuItem.Items.Add(newBlock);
        }

        public static void RemoveFromBlocks(Security selectedSecurity, UIElement uIElement)
        {
            // Nothing opens for a null or invalid security.
            if (Security.IsNullOrBad(selectedSecurity)) {
                return;
            }
            var deleteWindow = new DeleteBlockWindow() { ClawUIElement = uIElement };
            deleteWindow.ShowWindowAsync(selectedSecurity);
        }
    }
}

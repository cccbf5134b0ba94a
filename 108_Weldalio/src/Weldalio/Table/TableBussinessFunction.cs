/*
 * Implements the built-in actions of the table's right-click menu, each driven by a
 * TableFunctionParameter that carries the selected securities, the current block, the sort
 * settings, a row-fetch callback and the menu handler. Favourite-list edits go through the shared
 * SelfStockService and then reset the selection and restart the table request so the grid reloads.
 * Navigation actions switch the main window's page and raise events on the main WeldalioWindow
 * that carry the block, a security list and the current security to the target page. Quotation
 * jumps first fetch the sorted list through GetSecuritiesHandler. Several actions use only the
 * first selected security, while favourite edits apply to the whole selection.
 */
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Widgets.WeldalioTable;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Table
{
    /// <summary>
    /// 表格业务方法处理，处理表格右键的内置事件
    /// 涉及到和其他窗口的交互及一些窗口跳转功能
    /// </summary>
    public class TableBussinessFunction : ITableBussinessFunction
    {
        /// <summary>
        /// Starts the multi-stock navigation without waiting for it, then raises
        /// MutiStockCountChange with the clicked column and row; for a single selection the
        /// LastSecurities event follows an awaited row fetch, so it can arrive after this
        /// count-change event.
        /// </summary>
        public void GotoPageMultiStockPage(TableFunctionParameter parameters, int column, int row)
        {
            HandleMultiStockClick(parameters);
            (Application.Current.MainWindow as WeldalioWindow).WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.MutiStockCountChange,
                new MutiStockCountChangeArgs { col = column, row = row});
        }
        public void ShowBelongs(TableFunctionParameter parameters)
        {
            HandleBelongsClick(parameters.SelectedSecurities.First());
        }


        public WeldalioWindow ShowStickyWindow(TableFunctionParameter parameters)
        {
            // The callback passed along restarts this table's request with all five flags true;
            // when it is invoked is up to TableStaticFunction.ShowStickyWindow.
            return TableStaticFunction.ShowStickyWindow(parameters.SelectedSecurities.First(),
                () => parameters.MenuFunctionHandler.StartRequestAsync(true, true, true, true, true));
        }

        public async void GoToQuotationPageF10(TableFunctionParameter parameters)
        {
            // The keyboard-elf command runs only after the navigation request completes, and it
            // still runs when that request returns early for a bad block or security.
            await RequestGoToQuotationPage(parameters);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(new KeyboardElfResultCastArgs() { from_type = where_from_type.quotation_info }, Application.Current.MainWindow);
        }

        public async void GoToQuotationPage(TableFunctionParameter parameters)
        {
            await RequestGoToQuotationPage(parameters);
        }

        public void DeleteMyFavourite(TableFunctionParameter parameters)
        {
            // An empty selection does nothing; otherwise every selected security is removed from
            // the shared favourites service.
            if (parameters.SelectedSecurities.Count > 0)
            {
                TableInternalInstance.Instance.SelfStockService.RemoveRange(parameters.SelectedSecurities);
                // The selection is reset before the table request restarts with all five flags
                // true, the same refresh pair used after each favourite edit in this class.
                parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
                parameters.MenuFunctionHandler?.StartRequestAsync(true, true, true, true, true);
            }
        }

        public void AddToMyFavourite(TableFunctionParameter parameters)
        {
            // When the favourites list is already at its limit nothing is added, and a warning tip
            // with this hint is shown at the panel's top right.
            if (TableInternalInstance.Instance.SelfStockService.IsSelfStockOverMax())
            {
                string hint = "Common.TipBox.NoMoreSelfStock";

                parameters.ViewPanel.ShowDefaultTip(DirectionType.TopRight, Weldalio.UI.Attach.TipIconType.Warn, hint);
            }
            else if (parameters.SelectedSecurities.Count > 0)
            {
                // The configured direction picks the insert position: Oldest adds at the bottom,
                // any other setting inserts at the top.
                if (Weldalio.Sdk.Config.SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Oldest)
                {
                    TableInternalInstance.Instance.SelfStockService.AddRange(parameters.SelectedSecurities, addToBegin: false);
                }
                else
                {
                    TableInternalInstance.Instance.SelfStockService.AddRange(parameters.SelectedSecurities, addToBegin: true);
                }

                parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
                parameters.MenuFunctionHandler?.StartRequestAsync(true, true, true, true, true);
            }
            else//没有选择任何股票，给出默认的添加方式
            {
                // With no selection nothing is added; only the selection reset and the table
                // refresh run.
                parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
                parameters.MenuFunctionHandler?.StartRequestAsync(true, true, true, true, true);
            }
        }

        public void SecurityChangeToTop(TableFunctionParameter parameters)
        {
            // Returns when nothing is selected; otherwise all selected securities are moved to the
            // top of parameters.Block through the favourites service.
            if (parameters.SelectedSecurities.Count <= 0) return;
            TableInternalInstance.Instance.SelfStockService.MoveSecuritiesToTop(parameters.Block, parameters.SelectedSecurities);

            parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
            parameters.MenuFunctionHandler?.StartRequestAsync(true, true, true, true, true);
        }

        public void SecurityChangeToDown(TableFunctionParameter parameters)
        {
            // Same as the move to top, but the selection goes to the end of parameters.Block.
            if (parameters.SelectedSecurities.Count <= 0) return;
            TableInternalInstance.Instance.SelfStockService.MoveSecuritiesToEnd(parameters.Block, parameters.SelectedSecurities);

            parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
            parameters.MenuFunctionHandler?.StartRequestAsync(true, true, true, true, true);
        }

        public void RemoveFromBlocks(TableFunctionParameter parameters)
        {
            // Only the first selected security is removed from blocks, and the view panel is
            // handed to TableStaticFunction along with it.
            if (parameters.SelectedSecurities.Count == 0)
                return;
            TableStaticFunction.RemoveFromBlocks(parameters.SelectedSecurities.First(), parameters.ViewPanel);

            parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
            parameters.MenuFunctionHandler?.StartRequestAsync(true, true, true, true, true);
        }

        public void OpenStockWarnWindow(TableFunctionParameter parameters)
        {
            if (parameters.SelectedSecurities.Count > 0)
            {   
                // Nothing opens when the warn service is null; only the first selected security is
                // passed.
                TableInternalInstance.Instance.StockWarnService?.OpenStockWarnWindow(parameters.SelectedSecurities.First(), true);
            }
        }

        public void HandleMultiStockClick(TableFunctionParameter parameters)
        {
            GotoMultiStockPage(parameters.Block, parameters.SelectedSecurities, parameters.RowBeginIndex, parameters.SortOrder, parameters.SortField, parameters.GetSecuritiesHandler);
        }

        /// <summary>
        /// The window is made visible and given content for the security, with IsExposed true and
        /// an empty name, before Show is called.
        /// </summary>
        private static void HandleBelongsClick(Security security)
        {
            WeldalioWindow window = BelongsWindow.Current.getWindow();
            window.Visibility = Visibility.Visible;
            BelongsWindow.Current.setContent(new BelongsConfiguare
            {
                IsExposed = true,
                securityName = "",
                security = security,
            });
            window.Show();
        }

        /// <summary>
        /// Brings a minimized main window back, switches to the multi-stock page, then sends that
        /// page a LastSecurities list: the selection itself when several securities are chosen,
        /// otherwise a window of up to 400 rows around RowBeginIndex fetched through func, falling
        /// back to the selection when that fetch is empty.
        /// </summary>
        private static async Task GotoMultiStockPage(Block Block, IReadOnlyCollection<Security> SelectedSecurities, int RowBeginIndex, SortOrder SortOrder, Field SortField, Func<int, int, SortOrder, Field, HashSet<Field>, IRequestService, Task<ListSecuritiesAndTotalCount>> func)
        {
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                ConsoleCommands.small_window_awake_main_window.command.Execute(null, Application.Current.MainWindow);
            // Navigation happens before the block check, so a bad block still shows the page but
            // sends no list.
            ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);

            if (Block.IsBad())
                return;

            if (SelectedSecurities.Count > 1)
            {
                WeldalioRiseSecuritiesEvent(Block, SelectedSecurities.ToList(), SelectedSecurities.First());
                return;
            }

            // Example: RowBeginIndex 350 requests rows 150 to 550, while RowBeginIndex 50 clamps
            // to 0 to 400, so the window stays 400 wide and never starts below 0.
            var result = await func?.Invoke(Math.Max(0, RowBeginIndex - 200), (Math.Max(0, RowBeginIndex - 200) + 400), SortOrder, SortField, null, TableInternalInstance.Instance.RequestService);
            Block block = Block;
            // An empty fetch falls back to the selection so the page still receives a list and a
            // current security.
            if(result.ListSecurities.Count == 0)
            {
                WeldalioRiseSecuritiesEvent(block, SelectedSecurities.ToList(), SelectedSecurities.FirstOrDefault());
                return;
            }
            WeldalioRiseSecuritiesEvent(block, result.ListSecurities, SelectedSecurities.FirstOrDefault());
        }

        /// <summary>
        /// The event goes through the main window, so the multi-stock page receives the block, the
        /// list and the current security without a reference to the table.
        /// </summary>
        private static void WeldalioRiseSecuritiesEvent(Block block, List<Security> securities, Security currentSecurity)
        {
            (Application.Current.MainWindow as WeldalioWindow).WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.LastSecurities,
                new LastSecuritiesArgs() { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
        }

        #region 跳转到行情页面或者F10
        /// <summary>
        /// 请求跳转到行情界面
        /// </summary>
        private async Task RequestGoToQuotationPage(TableFunctionParameter parameters)
        {
            // A bad block or a null or bad first security ends the request before any fetch is
            // made.
            if (parameters.Block.IsBad || Security.IsNullOrBad(parameters.SelectedSecurities.First()))
                return;

            // The fetch passes 0 and 0 as its first two arguments, unlike the 400-row window in
            // GotoMultiStockPage, together with the table's current sort order and field.
            var result = await parameters.GetSecuritiesHandler?.Invoke(0, 0, parameters.SortOrder, parameters.SortField, null, TableInternalInstance.Instance.RequestService);

            HandleGotoSecurityList(parameters, result.ListSecurities);
        }

        private void HandleGotoSecurityList(TableFunctionParameter parameters, List<Security> data, bool is_reply_sorted_collection = true)
        {
            // The list is treated as already sorted unless told otherwise, and the first selected
            // security is the one to open.
            TableStaticFunction.HandleGotoSecurityList(data, parameters.Block, parameters.SelectedSecurities.First(),
                 parameters.SortOrder, parameters.SortField, null, is_reply_sorted_collection);
        }

        private void HandleGoToQuotationPage(Block OnBlock, List<Security> codes, TableFunctionParameter parameters)
        {
            TableStaticFunction.HandleGoToQuotationPage(OnBlock, codes,
                parameters.SelectedSecurities.First(), parameters.SortOrder, parameters.SortField);
        }
        #endregion
    }
}

/*
 * Holds the actions behind table context-menu entries; each public method with a single
 * TableFunctionParameter can be reached by name through MenuBussinessBase's click dispatch.
 * Actions act on the selected securities, often only the first. They open a window or page, or
 * change the favourites through SelfStock and then ask MenuFunctionHandler to reload. Most also
 * report a usage event through WeldalioBratenor. The class keeps no state between calls.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.Table;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.WeldalioTable
{
    public class TableBussinessFunction
    {
        #region 多股同列图
        /// <summary>
        /// Opens the multi-stock page, then raises the count-change event with the chosen grid; the
        /// reported label uses column*row, so 3 columns and 2 rows give "6图".
        /// </summary>
        public void GotoPageMultiStockPage(TableFunctionParameter parameters, int column, int row)
        {
            // Not awaited, so the event below is raised without waiting for the list request
            // inside it.
            GotoMultiStockPage(parameters.Block, parameters.SelectedSecurities, parameters.RowBeginIndex, parameters.SortOrder, parameters.SortField, parameters.GetSecuritiesHandler);
            var mainWindow = Application.Current.MainWindow as WeldalioWindow;
            var args = new MutiStockCountChangeArgs();
            args.col = column;
            args.row = row;
            mainWindow.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.icon_stocklist_seletedchanged, args);

			WeldalioBratenor.Current.SendActionInPage(0x618F, BratenorInputDevice.Keyboard, BratenorUserInput.Button, BratenorBurying.Default, string.Format("{0}图",column*row), "多股同列");
		}

		#endregion

		public void ShowBelongs(TableFunctionParameter parameters)
		{
			// Uses only the first selected security; the selection must not be empty.
			HandleBelongsClick(parameters.SelectedSecurities.First());
			WeldalioBratenor.Current.SendActionInPage(0x619A, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Default, "所属板块", "右键");
        }
		
        public WeldalioWindow ShowStickyWindow(TableFunctionParameter parameters)
        {
           // The callback lets the sticky window reload the table through StartRequestAsync.
           return TableStaticFunction.ShowStickyWindow(parameters.SelectedSecurities.First(), () => { return parameters.MenuFunctionHandler.StartRequestAsync(true, true, true, true, true); });
        }
        /// <summary>
        /// After the same navigation as GoToQuotationPage, it also runs the keyboard-elf result
        /// command with from_type bk_list.
        /// </summary>
        public async void GoToQuotationPageF10(TableFunctionParameter parameters)
        {
            await RequestGoToQuotationPage(parameters);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(new KeyboardElfResultCastArgs() { from_type = where_from_type.bk_list }, Application.Current.MainWindow);
        }
        public async void GoToQuotationPage(TableFunctionParameter parameters)
        {
            await RequestGoToQuotationPage(parameters);
        }

        public void DeleteMyFavourite(TableFunctionParameter parameters)
        {
            if(parameters.SelectedSecurities.Count > 0)
            {
                SelfStock.RemoveRange(parameters.SelectedSecurities);
                // The selection is reset before reloading, since the removed securities may have
                // been selected.
                parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
                parameters.MenuFunctionHandler?.StartRequestAsync(true, true, true, true, true);

                WeldalioBratenor.Current.SendActionInPage(0x61AC, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Default, "删除自选股", "右键");
            }
        }

        public void AddToMyFavourite(TableFunctionParameter parameters)
        {
            // The limit is checked first: with the favourites already at the maximum, for example
            // 500 of 500, a tip is shown and nothing is added.
            if (SelfStock.CurrentSecuities.Count >= SelfStock.GetMaxCount)
            {
                var timeKey = "Common.TipBox.NoMoreSelfStock";
                parameters.ViewPanel.ShowDefaultTip(DirectionType.Middle, TipIconType.popup, timeKey);
                return;
            }

            if (parameters.SelectedSecurities.Count > 0)
            {
                // The configured direction decides whether new favourites go on top or, with
                // false, not on top.
                if (Sdk.Config.SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.AddOnTop)
                {
                    SelfStock.AddRange(parameters.SelectedSecurities);
                }
                else
                {
                    SelfStock.AddRange(parameters.SelectedSecurities, false);
                }
            }
            // The reset and reload run even when nothing was selected.
            parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
            parameters.MenuFunctionHandler?.StartRequestAsync(true, true, true, true, true);
        }

        public void RemoveFromBlocks(TableFunctionParameter parameters)
        {
            if (parameters.SelectedSecurities.Count == 0) { return; }

            // Only the first selected security is removed from its blocks.
            TableStaticFunction.RemoveFromBlocks(parameters.SelectedSecurities.First());

            parameters.MenuFunctionHandler?.SetDefaultSelectedItem();
            parameters.MenuFunctionHandler?.StartRequestAsync(true, true, true, true, true);
        }
        public void OpenStockWarnWindow(TableFunctionParameter parameters)
        {
            if (parameters.SelectedSecurities.Count > 0)
            {
                WeldalioBratenor.Current.SendActionInPage(0x6194, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Default, "股票预警", "右键");
                var win = new StockWarnWindow();
                win.Security = parameters.SelectedSecurities.First();
                win.SelectedIndex = 0;
				// Both the window and the controller start on the first tab.
				WarnController.Instance.ChangeTab(0);
                win.Show();
            }
        }

        public void HandleMultiStockClick(TableFunctionParameter parameters)
        {
            GotoMultiStockPage(parameters.Block, parameters.SelectedSecurities, parameters.RowBeginIndex, parameters.SortOrder, parameters.SortField, parameters.GetSecuritiesHandler);
            WeldalioBratenor.Current.SendActionInPage(0x6199, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Default, "多股同列", "右键");
        }
        private void HandleBelongsClick(Security security)
        {
            var window = Sdk.Controls.BelongsWindow.Current.getWindow();
            window.Visibility = Visibility.Visible;
            Sdk.Controls.BelongsWindow.Current.setContent(new Sdk.Controls.BelongsConfiguare()
            {
                IsExposed = true,
                securityName = "",
                security = security
            });
            window.Show();
        }
        private  async Task GotoMultiStockPage(Block Block, IReadOnlySet<Security> SelectedSecurities, int RowBeginIndex,
           SortOrder SortOrder, Field SortField, Func<int, int, SortOrder, Field, BlockSortType, Task<ListSecuritiesAndTotalCount>> func)
        {
            // A minimized main window is restored before the page switch.
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                ConsoleCommands.small_window_awake_main_window.command.Execute(default, Application.Current.MainWindow);
            }
            ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);

            // The page is shown even for a bad block; only the list event is skipped.
            if (FieldValueExtension.IsBad(Block)) return;

            // With more than one selected, the selection itself becomes the list shown.
            if (SelectedSecurities.Count > 1)
            {
                WeldalioRiseSecuritiesEvent(Block, SelectedSecurities.ToList(), SelectedSecurities.First());
                return;
            }

            // Requests a window of 400 rows around RowBeginIndex, with the start clamped at zero:
            // 350 gives 150 to 550, and 50 gives 0 to 400.
            var reply = await func(Math.Max(0, RowBeginIndex - 200), Math.Max(0, RowBeginIndex - 200) + 400, SortOrder, SortField, BlockSortType.none);
          
            // An empty reply falls back to the selection as the list.
            if (reply.ListSecurities.Count == 0)
            {
                WeldalioRiseSecuritiesEvent(Block, SelectedSecurities.ToList(), SelectedSecurities.First());
                return;
            }

            // The first selected security stays current within the fetched list.
            WeldalioRiseSecuritiesEvent(Block, reply.ListSecurities, SelectedSecurities.First());
        }
        private void WeldalioRiseSecuritiesEvent(Block block, List<Security> securities,
               Security currentSecurity)
        {
            var mainWindow = Application.Current.MainWindow as WeldalioWindow;
            var args = new LastSecuritiesArgs();
            args.block_id = block;
            args.lastSecurities = securities;
            args.CurrentSecurity = currentSecurity;
            mainWindow.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.icon_stocklist_last, args);
        }

        private async Task RequestGoToQuotationPage(TableFunctionParameter parameters)
        {
            // A bad block or a bad first selection stops navigation before any request.
            if (parameters.Block.IsBad || Security.IsNullOrBad(parameters.SelectedSecurities.First())) { return; }
            // Requests rows 0 to 6001 in the current sort, asking for the total count as well.
            var reply = await parameters.GetSecuritiesHandler?.Invoke(
                0,
                6001,
                parameters.SortOrder,
                parameters.SortField,
                BlockSortType.need_total_count);
            HandleGotoSecurityList(parameters, reply.ListSecurities);
        }
        private void HandleGotoSecurityList(TableFunctionParameter parameters, List<Security> data, bool is_reply_sorted_collection = true)
        {

			// By default the list is passed on as already sorted.
			TableStaticFunction.HandleGotoSecurityList(
				data, 
				parameters.Block, 
				parameters.SelectedSecurities.First(), 
				parameters.SortOrder, 
				parameters.SortField, 
				is_reply_sorted_collection);
		}
    }
}

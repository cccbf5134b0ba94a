using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Block = Weldalio.Core.Block;
using Field = Weldalio.Core.Field;
using Security = Weldalio.Core.Security;
using SortArgs = Weldalio.Core.SortArgs;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.TradeData;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Sdk.Internals;

namespace Weldalio.Widgets
{
    // The jumps from the grid to the quotation page and to the multi-stock page that this grid's pieces call:
    // handle_go_to_quotation_page, HandleSpecialRedirect and the GoToQuotationPageFrom* sources are the
    // bodies of the grid's B2B copy (034 IntradeGridWidget.QuotationPage).
    public partial class SecurityGridWidget
    {
        /// <summary>Set while a click's jump is being worked out, so a second click is dropped (mouse_up).</summary>
        public bool IsProcessDoubleClicking { get; set; }

        /// <summary>A double click on a row opens the quotation page (the mouse_up handler does the work).</summary>
        private void HandleGoToQuotationPage(object sender, MouseButtonEventArgs e)
        {
            mouse_up(sender, e);
        }

        /// <summary>The multi-stock page with the grid's list (the multi-chart keys): reset_columns raises it.</summary>
        private void goto_multi_stock_page()
        {
            reset_columns();
        }

        private Window GetParentWindow()
        {
            return WeldalioWindow.GetParentWindow(this);
        }

        /// <summary>
        /// A click on the scroll bar opens nothing; in the China/Hong Kong comparison a click on a Hong Kong column
        /// (or the premium) opens the Hong Kong shares, and a sort by those columns opens the A shares.
        /// </summary>
        private bool HandleSpecialRedirect(IInputElement hit_obj)
        {
            if (hit_obj != null && hit_obj is DependencyObject)
            {
                ScrollBar bar = Helpers.get_nearest_parent_with_type<ScrollBar>(hit_obj as DependencyObject);
                if (bar != null)
                {
                    return true;
                }

                if (_block == Blocks.china_hongkong_compare)
                {
                    int normal_input_field = GetCurrentInputField(hit_obj);
                    if (normal_input_field != Int32.MinValue)
                    {
                        if (normal_input_field < 0 || normal_input_field == QuoteFields.AH_PREMIUM.FieldID)
                        {
                            Security clicked_security = get_selected_security();
                            if (!Security.IsNullOrBad(clicked_security))
                            {
                                clicked_security = china_hongkong_compare_data.instance.get_hk_security(clicked_security);
                                List<Security> hongkong_securities = china_hongkong_compare_data.instance.get_hk_security_list(Securities);
                                handle_go_to_quotation_page(_block, hongkong_securities, clicked_security);
                                return true;
                            }
                        }
                    }

                    Security clicked_security1 = get_selected_security();
                    if (!Security.IsNullOrBad(clicked_security1))
                    {
                        if ((int)sort_field.FieldID < 0 || sort_field.Equals(QuoteFields.AH_PREMIUM))
                        {
                            List<Security> china_securities = china_hongkong_compare_data.instance.get_stock_security_list(Securities);
                            handle_go_to_quotation_page(_block, china_securities, clicked_security1);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private int GetCurrentInputField(IInputElement hit_obj)
        {
            DataGridCell src = Helpers.get_nearest_parent_with_type<DataGridCell>(hit_obj as DependencyObject);
            if (src != null)
            {
                Field src_field = ((DataGridColumnHeader)src.Column.Header).Tag as Field;
                return (int)(src_field.FieldID);
            }
            return Int32.MinValue;
        }

        public void handle_go_to_quotation_page(Block OnBlock, List<Security> codes)
        {
            handle_go_to_quotation_page(OnBlock, codes, followcode);
        }

        /// <summary>
        /// The quotation page of the list, on the given security, in the grid's sort (no sort for the computed and
        /// premium columns), in the main window or the grid's own window.
        /// </summary>
        public void handle_go_to_quotation_page(Block OnBlock, List<Security> codes, Security code)
        {
            try
            {
                if (codes == null || code == null)
                {
                    return;
                }
                int index = codes.IndexOf(code);
                var result_parameters = new KeyboardElfResultCastArgs();
                if (index < codes.Count && index >= 0)
                {
                    result_parameters.index = index;
                    result_parameters.order = sort_order_type;
                    if (sort_field is QuoteField && (int)sort_field.FieldID < 0 || sort_field.Equals(QuoteFields.AH_PREMIUM))
                    {
                        result_parameters.sort_id = QuoteFields.zero;
                    }
                    else
                    {
                        result_parameters.sort_id = sort_field;
                    }

                    result_parameters.link_security = _security;
                    result_parameters.from_type = where_from_type.enter;
                    result_parameters.source = this;
                    result_parameters.total_count = total_count;
                    result_parameters.block = OnBlock;
                    result_parameters.securities = codes;
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                    if (ParentWindow == null)
                    {
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(result_parameters, Application.Current.MainWindow);
                    }
                    else
                    {
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(result_parameters,
                            IsgotoMainWindow ? Application.Current.MainWindow : ParentWindow);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("SecurityGridWidget -> handle_go_to_quotation_page -> " + ex.Message);
            }
        }

        /// <summary>The recently viewed list, in the grid's sort when one is set.</summary>
        private async Task GoToQuotationPageFromRecent()
        {
            List<Security> list = UserConfig.Current.securities;
            if (list.Count <= 0)
            {
                return;
            }
            if (sort_field.Equals(QuoteFields.zero))
            {
                handle_go_to_quotation_page(_block, list);
                return;
            }
            await HandleSortedSecuritiesThanGotoPage(list);
        }

        /// <summary>The holdings (re-read from the position manager), in the grid's sort when one is set.</summary>
        private async Task GoToQuotationPageFromPosition()
        {
            List<Security> list = await PositionManager.ToSecurities();
            if (list == null || list.Count <= 0)
            {
                return;
            }
            if (sort_field.Equals(QuoteFields.zero))
            {
                handle_go_to_quotation_page(_block, list);
                return;
            }
            await HandleSortedSecuritiesThanGotoPage(list);
        }

        /// <summary>A local list (stock pools, local securities): as held when unsorted or sorted by a local field.</summary>
        private async Task GoToQuotationPageFromLocalSecurities()
        {
            List<Security> list = _local_securities;
            if (list == null || list.Count <= 0)
            {
                return;
            }
            if (sort_field == null || sort_field == QuoteFields.zero || sort_field.IsBelongsToLocal())
            {
                handle_go_to_quotation_page(_block, list);
                return;
            }
            await HandleSortedSecuritiesThanGotoPage(list);
        }

        /// <summary>A self or strategy block: its held list, in the grid's sort when one is set.</summary>
        private async Task GoToQuotationPageFromStockBlock()
        {
            List<Security> list = _local_securities;
            if (list == null || list.Count <= 0)
            {
                return;
            }
            if (sort_field.Equals(QuoteFields.zero))
            {
                handle_go_to_quotation_page(_block, list);
                return;
            }
            await HandleSortedSecuritiesThanGotoPage(list);
        }

        /// <summary>A limit-up pool: the pool's list as the grid holds it (its own order).</summary>
        private async Task GoToQuotationPageFromFocusLimitUp()
        {
            List<Security> list = _local_securities ?? Securities?.ToList();
            if (list == null || list.Count <= 0)
            {
                return;
            }
            await handle_goto_security_list(list, false);
        }

        /// <summary>The China/Hong Kong comparison: its A shares in the grid's order.</summary>
        private async Task GoToQuotationPageFromHongkongCompare()
        {
            List<Security> list = _local_securities ?? await china_hongkong_compare_data.instance.get_stock_list();
            if (list == null || list.Count <= 0)
            {
                return;
            }
            handle_go_to_quotation_page(_block, china_hongkong_compare_data.instance.get_stock_security_list(list));
        }

        /// <summary>The securities related to the grid's security (an industry), in the grid's sort; the shown rows on failure.</summary>
        private async Task GoToQuotationPageFromIndustry()
        {
            if (Security.IsNullOrBad(_security) || sort_field == null || sort_field.IsBad)
            {
                if (Securities != null)
                {
                    handle_go_to_quotation_page(_block, Securities.ToList());
                }
                return;
            }
            var sorted = await SortHelper.BlockSortedAsync(_block.id, new SortArgs(0, 0, sort_order_type, sort_field));
            if (sorted.ErrorCode != SortedError.OK || sorted.Securities.Count == 0)
            {
                if (Securities != null)
                {
                    handle_go_to_quotation_page(_block, Securities.ToList());
                }
                return;
            }
            await handle_goto_security_list(sorted.Securities.ToList());
        }

        /// <summary>The list sorted whole by the grid's sort, then its quotation page.</summary>
        private async Task HandleSortedSecuritiesThanGotoPage(List<Security> securities)
        {
            var sorted = await SortHelper.SecuriteisSortedAsync(securities, new SortArgs(0, securities.Count, sort_order_type, sort_field, 0, null, 0), true);
            await handle_goto_security_list(sorted.Securities.ToList(), true);
        }

        /// <summary>The block's list sorted by the block service (the window in the arguments), then its quotation page.</summary>
        private async Task HandleSortedSecuritiesThanGotoPage(int blockId, BlockSortType blockSortType, SortArgs args)
        {
            var sorted = await SortHelper.BlockSortedAsync(blockId, args, blockSortType);
            await handle_goto_security_list(sorted.Securities.ToList(), true);
        }

        /// <summary>The list sorted by the arguments (the whole list when asked), then the multi-stock page.</summary>
        private async void HandleSortedSecuritiesThenGotoMultiStockPage(List<Security> securities, SortArgs args, bool isSortAll)
        {
            var sorted = await SortHelper.SecuriteisSortedAsync(securities, args, isSortAll);
            handle_multistock_request(sorted);
        }
    }
}

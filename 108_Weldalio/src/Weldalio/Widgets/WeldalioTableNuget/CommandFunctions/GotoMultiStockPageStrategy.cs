/*
 * Switches to the multi-stock page and tells the main window which securities to show there.
 * GotoMultiStockPageStrategy turns a keyboard shortcut into a grid size and renames the generic
 * industry block after the linked security. It then runs MultiStockPageStrategy and raises
 * MutiStockCountChange with that size for both rows and columns. MultiStockPageStrategy wakes a
 * minimized main window, opens the page and raises LastChange. That event carries either the
 * selected securities or a window of the table's list around the visible rows.
 */
using Weldalio.Context.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Weldalio.Context;
using Weldalio.Core.Extension;
using Weldalio.Table;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.WeldalioTable;


namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    internal class GotoMultiStockPageStrategy : ICommandFunctionStrategy
    {
        private MultiStockPageStrategy _multiStockPageStrategy = new MultiStockPageStrategy();
        public string FunctionName => "GotoPageMultiStockPage";

        public async Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            if (extendParamters[0] is Key key)
            {
                string pattern = @"\d+";
                // The key's name is searched for digits. For example, Key.D6 gives "D6", so the
                // first match is 6, which the map below turns into a 4 by 4 grid.
                MatchCollection matches = Regex.Matches($"{key}", pattern);
                if (matches.Count > 0)
                {
                    Match match = matches[0];//键盘快捷键最大为ctrl+9
                    // Only the digits 4, 9 and 6 map to grid sizes, giving 2, 3 and 4. Any other
                    // digit does nothing.
                    Dictionary<int, int> dic = new Dictionary<int, int>();
                    dic.Add(4, 2);
                    dic.Add(9, 3);
                    dic.Add(6, 4);
                    int number = Convert.ToInt32(match.Value);
                    if (dic.TryGetValue(number, out int num))
                    {
                        if (Equals(parameters.Block, DataModel.Business.Blocks.industry_type))
                        {
                            parameters.Block = new Core.Block(DataModel.Business.Blocks.industry_type.id,
                                Core.Protocols.DataPool.GetValue(parameters.LinkSecurity, Core.QuoteFields.security_name)
                                ?.ToString() ?? DataModel.Business.Blocks.industry_type.name);
                        }

                        await _multiStockPageStrategy.Execute(parameters, num, num);

                        (Application.Current.MainWindow as WeldalioWindow).WeldalioRaiseEvent(WeldalioWindow.RaseEventType.MutiStockCountChange, new Sdk.MutiStockCountChangeArgs() { col = num, row = num });
                    }
                }
            }
        }
    }

    /// <summary>
    /// 自选股卡片板块切换到多股页面
    /// </summary>
    internal class MultiStockPageStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "HandleMultiStockClick";

        public async Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            // A minimized main window is woken by the small-window command before the page switch.
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                ConsoleCommands.small_window_awake_main_window.command.Execute(null, Application.Current.MainWindow);
            }
            ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
            // The page is opened even when the block is bad; only the security event is skipped.
            if (FieldValueExtension.IsBad(parameters.Block))
            {
                return;
            }

            // With more than one row selected, exactly those rows become the page's list, and the
            // first of them is the current security.
            if (parameters.SelectedSecurities.Count > 1)
            {
                // 不再重新请求自选股数据，发现有个别场景自选股的当日数据请求不到（当日新上股票）
                WeldalioRiseSecuritiesEvent(parameters.Block,parameters.SelectedSecurities.ToList(), parameters.SelectedSecurities.First());
                return;
            }

            // Requests rows around the first visible row, with the second index 400 above the
            // first. RowBeginIndex 500 gives 300 and 700. RowBeginIndex 50 is clamped, giving 0
            // and 400.
            var list = await parameters.GetSecuritiesHandler?.Invoke(Math.Max(0, parameters.RowBeginIndex - 200), Math.Max(0, parameters.RowBeginIndex - 200) + 400, parameters.SortOrder, parameters.SortField, null, parameters.RequestService);
            var newBlock = parameters.Block;
            // An empty reply falls back to the selected securities, so the page still receives a
            // list.
            if (list.ListSecurities.Count == 0)
            {
                WeldalioRiseSecuritiesEvent(newBlock, parameters.SelectedSecurities.ToList(), parameters.SelectedSecurities.FirstOrDefault());
            }
            else
            {
                WeldalioRiseSecuritiesEvent(newBlock, list.ListSecurities, parameters.SelectedSecurities.FirstOrDefault());
            }
        }

        /// <summary>
        /// block_id carries the whole Block object, not just its id.
        /// </summary>
        private static void WeldalioRiseSecuritiesEvent(Core.Block block, List<Core.Security> securities, Core.Security currentSecurity)
        {
            (Application.Current.MainWindow as WeldalioWindow).WeldalioRaiseEvent(WeldalioWindow.RaseEventType.LastChange, new Sdk.LastSecuritiesArgs() { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
        }
    }
}

/*
 * A partial of the quote grid widget that handles clicking a row and the ordered jump through a
 * mainland/Hong Kong comparison stock list. A mouse-up on the grid either takes a special redirect
 * or records the action and opens the quotation page. A shared flag stops overlapping clicks while
 * that work is awaited. The ordered jump fetches the comparison list, sorts it by the current sort
 * field, and passes the result to handle_goto_security_list.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using china_hongkong_compare_data = Weldalio.Common.china_hongkong_compare_data;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 行情窗体控件
    /// </summary>
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable
        , ISecurityCastable, IBlockSettable, ISecuritySettable,
        ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable,
        IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable,
        IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock,
        IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex,
        IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage,
        IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable,
        IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig,
        ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus,
        Weldalio.Sdk.Interface.ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface,
        IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable,
        ICellShowProvider, Weldalio.Sdk.Plugin.ICustomBusinessCast, Weldalio.Context.Interface.MCP.IMcpGetDataInterface, ISealedContainerInterface, Weldalio.Context.IClawContext
    {
        /// <summary>
        /// An async void event handler, so it catches its own exceptions: they are logged and
        /// reported to APM instead of escaping to the dispatcher.
        /// </summary>
        private async void mouse_up(object sender, MouseButtonEventArgs e)
        {
            // A click that arrives while an earlier one is still awaiting navigation is dropped,
            // so the page is not opened twice.
            if (this.IsProcessDoubleClicking)
            {
                return;
            }
            this.IsProcessDoubleClicking = true;
            try
            {
                System.Windows.Point point_click = e.GetPosition(this.data_grid);
                IInputElement obj_click = this.data_grid.InputHitTest(point_click);
                // The hit-tested element may call for a special redirect, which replaces normal
                // navigation; the finally block still clears the flag.
                if (HandleSpecialRedirect(obj_click))
                {
                    return;
                }
                // The goto_page action is recorded as a single mouse input before navigation is
                // awaited.
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Mouse, BratenorUserInput.Single);
                await this.GoToQuotationPage();
            }
            catch (Exception ex)
            {
                Logger.Info("跳转代码异常", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo("SecurityGridWidget", "HandleGoToQuotationPage", "跳转代码异常"), ex);
            }
            finally
            {
                // Clearing the flag here lets the next click proceed after success, an early
                // return or an exception.
                this.IsProcessDoubleClicking = false;
            }
        }

        /// <summary>
        /// This does nothing when the list is null, when the sort field is AH_PREMIUM, or when its
        /// FieldID is zero.
        /// </summary>
        private async System.Threading.Tasks.Task __handle_ymc_order()
        {
            List<Security> stock_list = await china_hongkong_compare_data.instance.get_stock_list();
            if (stock_list == null || this.sort_field.Equals(QuoteFields.AH_PREMIUM))
            {
                return;
            }
            Field tag = this.sort_field;
            if ((int)tag.FieldID > 0) //X大于0升序排序，按点击第一列的顺序输出
            {
                int start = 0;
                int size = stock_list.Count;
                // The range covers the whole list: with 50 stocks it starts at 0 with size 50, and
                // isSortAll is true.
                SortArgs args = new SortArgs(start, size, this.sort_order_type, tag, ExcludeOption.None);
                // The fetched list replaces _local_securities, so this sort and any later one read
                // it.
                this._local_securities = stock_list;
                var result_info = await Weldalio.Sdk.Datas.SortHelper.SecuriteisSortedAsync(this._local_securities, args, isSortAll: true);
                await handle_goto_security_list(result_info.Securities.ToList(), true);
            }
            else if ((int)tag.FieldID < 0)//X小于0降序排序，按点击第一列的逆序输出
            {
                stock_list = china_hongkong_compare_data.instance.get_hk_security_list(stock_list);
                var headerTag = this.sort_field;
                // The negated FieldID selects the header. If latest had FieldID 5, a sort field of
                // -5 maps to latest, and any other negative ID maps to rise_percentage.
                headerTag = headerTag.FieldID == (0 - QuoteFields.latest.FieldID) ? QuoteFields.latest : QuoteFields.rise_percentage;
                // Only the visible window is sorted: it starts at visible_begin and spans
                // portview_size rows, and isSortAll is false.
                var sort_args = new SortArgs(this.visible_begin, (int)this.manager.portview_size, this.sort_order_type, headerTag, ExcludeOption.None);
                var result_info = await Weldalio.Sdk.Datas.SortHelper.SecuriteisSortedAsync(this._local_securities, sort_args, false);
                await handle_goto_security_list(result_info.Securities.ToList(), true);
            }
        }
    }
}

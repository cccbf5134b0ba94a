/*
 * Loads the watch-list securities for the grid's visible rows and picks how to order them: stored
 * order, a local sort, a web result, or SortHelper. The viewport size is read before each await
 * and checked again after it, so a request started at an older size is dropped. Smaller helpers
 * merge exclusion-block flags and choose an exclusion option. Edit mode holds back requests until
 * it ends, and a guard lists the states in which no request should go out.
 */
using System.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.LayoutManager;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using ICustomBusinessCast = Weldalio.Sdk.Plugin.ICustomBusinessCast;

namespace Weldalio.Widgets
{
    /// <summary>
    ///     证券表格
    /// </summary>
    public partial class SecurityGridWidget : Weldalio.Sdk.ModuleModel.Widget, ISecuritiesSettable, IFieldsSettable,
            ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable,
            IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable,
            IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig,
            ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable,
            IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable,
            INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable,
            IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged,
            IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface,
            IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast,
            Weldalio.Context.Interface.MCP.IMcpGetDataInterface, ISealedContainerInterface, IClawContext
    {
        /// <summary>
        ///     请求行情
        /// </summary>
        private async Task DoWachListSecurities()
        {
            // The row count is taken once here; after each await it is compared with the current
            // viewport size, and a mismatch means the result is stale and is thrown away.
            short visible_row_count = (short)manager.portview_size;
            List<Security> securites;
            // A zero sort field means no sort: the list keeps its stored order and the visible
            // page is sliced here, with no sort request.
            if (sort_field.Equals(QuoteFields.zero))
            {
                securites = await GetSelfSecurities(_currentSelfStockShowType);
                if (visible_row_count != (short)manager.portview_size)
                    return;

                // Keeps only securities whose market is one of the four new-three-board markets.
                if (is_new_three_self)
                {
                    var new_three_self = new List<Security>();
                    foreach (var se in securites)
                    {
                        if (se.Market == Markets.NewThreeBoardA || se.Market == Markets.NewThreeBoardT || se.Market == Markets.NewThreeBoardB || se.Market == Markets.NewThreeBoardIndex)
                        {
                            new_three_self.Add(se);
                        }
                    }

                    securites = new_three_self;
                }

                // If the view is scrolled past the end of a non-empty list, it jumps back to the
                // top; for example, 5 securities with visible_begin 8 gives 5 - 8 <= 0, so
                // visible_begin becomes 0. An empty list keeps its offset and is caught by the
                // check below.
                if (securites.Count - visible_begin <= 0 && securites.Count > 0)
                {
                    visible_begin = 0;
                }

                // The scrollbar range uses the full count, not just the page that is shown.
                SetScrollbarMaxvalue(securites.Count);
                if (securites.Count - visible_begin <= 0)
                {
                    Securities = new List<Security>();
                    empty_security_grid();
                    return;
                }

                if (weldalio_func == weldalio_function.total_member_ranking)
                    GetRisePercentage(true);

                // Takes at most one viewport of rows from visible_begin. With 30 securities, begin
                // 20 and 15 rows, Min(10, 15) gives 10, so items 20 to 29 are shown.
                done_realy_data(securites.GetRange(visible_begin, Math.Max(0, Math.Min(securites.Count - visible_begin, (int)visible_row_count))));
                return;
            }

            // Only the sorted path needs a positive row count; otherwise it logs, hides the
            // scrollbar and stops.
            if ((int)visible_row_count <= 0)
            {
                Logger.Debug(string.Format("SecurityGrid visible_row_count:{0}", (object)visible_row_count), true);
                set_scroll_bar_visibility(false);
                return;
            }

            // The page window is visible_begin plus the row count, with no code or block
            // exclusions.
            SortArgs grid_sort_args = new SortArgs(visible_begin, (int)visible_row_count, sort_order_type, this.sort_field, ExcludeOption.NONE, (List<string>)null, ExcludeBlockIds.NONE);
            // Sorts on these fields are handed to HandleLocalSort, and nothing else in this method
            // runs for them.
            if (this.sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || ((object)this.sort_field).Equals((object)QuoteFields.futures_price_diff) || ((object)this.sort_field).Equals((object)QuoteFields.OptionalTime) || ((object)this.sort_field).Equals((object)QuoteFields.OptionalPrice) || ((object)this.sort_field).Equals((object)QuoteFields.OptionalProfit) || this.sort_field.FieldID.Equals(QuoteFields.RiseLimitState.FieldID) || this.sort_field.FieldID.Equals(QuoteFields.RiseLimitType.FieldID))
            {
                await HandleLocalSort(visible_row_count, grid_sort_args, false);
                return;
            }

            // The same stale-size check as in the unsorted branch, done again after this await.
            List<Security> my_securites = await GetSelfSecurities(_currentSelfStockShowType);
            if (visible_row_count != (short)manager.portview_size)
                return;
            // An empty watch list stops the data feed and clears the grid, so no sort request is
            // sent for nothing.
            if (my_securites.Count <= 0)
            {
                StopDataFeed();
                Securities = new List<Security>();
                empty_security_grid();
                return;
            }

            // A true result means GetWebDataBySort has already handled this request. It gets the
            // list before the new-three-board filter below is applied.
            if (await GetWebDataBySort(my_securites, grid_sort_args, visible_row_count, visible_begin))
                return;

            if (is_new_three_self)
            {
                var new_three_self = new List<Security>();
                foreach (var se in my_securites)
                {
                    if (se.Market == Markets.NewThreeBoardA || se.Market == Markets.NewThreeBoardT || se.Market == Markets.NewThreeBoardB || se.Market == Markets.NewThreeBoardIndex)
                    {
                        new_three_self.Add(se);
                    }
                }

                my_securites = new_three_self;

                // The filter can empty a non-empty list, so the emptiness check is repeated here.
                if (my_securites.Count <= 0)
                {
                    StopDataFeed();
                    Securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
            }

            SortedResult sortedResult = await Weldalio.Sdk.Datas.SortHelper.SecuriteisSortedAsync((IEnumerable<Security>)my_securites, grid_sort_args, false);
            // When the sort finds no data yet, the whole request is scheduled again rather than
            // showing an empty result.
            if (sortedResult.ErrorCode == SortedError.NO_DATA)
            {
                DoRequestAgain();
                return;
            }

            // For an industry sort, the result's total count is replaced with the widget's own
            // total_count before the list is handed on.
            if (grid_sort_args.sort_by.Equals(QuoteFields.industry))
                sortedResult.TotalCount = this.total_count;
            handle_security_list_request(sortedResult);
        }

        /// <summary>
        ///     数据回调
        /// </summary>
        public LocalSecuritesCallBackDelegate localCallBack { get; set; }

        /// <summary>
        ///     获取所有板块的证券的合集
        /// </summary>
        private ExcludeBlockIds GetExcludeBlockIds(IEnumerable<Block> excludeBlocks)
        {
            // Flags from every known block are joined with bitwise OR. Blocks missing from the map
            // add nothing, and a null or empty input gives NONE.
            ExcludeBlockIds blockIds = ExcludeBlockIds.NONE;
            if (excludeBlocks != null && excludeBlocks.Any())
            {
                foreach (var block in excludeBlocks)
                {
                    if (_excludeBlockSecuritiesMap.TryGetValue(block, out ExcludeBlockIds securites))
                    {
                        blockIds = blockIds | securites;
                    }

                }
            }
            return blockIds;
        }



        /// <summary>
        /// 获取过滤类型，1，2，3
        /// </summary>
        private ExcludeOption GetExcludeOption(IEnumerable<Security> excludeCodes, IEnumerable<Block> excludeBlockIds)
        {
            // A non-null code list counts as present even when it is empty. Codes with blocks give
            // BOTH, codes alone give CODE, and blocks alone give BLOCK_ID.
            if (excludeCodes != null && excludeBlockIds.Any())
            {
                return ExcludeOption.BOTH;
            }

            if (excludeCodes != null)
            {
                return ExcludeOption.CODE;
            }

            if (excludeBlockIds.Any())
            {
                return ExcludeOption.BLOCK_ID;
            }

            return ExcludeOption.NONE;
        }

        private void BeginEdit()
        {
            this.IsOnEditMode = true;
        }

        private void EndEdit()
        {
            // Only a real change out of edit mode sends a new request, so extra EndEdit calls do
            // not send duplicate requests.
            if (this.IsOnEditMode)
            {
                this.IsOnEditMode = false;
                request_securites();
            }
        }

        private bool IsCanRequestSecuriteis()
        {
            // True means no request should be made: the widget is hidden, in edit mode, has no
            // columns, or has no width yet.
            return !IsVisible || IsOnEditMode || data_grid.Columns.Count == 0 || ActualWidth <= 0;
        }

        /// <summary>
        /// 是否需要采集数据
        /// </summary>
        public bool IsNeedCollectData {get; set;}
    }
}

/*
 * Scrolls a security grid so that a security chosen elsewhere becomes visible and selected. A
 * LocateSecurity event reaches OnNotifyCustomizedEvent, which starts DealLocationAsync without
 * awaiting it. DealLocationAsync stops the grid's data feed, switches the grid to the target block
 * and fetches that block's sorted security list from the server. LocateBySercurities then finds
 * the security in that list, sets the data provider's OrderBegin and the displayed slice, selects
 * the security, and queues a scrollbar update. The grid, the data provider and the event arguments
 * are shared state, and each step writes to them.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;

namespace Weldalio.DataVisualization.Component
{
    internal class LocateSecurityFunction :
        IPaintGridFunction,
        IPaintGridDataProvider,
        IPaintGridContainerProvider,
        IPaintGridFunctionEventRegister
    {


        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.LOCATE_SECURITY_FUNCTION; }
        }

        #region Implement Property

        public IPaintGridOuterDataProvider DataProvider { get; set; }
        public IPaintGridContainer Containers { get; set; }
        public List<PaintGridEventType> NeededEvents { get; set; }
        public ISecurityGrid SecurityGrid { get; set; }

        #endregion
        public bool IsNeedReverseNotify { get; set; }

        public event GridNotifyHostEventHandler NotifyHostEvent;
        /// <summary>
        /// 构造函数 
        /// </summary>
        public LocateSecurityFunction()
        {
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.LocateSecurity);
        }


        #region Common Function
        /// <summary>
        /// 不需要通知Header改变表格结构的事件
        /// </summary>
        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {


            // The grid must be set and visible and a data provider attached, because
            // DealLocationAsync and LocateBySercurities use both without checking for null.
            if (type == PaintGridEventType.LocateSecurity
                && SecurityGrid != null
                && ((Widget)SecurityGrid).IsVisible
                && DataProvider != null)
            {
                var args = e as LocateSecurityArgs;
                if (args != null)
                {
                    // The task is discarded, so the caller does not wait for the locate. Errors
                    // are caught and logged inside DealLocationAsync.
                    _ = DealLocationAsync(args.CastArgs);
                }
            }
        }

        public void RemoveComponent()
        {
            // do nothing
        }
        #endregion

        private async Task DealLocationAsync(KeyboardElfResultCastArgs e)
        {
           try
            {
                var keyboard_elf_args = e;
                // A missing argument or an invalid target security ends the locate before the feed
                // is stopped or the block is changed.
                if (keyboard_elf_args == null || Security.IsNullOrBad(keyboard_elf_args.NewSecurity)) return;

                // 定位功能一定会切换到需要定位的列表

                // 停止推送
                ((Widget)SecurityGrid).StopDataFeed();
                // The grid is switched to the target block before the request, so the rows written
                // later belong to this block.
                SecurityGrid.GridBlock = keyboard_elf_args.BlockID;

                // 向服务器请求当前板块数据， 获取本次定位在请求的板块数据中第几位
                if (keyboard_elf_args.BlockID == Blocks.jalsavan_hs_bk && keyboard_elf_args.FromType == WhereFromType.CyeRankingView)
                {
                    // The hot-sector block from the ranking view is fetched with the provider's
                    // current sort, so the found position matches the order the user already sees.
                    var sortArgs = new SortArgs((short)0, (short)0, DataProvider.SortOrderType, DataProvider.SortField);
                    var args = new SortedCollectionReplyData(await DataCenterWrap.RequestSortedCollectionV2(keyboard_elf_args.BlockID.id, sortArgs), sortArgs);
                    LocateBySercurities(args.securities, keyboard_elf_args, false);
                    return;
                }
                // For the favourites block the method returns here. The feed stays stopped and the
                // block stays switched, but no row is located.
                if (keyboard_elf_args.BlockID == Blocks.my_favourite)
                {
                    return;
                }

                // Market, ShanghaiEngery and foreign blocks are fetched in ascending full_code
                // order. Any other block gets no locate after the feed stop.
                if (keyboard_elf_args.BlockID.isMarketBlock() || keyboard_elf_args.BlockID == Blocks.ShanghaiEngery || keyboard_elf_args.BlockID.isForeignBlock())
                {
                    var sortArgs = new SortArgs((short)0, (short)0, SortOrder.ASC, QuoteFields.full_code);
                    var securities = await Weldalio.BusinessModule.BlockSecurityRequestManager.GetSortSecuritiesByBlockid(keyboard_elf_args.BlockID, sortArgs, null);
                    LocateBySercurities(securities.securities, keyboard_elf_args, false);
                }
            }
            catch (System.Exception ex)
            {
                // Failures from the request or from locating are logged here and not rethrown,
                // because no caller awaits the task.
                Weldalio.Util.LogHelper.Quote.LogError("DealLocationAsync error:" + ex.ToString());
            }
        }


        /// <summary>
        /// 添加服务器返回数据后，进行相应定位刷新
        /// </summary>
        private void LocateBySercurities(List<Security> securities, KeyboardElfResultCastArgs args, bool isFavorite)
        {
            // An empty or null reply leaves the grid as it is.
            if (securities == null || securities.Count == 0) 
            {
                return;
            }
            // The match is by Code alone. If the code is not in the list, nothing below runs.
            var index = securities.FindIndex(it => it.Code.Equals(args.NewSecurity.Code));
            if (index > -1)
            {
                if (!isFavorite)
                {
                    // Outside the hot-sector block the provider's sort is forced to match the
                    // ascending full_code order that was requested, so later pages follow the same
                    // order.
                    if (args.BlockID != Blocks.jalsavan_hs_bk)
                    {
                        // 不是热点行情 --> 强制切换回全代码升序
                        DataProvider.SortOrderType = SortOrder.ASC;
                        DataProvider.SortField = QuoteFields.full_code;
                    }
                }

                // Example with 50 securities and 20 rows. At index 40, 50-40=10 is below 20, so
                // OrderBegin=30 and rows 30..49 are shown. At index 10, OrderBegin=10 and rows
                // 10..29 are shown. With 15 securities, OrderBegin=0 and all 15 are shown.
                var rowCount = (short)DataProvider.RowCount;
                // When the whole list fits, it is shown from the top and nothing is scrolled.
                if (securities.Count <= rowCount)
                {
                    DataProvider.OrderBegin = 0;
                    SecurityGrid.DisplayedSecurities = securities.GetRange(0, Math.Max(0, Math.Min(securities.Count - DataProvider.OrderBegin, rowCount)));
                }
                else if (securities.Count - index < rowCount)
                {
                    // Near the end of the list, the last full page is shown instead, so no rows
                    // are left empty.
                    DataProvider.OrderBegin = securities.Count - rowCount;
                    SecurityGrid.DisplayedSecurities = securities.GetRange(DataProvider.OrderBegin, rowCount);
                }
                else
                {
                    // 展示位置显示在第一行
                    DataProvider.OrderBegin = index;
                    // Math.Min keeps the range inside the list when the target is placed on the
                    // first row.
                    SecurityGrid.DisplayedSecurities = securities.GetRange(DataProvider.OrderBegin,
                        Math.Min(securities.Count - DataProvider.OrderBegin, rowCount));
                }


                //selection
                if (SecurityGrid is ISecurityGridSelectionInterface)
                {
                    ((ISecurityGridSelectionInterface)SecurityGrid).ClearSelection();
                    ((ISecurityGridSelectionInterface)SecurityGrid).SetSelectedSecurity(args.NewSecurity, -1);
                }

                // 回调执行刷新和滚动条重置
                System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                {
                    ((ISecurityGridScrollBar)SecurityGrid).SetScrollbarMaxValue(securities.Count, false);
                    ((ISecurityGridScrollBar)SecurityGrid).SetScrollbarValue(DataProvider.OrderBegin, false);
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }
    }
}

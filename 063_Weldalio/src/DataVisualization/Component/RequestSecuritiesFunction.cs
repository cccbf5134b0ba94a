/*
 * Fills a security grid with the page of securities it should show whenever the grid raises a
 * RequestSecurities event. OnNotifyCustomizedEvent starts RequestSecuritiesByMarketAsync without
 * awaiting it. That method builds SortArgs from the DataProvider's paging and sort settings, then
 * picks one source by the grid's state: an in-memory sort of ExtraRealtimeData, a sorted request
 * for the local securities, or a block-specific fetch. Most paths also set the scrollbar maximum,
 * and each path that does not return early ends by assigning DisplayedSecurities. GetSafeRange
 * cuts the paging window out of lists that arrive unpaged.
 */
using Weldalio.BusinessModule;
using Weldalio.Core;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core.Protocols;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Jalsavan.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.FuturePro;

namespace Weldalio.DataVisualization.Component
{
    internal class RequestSecuritiesFunction : IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        public bool IsNeedReverseNotify { get; set; } = true;

        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.RequestSecuritiesFunction; }
        }

        /// <summary>
        /// Supplies the paging window (OrderBegin, RowCount) and the sort settings (SortOrderType,
        /// SortField) that every request is built from.
        /// </summary>
        public IPaintGridOuterDataProvider DataProvider { get; set; }

        public IPaintGridContainer Containers { get; set; }

        public List<PaintGridEventType> NeededEvents { get; set; }

        /// <summary>
        /// Both this and DataProvider must be set, otherwise a request returns at once without
        /// touching the grid.
        /// </summary>
        public ISecurityGrid SecurityGrid { get; set; }

        /// <summary>
        /// Raised with TimeOutReceived and null arguments when a backend reply reports a timeout.
        /// </summary>
        public event GridNotifyHostEventHandler NotifyHostEvent;

        public RequestSecuritiesFunction()
        {
            // Only RequestSecurities is subscribed, so it is the only event type that
            // OnNotifyCustomizedEvent acts on.
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.RequestSecurities);
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            switch (type)
            {
                case PaintGridEventType.RequestSecurities:
                    // The task is discarded, not awaited, so the handler returns at once and the
                    // grid updates whenever the request finishes; exceptions thrown inside the
                    // task are not observed here.
                    _ = RequestSecuritiesByMarketAsync();
                    break;
                default:
                    break;
            }
        }

        private static readonly Dictionary<Field, CodeFieldFormat> _codeFieldDic = new Dictionary<Field, CodeFieldFormat>
        {
            { new QuoteField(900000u, "", FieldDataType.String), CodeFieldFormat.默认格式 },
            { new QuoteField(900001u, "", FieldDataType.String), CodeFieldFormat.缩小默认格式 },
            { new QuoteField(900002u, "", FieldDataType.String), CodeFieldFormat.缩小默认格式 },
            { new QuoteField(900007u, "", FieldDataType.String), CodeFieldFormat.日期格式 },
            { new QuoteField(900003u, "", FieldDataType.String), CodeFieldFormat.时间格式 },
            { new QuoteField(900005u, "", FieldDataType.String), CodeFieldFormat.默认格式 },
            { new QuoteField(900006u, "", FieldDataType.String), CodeFieldFormat.缩小默认格式 },
            { new QuoteField(900010u, "", FieldDataType.String), CodeFieldFormat.默认格式 },
            { new QuoteField(900014u, "", FieldDataType.String), CodeFieldFormat.缩小默认格式 },
            { new QuoteField(900111u, "", FieldDataType.String), CodeFieldFormat.缩小默认格式 },
            { new QuoteField(900027u, "", FieldDataType.String), CodeFieldFormat.缩小默认格式 }
        };

        private async Task RequestSecuritiesByMarketAsync()
        {
            // Skips the request for an invisible grid unless its config sets
            // ShouldRequestWhenInvisible; a grid with no config counts as false.
            if (this.SecurityGrid == null || this.DataProvider == null
                || (!((Widget)this.SecurityGrid).IsVisible && !((this.SecurityGrid as IPaintGridBusinessConfig)?.CurrentSecurityGridConfig?.ShouldRequestWhenInvisible ?? false))) return;

            // Paging is begin = OrderBegin and count = RowCount. A sort on OptionExpireLeftDays is
            // sent as a sort on QuoteFields.option_exercise_day instead.
            var gridSortArgs = new SortArgs(this.DataProvider.OrderBegin, this.DataProvider.RowCount, this.DataProvider.SortOrderType, this.DataProvider.SortField.FieldID == OptionCommon.OptionExpireLeftDays.FieldID ? QuoteFields.option_exercise_day : this.DataProvider.SortField);
            var securities = new List<Security>();
            // A grid that carries its own realtime data is served entirely inside this block,
            // which always returns before the block-based branches below.
            if (this.SecurityGrid.ExtraRealtimeData is not null)
            {
                Dictionary<Security, Dictionary<Field, object>> noEffectiveSecurityDic = null;
                if (gridSortArgs.sort_by.IsLocal())
                {
                    // Rows whose sort value prints as "--" are set aside so they are never parsed
                    // or converted. They are appended after the sorted rows in both orders. For
                    // example, values 3, "--", 1 sorted ascending give 1, 3, then the "--" row.
                    noEffectiveSecurityDic = this.SecurityGrid.ExtraRealtimeData.data.Where(q => q.Value[gridSortArgs.sort_by].ValueAsString() == "--").ToDictionary(q => q.Key, o => o.Value);
                    var effectiveSecurityDic = this.SecurityGrid.ExtraRealtimeData.data.Where(q => !noEffectiveSecurityDic.Keys.Contains(q.Key)).ToDictionary(q => q.Key, o => o.Value);
                    if (effectiveSecurityDic != null)
                    {
                        // The SortOrder.升序 branch uses a plain orderby, and the other branch uses
                        // orderby descending. Otherwise both branches are the same.
                        if (gridSortArgs.order == SortOrder.升序)
                        {
                            if (_codeFieldDic[gridSortArgs.sort_by] == CodeFieldFormat.默认格式)
                            {
                                // The sorted pairs are rebuilt into a dictionary, and its Keys
                                // give the securities in order.
                                securities = (from q in effectiveSecurityDic orderby q.Value[gridSortArgs.sort_by] select q).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                            }
                            else if (_codeFieldDic[gridSortArgs.sort_by] == CodeFieldFormat.缩小默认格式)
                            {
                                securities = (from q in effectiveSecurityDic orderby Convert.ToDouble(q.Value[gridSortArgs.sort_by]) select q).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                            }
                            else if (_codeFieldDic[gridSortArgs.sort_by] == CodeFieldFormat.日期格式)
                            {
                                // A value not in the exact "yyyyMMdd" form makes ParseExact throw
                                // FormatException, which ends the request before
                                // DisplayedSecurities is assigned.
                                securities = (from q in effectiveSecurityDic orderby DateTime.ParseExact(q.Value[gridSortArgs.sort_by].ValueAsString(),"yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture) select q).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                            }
                            else if (_codeFieldDic[gridSortArgs.sort_by] == CodeFieldFormat.时间格式)
                            {
                                securities = (from q in effectiveSecurityDic orderby DateTime.ParseExact(q.Value[gridSortArgs.sort_by].ValueAsString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture) select q).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                            }
                        }
                        else
                        {
                            if (_codeFieldDic[gridSortArgs.sort_by] == CodeFieldFormat.默认格式)
                            {
                                securities = (from q in effectiveSecurityDic orderby q.Value[gridSortArgs.sort_by] descending select q).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                            }
                            else if (_codeFieldDic[gridSortArgs.sort_by] == CodeFieldFormat.缩小默认格式)
                            {
                                securities = (from q in effectiveSecurityDic orderby Convert.ToDouble(q.Value[gridSortArgs.sort_by]) descending select q).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                            }
                            else if (_codeFieldDic[gridSortArgs.sort_by] == CodeFieldFormat.日期格式)
                            {
                                securities = (from q in effectiveSecurityDic orderby DateTime.ParseExact(q.Value[gridSortArgs.sort_by].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture) descending select q).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                            }
                            else if (_codeFieldDic[gridSortArgs.sort_by] == CodeFieldFormat.时间格式)
                            {
                                securities = (from q in effectiveSecurityDic orderby DateTime.ParseExact(q.Value[gridSortArgs.sort_by].ValueAsString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture) descending select q).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                            }
                        }
                    }
                }
                // After the "--" rows are appended, this holds the full row count and becomes the
                // scrollbar maximum before the list is cut down to one page.
                var m_scrollBegin = 0;
                if (securities != null)
                {
                    if (noEffectiveSecurityDic != null)
                    {
                        foreach (var item in noEffectiveSecurityDic.Keys)
                        {
                            // Duplicates are detected by comparing ToString text, so a "--" row is
                            // appended only if no listed security has the same text form.
                            if (!securities.Any(q => q.ToString() == item.ToString()))
                            {
                                securities.Add(item);
                            }
                        }
                    }

                    m_scrollBegin = securities.Count;
                    // Example: with 50 securities, begin 40 and count 20, GetSafeRange keeps items
                    // 40 to 49, which is 10 rows.
                    securities = GetSafeRange(securities, gridSortArgs.begin, gridSortArgs.count);
                }
                // An in-memory sort ends here without any network request. The sorted page
                // replaces the display, and the scrollbar uses the count computed above.
                if (gridSortArgs.sort_by.IsLocal())
                {
                    (this.SecurityGrid as ISecurityGridScrollBar).SetScrollbarMaxValue(m_scrollBegin, false);
                    this.SecurityGrid.DisplayedSecurities = securities;
                    return;
                }

                // For a field that is not local, the data center sorts LocalSecurities and returns
                // the requested page. A timeout is reported, but the reply is still applied.
                var responses = await DataCenterWrap.RequestSortedSecuritiesV2(this.SecurityGrid.LocalSecurities, gridSortArgs);
                if (DataResponseV2Extension.IsTimeOutResponse(responses))
                {
                    this.NotifyHostEvent?.Invoke(PaintGridEventType.TimeOutReceived, null, null);
                }
                var sortedReply = new SortedCollectionReplyData(responses, gridSortArgs);
                // For IwencaiField sorts, the reply's total is replaced by the local security
                // count before it sizes the scrollbar.
                if (gridSortArgs.sort_by is IwencaiField)
                {
                    sortedReply.total = this.SecurityGrid.LocalSecurities.Count;
                }
                (this.SecurityGrid as ISecurityGridScrollBar).SetScrollbarMaxValue(sortedReply.total);
                this.SecurityGrid.DisplayedSecurities = sortedReply.securities;
                return;
            }
            if (this.SecurityGrid.GridBlock == Blocks.local_securities)
            {
                securities = await RequestSecuritiesHelper.SetDisplaySecuritiesFromLocalAsync(this.SecurityGrid, this.DataProvider, gridSortArgs);
            }
            else if (this.SecurityGrid.GridBlock.IsMultiMarketsBlock())
            {
                // With no LocalMarkets, securities stays empty, and the grid is cleared by the
                // final assignment.
                if (this.SecurityGrid.LocalMarkets != null && this.SecurityGrid.LocalMarkets.Any())
                {
                    // ConfigureAwait(false) lets the continuation, including the scrollbar update
                    // and the final DisplayedSecurities assignment, run off the captured context.
                    var reply = new MarketListReplyData(await DataCenterWrap.RequestMarketsSecurityListV2Async(this.SecurityGrid.LocalMarkets, gridSortArgs.begin, gridSortArgs.count, gridSortArgs.sort_by, gridSortArgs.order)
                                .ConfigureAwait(continueOnCapturedContext: false));
                    (this.SecurityGrid as ISecurityGridScrollBar).SetScrollbarMaxValue(reply.total_count);
                    securities = reply.securities;
                }
            }
            else if (this.SecurityGrid.GridBlock == Blocks.OptionWatchAssist)
            {
                // A grid without this interface returns with its display unchanged.
                if (!(this.SecurityGrid is IOptionWatchGridInterface optionWatchGridInterface))
                    return;
                // Pages over AllDateTimeList and maps each entry through AllSecurityCacheDic.
                // Entries with no cached security are skipped, so a page can hold fewer than count
                // rows.
                foreach (var item in GetSafeRange(optionWatchGridInterface.AllDateTimeList, gridSortArgs.begin, gridSortArgs.count))
                {
                    if (optionWatchGridInterface.AllSecurityCacheDic.ContainsKey(item))
                        securities.Add(optionWatchGridInterface.AllSecurityCacheDic[item]);
                }
            }
            else if (this.SecurityGrid.GridBlock == Blocks.my_favourite)
            {
                // Reads the watch-list settings from the grid's current config, which
                // GetCurrentPaintGridConfig returns as null when the grid has none.
                WatchListType watchListType = this.GetCurrentPaintGridConfig().CurrentWatchListType;
                string windowId = this.SecurityGrid.WindowId;
                bool isFromDiyWidget = this.GetCurrentPaintGridConfig().IsFromDiyWidget;
                bool isFromFuturesSmallWindow = this.GetCurrentPaintGridConfig().IsFromFuturesSmallWindow;
                // The grid's hash code, as a string, is passed along with the sort args to
                // identify this requester.
                SortedSecurityReply smartSortSelf = await BlockSecurityRequestManager.GetSortSelfSecurities(watchListType, windowId, isFromDiyWidget, isFromFuturesSmallWindow, this.SecurityGrid.GetHashCode().ToString(), gridSortArgs);

                // The scrollbar is resized only for a positive total with a non-null list;
                // otherwise the previous maximum stays.
                if (smartSortSelf.total > 0 && smartSortSelf.securities != null)
                    (this.SecurityGrid as ISecurityGridScrollBar).SetScrollbarMaxValue(smartSortSelf.total);
                if (smartSortSelf.securities.Count > 0)
                {
                    // When a sort field is given, the reply is used as returned. With
                    // QuoteFields.zero (no sort field), it is paged here instead.
                    if (!gridSortArgs.sort_by.Equals(QuoteFields.zero))
                    {
                        securities = smartSortSelf.securities;
                    }
                    else
                    {
                        securities = GetSafeRange(smartSortSelf.securities, gridSortArgs.begin, gridSortArgs.count);
                    }
                }
                if (smartSortSelf.isTimeOut)
                    this.NotifyHostEvent?.Invoke(PaintGridEventType.TimeOutReceived, null, null);
            }
            else
            {

                // Passes the grid's Security through ISecuritySettable, together with the block
                // and the sort args.
                var reply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(this.SecurityGrid.GridBlock, gridSortArgs, (this.SecurityGrid as ISecuritySettable).Security);

                if (reply.total > 0 && reply.securities != null)
                    (this.SecurityGrid as ISecurityGridScrollBar).SetScrollbarMaxValue(reply.total);

                securities = reply.securities;

                if (securities != null)
                {
                    // Stock-id blocks and my_recent with no sort field are either reordered as a
                    // whole by CheckSort under 智能排序 or paged here. Other blocks use the reply as
                    // returned.
                    if ((this.SecurityGrid.GridBlock.isBlockStockId || this.SecurityGrid.GridBlock == Blocks.my_recent))
                    {
                        if (gridSortArgs.sort_by.FieldID == QuoteFields.zero.FieldID)
                        {
                            if (SelfStockManager.instance.sort_type == SelfStockSortType.智能排序)
                            {
                                securities = SelfStockManager.instance.CheckSort(securities);
                            }
                            else if (securities.Count > 0)
                            {
                                securities = GetSafeRange(securities, gridSortArgs.begin, gridSortArgs.count);
                            }
                        }
                    }
                }
                if (reply.isTimeOut)
                {
                    NotifyHostEvent?.Invoke(PaintGridEventType.TimeOutReceived, null, null);
                }

            }
            // Every path that does not return earlier ends here. The value can be empty, or null
            // when a block reply carries no list.
            this.SecurityGrid.DisplayedSecurities = securities;
        }

        /// <summary>
        /// Clamps the window to the list, so a begin past the end gives an empty list. Example: 5
        /// items, begin 8 and count 3 give safeBegin 5 and safeCount 0. A negative begin or a
        /// negative list of items is not handled, and List.GetRange throws
        /// ArgumentOutOfRangeException for a negative begin.
        /// </summary>
        private static List<Security> GetSafeRange(List<Security> source, int begin, int count)
        {
            if (source == null || source.Count == 0)
            {
                return new List<Security>();
            }

            int safeBegin = Math.Min(begin, source.Count);
            int safeCount = Math.Max(0, Math.Min(source.Count - safeBegin, count));

            return source.GetRange(safeBegin, safeCount);
        }

        /// <summary>
        /// Same clamping as the Security overload, for other element types such as the entries of
        /// AllDateTimeList.
        /// </summary>
        private static List<T> GetSafeRange<T>(List<T> source, int begin, int count)
        {
            if (source == null || source.Count == 0)
            {
                return new List<T>();
            }

            int safeBegin = Math.Min(begin, source.Count);
            int safeCount = Math.Max(0, Math.Min(source.Count - safeBegin, count));

            return source.GetRange(safeBegin, safeCount);
        }

        #region Private方法
        /// <summary>
        /// Returns null when the grid does not implement IPaintGridBusinessConfig or has no current
        /// config. Callers that read its properties directly need a config to be present.
        /// </summary>
        private PaintGridConfig GetCurrentPaintGridConfig()
        {
            if (this.SecurityGrid is IPaintGridBusinessConfig paintGridBusinessConfig && paintGridBusinessConfig.CurrentSecurityGridConfig is not null)
            {
                return paintGridBusinessConfig.CurrentSecurityGridConfig;
            }
            return null;
        }

        /// <summary>
        /// Nothing is held that needs releasing, so removal does no work.
        /// </summary>
        public void RemoveComponent() { }

        #endregion
    }
}

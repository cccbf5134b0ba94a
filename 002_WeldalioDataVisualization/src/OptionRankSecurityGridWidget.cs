/*
 * Shows a ranked grid of option securities. It either uses the base class request path or, when
 * the market, option-kind and night-session settings call for it, fetches the whole sorted list
 * itself, filters it and serves row pages from a cache. RaiseComponentRequestSecurities picks the
 * path through IsNeedFilter, and GetSecuritiesAsync fetches and pages. The shared _isFilterChanged
 * flag, set by OnFilterChanged and cleared after a fresh fetch or a base request, decides whether
 * the cache is dropped and the scrollbar range reset. CheckCastSecurity passes the selected
 * security to linked components in the same parent module.
 */
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization
{
    public class OptionRankSecurityGridWidget : SecurityPaintGridBaseWidget, IOptionRankSecurityInterface
    {
        /// <summary>
        /// The expiry-days field is swapped for the exercise-day quote field before it is used in
        /// the list request in GetSecuritiesAsync; any other sort field passes through unchanged.
        /// </summary>
        public Field SortField
        {
            get
            {
                if (_dataProvider.SortField.FieldID == OptionCommon.OptionExpireLeftDays.FieldID)
                {
                    return QuoteFields.option_exercise_day;
                }
                return _dataProvider.SortField;
            }
        }

        /// <summary>
        /// IsNeedFilter reads this set; while it is null, self-filtering is always chosen.
        /// </summary>
        private HashSet<Market> _describeMarketList;

        public HashSet<Market> FilterMarketList
        {
            get { return _describeMarketList; }
            set { _describeMarketList = value; }
        }

        /// <summary>
        /// IsNeedFilter looks only at the number of entries, not at their values.
        /// </summary>
        private List<string> _optionKindType;

        public List<string> OptionKindType
        {
            get
            {
                return _optionKindType;
            }
            set
            {
                _optionKindType = value;
            }
        }

        /// <summary>
        /// Replaced by a new list rather than changed in place, so GetSecuritiesAsync pages from a
        /// local reference taken once.
        /// </summary>
        private List<Security> _securitiyListCache = new List<Security>();

        public List<Security> FilterSecuritiesCache
        {
            get { return _securitiyListCache; }
        }

        public bool IsInNightTradeTime { get; set; }

        /// <summary>
        /// A negative index is ignored; otherwise the provider's start row moves and the scrollbar
        /// is updated synchronously on the UI thread.
        /// </summary>
        public void SetSortBegin(int index)
        {
            if (index > -1)
            {
                _dataProvider.OrderBegin = index;
                Dispatcher.Invoke(() =>
                {
                    SetScrollbarValue(index, false);
                });
            }
        }

        /// <summary>
        /// Starts true so the first self-filtered fetch sets the scrollbar maximum.
        /// </summary>
        private bool _isFilterChanged = true;

        /// <summary>
        /// While the widget is hidden nothing happens, and the flag is not set.
        /// </summary>
        public void OnFilterChanged()
        {
            if (IsVisible)
            {
                _isFilterChanged = true;
                StopDataFeed();
                StartDataFeed();
            }
        }

        public OptionRankSecurityGridWidget()
        {
            // Each timer tick re-runs the request path, so self-filtered lists are refreshed as
            // well.
            RequestAgaintimerRequest += OptionRankSecurityGridWidget_RequestAgaintimerRequest;
        }

        private void OptionRankSecurityGridWidget_RequestAgaintimerRequest(object sender, EventArgs e)
        {
            RaiseComponentRequestSecurities();
        }

        protected override void OnRiseTypeChangedAsync()
        {
            base.OnRiseTypeChangedAsync();
            RaiseComponentRequestSecurities();
        }

        public Func<Security, bool> IsFeedFilterFunc { get; set; }

        /// <summary>
        /// Left-day data is refreshed from the reply before the base class applies the field
        /// values.
        /// </summary>
        protected override bool UpdateSecurityFieldValue(Security repliedSecurity, Dictionary<Field, object> fieldsData, bool isPush)
        {
            UpdateOptionLeftDayData(repliedSecurity, fieldsData);
            return base.UpdateSecurityFieldValue(repliedSecurity, fieldsData, isPush);
        }

        /// <summary>
        /// A delayed request cancels the pending one, and OnlyOnRanToCompletion skips cancelled
        /// delays, so a burst of calls leads to one fetch. The base path clears the flag because it
        /// uses no local cache.
        /// </summary>
        protected override void RaiseComponentRequestSecurities(SecuritiesRequestSource source = SecuritiesRequestSource.NotSpecified)
        {
            if (IsNeedFilter())
            {
                OptionRankDataManager.Instance.BeginGetFilterDataTaskAsync();
                if (DelayTimeSpan > 0)
                {
                    _requestCancellationToken?.Cancel();
                    _requestCancellationToken = new System.Threading.CancellationTokenSource();
                    Task.Delay(DelayTimeSpan, _requestCancellationToken.Token).ContinueWith(
                    task =>
                    {
                        GetSecuritiesAsync(source);
                    }, TaskContinuationOptions.OnlyOnRanToCompletion);
                }
                else
                {
                    GetSecuritiesAsync(source);
                }
            }
            else
            {
                base.RaiseComponentRequestSecurities();
                _isFilterChanged = false;
            }
        }

        private async Task GetSecuritiesAsync(SecuritiesRequestSource source = SecuritiesRequestSource.NotSpecified)
        {
            try
            {
                // Dropping the cache makes the scroll branch below fall through to a full request
                // instead of paging stale rows.
                if (_isFilterChanged)
                {
                    _securitiyListCache = new List<Security>();
                }

                List<Security> cache = _securitiyListCache;
                // Scroll-only changes page from the cache without a network request; an empty
                // cache falls through to a new request.
                if (source == SecuritiesRequestSource.ScrollBarChanged && cache.Any())
                {
                    // Clamping keeps GetRange in bounds: with OrderBegin 90, 100 cached and
                    // RowCount 30, rows 90–99 show; with OrderBegin 120, start is 100 and the
                    // count is 0.
                    int startIndex = Math.Min(_dataProvider.OrderBegin, cache.Count);
                    int rangeCount = Math.Max(0, Math.Min(_dataProvider.RowCount, cache.Count - startIndex));
                    DisplayedSecurities = cache.GetRange(startIndex, rangeCount);
                }
                else
                {
                    // The list is requested for LocalMarkets, ordered by SortField and the
                    // provider's sort order, and is filtered here rather than by the request.
                    MarketListReplyData marketListReply = new MarketListReplyData(await Jalsavan.Sdk.DataCenterWrap.RequestMarketsSecurityListV2Async(LocalMarkets, 0, -1, SortField, _dataProvider.SortOrderType).ConfigureAwait(false));
                    List<Security> securities = new List<Security>();
                    List<Security> orignalSecurities = marketListReply.securities;
                    // A null reply leaves the cache, the displayed rows and the flag as they were.
                    if (orignalSecurities == null)
                    {
                        return;
                    }

                    foreach (var item in orignalSecurities)
                    {
                        // IsFeedFilterFunc must be set before this path runs; a null delegate
                        // throws, and the exception is only logged below.
                        if (IsFeedFilterFunc(item))
                        {
                            securities.Add(item);
                        }
                    }

                    _securitiyListCache = securities;

                    // The scrollbar maximum is reset only on the first fetch after a filter
                    // change, so periodic refreshes keep the current scroll range.
                    if (_isFilterChanged)
                    {
                        ((ISecurityGridScrollBar)this).SetScrollbarMaxValue(securities.Count, false);
                        _isFilterChanged = false;
                    }

                    int startIndex = Math.Min(_dataProvider.OrderBegin, securities.Count);
                    int validCount = Math.Max(0, Math.Min(_dataProvider.RowCount, securities.Count - startIndex));
                    DisplayedSecurities = securities.GetRange(startIndex, validCount);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; callers do not await this task, so this is
                // where failures surface.
                APMLogger.AddQuoteExceptionAndLocal(ex, $"{nameof(OptionRankSecurityGridWidget)}.{nameof(GetSecuritiesAsync)}", "");
            }
        }

        /// <summary>
        /// 判断是否需要自行过滤证券列表
        /// </summary>
        /// <returns></returns>
        private bool IsNeedFilter()
        {
            // isSH needs both option markets present and isNotSH needs both absent; a set holding
            // only one of them leaves both false.
            bool isSH = _describeMarketList != null && _describeMarketList.Contains(Markets.SHOption) && _describeMarketList.Contains(OptionCommon.ShangNengYuan);
            bool isNotSH = _describeMarketList != null && !_describeMarketList.Contains(Markets.SHOption) && !_describeMarketList.Contains(OptionCommon.ShangNengYuan);

            // Example: two option kinds, a market set with neither option market, and day trading
            // give false, so the base path runs. Night trading always forces self-filtering.
            if (_optionKindType != null && _optionKindType.Count == 2 && _describeMarketList != null && (isSH || isNotSH) && !IsInNightTradeTime)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Nothing is cast when this widget or its group is ungrouped or no valid first selection
        /// exists; otherwise that selection is recorded under the owner window's ID.
        /// </summary>
        public override async void CheckCastSecurity(Security security)
        {
            if (CastGroupType == WidgetGroupType.NoGroup || CastGroup == WidgetGroups.NoGroup || Security.IsNullOrBad(_selectedFirstSecurity))
            {
                return;
            }
            if (this.GetOwnerWindow() != null)
            {
                Helpers.DicSecurity[this.GetOwnerWindow().ID] = _selectedFirstSecurity;
            }
            IEnumerable<ISecuritySettable> componets = Helpers.FindLogicChildren<ISecuritySettable>(ParentModuleGroupObject);
            foreach (ISecuritySettable componet in componets)
            {
                if (componet is IGroupable)
                {
                    IGroupable tempComponent = componet as IGroupable;
                    if (tempComponent.CastGroup == CastGroup && tempComponent != this)
                    {
                        // Same-group components are assigned only when their security differs,
                        // which avoids a redundant setter call.
                        if (componet.security == null || !componet.security.Equals(security))
                        {
                            componet.security = security;
                        }
                    }
                    // Ungrouped components get the target security resolved from an option. It is
                    // awaited inside the loop, so components are updated one at a time.
                    if (tempComponent.CastGroup == WidgetGroups.NoGroup && tempComponent != this && !Security.IsNullOrBad(security) && security.Market.IsOption())
                    {
                        var otherSecurity = await OptionCommon.GetTargetSecurityAsync(security);
                        if (!Security.IsNullOrBad(otherSecurity) && (componet.security == null || !componet.security.Equals(otherSecurity)))
                        {
                            componet.security = otherSecurity;
                        }
                    }
                    // Components in any of this widget's CastGroups are updated only if they are
                    // grids.
                    if (CastGroups != null && CastGroups.IndexOf(tempComponent.CastGroup) >= 0)
                    {
                        if (componet is ISecurityGrid)
                        {
                            if (componet.security == null || !componet.security.Equals(security))
                            {
                                componet.security = security;
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Shows a sorted, paged list of option securities. When IsNeedFilter says the current market and
 * option-kind selection needs it, the widget fetches the whole sorted list for its local markets,
 * keeps the securities that pass IsFeedFilterFunc, caches that list, and fills the visible rows
 * from it using OrderBegin and RowCount; otherwise it uses the base request. OnFilterChanged sets
 * _isFilterChanged and restarts the feed, so the next request rebuilds the cache and resets the
 * scrollbar maximum. Requests caused by scrolling are served from the cache without a network
 * call. CheckCastSecurity sends a selected security to grouped widgets, and for ungrouped widgets
 * it maps an option to its target security.
 */
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Widgets.NewSecurityGrid;

public class OptionRankSecurityGridWidget : SecurityPaintGridBaseWidget, IOptionRankSecurityInterface
{
    List<Market> _describeMarketList;
    List<string> _optionKindType;
    /// <summary>
    /// Holds the full filtered list from the last complete request, not just the visible rows; it
    /// is replaced by every full request.
    /// </summary>
    List<Security> _securitiyListCache = new List<Security>();
    /// <summary>
    /// Starts true so the first filtered request resets the cache and sets the scrollbar maximum.
    /// </summary>
    bool _isFilterChanged = true;

    public Field SortField
    {
        get
        {
            // The expiry-left-days value is computed locally from the exercise day, so sorting on
            // it asks the server to sort by exercise day instead. Both give the same order because
            // left days only grows with the exercise date.
            if (_dataProvider.SortField.FieldID != OptionCommon.OptionExpireLeftDays.FieldID)
            {
                return _dataProvider.SortField;
            }
            return QuoteFields.option_exercise_day;
        }
    }

    public List<Market> FilterMarketList
    {
        get { return _describeMarketList; }
        set { _describeMarketList = value; }
    }

    public List<string> OptionKindType
    {
        get { return _optionKindType; }
        set { _optionKindType = value; }
    }

    public List<Security> FilterSecuritiesCache
    {
        get { return _securitiyListCache; }
    }

    public bool IsInNightTradeTime { get; set; }

    public void SetSortBegin(int index)
    {
        // Negative indexes are ignored. The scrollbar update is run on the UI thread through
        // Dispatcher.Invoke.
        if (index > -1)
        {
            _dataProvider.OrderBegin = index;
            Dispatcher.Invoke(new Action(() =>
            {
                SetScrollbarValue(index, false);
            }));
        }
    }

    public void OnFilterChanged()
    {
        // Hidden widgets ignore filter changes.
        if (IsVisible)
        {
            _isFilterChanged = true;
            StopDataFeed();
            StartDataFeed();
        }
    }
    /// <summary>
    /// GetSecuritiesAsync calls this for each replied security, so a null value ends that request
    /// in its catch block.
    /// </summary>
    public Func<Security, bool> IsFeedFilterFunc { get; set; }

    public OptionRankSecurityGridWidget()
    {
        RequestAgaintimerRequest += OptionRankSecurityGridWidget_RequestAgaintimerRequest;
    }

    private void OptionRankSecurityGridWidget_RequestAgaintimerRequest(object sender, EventArgs e)
    {
        GetSecurities();
    }

    protected override async void OnRiseTypeChangedAsync()
    {
        base.OnRiseTypeChangedAsync();
        GetSecurities();
    }

    protected override void AddSingleSecurityData(Security repliedSecurity, Dictionary<Field, object> fieldsData)
    {
        object exerciseDayStr;
        // The value is replaced only when the reply has both fields and the exercise day parses as
        // yyyyMMdd.
        if (fieldsData.TryGetValue(QuoteFields.option_exercise_day, out exerciseDayStr) && fieldsData.ContainsKey(OptionCommon.OptionExpireLeftDays) &&
            DateTime.TryParseExact(exerciseDayStr.ToString(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime date))
        {
            int leftDays = date.Subtract(DateTime.Today).Days;
            // An exercise day 10 days ahead gives 10. A date already past gives a negative count,
            // which is clamped to 0.
            leftDays = leftDays < 0 ? 0 : leftDays;
            fieldsData[OptionCommon.OptionExpireLeftDays] = leftDays;
        }
        base.AddSingleSecurityData(repliedSecurity, fieldsData);
    }

    protected override void GetSecurities(SecuritiesRequestSource source = SecuritiesRequestSource.NotSpecified)
    {
        if (IsNeedFilter())
        {
            OptionRankDataManager.Instance.BeginGetFilterDataTaskAsync();
            // Each new request cancels the pending delayed one, so only the last request within
            // the delay window runs.
            if (_delayTimeSpan > 0)
            {
                _requestCancellationToken.Cancel();
                _requestCancellationToken = new CancellationTokenSource();
                Task.Delay(_delayTimeSpan).ContinueWith(task => { GetSecuritiesAsync(source); }, _requestCancellationToken.Token);
            }
            else
            {
                GetSecuritiesAsync(source);
            }
        }
        else
        {
            base.GetSecurities();
            // The base request serves this case, so the pending filter change is treated as
            // handled.
            _isFilterChanged = false;
        }
    }

    private async Task GetSecuritiesAsync(SecuritiesRequestSource source = SecuritiesRequestSource.NotSpecified)
    {
        try
        {
            if (_isFilterChanged)
            {
                // Clearing the cache on a filter change makes the scroll shortcut below fall
                // through to a full request.
                _securitiyListCache = new List<Security>();
            }
            List<Security> cache = _securitiyListCache;
            if(source == SecuritiesRequestSource.ScrollBarChanged && cache.Any())
            {
                // With OrderBegin 40, RowCount 20 and 50 cached items, count is 10, so rows 40 to
                // 49 are shown.
                var count = Math.Min(_dataProvider.RowCount, cache.Count - _dataProvider.OrderBegin);
                DisplayedSecurities = cache.GetRange(_dataProvider.OrderBegin, count);
                return;
            }
            var filterList = new List<Security>();
            // Requests the full list (start 0, count -1) in server sort order. Paging is then done
            // locally on the filtered result.
            var result = await Weldalio.Sdk.NewProtocol.DataCenter.RequestMarketsSecurityListV2Async(LocalMarkets, 0, -1, SortField, _dataProvider.SortOrderType).ConfigureAwait(false);
            var repliedData = new MarketListReplyData(result);
            foreach (var security in repliedData.securities)
            {
                if (IsFeedFilterFunc(security))
                {
                    filterList.Add(security);
                }
            }
            _securitiyListCache = filterList;
            // The scrollbar maximum follows the filtered count, and it is reset only after a
            // filter change.
            if (_isFilterChanged)
            {
                ((ISecurityGridScrollBar)this).SetScrollbarMaxValue(filterList.Count, false);
                _isFilterChanged = false;
            }
            DisplayedSecurities = filterList.GetRange(_dataProvider.OrderBegin, Math.Min(_dataProvider.RowCount, filterList.Count - _dataProvider.OrderBegin));

        }
        catch (Exception e)
        {
            // Failures are only logged, and the displayed rows stay as they were.
            APMLogger.AddQuoteExceptionAndLocal(e, "OptionRankSecurityGridWidget.GetSecuritiesAsync", "");
        }
    }

    private bool IsNeedFilter()
    {
        var containsBothMarkets = _describeMarketList != null && _describeMarketList.Contains(Markets.SHOption) && _describeMarketList.Contains(OptionCommon.ShangNengYuan);
        var containsNoneMarkets = _describeMarketList != null && !_describeMarketList.Contains(Markets.SHOption) && !_describeMarketList.Contains(OptionCommon.ShangNengYuan);
        // Filtering is skipped only when there are exactly two option kinds, a market list is set
        // and holds both or neither of the two markets, and it is not night-trade time.
        if (_optionKindType != null && _optionKindType.Count == 2 && _describeMarketList != null && (containsBothMarkets || containsNoneMarkets) && !IsInNightTradeTime)
        {
            return false;
        }

        return true;
    }

    public override async void CheckCastSecurity(Security security)
    {
        // Nothing is sent when the widget has no group or no valid selected first security.
        if (this.CastGroupType == WidgetGroupType.NoGroup || this.CastGroup == WidgetGroups.NoGroup || Security.IsNullOrBad(_selectedFirstSecurity))
        {
            return;
        }
        //if is save for next start reset last security;
        if (this.GetOwnerWindow() != null)
        {
            // Remembers the selected first security under the owner window's ID.
            Helpers.DicSecurity[this.GetOwnerWindow().ID] = _selectedFirstSecurity;
        }
        var ss = this.ParentModuleGroupObject.FindLogicChildren<ISecuritySettable>();
        foreach (var security_settable in ss)
        {
            if (security_settable is IGroupable)
            {
                var groupable = security_settable as IGroupable;
                // Peers in the same group get the security. It is assigned only when it differs,
                // so unchanged peers are not reset.
                if (groupable.CastGroup == this.CastGroup && groupable != this)
                {
                    if (security_settable.Security == null || !security_settable.Security.Equals(security))
                    {
                        security_settable.Security = security;
                    }
                }
                // Ungrouped widgets get the option's target security, which is looked up
                // asynchronously, and only when that lookup returns a valid security.
                if (groupable.CastGroup == WidgetGroups.NoGroup && groupable != this && !Security.IsNullOrBad(security) && security.Market.IsOption())
                {
                    var mapSecurity = await OptionCommon.GetTargetSecurityAsync(security);
                    if (!Security.IsNullOrBad(mapSecurity))
                    {
                        if (security_settable.Security == null || !security_settable.Security.Equals(mapSecurity))
                        {
                            security_settable.Security = mapSecurity;
                        }
                    }
                }
                // Grid widgets whose group appears in this widget's CastGroups also receive the
                // selected security.
                if (this.CastGroups != null && this.CastGroups.IndexOf(groupable.CastGroup) >= 0 && security_settable is SecurityGridWidget)
                {
                    if (security_settable.Security == null || !security_settable.Security.Equals(security))
                    {
                        security_settable.Security = security;
                    }
                }
            }
        }
    }
}

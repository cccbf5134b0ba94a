using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.CompositeControl.WatchAssist;

/// <summary>
/// The watch assistants' data engine (one per process): pages the unusual-event history of the
/// futures and option markets from the quote server, turns its records into watch items, keeps the
/// option board's caches (items by timestamp, their securities, the securities' quote fields),
/// feeds the option events that the server pushes to the subscribed boards, and filters items by
/// the watch-assist settings (WatchAssistManager's check trees).
/// </summary>
public class WatchAssistDataManage
{
    private static readonly object _syncLock = new object();
    private static WatchAssistDataManage? _instance;

    public static WatchAssistDataManage GetInstance()
    {
        if (_instance == null)
        {
            lock (_syncLock)
            {
                _instance ??= new WatchAssistDataManage();
            }
        }
        return _instance;
    }

    /// <summary>The most records one market's history request asks for.</summary>
    private const int DefaultRequestCount = 200;

    /// <summary>The unusual-event ids of the server (UnusualSubIDs) by the alert kind they show.</summary>
    private static readonly Dictionary<int, WatchAssistKey> UnusualKinds = new Dictionary<int, WatchAssistKey>
    {
        { UnusualSubIDs.BigBuy, WatchAssistKey.BigBuy },
        { UnusualSubIDs.BigSell, WatchAssistKey.BigSell },
        { UnusualSubIDs.OptionBigBuy, WatchAssistKey.BigBuy },
        { UnusualSubIDs.OptionBigSell, WatchAssistKey.BigSell },
        { UnusualSubIDs.RiseQuickly, WatchAssistKey.RiseQuickly },
        { UnusualSubIDs.FallQuickly, WatchAssistKey.FallQuickly },
        { UnusualSubIDs.OptionRiseQuickly, WatchAssistKey.RiseQuickly },
        { UnusualSubIDs.OptionFallQuickly, WatchAssistKey.FallQuickly },
        { UnusualSubIDs.SingleSurge, WatchAssistKey.SingleSurge },
        { UnusualSubIDs.SingleSlump, WatchAssistKey.SingleSlump },
        { UnusualSubIDs.RangeVolumeRise, WatchAssistKey.RangeVolumeRise },
        { UnusualSubIDs.RangeVolumeFall, WatchAssistKey.RangeVolumeFall },
        { UnusualSubIDs.RangeVolumeBalance, WatchAssistKey.RangeVolumeBalance },
        { UnusualSubIDs.LockTopRise, WatchAssistKey.LockTopRise },
        { UnusualSubIDs.UnlockTopRise, WatchAssistKey.UnlockTopRise },
        { UnusualSubIDs.LockTopFall, WatchAssistKey.LockTopFall },
        { UnusualSubIDs.UnlockTopFall, WatchAssistKey.UnlockTopFall },
        { UnusualSubIDs.TopRiseVolumeSlump, WatchAssistKey.TopRiseVolumeSlump },
        { UnusualSubIDs.TopFallVolumeSlump, WatchAssistKey.TopFallVolumeSlump },
    };

    /// <summary>The futures exchanges of the check trees by their quote market (the foreign ones, delayed, as one).</summary>
    private static readonly Dictionary<Market, WatchAssistKey> FuturesExchanges = new Dictionary<Market, WatchAssistKey>
    {
        { Markets.IndexFuture, WatchAssistKey.CFFE },
        { Markets.ShangHaiFutures, WatchAssistKey.SHFE },
        { Markets.DaLianFutures, WatchAssistKey.DCEX },
        { Markets.ZhengZhouFutures, WatchAssistKey.ZCEX },
        { OptionCommon.ShangNengYuan, WatchAssistKey.UCFS },
        { Markets.GuangZhouFutures, WatchAssistKey.GZFE },
        { Markets.ForeignFutures, WatchAssistKey.ForeignFutureAndIndex },
    };

    /// <summary>The option markets of the check trees' exchanges.</summary>
    private static readonly Dictionary<Market, WatchAssistKey> OptionExchanges = new Dictionary<Market, WatchAssistKey>
    {
        { Markets.IndexOption, WatchAssistKey.CFFE },
        { Markets.SHOption, WatchAssistKey.SHFE },
        { Markets.DLOption, WatchAssistKey.DCEX },
        { Markets.DLSOption, WatchAssistKey.DCEX },
        { Markets.ZZOption, WatchAssistKey.ZCEX },
        { Markets.ZZSOption, WatchAssistKey.ZCEX },
        { Markets.GZOption, WatchAssistKey.GZFE },
    };

    /// <summary>The quote fields an option item shows (OptionWatchAssistItemModel reads them).</summary>
    private static readonly List<QuoteField> OptionQuoteFields = new List<QuoteField>
    {
        QuoteFields.security_name, QuoteFields.latest, QuoteFields.option_callput_flag, QuoteFields.position,
        QuoteFields.transaction_volume, QuoteFields.transaction_amount, QuoteFields.option_exercise_day,
        QuoteFields.option_exercise_price,
    };

    private readonly List<Action<IDictionary<long, OptionWatchAssistItemModel>>> _subscribers = new();
    private readonly List<DataPushJob> _optionPushJobs = new();
    private Dictionary<string, CheckBoxItemModel> _futuresSettings = new();
    private Dictionary<string, CheckBoxItemModel> _optionSettings = new();
    /// <summary>The oldest option event held, per option market: where the next page ends.</summary>
    private readonly ConcurrentDictionary<Market, long> _optionForwardStamps = new();

    private WatchAssistDataManage() { }

    /// <summary>The quote fields of the option items' securities.</summary>
    public ConcurrentDictionary<Security, Dictionary<Field, object>> FieldCache { get; } = new();

    /// <summary>The option items held, by their event timestamp.</summary>
    public ConcurrentDictionary<long, OptionWatchAssistItemModel> FilterOptionWatchDataCacheDic { get; } = new();

    /// <summary>The security of each option item held, by its event timestamp.</summary>
    public ConcurrentDictionary<long, Security> AllSecurityCacheDic { get; } = new();

    /// <summary>The person's self-selected securities (the data service's list, as it stands).</summary>
    public List<Security> SelfStock => DataService.Current.selfstock.query();

    /// <summary>False once an option market's history gave less than a full page.</summary>
    public bool IsCanRequestForward { get; private set; } = true;

    #region Settings and filter

    /// <summary>Reads the check trees of both watch assistants.</summary>
    public Task InitSettingCache()
    {
        return Task.Run(() =>
        {
            try
            {
                _futuresSettings = WatchAssistManager.Instance.GetAllCheckValue(WatchRange.FuturesWatch);
                _optionSettings = WatchAssistManager.Instance.GetAllCheckValue(WatchRange.OptionWatch);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError($"{nameof(WatchAssistDataManage)}.InitSettingCache error:{e}");
            }
        });
    }

    /// <summary>
    /// Whether an item passes the settings for a watch range: an option item only in the Option and
    /// All ranges, any other in Futures and All; its alert kind checked in its tree; with
    /// isCheckScope also its scope: its exchange checked, or its security self-selected while the
    /// tree's self-selection node is checked.
    /// </summary>
    public bool IsFeedFilterSetting(WatchAssistItemDataModel model, WatchRange range, bool isCheckScope)
    {
        if (model == null || Security.IsNullOrBad(model.Security))
        {
            return false;
        }
        bool isOption = IsOptionMarket(model.Security.Market);
        if ((isOption && range == WatchRange.Futures) || (!isOption && range == WatchRange.Option))
        {
            return false;
        }
        var settings = isOption ? _optionSettings : _futuresSettings;
        if (!IsChecked(settings, model.UnusualName))
        {
            return false;
        }
        if (!isCheckScope)
        {
            return true;
        }
        var exchanges = isOption ? OptionExchanges : FuturesExchanges;
        if (exchanges.TryGetValue(model.Security.Market, out var exchange) && IsChecked(settings, exchange))
        {
            return true;
        }
        return (IsChecked(settings, WatchAssistKey.FutureSelfSetConfig) || IsChecked(settings, WatchAssistKey.SelfBlock))
            && SelfStock.Contains(model.Security);
    }

    private static bool IsChecked(Dictionary<string, CheckBoxItemModel> settings, WatchAssistKey key)
    {
        return settings.TryGetValue(key.ToString(), out var node) && node.IsChecked == true;
    }

    private static bool IsOptionMarket(Market market) => OptionExchanges.ContainsKey(market);

    /// <summary>The markets whose events a watch range covers.</summary>
    public List<Market> GetMarkets(WatchRange range)
    {
        var markets = new List<Market>();
        if (range != WatchRange.Option)
        {
            markets.AddRange(FuturesExchanges.Keys);
        }
        if (range != WatchRange.Futures)
        {
            markets.AddRange(OptionExchanges.Keys);
        }
        return markets;
    }

    /// <summary>Sorts items oldest first (by timestamp).</summary>
    public void SortDataList(List<WatchAssistItemDataModel> dataList)
    {
        dataList?.Sort((a, b) => a.Timestamp.CompareTo(b.Timestamp));
    }

    /// <summary>The brush key of an alert kind: rising kinds the rise colour, falling kinds the fall colour.</summary>
    public string GetBrush(string unusualName)
    {
        if (!Enum.TryParse(unusualName, out WatchAssistKey kind))
        {
            return BrushKeys.C1;
        }
        switch (kind)
        {
            case WatchAssistKey.BigBuy:
            case WatchAssistKey.SingleSurge:
            case WatchAssistKey.RangeVolumeRise:
            case WatchAssistKey.LockTopRise:
            case WatchAssistKey.UnlockTopFall:
            case WatchAssistKey.TopFallVolumeSlump:
            case WatchAssistKey.RiseQuickly:
            case WatchAssistKey.RiseThan:
            case WatchAssistKey.FastRise:
                return BrushKeys.DataRise;
            case WatchAssistKey.BigSell:
            case WatchAssistKey.SingleSlump:
            case WatchAssistKey.RangeVolumeFall:
            case WatchAssistKey.LockTopFall:
            case WatchAssistKey.UnlockTopRise:
            case WatchAssistKey.TopRiseVolumeSlump:
            case WatchAssistKey.FallQuickly:
            case WatchAssistKey.FallThan:
            case WatchAssistKey.FastFall:
                return BrushKeys.DataFall;
            default:
                return BrushKeys.C1;
        }
    }

    #endregion

    #region Records

    /// <summary>
    /// One event record (full_code, unusual_type, time_stamp in microseconds, transaction amount,
    /// count and volume) as a watch item; null for a record without a code or of an unknown kind.
    /// </summary>
    public static WatchAssistItemDataModel? CreateItem(IDictionary<Field, object> record)
    {
        string fullCode = Read(record, QuoteFields.full_code).ValueAsString().Replace("\0", string.Empty);
        if (string.IsNullOrEmpty(fullCode) || fullCode == "--")
        {
            return null;
        }
        int unusualId = Read(record, QuoteFields.unusual_type).ValueAsInt32();
        if (!UnusualKinds.TryGetValue(unusualId, out var kind))
        {
            return null;
        }
        long timestamp = Read(record, QuoteFields.time_stamp).ValueAsInt64();
        var security = new Security(fullCode);
        return new WatchAssistItemDataModel
        {
            Timestamp = timestamp,
            Time = WeldalioHelper.ConvertMicroSecondsStampToDateTime(timestamp),
            FullCode = fullCode,
            Security = security,
            Name = record.TryGetValue(QuoteFields.security_name, out var name) ? name.ValueAsString() : string.Empty,
            UnusualName = kind,
            TransactionAmount = Read(record, QuoteFields.transaction_amount).ValueAsDouble(),
            TransactionCount = Read(record, QuoteFields.transaction_count).ValueAsDouble(),
            OpenVol = Read(record, QuoteFields.open_vol).ValueAsDouble(),
        };
    }

    private static object? Read(IDictionary<Field, object> record, Field field)
    {
        return record.TryGetValue(field, out var value) ? value : null;
    }

    /// <summary>The items of pushed events (the futures assistant's pushes), oldest first.</summary>
    public async Task<List<WatchAssistItemDataModel>> PushInitDataAsync(UnusualEventReplyData replyData)
    {
        var items = new List<WatchAssistItemDataModel>();
        if (replyData?.data == null)
        {
            return items;
        }
        foreach (var row in replyData.data)
        {
            var record = row.field_values.ToDictionary(p => p.Key, p => p.Value.value);
            var item = CreateItem(record);
            if (item != null)
            {
                items.Add(item);
            }
        }
        SortDataList(items);
        // The option items among them reach the option boards too, whichever push comes first.
        var added = await AddOptionItemsAsync(items);
        if (added.Count > 0)
        {
            OnOptionItemsAdded(added);
        }
        return items;
    }

    /// <summary>
    /// Requests each market's events before the end stamps (microseconds; empty for the newest):
    /// the delayed stamp for the delayed foreign futures market, the other for the rest. Events
    /// before the start stamps are left out.
    /// </summary>
    public async Task<RequestResultInfor> DoAllRequest(string start, string end, string delayedStart = "", string delayedEnd = "")
    {
        var result = new RequestResultInfor();
        foreach (var market in GetMarkets(WatchRange.All))
        {
            bool isDelayed = market == Markets.ForeignFutures;
            long? endStamp = ParseStamp(isDelayed ? delayedEnd : end);
            long? startStamp = ParseStamp(isDelayed ? delayedStart : start);
            var items = await RequestMarketAsync(market, DefaultRequestCount, endStamp);
            foreach (var item in items)
            {
                if (startStamp != null && item.Timestamp < startStamp)
                {
                    continue;
                }
                if (isDelayed)
                {
                    item.DelayedTime = item.Time.ToString("HH:mm:ss");
                }
                result.Datas.Add(item);
            }
            if (items.Count > 0)
            {
                result.RequestBeginTimeDic[market] = items.Min(p => p.Timestamp);
            }
        }
        SortDataList(result.Datas);
        if (result.Datas.Count > 0)
        {
            result.FirstTimeStamp = result.Datas[0].Timestamp;
        }
        return result;
    }

    private static long? ParseStamp(string stamp)
    {
        return long.TryParse(stamp, out long value) ? value : (long?)null;
    }

    private static async Task<List<WatchAssistItemDataModel>> RequestMarketAsync(Market market, int count, long? endStamp)
    {
        var items = new List<WatchAssistItemDataModel>();
        try
        {
            var reply = new WatchAssistDataV3(await NewProtocol.DataCenter.RequestShortTermEventsV3Async(market, count, endStamp));
            foreach (var record in reply.data)
            {
                var item = CreateItem(record);
                if (item != null)
                {
                    items.Add(item);
                }
            }
        }
        catch (Exception e)
        {
            LogHelper.Quote.LogError($"{nameof(WatchAssistDataManage)} request {market} error:{e}");
        }
        return items;
    }

    #endregion

    #region Option board

    /// <summary>
    /// Pages the option markets' events before the oldest held, count per market, into the caches;
    /// returns the items added. Paging stops (IsCanRequestForward) once no market gave a full page.
    /// </summary>
    public async Task<List<OptionWatchAssistItemModel>> RequestDataForward(int count)
    {
        bool isFullPage = false;
        var items = new List<WatchAssistItemDataModel>();
        foreach (var market in GetMarkets(WatchRange.Option))
        {
            long? endStamp = _optionForwardStamps.TryGetValue(market, out long oldest) ? oldest - 1 : (long?)null;
            var marketItems = await RequestMarketAsync(market, count, endStamp);
            if (marketItems.Count >= count)
            {
                isFullPage = true;
            }
            if (marketItems.Count > 0)
            {
                _optionForwardStamps[market] = marketItems.Min(p => p.Timestamp);
            }
            items.AddRange(marketItems);
        }
        IsCanRequestForward = isFullPage;
        return await AddOptionItemsAsync(items);
    }

    /// <summary>Adds the option items among these to the caches, with their securities' quote fields.</summary>
    private async Task<List<OptionWatchAssistItemModel>> AddOptionItemsAsync(List<WatchAssistItemDataModel> items)
    {
        var optionItems = items.Where(p => IsOptionMarket(p.Security.Market) && !FilterOptionWatchDataCacheDic.ContainsKey(p.Timestamp)).ToList();
        var newSecurities = optionItems.Select(p => p.Security).Distinct().Where(p => !FieldCache.ContainsKey(p)).ToList();
        if (newSecurities.Count > 0)
        {
            await RequestQuoteFieldsAsync(newSecurities);
        }
        var added = new List<OptionWatchAssistItemModel>();
        foreach (var item in optionItems)
        {
            FieldCache.TryGetValue(item.Security, out var fields);
            var model = new OptionWatchAssistItemModel(item, fields);
            FilterOptionWatchDataCacheDic[item.Timestamp] = model;
            AllSecurityCacheDic[item.Timestamp] = item.Security;
            added.Add(model);
        }
        return added;
    }

    private async Task RequestQuoteFieldsAsync(List<Security> securities)
    {
        try
        {
            var reply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, OptionQuoteFields));
            foreach (var pair in reply.Data)
            {
                FieldCache[pair.Key] = pair.Value;
            }
        }
        catch (Exception e)
        {
            LogHelper.Quote.LogError($"{nameof(WatchAssistDataManage)} quote fields error:{e}");
        }
    }

    /// <summary>Refreshes the quote fields of every option item held and the items' values from them.</summary>
    public async Task UpdateRealQuoteFieldsAsync()
    {
        var securities = AllSecurityCacheDic.Values.Distinct().ToList();
        if (securities.Count == 0)
        {
            return;
        }
        await RequestQuoteFieldsAsync(securities);
        foreach (var model in FilterOptionWatchDataCacheDic.Values)
        {
            if (FieldCache.TryGetValue(model.Security, out var fields))
            {
                model.QuoteFieldsDic = fields;
            }
            model.UpdateFieldsValue();
        }
    }

    /// <summary>
    /// Adds a board's callback: it is called at once with no items (the board then takes the
    /// caches), and with each push's new option items. The first subscriber starts the option
    /// markets' event pushes.
    /// </summary>
    public void AddSubscriber(Action<IDictionary<long, OptionWatchAssistItemModel>> subscriber)
    {
        if (subscriber == null)
        {
            return;
        }
        lock (_subscribers)
        {
            if (_subscribers.Contains(subscriber))
            {
                return;
            }
            _subscribers.Add(subscriber);
            if (_subscribers.Count == 1)
            {
                foreach (var market in GetMarkets(WatchRange.Option))
                {
                    var pushJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(market, "add");
                    pushJob.Pushed += OptionPushJob_Pushed;
                    _optionPushJobs.Add(pushJob);
                }
            }
        }
        subscriber(new Dictionary<long, OptionWatchAssistItemModel>());
    }

    /// <summary>Removes a board's callback; the last one stops the option pushes.</summary>
    public void RemoveSubscriber(Action<IDictionary<long, OptionWatchAssistItemModel>> subscriber)
    {
        lock (_subscribers)
        {
            if (_subscribers.Remove(subscriber) && _subscribers.Count == 0)
            {
                foreach (var pushJob in _optionPushJobs)
                {
                    pushJob.Pushed -= OptionPushJob_Pushed;
                    pushJob.Stop();
                }
                _optionPushJobs.Clear();
            }
        }
    }

    private async void OptionPushJob_Pushed(DataPushJob pushJob, DataResponse dataResponse)
    {
        try
        {
            if (dataResponse is not DataResponseV3 responseV3)
            {
                return;
            }
            var items = new WatchAssistDataV3(responseV3).data.Select(CreateItem).Where(p => p != null).Select(p => p!).ToList();
            var added = await AddOptionItemsAsync(items);
            if (added.Count > 0)
            {
                OnOptionItemsAdded(added);
            }
        }
        catch (Exception e)
        {
            LogHelper.Quote.LogError($"{nameof(WatchAssistDataManage)} option push error:{e}");
        }
    }

    private void OnOptionItemsAdded(List<OptionWatchAssistItemModel> added)
    {
        IDictionary<long, OptionWatchAssistItemModel> batch = added.GroupBy(p => p.Timestamp).ToDictionary(p => p.Key, p => p.Last());
        List<Action<IDictionary<long, OptionWatchAssistItemModel>>> subscribers;
        lock (_subscribers)
        {
            subscribers = _subscribers.ToList();
        }
        foreach (var subscriber in subscribers)
        {
            subscriber(batch);
        }
    }

    #endregion
}

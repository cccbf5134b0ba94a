/*
 * Replays one trading day's intraday trend chart up to a chosen moment. SetTime sets the trade and
 * display times and, when the day changes, clears the loaded day and moves the auction windows
 * onto that date. RequestDataAsync then loads the day's trend and previous-close data, sets the
 * baseline and builds the session x-axis. Pushed points and the current-minute item from
 * TrendDetailsDataCache are merged into TempTrendReplyData under _lock. CalcTrendData and the
 * auction overrides then keep only points up to TradeTime or DisplayTime. After each await, the
 * captured date and security are compared again so that a reply for an older request is dropped.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonHelpers = Weldalio.Util.CommonHelpers;

#nullable disable
namespace Weldalio.DataVisualization;

public class TrendDetailsDataHandler : TrendDataHandler
{
  /// <summary>
  /// Cut-off for data shown as already traded; it is also rounded to the end of its minute to stamp
  /// the synthetic current-minute item.
  /// </summary>
  public DateTime TradeTime { get; private set; }

  /// <summary>
  /// Upper bound for trend points kept by CalcTrendData and GetFilterTrendCacheDic.
  /// </summary>
  public DateTime DisplayTime { get; private set; }

  public TradeTimeSpan AuctionTradeTimeSpan { get; set; }

  public TradeTimeSpan AuctionCloseTradeTimeSpan { get; set; }

  /// <summary>
  /// Session spans for the loaded day, built by CalcaulateTradeTsc by shifting the market's session
  /// template onto _historyTrendDate.
  /// </summary>
  private TradeTimeSpanCollection HistoryTradeTimeSpan { get; set; }

  /// <summary>
  /// Stop of the last history session, set in SetTradeSessionCollectionWithAuction. While it is
  /// still DateTime.MinValue, CalcTrendData never adds a current-minute item, because no time is
  /// earlier.
  /// </summary>
  private DateTime CloseTime { get; set; }

  /// <summary>
  /// Copy of the opening auction reply holding only records up to TradeTime or DisplayTime;
  /// GetAuctionCacheData returns it.
  /// </summary>
  private ICallAuctionReplyData TempBidReplyData { get; set; }

  /// <summary>
  /// Same as TempBidReplyData, but for the closing auction reply.
  /// </summary>
  private ICallAuctionReplyData TempCloseBidReplyData { get; set; }

  /// <summary>
  /// Whole day's trend items from RequestDataAsync plus pushed items. It is read and written under
  /// _lock by CacheTrendPushedData and CalcTrendData, and set to null when the day changes.
  /// </summary>
  private TrendReplyData TempTrendReplyData { get; set; }

  /// <summary>
  /// The two times are always stored; auction spans are rebuilt only when the trade date differs
  /// from the last loaded date, so repeated calls on one day keep the same span objects.
  /// </summary>
  public void SetTime(DateTime displayTime, DateTime tradeTime)
  {
    this.TradeTime = tradeTime;
    this.DisplayTime = displayTime;
    DateTime date = this.TradeTime.Date;
    // Same day as before: nothing more to reset.
    if (!(this._historyTrendDate != date))
      return;
    // Dropping the old day's items stops pushes and CalcTrendData from mixing two days before
    // RequestDataAsync reloads.
    this.TempTrendReplyData = null;
    this.AuctionTradeTimeSpan = this.GetAuctionTradeTimeSpan(true);
    this.AuctionCloseTradeTimeSpan = this.GetAuctionCloseTradeTimeSpan(true);
    if (this.AuctionTradeTimeSpan != null)
    {
      // Keeps only hour and minute of the template span and places them on the new date; for a
      // template stop at 9:25 and date D, stop becomes D 9:25:00, with any seconds dropped.
      this.AuctionTradeTimeSpan.start = date.AddHours((double) this.AuctionTradeTimeSpan.start.Hour).AddMinutes((double) this.AuctionTradeTimeSpan.start.Minute);
      this.AuctionTradeTimeSpan.stop = date.AddHours((double) this.AuctionTradeTimeSpan.stop.Hour).AddMinutes((double) this.AuctionTradeTimeSpan.stop.Minute);
    }
    if (this.AuctionCloseTradeTimeSpan != null)
    {
      this.AuctionCloseTradeTimeSpan.start = date.AddHours((double) this.AuctionCloseTradeTimeSpan.start.Hour).AddMinutes((double) this.AuctionCloseTradeTimeSpan.start.Minute);
      this.AuctionCloseTradeTimeSpan.stop = date.AddHours((double) this.AuctionCloseTradeTimeSpan.stop.Hour).AddMinutes((double) this.AuctionCloseTradeTimeSpan.stop.Minute);
    }
    // Stored last; RequestDataAsync and RequestAuctionData compare against this value after their
    // awaits to detect a newer day.
    this._historyTrendDate = date;
  }

  /// <summary>
  /// Removes future entries from the stored float-window dictionary for the current security, so
  /// later calls see the trimmed dictionary. An entry is removed only if its key is later than both
  /// DisplayTime and TradeTime.
  /// </summary>
  public override Dictionary<DateTime, FloatWindowDataSet> GetFloatWindowDic()
  {
    Dictionary<DateTime, FloatWindowDataSet> dictionary;
    this.FloatWindowDic.TryGetValue(this.security, out dictionary);
    if (dictionary == null)
      return new Dictionary<DateTime, FloatWindowDataSet>();
    IEnumerable<KeyValuePair<DateTime, FloatWindowDataSet>> source;
    // Once past the opening auction, or when there is no auction, the entry at the end of the
    // current minute is spared. For TradeTime 10:30:45 that key is 10:31:00.
    if (this.AuctionTradeTimeSpan == null || this.TradeTime > this.AuctionTradeTimeSpan.stop)
    {
      DateTime tradeTime = this.TradeTime;
      // Subtracting the seconds and adding one minute gives the minute's end; the sub-second part
      // of TradeTime is kept.
      DateTime dateTime = tradeTime.AddSeconds((double) -this.TradeTime.Second).AddMinutes(1.0);
      source = dictionary.Where<KeyValuePair<DateTime, FloatWindowDataSet>>(it =>
      {
        DateTime key = it.Key;
        if (key > this.DisplayTime)
        {
          key = it.Key;
          if (key > this.TradeTime)
          {
            key = it.Key;
            return key != dateTime;
          }
        }
        return false;
      });
    }
    else
      source = dictionary.Where<KeyValuePair<DateTime, FloatWindowDataSet>>(it =>
      {
        DateTime key = it.Key;
        if (key > this.DisplayTime)
        {
          key = it.Key;
          return key > this.TradeTime;
        }
        return false;
      });
    // ToList materialises the matches first; removing keys while the lazy Where still enumerates
    // the dictionary would throw.
    foreach (KeyValuePair<DateTime, FloatWindowDataSet> keyValuePair in source.ToList<KeyValuePair<DateTime, FloatWindowDataSet>>())
      dictionary.Remove(keyValuePair.Key);
    return dictionary;
  }

  /// <summary>
  /// A MinValue date makes RequestDataAsync return at once until SetTime has stored a real date.
  /// </summary>
  public TrendDetailsDataHandler()
  {
    this._isHistoryTrend = true;
    this._historyTrendDate = DateTime.MinValue;
  }

  /// <summary>
  /// Builds the field set for one security: five base fields plus market-dependent extras. The
  /// HashSet absorbs repeats such as index_futures_average when a market matches both the bond and
  /// the pre-settle rules.
  /// </summary>
  private HashSet<QuoteField> GetRequestFields(Security requestSecurity)
  {
    HashSet<QuoteField> requestFields = new HashSet<QuoteField>()
    {
      QuoteFields.latest,
      (QuoteField) QuoteFields.transaction_volume,
      (QuoteField) QuoteFields.transaction_amount,
      (QuoteField) QuoteFields.high,
      (QuoteField) QuoteFields.low
    };
    if (requestSecurity.Market.IsOneOf((Market) Markets.ShanghaiIndex, (Market) Markets.ShenzhenIndex))
      requestFields.Add((QuoteField) QuoteFields.lead_index);
    if (this._needHlz && requestSecurity.Market.IsOneOf((Market) Markets.ShanghaiIndex, (Market) Markets.ShenzhenIndex))
      requestFields.Add((QuoteField) QuoteFields.rise_trend);
    if (requestSecurity.Market.IsOneofBonds())
      requestFields.Add((QuoteField) QuoteFields.index_futures_average);
    if (requestSecurity.Market.IsCalRisePercentByPreSettle() || requestSecurity.Market.IsOption())
    {
      requestFields.Add((QuoteField) QuoteFields.position);
      requestFields.Add((QuoteField) QuoteFields.position_increase);
      requestFields.Add((QuoteField) QuoteFields.index_futures_average);
    }
    if (requestSecurity.Market.IsSpot())
    {
      requestFields.Add((QuoteField) QuoteFields.bid_count);
      requestFields.Add((QuoteField) QuoteFields.ask_count);
    }
    return requestFields;
  }

  /// <summary>
  /// Returns null when the cached reply or either of its parts is missing. Otherwise it returns the
  /// items that pass FilterTrendData and fall at or before DisplayTime, sorted by time. A
  /// current-minute item built from TrendDetailsDataCache is appended only when the list is not
  /// empty.
  /// </summary>
  public override TrendReplyData GetFilterTrendCacheDic(bool GetMultipleData = true)
  {
    if (this.trendReplyData == null || this.trendReplyData.data == null || this.trendReplyData.data_ex == null)
      return null;
    DateTime time = new DateTime();
    // FilterTrendData returning true means the item is excluded; the time it writes back by ref is
    // not used here.
    List<TrendReplyDataItem> list = this.trendReplyData.data.Where<TrendReplyDataItem>(it => !this.FilterTrendData(it.date_time, this.security, ref time) && it.date_time <= this.DisplayTime).ToList<TrendReplyDataItem>();
    Dictionary<Field, FieldValue> dataEx = this.trendReplyData.data_ex;
    list = list.Distinct<TrendReplyDataItem>().OrderBy<TrendReplyDataItem, DateTime>(f => f.date_time).ToList<TrendReplyDataItem>();
    List<QuoteField> requestFields = this.GetRequestFields(this.security).ToList<QuoteField>();
    Dictionary<Field, FieldValue> dataItem = TrendDetailsDataCache.instance.GetDataItem(this.security, this.TradeTime, requestFields);
    if (dataItem != null && list.Any<TrendReplyDataItem>())
    {
      DateTime tradeTime = this.TradeTime;
      // Current-minute stamp, e.g. TradeTime 10:30:45 gives 10:31:00.
      DateTime dateTime = tradeTime.AddSeconds((double) -this.TradeTime.Second).AddMinutes(1.0);
      // Keys that are not QuoteField become null through the as cast.
      Dictionary<QuoteField, FieldValue> fieldValues = dataItem.ToDictionary<KeyValuePair<Field, FieldValue>, QuoteField, FieldValue>(it => it.Key as QuoteField, it => it.Value);
      TrendReplyDataItem trendReplyDataItem = new TrendReplyDataItem(dateTime, fieldValues);
      // An empty cache entry adds no item, so no point without values is drawn.
      if (trendReplyDataItem.field_values.Any<KeyValuePair<QuoteField, FieldValue>>())
        list.Add(trendReplyDataItem);
    }
    return new TrendReplyData(list, dataEx);
  }

  /// <summary>
  /// Requests one day's trend with fields from GetRequestFields plus prev_close, five-day volume
  /// and, for pre-settle and option markets, pre_settlement.
  /// </summary>
  private async Task<TrendReplyData> GetPerDayRequestAsync(Security requestSecurity)
  {
    HashSet<QuoteField> requestFields = this.GetRequestFields(requestSecurity);
    // The date is captured before the await; if SetTime moved to another day meanwhile, the reply
    // is marked Donthandle.
    DateTime trade_date = this._historyTrendDate;
    List<QuoteField> quoteFieldList = new List<QuoteField>()
    {
      QuoteFields.prev_close,
      (QuoteField) QuoteFields.transaction_volume_in_5_days
    };
    if (requestSecurity.Market.IsCalRisePercentByPreSettle() || requestSecurity.Market.IsOption())
      quoteFieldList.Add((QuoteField) QuoteFields.pre_settlement);
    // The current trade date is requested with an empty date string; any other day passes its
    // formatted date.
    string fdate = this.IsLastTradeDate ? "" : this.GetFormattedDateTimeStr(trade_date);
    TrendReplyData trendReplyData = await this.GetBatchTrendAsync(requestSecurity, fdate, (ICollection<QuoteField>) requestFields, (IEnumerable<QuoteField>) quoteFieldList);
    if (trade_date != this._historyTrendDate)
      trendReplyData.Donthandle = true;
    return trendReplyData;
  }

  private bool IsLastTradeDate
  {
    // Compares _historyTrendDate as yyyyMMdd with the trade-date string the market info service
    // returns for the current security.
    get => this._historyTrendDate.ToString("yyyyMMdd") == time_zone_market_info_service.instance.GetTradeDate(this.security);
  }

  public bool IsShowAuctionState { get; set; }

  /// <summary>
  /// Skips bad securities, requests for a security other than the current one, and calls made
  /// before SetTime. It loads the day, sets the baseline and session spans, and then always
  /// rebuilds the discrete x-axis, even after a logged failure.
  /// </summary>
  public override async Task RequestDataAsync(Security reqSecurity)
  {
    if (Security.IsNullOrBad(reqSecurity) || !reqSecurity.Equals(this.security) || this._historyTrendDate == DateTime.MinValue)
      return;
    TrendDiscreteXAxisData trendDiscreteXaxisData = new TrendDiscreteXAxisData();
    try
    {
      // Snapshot used after each await: if SetTime or a security switch happened meanwhile, the
      // method returns without touching state.
      DateTime lastReqDate = this._historyTrendDate;
      Security lastReqSecurity = reqSecurity;
      TrendReplyData perDayRequestData = await this.GetPerDayRequestAsync(reqSecurity);
      if (perDayRequestData.data == null || perDayRequestData.data_ex == null)
      {
        // A failed reply for a request that is still current clears the day, so the previous day's
        // items are not shown.
        if (lastReqDate != this._historyTrendDate || !lastReqSecurity.Equals(this.security))
          return;
        this.TempTrendReplyData = null;
      }
      else
      {
        // Previous-day realtime data is fetched and cached separately from the trend reply.
        DataResponseV2WithCacheInfo v2WithCacheInfo = await DataCenterExtension.RequestRealTimeV2WithCache(Weldalio.Sdk.NewProtocol.DataCenter, (IEnumerable<Security>) new List<Security>()
        {
          reqSecurity
        }, (IEnumerable<QuoteField>) this.GetPreRequestField(reqSecurity), "");
        if (lastReqDate != this._historyTrendDate || !lastReqSecurity.Equals(this.security))
          return;
        this.preReplyData = new RealtimeReplyDataWithCache(v2WithCacheInfo, (IEnumerable<Security>) new List<Security>()
        {
          reqSecurity
        }, (ICollection<QuoteField>) this.GetPreRequestField(reqSecurity));
        this.CachePreRealtimeData((Dictionary<Security, Dictionary<Field, object>>) this.preReplyData.Data, this.security, false);
        // The key lookup below reads prev_close when present and the previous settlement
        // otherwise.
        if (perDayRequestData.data_ex.ContainsKey((Field) QuoteFields.prev_close) || perDayRequestData.data_ex.ContainsKey((Field) QuoteFields.pre_settlement))
        {
          double num = perDayRequestData.data_ex[(Field) (perDayRequestData.data_ex.ContainsKey((Field) QuoteFields.prev_close) ? QuoteFields.prev_close : QuoteFields.pre_settlement)].ValueAsDouble();
          // Pre-settle and option markets reverse the preference: pre_settlement first, prev_close
          // as fallback.
          if (this.security.Market.IsCalRisePercentByPreSettle() || this.security.Market.IsOption())
            num = perDayRequestData.data_ex[(Field) (perDayRequestData.data_ex.ContainsKey((Field) QuoteFields.pre_settlement) ? QuoteFields.pre_settlement : QuoteFields.prev_close)].ValueAsDouble();
          this.GridBaseLineValue = num;
          // Max and min start at the baseline, so the value range grows outward from it as high
          // and low values arrive.
          this._trendMaxValue = this.GridBaseLineValue;
          this._trendMinValue = this.GridBaseLineValue;
          this.pre_settlement = this.GridBaseLineValue;
          this.pre_close = this.GridBaseLineValue;
        }
        // Items are copied into a new list, so later pushes appended to TempTrendReplyData.data do
        // not modify the reply object's list.
        List<TrendReplyDataItem> replyDataItemList = new List<TrendReplyDataItem>();
        foreach (TrendReplyDataItem trendReplyDataItem in perDayRequestData.data)
          replyDataItemList.Add(trendReplyDataItem);
        perDayRequestData = new TrendReplyData(replyDataItemList, perDayRequestData.data_ex);
        this.TempTrendReplyData = perDayRequestData;
        // Must follow the assignment above, because CalcaulateTradeTsc reads the first loaded item
        // to drop sessions that ended before it.
        this.CalcaulateTradeTsc();
      }
    }
    catch (Exception ex)
    {
      // Errors are only reported to APM; execution falls through to the axis setup below.
      StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
      {
        WidgetName = nameof (TrendDetailsDataHandler),
        Business = nameof (RequestDataAsync)
      }, ex);
    }
    // The current trade date, a missing day or an auction-supported futures security uses session
    // spans. Only a loaded past day builds the axis from its item timestamps.
    if (this.IsLastTradeDate || this.TempTrendReplyData == null || this.TempTrendReplyData.data == null || FutureHelper.IsAuctionSupportedBySecurity(reqSecurity))
    {
      // Auction spans go to the axis only when the auction state is shown; otherwise both are
      // passed as null.
      if (this.IsShowAuctionState)
        this.SetTradeSessionCollectionWithAuction(this.HistoryTradeTimeSpan, this.AuctionTradeTimeSpan, this.AuctionCloseTradeTimeSpan, trendDiscreteXaxisData);
      else
        this.SetTradeSessionCollectionWithAuction(this.HistoryTradeTimeSpan, (TradeTimeSpan) null, (TradeTimeSpan) null, trendDiscreteXaxisData);
      trendDiscreteXaxisData.HistoryTradeTimeSpan = this.HistoryTradeTimeSpan;
    }
    else
    {
      // A loaded past day gets a discrete axis with exactly one slot per loaded item time.
      List<DateTime> list = this.TempTrendReplyData.data.Select<TrendReplyDataItem, DateTime>(it => it.date_time).ToList<DateTime>();
      this.BaseXAxisHandler.SetTradeSessionCollection(list);
      trendDiscreteXaxisData.ListDateTime.Clear();
      trendDiscreteXaxisData.ListDateTime = list;
    }
    (this.GetXAxis() as TrendDiscreteDateTimeAxis).TrendDiscreteXAxisData = trendDiscreteXaxisData;
    IPlotArea plotAreaData = this.trendXAxisHandler.PlotAreaData;
    // First width is the opening auction region: CloseAuctionLeft minus AuctionWidth minus the
    // plot's left X. Third is the closing region: PlotAreaWidth minus CloseAuctionLeft.
    trendDiscreteXaxisData.CalPointsX((float) ((double) plotAreaData.CloseAuctionLeft - (double) plotAreaData.AuctionWidth - (double) plotAreaData.GetPlotArea().TopLeft.X), (float) plotAreaData.AuctionWidth, (float) ((double) plotAreaData.PlotAreaWidth - (double) plotAreaData.CloseAuctionLeft), plotAreaData.GetPlotArea().TopLeft.X);
  }

  /// <summary>
  /// Besides the base reset, extremes and pre_close return to the baseline, and both series are
  /// emptied for recalculation.
  /// </summary>
  public override void ClearTrendCalculateDataState()
  {
    base.ClearTrendCalculateDataState();
    this._trendMaxValue = this.GridBaseLineValue;
    this._trendMinValue = this.GridBaseLineValue;
    this.pre_close = this.GridBaseLineValue;
    this.trend_series_data.Clear();
    this.ma_series_data.Clear();
  }

  /// <summary>
  /// Clears both auction replies first, then requests either the opening auction (isClose false) or
  /// the closing one. If the handler has no span for the requested side, that reply stays null.
  /// </summary>
  internal override async Task RequestAuctionData(Security reqSecurity, bool isClose = false)
  {
    this.bidReplyData = null;
    this.auctionCloseReplyData = null;
    DateTime lastReqDate = this._historyTrendDate;
    Security lastReqSecurity = reqSecurity;
    if (!isClose)
    {
      if (this.AuctionTradeTimeSpan != null)
      {
        // Hong Kong markets use a different field set from other markets for the opening auction.
        QuoteField[] quoteFieldArray = reqSecurity.Market.IsOneOfHongkong() ? new QuoteField[3]
        {
          QuoteFields.latestVolume,
          QuoteFields.QZXCJL,
          QuoteFields.UsaAfterPrice
        } : new QuoteField[4]
        {
          QuoteFields.latest,
          (QuoteField) QuoteFields.latest_transaction_volume,
          (QuoteField) QuoteFields.bid_count_2,
          (QuoteField) QuoteFields.ask_count_2
        };
        // The range end is one minute past the span stop.
        IBaseTimeRange andBuild = ParamFactory.Builders.CreateTimeRange().From(this.AuctionTradeTimeSpan.start).To(this.AuctionTradeTimeSpan.stop.AddMinutes(1.0)).Build();
        // The current trade date uses the live opening auction request; any other day uses the
        // history request.
        ICallAuctionParameters baseParameters = !this.IsLastTradeDate ? Weldalio.Core.DataCenter.DataAccessor.ParameterFactory.CallAuction.CreateHistoryOpeningAuction(reqSecurity, (IReadOnlyCollection<QuoteField>) quoteFieldArray, andBuild) : Weldalio.Core.DataCenter.DataAccessor.ParameterFactory.CallAuction.CreateOpeningAuction(reqSecurity, (IReadOnlyCollection<QuoteField>) quoteFieldArray, andBuild);
        ICallAuctionReplyData data = await Weldalio.Core.DataCenter.DataAccessor.RequestCallAuctionDataAsync(baseParameters);
        // Stale reply for an older day or security is discarded.
        if (lastReqDate != this._historyTrendDate || !lastReqSecurity.Equals(this.security))
          return;
        if (data != null && data.ListDictionary != null)
        {
          foreach (Dictionary<Field, object> dictionary in (List<Dictionary<Field, object>>) data.ListDictionary)
          {
            object obj;
            object v;
            // A record with zero price and zero volume gets a NaN price, so it is not read as a
            // real price of zero.
            if (dictionary.TryGetValue((Field) QuoteFields.latest, out obj) && dictionary.TryGetValue((Field) QuoteFields.latest_transaction_volume, out v) && obj.ValueAsDouble() == 0.0 && v.ValueAsDouble() == 0.0)
              dictionary[(Field) QuoteFields.latest] = double.NaN;
          }
        }
        // Stored even when the reply is null, which leaves the opening auction empty.
        this.bidReplyData = data;
      }
    }
    else if (this.AuctionCloseTradeTimeSpan != null)
    {
      QuoteField[] quoteFieldArray = reqSecurity.Market.IsOneOfHongkong() ? new QuoteField[3]
      {
        QuoteFields.latestVolume,
        QuoteFields.QZXCJL,
        QuoteFields.UsaAfterPrice
      } : new QuoteField[3]
      {
        QuoteFields.latest,
        (QuoteField) QuoteFields.latest_transaction_volume,
        (QuoteField) QuoteFields.ZPWPPL
      };
      // Same one-minute extension as the opening request.
      IBaseTimeRange andBuild = ParamFactory.Builders.CreateTimeRange().From(this.AuctionCloseTradeTimeSpan.start).To(this.AuctionCloseTradeTimeSpan.stop.AddMinutes(1.0)).Build();
      ICallAuctionParameters baseParameters = !this.IsLastTradeDate ? Weldalio.Core.DataCenter.DataAccessor.ParameterFactory.CallAuction.CreateHistoryClosingAuction(reqSecurity, (IReadOnlyCollection<QuoteField>) quoteFieldArray, andBuild) : Weldalio.Core.DataCenter.DataAccessor.ParameterFactory.CallAuction.CreateClosingAuction(reqSecurity, (IReadOnlyCollection<QuoteField>) quoteFieldArray, andBuild);
      ICallAuctionReplyData data = await Weldalio.Core.DataCenter.DataAccessor.RequestCallAuctionDataAsync(baseParameters);
      if (lastReqDate != this._historyTrendDate || !lastReqSecurity.Equals(this.security))
        return;
      this.auctionCloseReplyData = data;
    }
  }

  protected override string GetSelfStockBrushColorKey()
  {
    return Weldalio.Sdk.Helpers.GetSelfStockBrushColorKeyNoCheck(this.security);
  }

  internal override IPushWrapper<IQuoteSubscribeData> GetTrendRequestPushJob(
    Security reqSecurity)
  {
    // Live trend pushes are subscribed only for the current trade date; a past day gets none.
    return this.IsLastTradeDate ? base.GetTrendRequestPushJob(reqSecurity) : (IPushWrapper<IQuoteSubscribeData>) null;
  }

  internal override IPushWrapper<IRealtimeSubScribeData> GetTrendRealtimePushJob(
    Security reqSecurity)
  {
    return null;
  }

  internal override DataPushJob GetAuctionPushJob(Security sec)
  {
    // Auction pushes likewise exist only for the current trade date.
    return this.IsLastTradeDate ? base.GetAuctionPushJob(sec) : (DataPushJob) null;
  }

  /// <summary>
  /// Turns one pushed record into a minute item on the loaded day. A missing latest or date_time
  /// key, or an empty reply, throws and is only logged, and the push is dropped.
  /// </summary>
  protected override void CacheTrendPushedData(
    IList<Dictionary<QuoteField, object>> reply,
    TrendReplyData cachedData,
    Security sec)
  {
    try
    {
      Dictionary<QuoteField, object> pushedItem = reply[0];
      double num = pushedItem[(QuoteField) QuoteFields.latest].ValueAsDouble();
      if (double.IsNaN(num) || num == 0.0 || num == double.MinValue)
        num = this.GridBaseLineValue;
      DateTime time = new DateTime();
      DateTime pointTime;
      DateTime pushTime = (DateTime) pushedItem[(QuoteField) QuoteFields.date_time];
      // Markets using the new time rule stamp a push with the end of its minute; others use its
      // start. For a push at 10:30:45 that gives 10:31 and 10:30 respectively. FilterTrendData can
      // override either with its own time.
      if (time_zone_market_info_service.instance.IsNewTime(sec))
      {
        if (this.FilterTrendData(pushTime, sec, ref time))
        {
          pointTime = time;
        }
        else
        {
          DateTime minuteEnd = pushTime.AddSeconds((double) -pushTime.Second).AddMinutes(1.0);
          pointTime = new DateTime(minuteEnd.Year, minuteEnd.Month, minuteEnd.Day, minuteEnd.Hour, minuteEnd.Minute, 0);
          // A minute-end stamp at minute 1 that has no axis slot steps back one minute. For
          // example, 13:00:20 becomes 13:01 and then 13:00.
          if (pointTime.Minute == 1 && ((DiscreteAxis<DateTime>) this.trendXAxisHandler.GetXAxis()).value_to_index(pointTime, false) < 0)
            pointTime = pointTime.AddMinutes(-1.0);
        }
      }
      else if (this.FilterTrendData(pushTime, sec, ref time))
        pointTime = time;
      else
        pointTime = pushTime.AddSeconds((double) -pushTime.Second);
      // Pushes arriving before any day is loaded are dropped.
      if (this.TempTrendReplyData == null)
        return;
      lock (this._lock)
      {
        TrendReplyDataItem trendReplyDataItem = this.TempTrendReplyData.data.LastOrDefault<TrendReplyDataItem>();
        if (trendReplyDataItem != null)
        {
          // Older than the last item: ignored. Same minute: the last item is replaced. Newer:
          // appended. This keeps the list time-ordered with one item per minute at its tail.
          if (trendReplyDataItem.date_time > pointTime)
            return;
          if (trendReplyDataItem.date_time == pointTime)
            this.TempTrendReplyData.data.Remove(trendReplyDataItem);
        }
        this.TempTrendReplyData.data.Add(new TrendReplyDataItem(pointTime, pushedItem.ToDictionary<KeyValuePair<QuoteField, object>, QuoteField, FieldValue>(p => p.Key, p => new FieldValue(p.Value)), true));
      }
    }
    catch (Exception ex)
    {
      Weldalio.Core.Protocols.Logger.Error("TrendDetailsDataHandler -> CacheTrendPushedData -> " + ex.ToString());
    }
  }

  /// <summary>
  /// Snapshots the loaded items up to DisplayTime under _lock, adds a current-minute item from the
  /// cache, and widens the value range with its high and low. The result is handed to the base
  /// calculation.
  /// </summary>
  internal override void CalcTrendData(Security security, bool isPush)
  {
    if (this.TempTrendReplyData != null)
    {
      List<TrendReplyDataItem> list;
      lock (this._lock)
        list = this.TempTrendReplyData.data.Where<TrendReplyDataItem>(it => DateTime.Compare(it.date_time, this.DisplayTime) <= 0).ToList<TrendReplyDataItem>();
      List<QuoteField> requestFields = this.GetRequestFields(security).ToList<QuoteField>();
      Dictionary<Field, FieldValue> dataItem = TrendDetailsDataCache.instance.GetDataItem(security, this.TradeTime, requestFields);
      if (dataItem != null)
      {
        DateTime tradeTime = this.TradeTime;
        DateTime time = tradeTime.AddSeconds((double) -this.TradeTime.Second).AddMinutes(1.0);
        Dictionary<QuoteField, FieldValue> dictionary = dataItem.ToDictionary<KeyValuePair<Field, FieldValue>, QuoteField, FieldValue>(it => it.Key as QuoteField, it => it.Value);
        TrendReplyDataItem trendReplyDataItem = list.LastOrDefault<TrendReplyDataItem>();
        // The current-minute item is added only if it is later than the last kept item and before
        // CloseTime; for TradeTime 10:30:45 and a last item at 10:30, 10:31 is added.
        if (dictionary.Any<KeyValuePair<QuoteField, FieldValue>>() && trendReplyDataItem != null && DateTime.Compare(time, trendReplyDataItem.date_time) > 0 && time < this.CloseTime)
        {
          TrendReplyDataItem currentMinuteItem = new TrendReplyDataItem(time, dictionary);
          list.Add(currentMinuteItem);
        }
        FieldValue highValue;
        if (dataItem.TryGetValue((Field) QuoteFields.high, out highValue) && !highValue.IsBad)
        {
          double result;
          highValue.TryValueAsDouble(out result);
          // Max and min only grow from their baseline start, so the range keeps every extreme seen
          // since the last reset.
          this._trendMaxValue = Math.Max(result, this._trendMaxValue);
        }
        FieldValue lowValue;
        if (dataItem.TryGetValue((Field) QuoteFields.low, out lowValue) && !lowValue.IsBad)
        {
          double result;
          lowValue.TryValueAsDouble(out result);
          this._trendMinValue = Math.Min(result, this._trendMinValue);
        }
      }
      this.trendReplyData = new TrendReplyData(list, this.TempTrendReplyData.data_ex);
    }
    else
      this.trendReplyData = this.TempTrendReplyData;
    base.CalcTrendData(security, isPush);
  }

  /// <summary>
  /// After the base calculation, auction points later than both TradeTime and DisplayTime are
  /// dropped. With TradeTime 9:20 and DisplayTime 9:22, points up to 9:22 stay. Filtered copies of
  /// both replies are then stored for the cache getters.
  /// </summary>
  protected override void CalAuctionReplyData(
    Security calSecurity,
    ICallAuctionReplyData auctionReplyData,
    ICallAuctionReplyData auctionCloseReplyData,
    PolyLineDataSet auctionSeriesData,
    PolyLineDataSet auctionLeadIndexData,
    PolyLineDataSet auctionCloseSeriesData,
    PolyLineDataSet auctionCloseLeadIndexData,
    bool isPush)
  {
    base.CalAuctionReplyData(calSecurity, auctionReplyData, auctionCloseReplyData, auctionSeriesData, auctionLeadIndexData, auctionCloseSeriesData, auctionCloseLeadIndexData, isPush);
    List<PolyLinePoint> keptAuctionPoints = new List<PolyLinePoint>();
    foreach (PolyLinePoint point in auctionSeriesData.Points)
    {
      DateTime dateTime = point.DateTime;
      if (dateTime <= this.TradeTime || dateTime <= this.DisplayTime)
        keptAuctionPoints.Add(point);
    }
    auctionSeriesData.Points.Clear();
    auctionSeriesData.Points.AddRange(keptAuctionPoints);
    if (auctionCloseSeriesData != null && auctionCloseSeriesData.Points.Count > 0)
    {
      List<PolyLinePoint> keptClosePoints = new List<PolyLinePoint>();
      foreach (PolyLinePoint point in auctionCloseSeriesData.Points)
      {
        DateTime dateTime = point.DateTime;
        if (dateTime <= this.TradeTime || dateTime <= this.DisplayTime)
          keptClosePoints.Add(point);
      }
      auctionCloseSeriesData.Points.Clear();
      auctionCloseSeriesData.Points.AddRange(keptClosePoints);
    }
    if (auctionReplyData != null)
    {
      // The deep copy gets a fresh list, so the incoming reply's list is left as is; the copy's
      // list then receives the same dictionary objects, filtered by time.
      this.TempBidReplyData = CommonHelpers.DeepCopy<ICallAuctionReplyData>(auctionReplyData);
      this.TempBidReplyData.ListDictionary = new List<Dictionary<Field, object>>();
      this.AddDataLessThanTradeTime(auctionReplyData, this.TempBidReplyData);
    }
    if (auctionCloseReplyData == null)
      return;
    this.TempCloseBidReplyData = CommonHelpers.DeepCopy<ICallAuctionReplyData>(auctionCloseReplyData);
    this.TempCloseBidReplyData.ListDictionary = new List<Dictionary<Field, object>>();
    this.AddDataLessThanTradeTime(auctionCloseReplyData, this.TempCloseBidReplyData);
  }

  /// <summary>
  /// Adds each record with a date_time at or before the later of TradeTime and DisplayTime;
  /// date_time is read as a Unix timestamp, and records without it are skipped.
  /// </summary>
  private void AddDataLessThanTradeTime(
    ICallAuctionReplyData srcData,
    ICallAuctionReplyData dstData)
  {
    foreach (Dictionary<Field, object> dictionary in (List<Dictionary<Field, object>>) srcData.ListDictionary)
    {
      object v;
      if (dictionary.TryGetValue((Field) QuoteFields.date_time, out v))
      {
        DateTime dateTime = WeldalioHelper.UnixTimeStampToDateTime(v.ValueAsInt64());
        if (dateTime <= this.TradeTime || dateTime <= this.DisplayTime)
          dstData.ListDictionary.Add(dictionary);
      }
    }
  }

  public override ICallAuctionReplyData GetAuctionCacheData()
  {
    return this.TempBidReplyData == null ? (ICallAuctionReplyData) null : this.TempBidReplyData;
  }

  public override ICallAuctionReplyData GetCloseAuctionCacheData()
  {
    return this.TempCloseBidReplyData == null ? (ICallAuctionReplyData) null : this.TempCloseBidReplyData;
  }

  /// <summary>
  /// Shows placeholders when no date is given or the series is empty. A date with no matching point
  /// falls back to the last point, so hovering past the data shows the latest values.
  /// </summary>
  public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
  {
    if (!(date != DateTime.MinValue) || !this.trend_series_data.Points.Any<PolyLinePoint>())
      return this.MakeMainTitleArgs("--", "--");
    if (!this.trend_series_data.Points.Any<PolyLinePoint>(it => it.DateTime == date))
      date = this.trend_series_data.Points.Last<PolyLinePoint>().DateTime;
    return base.GetTitleInfoDataSet(date);
  }

  /// <summary>
  /// With no main trend points, every string after the first in each overlap entry is blanked.
  /// </summary>
  public override Dictionary<Security, List<string>> GetOverlapTitleInfoDataSet(DateTime date)
  {
    Dictionary<Security, List<string>> overlapTitleInfoDataSet = base.GetOverlapTitleInfoDataSet(date);
    if (!this.trend_series_data.Points.Any<PolyLinePoint>())
    {
      foreach (KeyValuePair<Security, List<string>> keyValuePair in overlapTitleInfoDataSet)
      {
        for (int index = 1; index < keyValuePair.Value.Count; ++index)
          keyValuePair.Value[index] = string.Empty;
      }
    }
    return overlapTitleInfoDataSet;
  }

  /// <summary>
  /// Shifts the market's session template by whole days from the cache's reference date to
  /// _historyTrendDate. With a reference date three days after the loaded day, the offset is -3.
  /// Sessions ending before the first loaded item are skipped.
  /// </summary>
  private void CalcaulateTradeTsc()
  {
    TrendReplyDataItem trendReplyDataItem = this.TempTrendReplyData?.data?.FirstOrDefault<TrendReplyDataItem>();
    string session = time_zone_market_info_service.instance.GetSession(this.security);
    ConvertTimeArg timeConvertArg = TrendDataHandler.GetTimeConvertArg(this.security);
    TradeTimeSpanCollection tradeTimeSpan = TradeTimeSpanCollectionHelper.GetTradeTime(this.security.Market, session, timeConvertArg);
    this.HistoryTradeTimeSpan = new TradeTimeSpanCollection(Array.Empty<string>());
    // The cached value is unboxed to DateTime; Days counts whole days and truncates any partial
    // day.
    DateTime dateTime = (DateTime) TrendDetailsDataCache.instance.GetDateTime(this.security, string.Empty, "yyyyMMdd");
    int num = (this._historyTrendDate - dateTime).Days;
    foreach (TradeTimeSpan span in (List<TradeTimeSpan>) tradeTimeSpan)
    {
      DateTime start = span.start.AddDays((double) num);
      DateTime stop = span.stop.AddDays((double) num);
      if (trendReplyDataItem == null || stop >= trendReplyDataItem.date_time)
        this.HistoryTradeTimeSpan.Add(new TradeTimeSpan(start, stop));
    }
    // With no kept sessions, HistoryTradeTimeSpan is left empty and the axis handler keeps its
    // previous spans.
    if (!this.HistoryTradeTimeSpan.Any<TradeTimeSpan>())
      return;
    this.BaseXAxisHandler.SetTradeTimeSpan(this.HistoryTradeTimeSpan);
  }

  /// <summary>
  /// Ignores the passed collection and recomputes the history sessions. When either auction
  /// argument is non-null, the handler's own auction spans are used rather than the arguments. It
  /// also sets CloseTime and IsShowAuctionState.
  /// </summary>
  public override void SetTradeSessionCollectionWithAuction(
    TradeTimeSpanCollection tsc,
    TradeTimeSpan auctionTsc,
    TradeTimeSpan auctionCloseTsc,
    TrendDiscreteXAxisData TrendDiscreteXAxisData)
  {
    this.CalcaulateTradeTsc();
    tsc = this.HistoryTradeTimeSpan;
    if (tsc == null)
      return;
    if (auctionTsc == null && auctionCloseTsc == null)
      this.trendXAxisHandler.SetAuctionTimes(tsc, (TradeTimeSpan) null, (TradeTimeSpan) null, TrendDiscreteXAxisData);
    else
      this.trendXAxisHandler.SetAuctionTimes(tsc, this.AuctionTradeTimeSpan, this.AuctionCloseTradeTimeSpan, TrendDiscreteXAxisData);
    // CloseTime takes the stop of the last session, which bounds the current-minute item in
    // CalcTrendData.
    if (tsc.Any<TradeTimeSpan>())
      this.CloseTime = tsc.Last<TradeTimeSpan>().stop;
    this.IsShowAuctionState = auctionTsc != null || auctionCloseTsc != null;
  }
}

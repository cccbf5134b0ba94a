/*
 * Loads intraday limit-up and limit-down counts for the day held in Datetime and turns them into
 * chart series. DoRequest first makes sure trading-session info for one index security is cached
 * and attaches the derived trade-time spans. It then fetches a JSON time series over HTTP and
 * fills a per-minute map of four counts, keyed by the requested day plus each HH:mm stamp.
 * OnDataGot later splits that shared map into one series per QuoteField and reads it under the
 * reply's read lock.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// 市场强弱评级组件数据
    /// </summary>
    public class MarketStrengthPack : SeriesPackBase, ISeriesRequestable, IDatetimeSettable
    {
        /// <summary>
        /// Compares only the calendar day, so a time change within the same day does not count.
        /// DoRequest uses this after its await to drop a response when Datetime has meanwhile been
        /// set to another day.
        /// </summary>
        private bool IsParamsChanged(DateTime oldDate)
        {
            return oldDate.Date != Datetime.Date;
        }

        public DateTime Datetime { get; set; }

        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<MultiReplyData<DateTime>>();

        public MarketStrengthPack(params SeriesVisual[] series) : base(series)
        {

        }
        /// <summary>
        /// Resolved from the context on every access, so it always reflects the CookieManager the
        /// context currently holds.
        /// </summary>
        private static ICookieManager _cookieManager => WeldalioContextHelper.WeldalioContext.CookieManager;
        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            // The reply starts as the bad placeholder and is filled in place. The same object is
            // returned on every exit below.
            var data = this.BadReplyData as MultiReplyData<DateTime>;
            if (token.IsCancellationRequested)
            {
                return data;
            }

            // Captured once so the URL, the timestamps and the staleness check all use one day,
            // even if Datetime is set while this method awaits.
            var param_date = Datetime;
            var str_date = param_date.ToString("yyyyMMdd");

            var _security= new Security("USHI", "1A0001");
            // Session info is requested only when the service has none cached for this security.
            // This call sits outside the try block below, so its exceptions reach the caller.
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(_security)))
            {
                var response = (await DataCenterExtension.RequestTodayTimeInfoV2(NewProtocol.DataCenter, _security)).AsString();
                time_zone_market_info_service.instance.SaveData(_security, response);
            }
            var query = time_zone_market_info_service.instance.GetSession(_security);
            var convertArg = _security.GetTimeConvertArg();
            TradeTimeSpanCollection tradeTime = null;
            if (!string.IsNullOrEmpty(query))
                tradeTime = TradeTimeSpanCollectionHelper.GetTradeTime(_security.Market, query, convertArg);
            // Set even when no session string is available, in which case null is stored.
            data.ExtraData[QuoteFields.trade_time] = tradeTime;

            var url = "https://quotes.example/ext_quote_uplimit_down/extquote_updown/v1/query_data?date=" + str_date;
            try
            {
                var cookieData = _cookieManager.OfficialSiteCookies;
                var sourceData = await WeldalioContextHelper.DataAccessor.DataProviders.HttpProvider.HttpGetStringAsync(url, cookieData, new Dictionary<string, string>
                {
                   { "Referer", "PC_Weldalio_SeriesPacks_MarketStrength" }
                });
                // If the captured day no longer matches Datetime, the response belongs to a day
                // that is no longer requested and is discarded.
                if (IsParamsChanged(param_date) || token.IsCancellationRequested || string.IsNullOrEmpty(sourceData))
                {
                    return data;
                }
                
                try
                {
                    using var doc = JsonDocument.Parse(sourceData);
                    var root = doc.RootElement;
                    // 检查状态码
                    if (root.TryGetProperty("status_code", out var statusCode) && statusCode.ToString() == "0")
                    {
                        var dataElement = root.GetProperty("data");
                        // time and info are parallel arrays in which time[k] labels info[k]. A
                        // missing key or a bad shape throws, and the inner catch handles it.
                        var times = JsonSerializer.Deserialize<List<string>>(dataElement.GetProperty("time").ToString());
                        var infos = JsonSerializer.Deserialize<List<List<int>>>(dataElement.GetProperty("info").ToString());

                        int dicIndex = 0;
                        foreach (var strTime in times)
                        {
                            // The loop ends with whichever array runs out first, so extra labels
                            // or extra info rows are ignored.
                            if (dicIndex >= infos.Count())
                            {
                                break;
                            }
                            var quoteTime = DateTime.ParseExact(strTime, "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                            // Only the hour and minute come from the string, and the date comes
                            // from param_date. Example: "09:31" on day D gives D 09:31:00, and row
                            // [6,1,2,4] then stores rise 6, fall 1, yz 2 and fyz 4.
                            quoteTime = new DateTime(param_date.Year, param_date.Month, param_date.Day, quoteTime.Hour, quoteTime.Minute, 0);
                            // A repeated HH:mm overwrites the earlier entry. A row with fewer than
                            // four numbers leaves this dictionary empty, and OnDataGot then skips
                            // that minute for every field.
                            data.Data[quoteTime] = new Dictionary<QuoteField, double>();    // 时间(HH:mm)

                            if (infos.Count > dicIndex && infos[dicIndex].Count > 3)
                            {
                                data.Data[quoteTime][QuoteFields.rise_limit_count] = infos[dicIndex][0];// 涨停家数
                                data.Data[quoteTime][QuoteFields.fall_limit_count] = infos[dicIndex][1];// 跌停家数
                                data.Data[quoteTime][QuoteFields.yz_rise_limit_count] = infos[dicIndex][2];// 一字涨停家数
                                data.Data[quoteTime][QuoteFields.fyz_rise_limit_count] = infos[dicIndex][3];// 非一字涨停家数
                            }
                            dicIndex += 1;
                            // Success is set only after at least one time slot has been processed,
                            // so an empty time array leaves the placeholder's state unchanged.
                            data.Success = true;
                        }
                    }
                    else
                    {
                        Logger.Info($"强弱评级返回status_code出现问题{statusCode}", true);
                        return data;
                    }
                }
                catch
                {
                    // Minutes added before the failure, and any Success already set, remain in the
                    // returned reply.
                    Logger.Error("MarketStrengthPack Request ERROR ", true);
                    return data;
                }
            }
            catch
            {
                //ignored
            }
            return data;
        }

        public override async Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            if (result.IsBad())
            {
                return;
            }

            if (result is MultiReplyData<DateTime> multiData)
            {
                foreach (var series in SeriesVisuals)
                {
                    // Series whose SeriesType is not a QuoteField keep their current VisualData.
                    if (series.SeriesType is QuoteField sType)
                    {
                        multiData.SyncRoot.EnterReadLock();
                        ContextData data;
                        try
                        {
                            // Only minutes that carry this field become points, keyed by their
                            // full DateTime. The read lock covers just this snapshot, and
                            // VisualData is assigned after the lock is released.
                            data = multiData.Data.Where(it => it.Value.ContainsKey(sType)).ToDictionary(it => it.Key, it => it.Value[sType]).ToFormatVisualData();
                        }
                        finally
                        {
                            multiData.SyncRoot.ExitReadLock();
                        }
                        series.VisualData = data;
                    }
                }
            }
        }
    }
}

/*
 * Fetches today's distribution of price-change counts and reduces it to fifteen QuoteChangeType
 * buckets for a chart. DoRequest sums a raw integer array into contiguous groups, maps each group
 * to a change range, and marks the reply successful only after that map is stored. OnDataGot turns
 * the bucket map into string-keyed visual data under the reply's read lock and gives it to every
 * series typed by QuoteChangeType. Cancellation, an empty or short response, a non-zero status and
 * any exception all return the bad-reply placeholder.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Util;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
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
    public class MarketUpsAndDowns : SeriesPackBase, ISeriesRequestable, IDatetimeSettable
    {
        private static ICookieManager _cookieManager => WeldalioContextHelper.WeldalioContext.CookieManager;
        public DateTime Datetime { get; set; }

        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<SingleReplyData<QuoteChangeType>>();

        public MarketUpsAndDowns(params SeriesVisual[] series) : base(series)
        {

        }

        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            var data = this.BadReplyData as SingleReplyData<QuoteChangeType>;
            if (token.IsCancellationRequested)
            {
                return data;
            }
            // The query date is the current local day from DateTime.Now. The Datetime property is
            // not read in this method.
            var url = "https://quotes.example/ext_quote_uplimit_down/extquote_updown/v1/distribution?date=" + DateTime.Now.ToString("yyyyMMdd");
            try
            {
                var cookieData = _cookieManager.OfficialSiteCookies;
                var sourceData = await WeldalioContextHelper.DataAccessor.DataProviders.HttpProvider.HttpGetStringAsync(url, cookieData, new Dictionary<string, string> { { "Referer", "PC_Weldalio_SeriesPacks_MarketUpsAndDowns" } });
                // A body shorter than 12 characters is treated as unusable and the placeholder is
                // returned.
                if (token.IsCancellationRequested || string.IsNullOrEmpty(sourceData)||sourceData.Length<12) return data;
                using var doc = JsonDocument.Parse(sourceData);
                var root = doc.RootElement;
                // 检查状态码
                if (root.TryGetProperty("status_code", out var statusCode) && statusCode.ToString() == "0")
                {
                        var resultElement = root.GetProperty("result");
                        var distributionElement = resultElement.GetProperty("distribution");
                        // The array needs at least 63 entries, because a shorter one makes the
                        // summing loop index past its end and the catch below reports the
                        // exception. Entries after index 62 are never read.
                        var distribution = JsonSerializer.Deserialize<int[]>(distributionElement.ToString());
                        var _groupedData = new double[15];
                        // Each value is the inclusive last raw index of its group, and i carries
                        // over between groups. So group 0 is index 0 alone, group 1 covers 1 to
                        // 10, group 7 is 31 alone, group 12 covers 42 to 51 and group 14 is 62
                        // alone.
                        var groupIndices = new List<int> { 0, 10, 20, 23, 26, 28, 30, 31, 33, 35, 38, 41, 51, 61, 62 };
                        var groupIdx = 0;
                        var i = 0;
                        // Example: a value of 3 at index 0 and 1 at each of indices 1 to 10 give
                        // _groupedData[0] = 3 and _groupedData[1] = 10.
                        for (var gIdx = 0; gIdx < _groupedData.Count(); gIdx++)
                        {
                            for (; i <= groupIndices[groupIdx]; i++)
                            {
                                _groupedData[gIdx] += Convert.ToDouble(distribution[i]);
                            }

                            groupIdx += 1;
                        }
                        // Groups map in index order, from GTEP30 at group 0 through Zero_Left at
                        // group 7 to LTEN30 at group 14.
                        var mapping = new Dictionary<QuoteChangeType, double>
                        {
                            { QuoteChangeType.GTEP30, _groupedData[0] },
                            { QuoteChangeType.P20_P30, _groupedData[1] },
                            { QuoteChangeType.P10_P20, _groupedData[2] },
                            { QuoteChangeType.P7_P10, _groupedData[3] },
                            { QuoteChangeType.P4_P7, _groupedData[4] },
                            { QuoteChangeType.P2_P4, _groupedData[5] },
                            { QuoteChangeType.P0_P2, _groupedData[6] },
                            { QuoteChangeType.Zero_Left, _groupedData[7] },
                            { QuoteChangeType.N2_N0, _groupedData[8] },
                            { QuoteChangeType.N4_N2, _groupedData[9] },
                            { QuoteChangeType.N7_N4, _groupedData[10] },
                            { QuoteChangeType.N10_N7, _groupedData[11] },
                            { QuoteChangeType.N20_N10, _groupedData[12] },
                            { QuoteChangeType.N30_N20, _groupedData[13] },
                            { QuoteChangeType.LTEN30, _groupedData[14] }
                        };
                        data.Data = mapping;
                }else
                {
                    Logger.Info($"{statusCode} status_code error",true);
                    return data;
                }
            }
            catch(Exception ex)
            {
                // The failure is reported to the APM center together with the exception and then
                // logged. Data has not been assigned at this point, so the placeholder goes back
                // unchanged.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Sdk.Apm.WidgetStatisticInfo
                {
                    WidgetName = "MarketUpsAndDowns",
                    Business = "DoRequest",
                    Message = "解析失败",
                }, ex);
                Logger.Info($"{ex} value error", true);
                return data;
            }

            // Reached only when parsing succeeded, so the reply is marked successful with the
            // parsed Data.
            data.Success = true;
            return data;
        }

        public override async Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            if (result.IsBad())
            {
                return;
            }

            if (result is SingleReplyData<QuoteChangeType> singleData)
            {
                singleData.SyncRoot.EnterReadLock();
                ContextData data;
                try
                {
                    // Enum keys become their names as strings, so each visual point is labelled by
                    // its QuoteChangeType name. Only this single conversion runs under the read
                    // lock.
                    data = singleData.Data.ToDictionary(it => it.Key.ToString(), it => it.Value).ToFormatVisualData();
                }
                finally
                {
                    singleData.SyncRoot.ExitReadLock();
                }
                // Every series typed by QuoteChangeType receives the same ContextData instance,
                // whatever its own enum value.
                foreach (var series in SeriesVisuals)
                {
                    if (series.SeriesType is QuoteChangeType singleSeriesType)
                    {
                        series.VisualData = data;
                    }
                }
            }


        }
    }
}

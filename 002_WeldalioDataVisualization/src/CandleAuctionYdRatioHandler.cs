/*
 * Turns a DataApi JSON reply for the auction_yd_ratio index into values keyed by calendar date,
 * stores them in _dataDic, and builds the chart title for a hovered date. The protected overrides
 * are the base class's hooks: RequestIndexIds names what to request, TryParseResponse and
 * GetResponseDates read a reply, MergeResponseData folds it into _dataDic, and ClearIndicatorData,
 * GetIndicatorDates and TryGetIndicatorValue expose that shared dictionary. The title shows the
 * value for the date, coloured by that day's candle and flagged as rising or falling against the
 * previous X-axis date.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.DataApi;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// K线图 竞昨比
    /// 基于新的数据接口 DataApi
    /// </summary>
    public class CandleAuctionYdRatioHandler : CandleAuctionIndicatorHandlerBase<Dictionary<DateTime, double>>
    {
        /// <summary>
        /// The same id names the requested index and locates its column among the reply's Indexes.
        /// </summary>
        private const string AuctionYdRatioIndexId = "auction_yd_ratio";
        /// <summary>
        /// Keys have no time part, because parsing stores only the Date of each timestamp.
        /// </summary>
        private readonly Dictionary<DateTime, double> _dataDic = new();

        protected override IReadOnlyList<string> RequestIndexIds { get; } =
            new[] { AuctionYdRatioIndexId };

        public CandleAuctionYdRatioHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler, "暂无竞昨比数据")
        {
            // Both Y axes are switched to ratio values.
            BaseYAxisHandler.YLeftAxisType = YAxisValueType.Ratio;
            BaseYAxisHandler.YRightAxisType = YAxisValueType.Ratio;
        }

        protected override string YAxisDigitFormat => "F2";

        /// <summary>
        /// 图表标题
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            TitleArgsList.Clear();
            // The ratio is only shown on daily bars; any other period gets the invalid-period
            // title.
            if (_candleDataHandler.KlinePeriod != Periods.day)
            {
                TitleArgsList.Add(InvalidPeriodTitle);
                return TitleArgsList;
            }
            // Null values from the server are stored as NaN, so they count as empty here too.
            if (!TryGetIndicatorValue(date, out var currentValue) || double.IsNaN(currentValue))
            {
                TitleArgsList.Add(EmptyTitle);
                return TitleArgsList;
            }
            // The previous date comes from the X axis; if it has no stored value the rise flag
            // stays null.
            var prevDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);
            var prevValue = GetPreviousValue(prevDate);
            // The stored value is printed with two decimals and a percent sign, so 1.234 becomes
            // 1.23%.
            var valueText = $"竞昨比:{currentValue:F2}%";
            var titleBrush = GetTitleBrush(date);
            var isRiseOrFall = GetRiseState(prevValue, currentValue);
            TitleArgsList.Add(new MainTitleArgs(valueText, titleBrush, isRiseOrFall, ChartHelpers.DefaultParamThickness));

            return TitleArgsList;
        }

        protected override void ClearIndicatorData()
        {
            _dataDic.Clear();
        }

        protected override IEnumerable<DateTime> GetIndicatorDates()
        {
            return _dataDic.Keys;
        }

        protected override bool TryGetIndicatorValue(DateTime date, out double value)
        {
            return _dataDic.TryGetValue(date, out value);
        }

        protected override IReadOnlyCollection<DateTime> GetResponseDates(Dictionary<DateTime, double> responseData)
        {
            return responseData.Keys.ToList();
        }

        protected override void MergeResponseData(Dictionary<DateTime, double> responseData)
        {
            foreach (var item in responseData)
            {
                // A date already present is overwritten, so the newest reply wins.
                _dataDic[item.Key] = item.Value;
            }
        }

        protected override bool TryParseResponse(string response,
            string securityCode,
            out Dictionary<DateTime, double> result)
        {
            // result is never null, even when false is returned.
            result = new Dictionary<DateTime, double>();

            if (string.IsNullOrEmpty(response))
            {
                return false;
            }

            try
            {
                var responseModel =
                    JsonSerializer.Deserialize<ResponseIntervalModel>(response);
                if (responseModel == null ||
                    responseModel.StatusCode !=
                    (int)EnumServiceApiStatusCode.EnumSuccess)
                {
                    return false;
                }
                var data = responseModel.Data;
                var datas =
                    data?.Data?.FirstOrDefault(it => it.Code == securityCode);

                // A successful reply that lacks indexes, time ranges or this security's values
                // yields true with an empty result; false is kept for failed or unreadable
                // replies.
                if (data?.Indexes == null || data.TimeRanges == null || datas?.Values == null)
                {
                    return true;
                }
                // The index's position in Indexes is the Idx that selects its value series below.
                var valueIdx = data.Indexes.FindIndex(it =>
                    it.IndexId == AuctionYdRatioIndexId);
                if (valueIdx < 0)
                {
                    return true;
                }

                var values = datas.Values
                    .FirstOrDefault(it => it.Idx == valueIdx)
                    ?.Values;
                if (values == null)
                {
                    return true;
                }

                // Time ranges and values are paired by position and the loop stops at the shorter
                // list; 5 timestamps with 3 values give 3 entries.
                for (var i = 0; i < data.TimeRanges.Count
                                && i < values.Count; i++)
                {
                    // An unparsable timestamp drops only that pair and does not shift the pairing.
                    if (!long.TryParse(data.TimeRanges[i], out var timestamp))
                    {
                        continue;
                    }

                    // Two timestamps on the same day collapse to one key, and the later one wins.
                    result[WeldalioHelper.UnixTimeStampToDateTime(timestamp).Date] =
                        values[i] ?? double.NaN;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is reported to APM and control falls through to clear the result
                // and return false.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                    {
                        WidgetName = nameof(CandleAuctionYdRatioHandler),
                        Business = nameof(TryParseResponse)
                    },
                    ex);
            }

            // Also discards any entries added before an exception.
            result.Clear();
            return false;
        }

        private double GetPreviousValue(DateTime prevDate)
        {
            return TryGetIndicatorValue(prevDate, out var prevValue)
                ? prevValue
                : double.NaN;
        }

        private string GetTitleBrush(DateTime date)
        {
            // A filled candle gets the fall brush, a hollow one the rise brush, and no candle
            // gray.
            if (!TryGetSeriesPoint(date, out var item))
            {
                return BrushKeys.Gray8;
            }

            return item.isFill
                ? BrushKeys.CandleFall
                : BrushKeys.CandleRise;
        }

        private static bool? GetRiseState(double prevValue, double currentValue)
        {
            // Both a missing previous value and an unchanged value give null, so no direction is
            // shown.
            if (double.IsNaN(prevValue) || currentValue == prevValue)
            {
                return null;
            }

            return currentValue > prevValue;
        }

        /// <summary>
        /// The finalizer only calls Dispose(false).
        /// </summary>
        ~CandleAuctionYdRatioHandler()
        {
            Dispose(false);
        }
    }
}

/*
 * Shows early-auction turnover for each trading day as either an amount or a volume, and only for
 * the daily period. The overrides supply the request index ids and parse a JSON interval response
 * into per-day amount and volume pairs. Those pairs are merged into a date-keyed cache, and values
 * are read back for whichever scheme is active. GetTitleInfoDataSet combines the current and
 * previous day's value, the candle colour and the scheme name into one title entry. Volumes arrive
 * in hands and are turned into shares before unit formatting once they are large.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.DataApi;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Weldalio.DataVisualization
{
    public class CandleAuctionDealHandler : CandleAuctionIndicatorHandlerBase<Dictionary<DateTime, CandleAuctionDealHandler.AuctionDealData>>
    {
        private const string AmountIndexId = "auction_amount";
        private const string VolumeIndexId = "auction_volume";

        /// <summary>
        /// 竞成交请求指标 ID。
        /// </summary>
        protected override IReadOnlyList<string> RequestIndexIds { get; } = new[] { AmountIndexId, VolumeIndexId };

        /// <summary>
        /// Later responses overwrite earlier entries for the same day. Values can be NaN, so
        /// finding a key does not guarantee a usable number.
        /// </summary>
        private readonly Dictionary<DateTime, AuctionDealData> _dataDic = new();

        public CandleAuctionDealHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler, "暂无竞成交数据")
        {
        }

        protected override string YAxisDigitFormat => "F0";

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            TitleArgsList.Clear();
            // Any period other than day gets the invalid-period title instead of a value.
            if (_candleDataHandler.KlinePeriod != Periods.day)
            {
                TitleArgsList.Add(InvalidPeriodTitle);
                return TitleArgsList;
            }

            // Covers both a day that is absent and a day whose active field is NaN.
            if (!TryGetIndicatorValue(date, out var currentValue) || double.IsNaN(currentValue))
            {
                TitleArgsList.Add(EmptyTitle);
                return TitleArgsList;
            }

            var showAmount = IsAmountScheme();
            var riseTitle = GetTitleName(showAmount);
            var prevDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);
            var prevValue = GetPreviousValue(prevDate);
            var titleBrush = GetTitleBrush(date);
            var riseState = GetRiseState(prevValue, currentValue);
            var priceValue = GetDisplayValue(showAmount, currentValue);

            TitleArgsList.Add(new MainTitleArgs(
                riseTitle + ":" + priceValue,
                titleBrush,
                riseState,
                ChartHelpers.DefaultParamThickness));
            return TitleArgsList;
        }

        /// <summary>
        /// 清空本地竞成交数据。
        /// </summary>
        protected override void ClearIndicatorData()
        {
            _dataDic.Clear();
        }

        /// <summary>
        /// 返回本地已加载的竞成交交易日集合。
        /// </summary>
        /// <returns>已加载的竞成交交易日集合。</returns>
        protected override IEnumerable<DateTime> GetIndicatorDates()
        {
            return _dataDic.Keys;
        }

        /// <summary>
        /// 尝试读取当前指标方案对应的主值。
        /// </summary>
        /// <param name="date">交易日。</param>
        /// <param name="value">指标值。</param>
        /// <returns>存在指标值时返回 true。</returns>
        protected override bool TryGetIndicatorValue(DateTime date, out double value)
        {
            value = double.NaN;
            if (!_dataDic.TryGetValue(date, out var data))
                return false;

            // The scheme is read again on each call, so switching between amount and volume takes
            // effect without reloading data.
            value = IsAmountScheme() ? data.Amount : data.Volume;
            return true;
        }

        /// <summary>
        /// 返回当前响应中可合并的交易日集合。
        /// </summary>
        /// <param name="responseData">解析后的竞成交响应数据。</param>
        /// <returns>响应中的交易日集合。</returns>
        protected override IReadOnlyCollection<DateTime> GetResponseDates(Dictionary<DateTime, AuctionDealData> responseData)
        {
            return responseData.Keys.ToList();
        }

        /// <summary>
        /// 将新响应数据合并到本地竞成交缓存。
        /// </summary>
        /// <param name="responseData">解析后的竞成交响应数据。</param>
        protected override void MergeResponseData(Dictionary<DateTime, AuctionDealData> responseData)
        {
            foreach (var pair in responseData)
            {
                _dataDic[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// 解析接口返回的竞成交数据。
        /// </summary>
        /// <param name="response">接口返回串。</param>
        /// <param name="securityCode">目标证券代码。</param>
        /// <param name="result">解析结果。</param>
        /// <returns>解析成功时返回 true。</returns>
        protected override bool TryParseResponse(string response, string securityCode, out Dictionary<DateTime, AuctionDealData> result)
        {
            result = new Dictionary<DateTime, AuctionDealData>();
            if (string.IsNullOrEmpty(response))
                return false;

            try
            {
                var responseModel = JsonSerializer.Deserialize<ResponseIntervalModel>(response);
                // A nonzero status code counts as failure. A well-formed response that lacks
                // indexes, time ranges or this security's values returns true with an empty
                // result, meaning there is simply no data.
                if (responseModel == null || responseModel.StatusCode != 0)
                    return false;

                var data = responseModel.Data;
                var stockData = data?.Data?.FirstOrDefault(it => it.Code == securityCode);
                if (data?.Indexes == null || data.TimeRanges == null || stockData?.Values == null)
                    return true;

                // Positions in the Indexes list are matched against each value series' Idx to find
                // which series holds amount and which holds volume.
                var amountIdx = data.Indexes.FindIndex(it => it.IndexId == AmountIndexId);
                var volumeIdx = data.Indexes.FindIndex(it => it.IndexId == VolumeIndexId);
                if (amountIdx < 0 || volumeIdx < 0)
                    return true;

                var amountValues = stockData.Values.FirstOrDefault(it => it.Idx == amountIdx)?.Values;
                var volumeValues = stockData.Values.FirstOrDefault(it => it.Idx == volumeIdx)?.Values;
                if (amountValues == null || volumeValues == null)
                    return true;

                // TimeRanges and the two value lists are parallel by position, and the loop stops
                // at the shortest of the three. Timestamps are unix values reduced to the calendar
                // date, so two entries on the same day leave only the later one. Unparsable
                // timestamps are skipped.
                for (var i = 0; i < data.TimeRanges.Count && i < amountValues.Count && i < volumeValues.Count; i++)
                {
                    if (long.TryParse(data.TimeRanges[i], out var time))
                    {
                        result[WeldalioHelper.UnixTimeStampToDateTime(time).Date] = new AuctionDealData
                        {
                            Amount = amountValues[i] ?? double.NaN,
                            Volume = volumeValues[i] ?? double.NaN
                        };
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(CandleAuctionDealHandler),
                    Business = nameof(TryParseResponse)
                }, e);
            }

            // Reached only after an exception has been logged; any partial result is discarded and
            // failure is reported.
            result.Clear();
            return false;
        }

        /// <summary>
        /// 当前竞成交是否按金额方案展示。
        /// </summary>
        /// <returns>按早盘竞价金额方案展示时返回 true。</returns>
        private bool IsAmountScheme()
        {
            // With no config, the amount scheme is the default.
            var config = Singleton<IndicatorParamterManager>.GetInstance()
                .GetIndicatorConfigParamter(IndicatorKeys.CandleAuctionDealPack, _candleDataHandler.KlinePeriod, -100);
            if (config == null)
                return true;

            var lineInfoList = config.IndicatorParamter?.LineInfoList;
            if (lineInfoList != null && lineInfoList.Count > 0)
            {
                // The amount line's visibility decides the scheme first, then a parameter with the
                // same display name, and only then the scheme id, where 1 selects amount.
                var amountLineInfo = lineInfoList.FirstOrDefault(it => it.DisplayName == "早盘竞价金额");
                if (amountLineInfo != null)
                    return amountLineInfo.IsShow;
            }

            var paramList = config.IndicatorParamter?.ParamList;
            if (paramList != null && paramList.Count > 0)
            {
                var amountParamInfo = paramList.FirstOrDefault(it => it.DisplayName == "早盘竞价金额");
                if (amountParamInfo != null)
                    return amountParamInfo.IsShow;
            }

            return config.SchemeId == 1;
        }

        /// <summary>
        /// 根据当前方案返回标题名称。
        /// </summary>
        /// <param name="showAmount">是否按早盘竞价金额方案展示。</param>
        /// <returns>标题名称。</returns>
        private static string GetTitleName(bool showAmount)
        {
            return showAmount
                ? Languages.GetCurrentLanguageText("早盘竞价金额", false, false)
                : Languages.GetCurrentLanguageText("早盘竞价量", false, false);
        }

        /// <summary>
        /// 获取前一个交易日的指标值。
        /// </summary>
        /// <param name="prevDate">前一个交易日。</param>
        /// <returns>前一个交易日的指标值。</returns>
        private double GetPreviousValue(DateTime prevDate)
        {
            return TryGetIndicatorValue(prevDate, out var prevValue) ? prevValue : double.NaN;
        }

        /// <summary>
        /// 获取标题颜色。
        /// </summary>
        /// <param name="date">交易日。</param>
        /// <returns>标题颜色键。</returns>
        private string GetTitleBrush(DateTime date)
        {
            if (!TryGetSeriesPoint(date, out var point))
                return BrushKeys.Gray8;

            // A filled candle takes the fall colour and a hollow one the rise colour; a day with
            // no candle point falls back to gray.
            return point.isFill ? BrushKeys.CandleFall : BrushKeys.CandleRise;
        }

        /// <summary>
        /// 判断当日竞成交相对前一交易日是否上涨。
        /// </summary>
        /// <param name="prevValue">前一个交易日的指标值。</param>
        /// <param name="currentValue">当前指标值。</param>
        /// <returns>上涨返回 true，下跌返回 false，无前一个有效值时返回 null。</returns>
        private static bool? GetRiseState(double prevValue, double currentValue)
        {
            // Also returns null when the two values are equal, so an unchanged value shows no
            // direction.
            if (double.IsNaN(prevValue) || currentValue == prevValue)
                return null;

            return currentValue > prevValue;
        }

        /// <summary>
        /// 根据当前展示方案格式化标题值。
        /// </summary>
        /// <param name="showAmount">是否按早盘竞价金额方案展示。</param>
        /// <param name="currentValue">当前指标值。</param>
        /// <returns>用于标题展示的格式化文本。</returns>
        private string GetDisplayValue(bool showAmount, double currentValue)
        {
            return showAmount
                ? MakeUnit(currentValue)
                : FormatAuctionVolume(currentValue);
        }

        /// <summary>
        /// 将接口返回的手数换算为股数。
        /// </summary>
        /// <param name="handVolume">接口返回的手数。</param>
        /// <returns>换算后的股数。</returns>
        private double ConvertHandToShareVolume(double handVolume)
        {
            if (double.IsNaN(handVolume))
                return handVolume;

            // 100 shares per hand is used when the current security has no market info.
            uint shareCountPerUnit = 100;
            if (_candleDataHandler.curSecurity?.Market.Info is { } marketInfo)
            {
                shareCountPerUnit = marketInfo.ShareCountPerUnit;
            }

            return handVolume * shareCountPerUnit;
        }

        /// <summary>
        /// 格式化竞成交成交量文本。
        /// </summary>
        /// <param name="handVolume">接口返回的手数。</param>
        /// <returns>格式化后的成交量文本。</returns>
        private string FormatAuctionVolume(double handVolume)
        {
            if (double.IsNaN(handVolume))
                return "--";

            // Below 10000 in magnitude the raw hand count is shown without decimals. Larger values
            // are converted to shares and unit-formatted, so 25000 hands at 100 shares per unit
            // becomes 2,500,000 shares.
            if (Math.Abs(handVolume) < 10000)
                return handVolume.ToString("F0");

            var shareVolume = ConvertHandToShareVolume(handVolume);
            return MakeVolumeUnit(shareVolume);
        }

        ~CandleAuctionDealHandler()
        {
            // Passes false, so Dispose knows it is running from the finalizer.
            Dispose(false);
        }

        public sealed class AuctionDealData
        {
            /// <summary>
            /// NaN defaults mean a field never set by the parser reads as missing rather than zero.
            /// </summary>
            public double Amount { get; set; } = double.NaN;
            public double Volume { get; set; } = double.NaN;
        }
    }
}

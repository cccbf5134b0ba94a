using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;
using LimitState = Weldalio.Context.LimitState;

namespace Weldalio.Tests.Sdk
{
    public class CandlePriceLimitsTests
    {
        static Dictionary<Field, FieldValue> Day(double close, double high, double low) => new Dictionary<Field, FieldValue>
        {
            [QuoteFields.close] = new FieldValue(close),
            [QuoteFields.high] = new FieldValue(high),
            [QuoteFields.low] = new FieldValue(low),
            [QuoteFields.upperlim] = new FieldValue(11.0),
            [QuoteFields.lowerlim] = new FieldValue(9.0),
        };

        [Fact]
        public void DayCandlesGiveTheLimitDaysOfEachStateAndOnlyForTheDayPeriod()
        {
            var security = new Security(Markets.ShanghaiStockA, "600" + Guid.NewGuid().ToString("N").Substring(0, 3));
            var candles = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>
            {
                [new DateTime(2024, 3, 1)] = Day(11.0, 11.0, 10.1),
                [new DateTime(2024, 3, 4)] = Day(10.6, 11.0, 10.2),
                [new DateTime(2024, 3, 5)] = Day(9.0, 9.8, 9.0),
                [new DateTime(2024, 3, 6)] = Day(9.5, 9.9, 9.0),
                [new DateTime(2024, 3, 7)] = Day(10.0, 10.4, 9.7),
            };
            var manager = new CandlePriceLimitsManager();

            manager.GetStockLimitUpDownData(Periods.week, security, candles).Wait();
            Assert.False(CandlePriceLimitsManager.GetCacheValue(security).Resquested);

            manager.GetStockLimitUpDownData(Periods.day, security, candles).Wait();
            Assert.True(CandlePriceLimitsManager.GetCacheValue(security).Resquested);
            Assert.Equal(new[] { new DateTime(2024, 3, 1) }, CandlePriceLimitsManager.GetLimitDates(security, LimitState.UpLimit));
            Assert.Equal(new[] { new DateTime(2024, 3, 4) }, CandlePriceLimitsManager.GetLimitDates(security, LimitState.OpenUpLimit));
            Assert.Equal(new[] { new DateTime(2024, 3, 5) }, CandlePriceLimitsManager.GetLimitDates(security, LimitState.DownLimit));
            Assert.Equal(new[] { new DateTime(2024, 3, 6) }, CandlePriceLimitsManager.GetLimitDates(security, LimitState.UpWarpLimit));

            Assert.True(CandlePriceLimitsManager.CheckUpDown(LimitState.UpLimit, candles[new DateTime(2024, 3, 1)]));
            Assert.False(CandlePriceLimitsManager.CheckUpDown(LimitState.UpLimit, candles[new DateTime(2024, 3, 4)]));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using PrefabComponent.Business;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The market-volatility plug-in's timeline (MarketVolatilityViewModel): the moves of the market-move file
    /// shown for the day the trade-day service picks, newest first, their stocks as tags with the replied name
    /// and rise rate, and a click on a tag handing its security on.
    /// </summary>
    public class MarketVolatilityViewModelTests
    {
        private sealed class Quotes : IQuerySecurityData
        {
            public readonly Dictionary<Security, (string Name, double Rise)> Stocks = new Dictionary<Security, (string, double)>();
            public double GetDoubleValue(Security security, Field field) => Stocks.TryGetValue(security, out var s) && field == QuoteFields.rise_percentage ? s.Rise : double.NaN;
            public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field => fields.ToDictionary(f => f, f => GetDoubleValue(security, f));
            public string GetStringValue(Security security, Field field) => Stocks.TryGetValue(security, out var s) ? s.Name : null;
            public bool IsExists(Security security) => Stocks.ContainsKey(security);
        }

        private static long Seconds(DateTime local) => new DateTimeOffset(local).ToUnixTimeSeconds();

        [Fact]
        public void MovesOfThePickedDayAreTaggedAndClicksHandOnTheStock()
        {
            var today = new DateTime(2026, 3, 10);
            var file = "[" +
                $"{{\"maintitle\":\"半导体拉升\",\"stocklist\":\"600000:3.1,000001:2.0\",\"rtime\":{Seconds(today.AddHours(10))}}}," +
                $"{{\"maintitle\":\"券商走弱\",\"stocklist\":\"600000:1.0\",\"rtime\":{Seconds(today.AddHours(13.5))}}}," +
                $"{{\"maintitle\":\"昨日异动\",\"stocklist\":\"000001:1.0\",\"rtime\":{Seconds(today.AddDays(-1).AddHours(10))}}}]";
            var pufa = new Security("USHA600000");
            var pingan = new Security("USZA000001");
            var quotes = new Quotes();
            quotes.Stocks[pufa] = ("浦发银行", 1.5);

            var vm = new MarketVolatilityViewModel();
            var calendar = new CustomCalendarViewModel();
            var days = new SimpleTradeTimeService(calendar);
            days.OnDateTimeChanged += date => vm.SelectedDate = date;
            vm.ShowMoves(file);
            vm.ShowSecurities(new[] { pufa, pingan });
            vm.ShowQuotes(new[] { pufa, pingan }, quotes);
            days.ShowTradeDays(new[] { today, today.AddDays(-1) });

            Assert.Equal(new[] { today.AddDays(-1), today }, calendar.OptionalDateTimes);
            Assert.Equal(new[] { ("13:30", "券商走弱"), ("10:00", "半导体拉升") },
                vm.TimeLineCollection.Select(item => (item.EventTimelineModel.Time, item.EventTimelineModel.Description)));
            var tags = vm.TimeLineCollection[1].Content.MultiTagsCollection.Select(tag => tag.MultiTagsModel).ToList();
            Assert.Equal(new[] { ("浦发银行", "+1.50%"), ("000001", "--") }, tags.Select(tag => (tag.Key, tag.Value)));

            string opened = null;
            vm.HandleAction += text => opened = text;
            var first = vm.TimeLineCollection[1].Content.MultiTagsCollection[0];
            first.KeyClickedAction(first.MultiTagsModel.Extension);
            Assert.Equal(pufa, Security.FromString(opened));

            days.SetSelectDate(today.AddDays(-1));
            Assert.Equal("昨日异动", vm.TimeLineCollection.Single().EventTimelineModel.Description);
        }
    }
}

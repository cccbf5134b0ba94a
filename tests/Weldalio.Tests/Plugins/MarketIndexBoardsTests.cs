using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Series;
using PrefabComponent.Business;
using RiseFallStatistics.ViewModels;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The market boards made from the A-share markets' index quotes: the market-turnover plug-in's bars and the
    /// rise/fall statistics plug-in's counts, from a realtime reply that lacks one market.
    /// </summary>
    public class MarketIndexBoardsTests
    {
        private sealed class Quotes : IQuerySecurityData
        {
            public readonly Dictionary<(Security, Field), double> Values = new Dictionary<(Security, Field), double>();
            public double GetDoubleValue(Security security, Field field) => Values.TryGetValue((security, field), out var v) ? v : double.NaN;
            public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field => fields.ToDictionary(f => f, f => GetDoubleValue(security, f));
            public string GetStringValue(Security security, Field field) => null;
            public bool IsExists(Security security) => Values.Keys.Any(key => key.Item1.Equals(security));
        }

        private static Quotes ShanghaiAndShenzhen(QuoteField field, double shanghai, double shenzhen)
        {
            var quotes = new Quotes();
            quotes.Values[(MarketIndexQuotes.Markets[0].Index, field)] = shanghai;
            quotes.Values[(MarketIndexQuotes.Markets[1].Index, field)] = shenzhen;
            return quotes;
        }

        [Fact]
        public void TurnoverIsShownPerMarketInYi()
        {
            var vm = new MarketTurnoverViewModel(null);
            vm.Show(ShanghaiAndShenzhen(QuoteFields.transaction_amount, 4.5e11, 6e11));

            ((IPlotModel)vm.ChartViewModel.PlotModel).Update(true);
            var bars = BuildResultTool.ExtractFromOxyPlotSeries(vm.ChartViewModel.PlotModel.Series).Single();
            Assert.Equal(new[] { ("沪", 4500d), ("深", 6000d) }, bars.DataPoints);
        }

        [Fact]
        public void RiseAndFallCountsAreSummedOverTheMarkets()
        {
            var quotes = ShanghaiAndShenzhen(QuoteFields.rise_count, 1200, 1500);
            quotes.Values[(MarketIndexQuotes.Markets[0].Index, QuoteFields.fall_count)] = 900;
            quotes.Values[(MarketIndexQuotes.Markets[1].Index, QuoteFields.fall_count)] = 1100;
            var vm = new RiseFallStatisticsViewModel(new RiseFallStatisticsMTGeneralSettings());
            vm.Show(quotes);

            var bars = Assert.IsAssignableFrom<BarSeries>(vm.ChartViewModel.PlotModel.Series.Single());
            Assert.Equal(new[] { 2700d, 2000d }, bars.Items.Select(item => item.Value));
            Assert.NotEqual(bars.Items[0].Color, bars.Items[1].Color);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using GalvoLin.Charting;
using OxyPlot;
using OxyPlot.Series;
using PrefabComponent.Business;
using Weldalio.Core;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>The strength-rating plug-in: the pack's minutes drawn as its three lines, in time order.</summary>
    public class StrengthRatingViewModelTests
    {
        [Fact]
        public void TheMinutesAreDrawnInTimeOrderWithGapsWhereACountIsMissing()
        {
            var day = new DateTime(2026, 3, 5);
            var reply = new MultiReplyData<DateTime>();
            reply.Data[day.AddHours(9).AddMinutes(32)] = new Dictionary<QuoteField, double>
            {
                [QuoteFields.rise_limit_count] = 30, [QuoteFields.fall_limit_count] = 4, [QuoteFields.fyz_rise_limit_count] = 22,
            };
            reply.Data[day.AddHours(9).AddMinutes(31)] = new Dictionary<QuoteField, double>
            {
                [QuoteFields.rise_limit_count] = 25, [QuoteFields.fall_limit_count] = 6, [QuoteFields.fyz_rise_limit_count] = 18,
            };
            reply.Data[day.AddHours(9).AddMinutes(33)] = new Dictionary<QuoteField, double>();

            var vm = new StrengthRatingViewModel(new StrengthRatingMTGeneralSettings());
            vm.Show(reply);

            Assert.Equal(new[] { "09:31", "09:32", "09:33" }, vm.ChartViewModel.XAxis.Labels);
            var lines = vm.ChartViewModel.PlotModel.Series.Cast<LineSeries>().ToList();
            Assert.Equal(new[] { "涨停家数", "跌停家数", "非一字涨停家数" }, lines.Select(line => line.Title));
            Assert.Equal(new[] { new DataPoint(0, 25), new DataPoint(1, 30) }, lines[0].Points);
            Assert.Equal(new[] { 6d, 4d }, lines[1].Points.Select(point => point.Y));
            Assert.Equal(LineStyle.Dash, lines[2].LineStyle);
        }
    }
}

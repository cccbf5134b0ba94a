using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using PrefabComponent.Business;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The margin net-buy plug-in's chart (FinanceNetBarChartViewModel): the interval reply's daily values of the
    /// followed security shown one bar a day in date order, days without a value left out, other codes ignored.
    /// </summary>
    public class FinanceNetBarChartViewModelTests
    {
        private static string Stamp(DateTime day) => new DateTimeOffset(day).ToUnixTimeSeconds().ToString();

        [Fact]
        public void DailyValuesOfTheSecurityBecomeBars()
        {
            var code = FinanceNetBarChartViewModel.Code(new Security("USHA600000"));
            var day = new DateTime(2026, 12, 14);
            var data = new ResponseIntervalData
            {
                TimeRanges = new List<string> { Stamp(day), Stamp(day.AddDays(-4)), Stamp(day.AddDays(-3)) },
                Data = new List<ResponseIntervalMataData>
                {
                    new ResponseIntervalMataData { Code = "USZA:000001", Values = new List<IntervalMataValueData> { new IntervalMataValueData { Values = new List<double?> { 9, 9, 9 } } } },
                    new ResponseIntervalMataData { Code = code, Values = new List<IntervalMataValueData> { new IntervalMataValueData { Values = new List<double?> { -5e6, 2e7, null } } } },
                },
            };
            var vm = new FinanceNetBarChartViewModel { TrackerTitle = "融券净卖出额" };

            vm.Show(code, data);

            ((IPlotModel)vm.BarChartViewModel.PlotModel).Update(true);
            var bars = BuildResultTool.ExtractFromOxyPlotSeries(vm.BarChartViewModel.PlotModel.Series).Single();
            Assert.Equal("融券净卖出额", bars.Title);
            Assert.Equal(new[] { ("12-10", 2e7), ("12-14", -5e6) }, bars.DataPoints);
        }
    }
}

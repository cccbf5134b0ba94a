using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Series;
using PrefabComponent.Business;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The auction-data plug-in's boards (AuctionDataViewModel): an opening-auction reply of the followed security
    /// drawn as the picked board, the unmatched volume signed by side, a reply of another security ignored, and the
    /// chart's series as the plug-in hands them to the assistant (BuildResultTool).
    /// </summary>
    public class AuctionDataViewModelTests
    {
        private sealed class Reply : ICallAuctionReplyData
        {
            public Reply(Security security) { Security = security; }
            public List<Dictionary<Field, object>> ListDictionary { get; set; } = new List<Dictionary<Field, object>>();
            public IDictionary<QuoteField, object> DataEx { get; set; } = new Dictionary<QuoteField, object>();
            public Security Security { get; }
            public bool IsEmpty => ListDictionary.Count == 0;
            public bool IsBad => false;
            public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();
            public BussinessResponseCode ErrorCode { get; set; }
            public string ErrorMsg { get; set; }
        }

        private static Dictionary<Field, object> Tick(DateTime time, double price, double volume, double bid, double ask) => new Dictionary<Field, object>
        {
            { QuoteFields.date_time, new FieldValue(new DateTimeOffset(time).ToUnixTimeSeconds()) },
            { QuoteFields.latest, new FieldValue(price) },
            { QuoteFields.latest_transaction_volume, new FieldValue(volume) },
            { QuoteFields.bid_count_2, new FieldValue(bid) },
            { QuoteFields.ask_count_2, new FieldValue(ask) },
        };

        [Fact]
        public void OpeningAuctionIsDrawnAsThePickedBoard()
        {
            var stock = new Security("USHA600000");
            var open = DateTime.Today.AddHours(9).AddMinutes(15);
            var vm = new AuctionDataViewModel(new AuctionDataMTGeneralSettings()) { Security = stock };
            var reply = new Reply(stock);
            reply.ListDictionary.Add(Tick(open.AddSeconds(3), 10.2, 500, 100, 300));
            reply.ListDictionary.Add(Tick(open, 10.0, 200, 400, 100));
            vm.ShowAuction(reply);
            vm.ShowAuction(new Reply(new Security("USZA000001")) { ListDictionary = { Tick(open, 20, 1, 1, 1) } });

            vm.SelectedIndex = 2;
            var unmatched = Assert.IsType<WeldalioBarSeries>(vm.BarChartViewModel.PlotModel.Series.Single());
            Assert.Equal(new[] { 300d, -200d }, unmatched.Items.Select(item => item.Value));

            vm.SelectedIndex = 3;
            ((IPlotModel)vm.BarChartViewModel.PlotModel).Update(true);
            var exported = BuildResultTool.ExtractFromOxyPlotSeries(vm.BarChartViewModel.PlotModel.Series).Single();
            Assert.Equal("竞价金额", exported.Title);
            Assert.Equal(new[] { ("09:15:00", 2000d), ("09:15:03", 5100d) }, exported.DataPoints);

            vm.SelectedIndex = 0;
            var price = Assert.IsType<WeldalioLineSeries>(vm.BarChartViewModel.PlotModel.Series.Single());
            Assert.Equal(new[] { 10.0, 10.2 }, price.Points.Select(p => p.Y));
        }
    }
}

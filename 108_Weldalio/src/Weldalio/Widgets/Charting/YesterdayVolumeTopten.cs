/*
 * Builds the same two-line percentage chart as YesterdayHighAmp, for a different first security
 * paired with the same second security, and adds two things. A YAxisSymmetry pipeline receives the
 * Y axis after the minute-time and header pipelines. The chart also restarts its data feed when
 * the base reports a market change. Startup keeps the same order: fetch a trade time, give it to
 * every pack that accepts one, then start the packs.
 */
using Weldalio.Sdk;
using GalvoLin;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets.Charting
{
    public class YesterdayVolumeTopten : ChartPack
    {
        private DateTimeAxis axisX;
        private PolyLineSeriesVisual lineSeries;
        private PolyLineSeriesVisual lineSeries2;
        private ContinuousAxis axisY;
        private Security security_volume;
        private Security security_Hs;

        public YesterdayVolumeTopten()
        {
            axisX = new DateTimeAxis(GalvoLin.Abstractions.AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme(@"{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true
            };

            lineSeries = new PolyLineSeriesVisual() 
            {
                Name = "昨日成交前十",
                BrushKey = BrushKeys.Blue6,
            };

            lineSeries2 = new PolyLineSeriesVisual()
            {
                Name = "上证指数",
                BrushKey = BrushKeys.Yellow8,
            };

            axisY = new ContinuousAxis(GalvoLin.Abstractions.AxisPosition.Right)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme(@"{0:P02}"),
                ShowGridLine = true,
                SplitNum = 4
            };

            // Security.FromString builds each security from a market and a code string, where
            // YesterdayHighAmp constructs a Code object directly.
            security_volume = Security.FromString(Markets.JalsavanIndex, "883902");
            security_Hs = Security.FromString(Markets.USHI, "1A0001");

            this.Name = "昨日成交前十";

            // Each pack drives one line visual, so the first security is drawn in Blue6 and the
            // second in Yellow8.
            TrendPercentagePack percentagePack = new TrendPercentagePack(lineSeries)
            {
                Security = security_volume
            };
            TrendPercentagePack percentagePack2 = new TrendPercentagePack(lineSeries2)
            {
                Security = security_Hs
            };


            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(percentagePack);
            AddSeriesPack(percentagePack2);
            ChartTemplate = new DefaultChartTemplate(this);
            base.AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            base.AddResponsePipline(new DataHeaderDefaultPipline());
            // YAxisSymmetry is appended last, after the two pipelines shared with
            // YesterdayHighAmp, and holds the same axisY instance registered above.
            base.AddResponsePipline(new YAxisSymmetry(axisY));
            OnStartup += YesterdayVolumeTopten_OnStartup;
            OnMarketChanged += YesterdayVolumeTopten_OnMarketChanged;
        }

        /// <summary>
        /// Market changes that arrive while the chart is not visible are dropped; only a visible
        /// chart calls RestartDataFeed, and neither argument is read.
        /// </summary>
        private void YesterdayVolumeTopten_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// This is the same sequence as in YesterdayHighAmp: the awaited trade time is copied onto
        /// each IDatetimeSettable pack before StartAsync, so none of them starts without a date.
        /// </summary>
        private async void YesterdayVolumeTopten_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            var tradeTime = await BusinessDataExtension.RequestTradeTime();
            foreach (var series in packs)
            {
                if (series is IDatetimeSettable seriesWhichContainDatetime)
                    seriesWhichContainDatetime.Datetime = tradeTime;
            }
            await StartAsync(packs);
        }
    }
}

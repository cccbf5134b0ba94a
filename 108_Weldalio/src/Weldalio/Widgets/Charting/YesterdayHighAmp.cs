/*
 * Builds a chart of two percentage-change lines that share one bottom time axis and one right-hand
 * percent axis, with one line for each of two fixed securities. The constructor creates the axes
 * and the line visuals, and wraps each visual in a TrendPercentagePack bound to its security. It
 * then registers the axes and packs with the base ChartPack and appends two response pipelines.
 * When the base raises OnStartup, the handler fetches a trade time, gives it to every pack that
 * accepts a date, and only then starts the packs.
 */
using Weldalio.Sdk;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using GalvoLin;
using Weldalio.UI;
using Weldalio.Widgets.Analysis;

namespace Weldalio.Widgets.Charting
{
    public class YesterdayHighAmp : ChartPack
    {
        private DateTimeAxis axisX;
        private PolyLineSeriesVisual lineSeries;
        private PolyLineSeriesVisual lineSeries2;
        private ContinuousAxis axisY;
        private Security security_amp;
        private Security security_Hs;

        public YesterdayHighAmp()
        {
            // The bottom axis labels only hour and minute, so a point at 09:35 reads 09:35 and the
            // date is not shown.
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
                Name = "昨日高振幅",
                BrushKey = BrushKeys.Blue6,
            };

            lineSeries2 = new PolyLineSeriesVisual()
            {
                Name = "上证指数",
                BrushKey = BrushKeys.Yellow8,
            };

            // P02 renders a ratio as a percent with two decimals, so a change of 0.0123 is
            // labelled as 1.23 percent.
            axisY = new ContinuousAxis(GalvoLin.Abstractions.AxisPosition.Right)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme(@"{0:P02}"),
                ShowGridLine = true,
                SplitNum = 4
            };

            security_amp = new Security(Markets.JalsavanIndex, new Code("883906"));
            security_Hs = new Security(Markets.USHI, new Code("1A0001"));

            this.Name = "昨日高振幅";

            // Each pack drives exactly one of the line visuals created above, so the visual's name
            // and brush belong to the security assigned here.
            TrendPercentagePack percentagePack = new TrendPercentagePack(lineSeries)
            {
                Security = security_amp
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
            // The minute-time pipeline is given the same axisX instance registered above, so it
            // works on the axis this chart actually shows.
            base.AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            base.AddResponsePipline(new DataHeaderDefaultPipline());
            OnStartup += YesterdayHighAmp_OnStartup;

        }

        /// <summary>
        /// The trade time is awaited first and set on every pack implementing IDatetimeSettable
        /// before StartAsync, so no such pack starts without it; packs without that interface are
        /// started unchanged.
        /// </summary>
        private async void YesterdayHighAmp_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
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

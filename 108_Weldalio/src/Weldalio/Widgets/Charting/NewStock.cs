/*
 * Plots a blue and a yellow percentage line, each from a TrendPercentagePack whose security is
 * fixed in the constructor. The lines share a minute-time X axis and a percent Y axis with four
 * splits. Startup awaits the trade time, passes it to every pack that accepts a datetime, and then
 * starts the packs. Market changes restart the feed only while the chart is visible.
 */
using System;
using System.Collections.Generic;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Widgets.Templates;

namespace Weldalio.Widgets.Charting
{
    public class NewStock : GalvoLin.Charting.ChartPack
    {
        DateTimeAxis axisX;
        PolyLineSeriesVisual lineSeries1;

        PolyLineSeriesVisual lineSeries2;
        ContinuousAxis axisY;
        Security security_leader;
        Security security_Hs;


        public NewStock()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true,
            };
            lineSeries1 = new PolyLineSeriesVisual { Name = "近端次新股", BrushKey = BrushKeys.Blue6 };
            lineSeries2 = new PolyLineSeriesVisual { Name = "上证指数", BrushKey = BrushKeys.Yellow8 };


            // {0:P02} shows fractions as percentages, so 0.015 displays as about 1.50%.
            axisY = new ContinuousAxis(AxisPosition.Right) { ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"), ShowGridLine = true, SplitNum = 4 };
            security_leader = new Security("URFI", new Code("883907"));
            security_Hs = new Security("USHI", new Code("1A0001"));

            this.Name = "近端次新股";


            TrendPercentagePack trendPack1 = new TrendPercentagePack(new SeriesVisual[] { lineSeries1 });
            trendPack1.Security = security_leader;

            TrendPercentagePack trendPack2 = new TrendPercentagePack(new SeriesVisual[] { lineSeries2 });
            trendPack2.Security = security_Hs;

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(trendPack1);
            AddSeriesPack(trendPack2);
            ChartTemplate = new DefaultChartTemplate(this);


            // The X-axis pipeline gets axisX and the symmetry pipeline gets axisY, so each adjusts
            // the axis it was built with.
            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            AddResponsePipline(new YAxisSymmetry(axisY));

            OnStartup += NewStock_OnStartup;
            OnMarketChanged += NewStock_OnMarketChanged;
        }

        private void NewStock_OnMarketChanged(ChartPack arg1, string arg2)
        {
            // Charts that are not visible skip the restart. This handler uses RestartDataFeed
            // rather than separate stop and start calls.
            if (this.IsVisible)
            {
                this.RestartDataFeed();
            }
        }

        private async void NewStock_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            // Awaited before StartAsync so each IDatetimeSettable pack already holds the trade
            // time when it starts.
            var dt = await BusinessDataExtension.RequestTradeTime();
            foreach (var pack in packs)
            {
                if (pack is IDatetimeSettable datetimeSettable)
                {
                    datetimeSettable.Datetime = dt;
                }   
            }
            await this.StartAsync(packs);
        }
    }

}

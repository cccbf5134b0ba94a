/*
 * Plots two percentage trend lines on a shared minute-time X axis and one Y axis. Each line is fed
 * by its own TrendPercentagePack, bound to a security fixed in the constructor. Startup first
 * awaits the trade time and writes it into every pack that accepts a datetime, then starts the
 * packs. A market change restarts the feed, but only while the chart is visible.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Widgets.Templates;
using Weldalio.Sdk;

namespace Weldalio.Widgets.Charting
{
    public class MoneyEffectDrawing : ChartPack
    {
        DateTimeAxis axisX;
        PolyLineSeriesVisual lineSeries;

        PolyLineSeriesVisual lineSeries2;
        ContinuousAxis axisY;
        Security security;
        Security security_Hs;


        public MoneyEffectDrawing()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true,
            };
            lineSeries = new PolyLineSeriesVisual { Name = "昨日涨停个股", BrushKey = BrushKeys.Blue6 };
           lineSeries2 = new PolyLineSeriesVisual { Name = "上证指数", BrushKey = BrushKeys.Yellow8 };

            axisY = new ContinuousAxis(AxisPosition.Right) { ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"), ShowGridLine = true, SplitNum = 4 };
            // Both securities are fixed here and the class exposes no setter, so this chart always
            // shows the same two lines.
            security = new Security("URFI", new Code("883900"));
            security_Hs = new Security("USHI", new Code("1A0001"));

            this.Name = "昨日涨停个股";


            // Each pack gets its own one-element series array, so each security drives exactly one
            // line.
            TrendPercentagePack trendPack = new TrendPercentagePack(new SeriesVisual[] { lineSeries });
            trendPack.Security = security;

            TrendPercentagePack trendPack2 = new TrendPercentagePack(new SeriesVisual[] { lineSeries2 });
            trendPack2.Security = security_Hs;

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(trendPack);
            AddSeriesPack(trendPack2);
            this.ChartTemplate = new DefaultChartTemplate(this)
            {
                Description = "统计昨日涨停股（剔除新股）今日表现。指标反映短期资金追涨后次日收益，当活跃资金短期获得较大收益时，能刺激市场吸引资金；反之则交投下降，市场趋于弱势。"
            };

            // These pipelines are registered after the packs. They set up the X axis for trade
            // minutes, add a data header, and pass axisY to the symmetry pipeline.
            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());

            AddResponsePipline(new YAxisSymmetry(axisY));

            OnStartup += MoneyEffectDrawing_OnStartup;
            OnMarketChanged += MoneyEffectDrawing_OnMarketChanged;
        }

        private void MoneyEffectDrawing_OnMarketChanged(ChartPack arg1, string arg2)
        {
            // Charts that are not visible ignore market changes; a visible one stops its feed and
            // then starts it again.
            if (this.IsVisible)
            {
                this.StopDataFeed();
                this.StartDataFeed();
            }
        }

        private async void MoneyEffectDrawing_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            // The trade time is awaited before StartAsync so the packs hold it before they start.
            // Packs that do not implement IDatetimeSettable are left unchanged.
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

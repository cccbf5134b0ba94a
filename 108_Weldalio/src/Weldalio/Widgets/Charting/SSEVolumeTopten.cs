/*
 * Builds a chart of two line series, each plotting one security's trend as a percentage on a
 * shared left axis against a time-of-day bottom axis. The constructor wires axes, series packs,
 * template and response pipelines, then subscribes two handlers. On startup the current trade time
 * is fetched and pushed into every pack that accepts a datetime before the packs are started. A
 * market change restarts the data feed only while the chart is visible.
 */
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets.Charting
{
    public class SSEVolumeTopten : ChartPack
    {
        DateTimeAxis axisX;
        PolyLineSeriesVisual lineSeries;
        PolyLineSeriesVisual lineSeries2;

        ContinuousAxis axisY;
        Security security_hgt;
        Security security_Hs;
        public SSEVolumeTopten()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true,
            };

            lineSeries = new PolyLineSeriesVisual()
            {
                Name = "沪股通成交前十",
                BrushKey = BrushKeys.Blue6,
            };

            lineSeries2 = new PolyLineSeriesVisual()
            {
                Name = "上证指数",
                BrushKey = BrushKeys.Yellow8
            };

            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"),
                ShowGridLine = true,
                SplitNum = 4
            };


            security_hgt = new Security("URFI", new Code("883908"));
            security_Hs = new Security("USHI", new Code("1A0001"));

            Name = "沪股通成交前十";
            // Each pack binds one line series to one security, so the series must be constructed
            // before this point.
            var pack1 = new TrendPercentagePack(lineSeries)
            { Security = security_hgt };

            var pack2 = new TrendPercentagePack(lineSeries2)
            { Security = security_Hs };

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(pack1);
            AddSeriesPack(pack2);
            ChartTemplate = new DefaultChartTemplate(this);
            // The bottom axis is handed to this pipeline so it can act on that axis when responses
            // arrive.
            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());


            OnStartup += SSEVolumeTopten_OnStartup;
            OnMarketChanged += SSEVolumeTopten_OnMarketChanged;

        }

        private void SSEVolumeTopten_OnMarketChanged(ChartPack arg1, string arg2)
        {
            // A hidden chart skips the restart.
            if (IsVisible)
            {
                RestartDataFeed();
            }
        }

        private async void SSEVolumeTopten_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            var currDatetime = await BusinessDataExtension.RequestTradeTime();
            foreach (var item in packs)
            {
                // Packs that do not implement the interface are started without a datetime.
                if (item is IDatetimeSettable datetimeSettable)
                {
                    datetimeSettable.Datetime = currDatetime;
                }
            }
            // Starting happens only after every settable pack has received the awaited trade time.
            await StartAsync(packs);
        }
    }
}

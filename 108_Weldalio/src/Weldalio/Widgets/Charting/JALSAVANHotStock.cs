/*
 * Builds an intraday chart comparing two securities as percentage trends on a shared time axis.
 * The constructor gives each line its own TrendPercentagePack and security, then registers the
 * axes, packs, template and two response pipelines with the base ChartPack, and subscribes to the
 * startup and market-change events. On startup the trade time is awaited once and copied into
 * every pack that accepts a date, and only after that are the packs started. A market change
 * restarts the feed, but only while the chart is visible.
 */
using Weldalio.Util;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Widgets.Charting
{
    public class JALSAVANHotStock : ChartPack
    {
        DateTimeAxis axisX;
        PolyLineSeriesVisual lineSeries;
        PolyLineSeriesVisual lineSeries2;

        ContinuousAxis axisY;

        Core.Security security_hot;
        Core.Security security_Hs;


        public JALSAVANHotStock()
        {
            // axisX is formatted as hours and minutes and is also handed to the
            // XAxisSecurityTradeMinuteTime pipeline registered below.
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
                Name = "昨日热门100",
                BrushKey = UI.BrushKeys.Blue6
            };

            lineSeries2 = new PolyLineSeriesVisual()
            {
                Name = "上证指数",
                BrushKey = UI.BrushKeys.Yellow8
            };


            // The percent format multiplies by 100 and keeps two decimals, so 0.0123 shows as
            // 1.23%. SplitNum gives four divisions.
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"),
                ShowGridLine = true,
                SplitNum = 4,
            };

            security_hot = new Core.Security("URFI", new Core.Code("883910"));
            security_Hs = new Core.Security("USHI", new Core.Code("1A0001"));

            Name = "同花顺热门股";

            // Each pack ties one series visual to one security. This one drives the blue line, and
            // pack_Hs drives the yellow line.
            var pack_hot = new TrendPercentagePack(lineSeries)
            {
                Security = security_hot,
            };

            var pack_Hs = new TrendPercentagePack(lineSeries2)
            {
                Security = security_Hs,
            };

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(pack_hot);
            AddSeriesPack(pack_Hs);

            ChartTemplate = new DefaultChartTemplate(this);

            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());

            // In this class StartAsync is called only from this handler, so without it no pack
            // gets a date or starts.
            OnStartup += JALSAVANHotStock_OnStartup;      // 必须设置此项
            OnMarketChanged += JALSAVANHotStock_OnMarketChanged;
        }

        /// <summary>
        /// Both arguments are ignored. A hidden chart is left as it is.
        /// </summary>
        private void JALSAVANHotStock_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// The foreach runs only after the awaited trade time arrives, so the dates are set before
        /// StartAsync. Packs that don't implement IDatetimeSettable start without a date.
        /// </summary>
        private async void JALSAVANHotStock_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            var tradeTime = await BusinessDataExtension.RequestTradeTime();
            foreach (var p in packs)
            {
                if (p is IDatetimeSettable datatime)
                {
                    datatime.Datetime = tradeTime;
                }
            }

            // 开始
            await StartAsync(packs);
        }
    }
}

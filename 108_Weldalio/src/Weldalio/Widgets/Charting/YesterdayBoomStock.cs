/*
 * Builds an intraday two-line chart that plots one security's percentage trend against a reference
 * index on a minute-time axis. The constructor wires each line to a TrendPercentagePack and
 * registers the axes and packs. It also gives the default template a description text and adds
 * three response pipelines, the last one bound to the Y axis. On startup the trade time is
 * awaited, written into every pack implementing IDatetimeSettable, and only then are the packs
 * started. Market changes stop and restart the feed only while the chart is visible.
 */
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
    public class YesterdayBoomStock : ChartPack
    {
        DateTimeAxis axisX;

        PolyLineSeriesVisual lineSeries;
        PolyLineSeriesVisual lineSeries2;

        ContinuousAxis axisY;

        Core.Security security_boom;
        Core.Security security_Hs;


        public YesterdayBoomStock()
        {
            // axisX formats labels as hours and minutes and is also handed to the
            // XAxisSecurityTradeMinuteTime pipeline.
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
                Name = "昨日炸板个股",
                BrushKey = UI.BrushKeys.Blue6
            };

            lineSeries2 = new PolyLineSeriesVisual()
            {
                Name = "上证指数",
                BrushKey = UI.BrushKeys.Yellow8
            };


            // The percent format keeps two decimals, so -0.008 shows as -0.80%. The same axisY
            // goes to YAxisSymmetry below.
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"),
                ShowGridLine = true,
                SplitNum = 4,
            };

            security_boom = new Core.Security("URFI", new Core.Code("883918"));
            security_Hs = new Core.Security("USHI", new Core.Code("1A0001"));

            Name = "昨日炸板个股";

            // pack_boom drives the blue line and pack_Hs drives the yellow line.
            var pack_boom = new TrendPercentagePack(lineSeries)
            {
                Security = security_boom,
            };

            var pack_Hs = new TrendPercentagePack(lineSeries2)
            {
                Security = security_Hs,
            };

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(pack_boom);
            AddSeriesPack(pack_Hs);

            // This is the only chart in this group whose template gets a Description. The text
            // explains the indicator to the user.
            ChartTemplate = new DefaultChartTemplate(this)
            {
                Description = "统计昨日炸板股（剔除新股）今日表现。指标反应短期资金追涨后当日炸板次数收益，当活跃资金短期获得较大收益时，能刺激市场吸引资金；反之则交投下降，市场趋于弱势。"
            };

            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            // YAxisSymmetry is registered after the X axis and header pipelines and works on
            // axisY. WeightExpression and YesterdayTopten don't add it.
            AddResponsePipline(new YAxisSymmetry(axisY));

            // Without this handler no pack receives the trade date or is started by this class.
            OnStartup += YesterdayBoomStock_OnStartup;      // 必须设置此项
            OnMarketChanged += YesterdayBoomStock_OnMarketChanged;
        }

        /// <summary>
        /// The arguments are unused. The feed is stopped before it starts again, and a hidden chart
        /// keeps its state.
        /// </summary>
        private void YesterdayBoomStock_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                StopDataFeed(); StartDataFeed();
            }
        }

        /// <summary>
        /// Dates are assigned only after the trade time is awaited, so StartAsync sees packs that
        /// are already configured.
        /// </summary>
        private async void YesterdayBoomStock_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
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

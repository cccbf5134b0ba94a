/*
 * Builds an intraday chart of three securities, each plotted as a percentage trend on a shared
 * hour-and-minute axis. The constructor gives every line a TrendPercentagePack and security,
 * registers one Y axis, one X axis and three packs, sets the default template and adds two
 * response pipelines. On startup the trade time is awaited and copied into each date-aware pack
 * before StartAsync runs. A market change stops and then starts the feed, but only while the chart
 * is visible. Unlike the other charts here, the X axis does not set IsGridLineClose.
 */
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;
using Weldalio.Util;

namespace Weldalio.Widgets.Charting
{
    public class WeightExpression : ChartPack
    {
        DateTimeAxis axisX;

        PolyLineSeriesVisual lineSeries;
        PolyLineSeriesVisual lineSeries2;
        PolyLineSeriesVisual lineSeries3;

        ContinuousAxis axisY;

        Core.Security security_hs300;
        Core.Security security_zxp;
        Core.Security security_Hs;


        public WeightExpression()
        {
            // axisX is also passed to the XAxisSecurityTradeMinuteTime pipeline below.
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine = true,
            };

            lineSeries = new PolyLineSeriesVisual()
            {
                Name = "权重",
                BrushKey = UI.BrushKeys.Blue6
            };

            lineSeries2 = new PolyLineSeriesVisual()
            {
                Name = "中小盘",
                BrushKey = UI.BrushKeys.Yellow8
            };
            
            lineSeries3 = new PolyLineSeriesVisual()
            {
                Name = "上证指数",
                BrushKey = UI.BrushKeys.Purple6
            };


            // The percent format with two decimals turns 0.015 into 1.50%. SplitNum sets four
            // divisions.
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"),
                ShowGridLine = true,
                SplitNum = 4,
            };

            // security_Hs uses the same market and code as the second line in the other charts, so
            // all of them share this reference line.
            security_hs300 = new Core.Security("USHI", new Core.Code("1B0300"));
            security_zxp = new Core.Security("USZI", new Core.Code("399401"));
            security_Hs = new Core.Security("USHI", new Core.Code("1A0001"));

            Name = "权重表现";

            // The packs map lineSeries, lineSeries2 and lineSeries3 one to one to the three
            // securities, in the order they are added below.
            var pack_hs300 = new TrendPercentagePack(lineSeries)
            {
                Security = security_hs300,
            };

            var pack_zxp = new TrendPercentagePack(lineSeries2)
            {
                Security = security_zxp,
            };

            var pack_Hs = new TrendPercentagePack(lineSeries3)
            {
                Security = security_Hs,
            };

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(pack_hs300);
            AddSeriesPack(pack_zxp);
            AddSeriesPack(pack_Hs);

            ChartTemplate = new DefaultChartTemplate(this);

            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());

            // StartAsync is reached only through this handler in this class.
            OnStartup += WeightExpression_OnStartup;      // 必须设置此项
            OnMarketChanged += WeightExpression_OnMarketChanged;
        }

        /// <summary>
        /// The sender and market string are ignored. The feed is stopped before it is started
        /// again, and a hidden chart is not touched.
        /// </summary>
        private void WeightExpression_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                StopDataFeed(); StartDataFeed();
            }
        }

        /// <summary>
        /// The date is assigned before StartAsync, because the loop runs only after the awaited
        /// trade time returns. Packs without IDatetimeSettable are started as they are.
        /// </summary>
        private async void WeightExpression_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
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

/*
 * Builds an intraday chart of two percentage trends, one security against a reference index, on a
 * shared minute-time X axis and a percent Y axis. The constructor binds each line to a
 * TrendPercentagePack and registers the axes, packs and default template. It adds three response
 * pipelines, including YAxisSymmetry on the Y axis. The startup handler awaits the trade time,
 * sets it on every pack that implements IDatetimeSettable, and then starts the packs. A market
 * change calls RestartDataFeed only when the chart is visible.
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
    public class YesterdayChangeHands : ChartPack
    {
        DateTimeAxis axisX;

        PolyLineSeriesVisual lineSeries;
        PolyLineSeriesVisual lineSeries2;

        ContinuousAxis axisY;

        Core.Security security_change;
        Core.Security security_Hs;


        public YesterdayChangeHands()
        {
            // axisX shows hours and minutes and is reused by the XAxisSecurityTradeMinuteTime
            // pipeline below.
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
                Name = "昨日换手前十",
                BrushKey = UI.BrushKeys.Blue6
            };

            lineSeries2 = new PolyLineSeriesVisual()
            {
                Name = "上证指数",
                BrushKey = UI.BrushKeys.Yellow8
            };


            // The percent format with two decimals renders 0.025 as 2.50%, split into four
            // divisions.
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"),
                ShowGridLine = true,
                SplitNum = 4,
            };

            security_change = new Core.Security("URFI", new Core.Code("883905"));
            security_Hs = new Core.Security("USHI", new Core.Code("1A0001"));

            Name = "昨日换手前十";

            // The pack ties the blue line to security_change. pack_Hs ties the yellow line to the
            // reference security.
            var pack_change = new TrendPercentagePack(lineSeries)
            {
                Security = security_change,
            };

            var pack_Hs = new TrendPercentagePack(lineSeries2)
            {
                Security = security_Hs,
            };

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(pack_change);
            AddSeriesPack(pack_Hs);

            ChartTemplate = new DefaultChartTemplate(this);

            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            // The third pipeline, YAxisSymmetry, works on axisY. It is registered after the X axis
            // and header pipelines.
            AddResponsePipline(new YAxisSymmetry(axisY));

            // This handler is the only path in this class that reaches StartAsync.
            OnStartup += YesterdayChangeHands_OnStartup;      // 必须设置此项
            OnMarketChanged += YesterdayChangeHands_OnMarketChanged;
        }

        /// <summary>
        /// The sender and market arguments are ignored. RestartDataFeed is called only while the
        /// chart is visible, so a hidden chart keeps its current feed.
        /// </summary>
        private void YesterdayChangeHands_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// Every IDatetimeSettable pack gets the awaited trade time before StartAsync runs. Other
        /// packs start without one.
        /// </summary>
        private async void YesterdayChangeHands_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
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

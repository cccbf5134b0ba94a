/*
 * Builds an intraday chart comparing one security's percentage trend with a reference index on a
 * shared hour-and-minute axis. The constructor pairs each line with a TrendPercentagePack,
 * registers one Y axis, one X axis and the two packs, and adds the X-axis and header pipelines.
 * Unlike YesterdayBoomStock and YesterdayChangeHands, it adds no YAxisSymmetry pipeline. On
 * startup the trade time is awaited and assigned to each date-aware pack before the packs start. A
 * market change stops and restarts the feed only while the chart is visible.
 */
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
    public class YesterdayTopten : ChartPack
    {
        DateTimeAxis axisX;

        PolyLineSeriesVisual lineSeries;
        PolyLineSeriesVisual lineSeries2;

        ContinuousAxis axisY;

        Core.Security security_fund;
        Core.Security security_Hs;


        public YesterdayTopten()
        {
            // axisX is also given to the XAxisSecurityTradeMinuteTime pipeline registered below.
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
                Name = "昨日资金前十",
                BrushKey = UI.BrushKeys.Blue6
            };

            lineSeries2 = new PolyLineSeriesVisual()
            {
                Name = "上证指数",
                BrushKey = UI.BrushKeys.Yellow8
            };


            // The percent format with two decimals shows 0.031 as 3.10%, and SplitNum sets four
            // divisions.
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"),
                ShowGridLine = true,
                SplitNum = 4,
            };

            security_fund = new Core.Security("URFI", new Core.Code("883901"));
            security_Hs = new Core.Security("USHI", new Core.Code("1A0001"));

            Name = "昨日资金前十";

            // pack_fund feeds the blue line and pack_Hs feeds the yellow reference line.
            var pack_fund = new TrendPercentagePack(lineSeries)
            {
                Security = security_fund,
            };

            var pack_Hs = new TrendPercentagePack(lineSeries2)
            {
                Security = security_Hs,
            };

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(pack_fund);
            AddSeriesPack(pack_Hs);

            ChartTemplate = new DefaultChartTemplate(this);

            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());

            // StartAsync runs only from this handler in this class, so the chart stays empty
            // without it.
            OnStartup += YesterdayTopten_OnStartup;      // 必须设置此项
            OnMarketChanged += YesterdayTopten_OnMarketChanged;
        }

        /// <summary>
        /// Both arguments are ignored. The feed is stopped before it is started again, and nothing
        /// happens while the chart is hidden.
        /// </summary>
        private void YesterdayTopten_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                StopDataFeed(); StartDataFeed();
            }
        }

        /// <summary>
        /// The awaited trade time is assigned to every IDatetimeSettable pack before StartAsync.
        /// Packs without that interface start unchanged.
        /// </summary>
        private async void YesterdayTopten_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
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

using System.Collections.Generic;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// The market strength rating (市场强弱评级) through the trading day: the counts of stocks at the
    /// rise limit, at the fall limit, and the one-word and other rise limits, minute by minute, as
    /// MarketStrengthPack reads them; DataAnalysisFactory makes it for DataAnalysis.Strength.
    /// </summary>
    public class Strength : ChartPack
    {
        DateTimeAxis axisX;

        ContinuousAxis axisY;

        public Strength()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true,
            };

            // One line a count: the pack plots each series from the field of its SeriesType.
            var riseLimit = new PolyLineSeriesVisual() { Name = "涨停家数", BrushKey = BrushKeys.DataRise, SeriesType = QuoteFields.rise_limit_count };
            var fallLimit = new PolyLineSeriesVisual() { Name = "跌停家数", BrushKey = BrushKeys.DataFall, SeriesType = QuoteFields.fall_limit_count };
            var oneWordRiseLimit = new PolyLineSeriesVisual() { Name = "一字涨停家数", BrushKey = BrushKeys.Orange6, SeriesType = QuoteFields.yz_rise_limit_count };
            var otherRiseLimit = new PolyLineSeriesVisual() { Name = "非一字涨停家数", BrushKey = BrushKeys.Blue6, SeriesType = QuoteFields.fyz_rise_limit_count };

            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:F0}"),
                ShowGridLine = true,
                SplitNum = 4
            };

            Name = "市场强弱评级";

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(new MarketStrengthPack(riseLimit, fallLimit, oneWordRiseLimit, otherRiseLimit));
            ChartTemplate = new DefaultChartTemplate(this);

            // The day's trading minutes, from the pack's date.
            AddResponsePipline(new XAxisNormalTimeLine(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            // Counts are never below zero.
            AddResponsePipline(new YAxisHighLow(axisY, BaseSource.Zero));

            OnStartup += Strength_OnStartup;
            OnMarketChanged += Strength_OnMarketChanged;
        }

        private void Strength_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// The pack asks for the trade day's data, so the trade time is fetched first and handed to
        /// every pack that takes a date.
        /// </summary>
        private async void Strength_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            var currDatetime = await BusinessDataExtension.RequestTradeTime();
            foreach (var item in packs)
            {
                if (item is IDatetimeSettable datetimeSettable)
                {
                    datetimeSettable.Datetime = currDatetime;
                }
            }
            await StartAsync(packs);
        }
    }
}

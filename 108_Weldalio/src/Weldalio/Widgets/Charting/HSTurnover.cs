using System.Collections.Generic;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// Bar chart of the Shanghai and Shenzhen turnover (沪深成交额) per day over the last 60 trading
    /// days, as HSTurnoverPack60 sums it; DataAnalysisFactory makes it for DataAnalysis.HSTurnover.
    /// </summary>
    public class HSTurnover : ChartPack
    {
        DateTimeAxis axisX;

        BarSeriesVisual barSeries;

        ContinuousAxis axisY;

        public HSTurnover()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                AxisBrushKey = BrushKeys.L2,
                GridLineBrushKey = BrushKeys.L2,
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM-dd}"),
                IsInterregional = true,
                ShowGridLine = false,
                IsGridLineClose = true,
            };

            barSeries = new BarSeriesVisual
            {
                Name = "沪深成交额",
                BrushKey = BrushKeys.Blue6,
                BarWidth = new System.Windows.GridLength(0.8, System.Windows.GridUnitType.Star),
            };

            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ShowGridLine = true,
                AxisBrushKey = BrushKeys.L2,
                GridLineBrushKey = BrushKeys.L2,
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}"),
                SplitNum = 2,
            };

            Name = "沪深成交额";

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(new HSTurnoverPack60(barSeries));
            ChartTemplate = new DefaultChartTemplate(this);

            // The time axis spans the returned days.
            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            // Turnover is never below zero: the bars stand on a zero base.
            AddResponsePipline(new YAxisHighLow(axisY, BaseSource.Zero));

            OnMarketChanged += HSTurnover_OnMarketChanged;
            OnStartup += HSTurnover_OnStartup;
        }

        async void HSTurnover_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }

        /// <summary>
        /// A market change reloads only while visible.
        /// </summary>
        private void HSTurnover_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
                RestartDataFeed();
        }
    }
}

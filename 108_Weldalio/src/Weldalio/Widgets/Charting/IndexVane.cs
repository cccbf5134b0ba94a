using System.Collections.Generic;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 指数风向标: the market's main indices through the trading day, each as its move against the
    /// previous close on one percentage axis, so their lead and lag show at a glance. The indices are
    /// the three that HSTurnoverPack60 sums for the market (Shanghai, Shenzhen, and the third of its
    /// list). DataAnalysisFactory makes it for DataAnalysis.IndexVane.
    /// </summary>
    public class IndexVane : ChartPack
    {
        DateTimeAxis axisX;

        ContinuousAxis axisY;

        public IndexVane()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true,
            };
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"),
                ShowGridLine = true,
                SplitNum = 4,
            };

            Name = "指数风向标";

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(new TrendPercentagePack(new PolyLineSeriesVisual { Name = "上证指数", BrushKey = UI.BrushKeys.Yellow8 })
            {
                Security = new Core.Security("USHI", new Core.Code("1A0001")),
            });
            AddSeriesPack(new TrendPercentagePack(new PolyLineSeriesVisual { Name = "深证成指", BrushKey = UI.BrushKeys.Blue6 })
            {
                Security = new Core.Security("USZI", new Core.Code("399001")),
            });
            AddSeriesPack(new TrendPercentagePack(new PolyLineSeriesVisual { Name = "北证50", BrushKey = UI.BrushKeys.Orange6 })
            {
                Security = new Core.Security("USTI", new Core.Code("899050")),
            });
            ChartTemplate = new DefaultChartTemplate(this);

            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            // Rises and falls on one scale about zero.
            AddResponsePipline(new YAxisSymmetry(axisY));

            OnStartup += IndexVane_OnStartup;
            OnMarketChanged += IndexVane_OnMarketChanged;
        }

        private void IndexVane_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// The packs ask for the trade day's minutes, so the trade time is fetched first and handed
        /// to each pack.
        /// </summary>
        private async void IndexVane_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            var tradeTime = await BusinessDataExtension.RequestTradeTime();
            foreach (var p in packs)
            {
                if (p is IDatetimeSettable datetimeSettable)
                {
                    datetimeSettable.Datetime = tradeTime;
                }
            }
            await StartAsync(packs);
        }
    }
}

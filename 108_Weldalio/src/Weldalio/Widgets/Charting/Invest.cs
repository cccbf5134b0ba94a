using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Bar chart of how many stocks stand in each price-change band today (涨跌分布), as
    /// MarketUpsAndDowns folds the distribution; rising bands in the rise colour, falling ones in
    /// the fall colour, the flat band orange. DataAnalysisFactory makes it for DataAnalysis.Invest;
    /// like the futures main-contract statistics it reloads once a minute while shown.
    /// </summary>
    public class Invest : ChartPack
    {
        private CategoryAxis axisX;
        private ContinuousAxis axisY;
        private BarSeriesWithSameGapVisual barSeries;
        private System.Timers.Timer timer;

        /// <summary>The band labels under the bars (each band's range in percent).</summary>
        private static readonly Dictionary<QuoteChangeType, string> BandNames = new Dictionary<QuoteChangeType, string>
        {
            { QuoteChangeType.GTEP30, "≥30" },
            { QuoteChangeType.P20_P30, "20~30" },
            { QuoteChangeType.P10_P20, "10~20" },
            { QuoteChangeType.P7_P10, "7~10" },
            { QuoteChangeType.P4_P7, "4~7" },
            { QuoteChangeType.P2_P4, "2~4" },
            { QuoteChangeType.P0_P2, "0~2" },
            { QuoteChangeType.Zero_Left, "0" },
            { QuoteChangeType.N2_N0, "-2~0" },
            { QuoteChangeType.N4_N2, "-4~-2" },
            { QuoteChangeType.N7_N4, "-7~-4" },
            { QuoteChangeType.N10_N7, "-10~-7" },
            { QuoteChangeType.N20_N10, "-20~-10" },
            { QuoteChangeType.N30_N20, "-30~-20" },
            { QuoteChangeType.LTEN30, "≤-30" },
        };

        public Invest()
        {
            axisX = new CategoryAxis(AxisPosition.Bottom)
            {
                Name = "涨跌区间",
                IsInterregional = true,
                ShowGridLine = false,
                IsGridLineClose = true
            };
            // The pack keys its points by the bands' names.
            var scheme = DisplayFormattingFactory.CreateScheme("");
            scheme.TextMappings = BandNames.ToDictionary(it => (IVariable)it.Key.ToString().ToFormatVisualData(), it => it.Value);
            axisX.ValueDisplayScheme = scheme;
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:F0}")
            };
            // MarketUpsAndDowns gives its data to the series typed by a band.
            barSeries = new BarSeriesWithSameGapVisual
            {
                Name = "涨跌分布",
                SeriesType = QuoteChangeType.Zero_Left
            };
            barSeries.AddGroup(new DataGroup { GroupCondition = (x, y) => BandSign(x) > 0, Name = "涨" });
            barSeries.AddGroup(new DataGroup { GroupCondition = (x, y) => BandSign(x) == 0, Name = "平" });
            barSeries.AddGroup(new DataGroup { GroupCondition = (x, y) => BandSign(x) < 0, Name = "跌" });
            barSeries.Fill = groups =>
            {
                if (groups.TryGetValue("", out var group))
                {
                    if (group.Name == "涨")
                        return BrushKeys.DataRise;
                    if (group.Name == "跌")
                        return BrushKeys.DataFall;
                    if (group.Name == "平")
                        return BrushKeys.Orange6;
                }
                return BrushKeys.C1;
            };

            Name = "涨跌分布";

            AddXAxis(axisX);
            AddYAxis(axisY);
            AddSeriesPack(new MarketUpsAndDowns(barSeries));
            ChartTemplate = new DefaultChartTemplate(this);

            AddResponsePipline(new DataHeaderGroupSum());
            // Counts are never negative: the bars stand on zero.
            AddResponsePipline(new YAxisHighLow(axisY, BaseSource.Zero));

            OnStartup += Invest_OnStartup;
            OnShutDown += Invest_OnShutDown;
            OnMarketChanged += Invest_OnMarketChanged;
        }

        /// <summary>
        /// 1 for a rising band, -1 for a falling one, 0 for the flat band (or a key that names no band).
        /// </summary>
        public static int BandSign(IVariable variable)
        {
            if (!(variable is Value<string> name) || !Enum.TryParse(name.Data, out QuoteChangeType band))
                return 0;
            if (band < QuoteChangeType.Zero_Left)
                return 1;
            return band > QuoteChangeType.Zero_Left ? -1 : 0;
        }

        private async void Invest_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            timer?.Stop();
            timer = new System.Timers.Timer(60000);
            timer.Elapsed += async (sender, e) => await StartAsync(packs);
            timer.Start();
            await StartAsync(packs);
        }

        private void Invest_OnShutDown(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            timer?.Stop();
            timer = null;
        }

        private void Invest_OnMarketChanged(ChartPack chart, string market)
        {
            if (IsVisible)
                RestartDataFeed();
        }
    }
}

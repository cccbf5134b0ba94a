using System.Collections.Generic;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 关注度图: a block's daily attention against the A-share average, the ChartPack form of
    /// AttentionChartContainer. DataAnalysisFactory makes it for DataAnalysis.Attention; the
    /// recommendation result page (V2ResultPage) hands it the block through IKycBlockSettable.
    /// </summary>
    public class Attention : ChartPack, IKycBlockSettable
    {
        private DateTimeAxis axisX;
        private ContinuousAxis axisY;
        private AttentionPack blockPack;

        public Attention()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:yyyy/MM}"),
                IsInterregional = true,
                ShowGridLine = false,
                IsGridLineClose = true,
            };
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:G4}万"),
                SplitNum = 4,
            };
            var blockLine = new PolyLineSeriesVisual { Name = "概念关注度", BrushKey = BrushKeys.DataRise };
            var marketLine = new PolyLineSeriesVisual { Name = "A股平均关注度", BrushKey = IndexedPalette.IndexToBrushKey(6) };

            Name = "关注度";
            blockPack = new AttentionPack(blockLine);

            AddXAxis(axisX);
            AddYAxis(axisY);
            AddSeriesPack(blockPack);
            AddSeriesPack(new AttentionPack(marketLine) { IsMarket = true });
            ChartTemplate = new DefaultChartTemplate(this);

            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            OnStartup += Attention_OnStartup;
        }

        private async void Attention_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }

        /// <summary>True: the upper line shows the market's average too (a market block).</summary>
        public bool IsMarket
        {
            get => blockPack.IsMarket;
            set => blockPack.IsMarket = value;
        }

        /// <summary>
        /// A new block reloads the chart while it is shown; an empty or unchanged id is ignored.
        /// </summary>
        public string BlockId
        {
            get => blockPack.BlockId;
            set
            {
                if (string.IsNullOrEmpty(value) || value == blockPack.BlockId)
                    return;
                blockPack.BlockId = value;
                StopDataFeed();
                if (IsVisible)
                    StartDataFeed();
            }
        }
    }
}

using System.Collections.Generic;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 历史高点: a security's daily closes (MiniCandle's CandlePack60, its last 60 days) with its
    /// historical peak, the highest close up to each day (HistoricalPeakPack), as two lines.
    /// DataAnalysisFactory makes it for DataAnalysis.HistoricalPeak; the host hands it the security.
    /// </summary>
    public class HistoricalPeak : ChartPack, ISecuritySettable
    {
        DateTimeAxis axisX;
        ContinuousAxis axisY;
        CandlePack60 closePack;
        HistoricalPeakPack peakPack;
        Security _security;

        public HistoricalPeak()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM-dd}"),
                IsInterregional = false,
                ShowGridLine = false,
                IsGridLineClose = true,
            };
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                Name = "数据",
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}"),
                SplitNum = 2,
            };
            _security = Security.BadSecurity;
            Name = "历史高点";

            closePack = new CandlePack60(new PolyLineSeriesVisual { Name = "收盘价", BrushKey = BrushKeys.Blue6 }) { security = _security };
            peakPack = new HistoricalPeakPack(new PolyLineSeriesVisual { Name = "历史高点", BrushKey = BrushKeys.DataRise }) { security = _security };

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(closePack);
            AddSeriesPack(peakPack);
            ChartTemplate = new DefaultChartTemplate(this);

            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            OnStartup += HistoricalPeak_OnStartup;
        }

        private async void HistoricalPeak_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }

        /// <summary>
        /// A null, bad or unchanged security is ignored; a new one reloads the chart while it is shown.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (Security.IsNullOrBad(value) || value.Equals(_security))
                    return;
                closePack.security = value;
                peakPack.security = value;
                _security = value;
                StopDataFeed();
                if (IsVisible)
                    StartDataFeed();
            }
        }
    }
}

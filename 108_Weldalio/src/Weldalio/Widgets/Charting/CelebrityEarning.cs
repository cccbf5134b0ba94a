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
    /// 名人收益: the earning of a celebrity's pick (the security the host hands it) through the
    /// trading day, as its move against the previous close beside the Shanghai index's
    /// (TrendPercentagePack, as YesterdayBoomStock sets a basket against the index). The pick's own
    /// move is its earning.
    /// DataAnalysisFactory makes it for DataAnalysis.CelebrityEarning.
    /// </summary>
    public class CelebrityEarning : ChartPack, ISecuritySettable
    {
        DateTimeAxis axisX;
        ContinuousAxis axisY;
        TrendPercentagePack pickPack;
        Security _security;

        public CelebrityEarning()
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
            _security = Security.BadSecurity;
            Name = "名人收益";

            pickPack = new TrendPercentagePack(new PolyLineSeriesVisual { Name = "收益", BrushKey = BrushKeys.Blue6 }) { Security = _security };
            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(pickPack);
            AddSeriesPack(new TrendPercentagePack(new PolyLineSeriesVisual { Name = "上证指数", BrushKey = BrushKeys.Yellow8 })
            {
                Security = new Security("USHI", new Code("1A0001")),
            });
            ChartTemplate = new DefaultChartTemplate(this);

            AddResponsePipline(new XAxisSecurityTradeMinuteTime(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            AddResponsePipline(new YAxisSymmetry(axisY));
            OnStartup += CelebrityEarning_OnStartup;
        }

        /// <summary>
        /// The packs ask for the trade day's minutes, so the trade time is fetched first.
        /// </summary>
        private async void CelebrityEarning_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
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
                pickPack.Security = value;
                _security = value;
                StopDataFeed();
                if (IsVisible)
                    StartDataFeed();
            }
        }
    }
}

using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Widgets.Templates;
using Weldalio.Sdk;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// A security's own Stock Connect net buying, summed over the days (its running total, the
    /// cumulative form of LgtMoney): NorthLgtCumulative's chart on LGTPack's security mode (Part).
    /// DataAnalysisFactory makes it for DataAnalysis.LgtCumulative (the grid cells' and header tags'
    /// Stock Connect pop-ups, which hand it the security).
    /// </summary>
    public class LgtCumulative : ChartPack, ISecuritySettable
    {
        DateTimeAxis axisX;
        LineSeriesVisual lineSeries;
        ContinuousAxis axisY;
        Security _security;

        public LgtCumulative()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM-dd}"),
                IsInterregional = false,
                ShowGridLine = false,
                IsGridLineClose = true,
            };
            lineSeries = new PolyLineSeriesVisual { Name = "陆股通资金（累计净买入）", BrushKey = BrushKeys.Blue6 };
            // Self-judging number format with four significant digits, for cumulative values whose
            // size varies widely.
            axisY = new ContinuousAxis(AxisPosition.Right)
            {
                Name = "数据",
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}"),
                SplitNum = 2
            }; 

            _security = Security.BadSecurity;
            this.Name = "陆股通资金40累计净买入41";

            // The pack is built from the bad placeholder; the Security setter replaces it later.
            Lgtpack = new LGTPack(new SeriesVisual[] { lineSeries });
            Lgtpack.security = _security; 
            Lgtpack.type = LGTType.ZJLJ;
            Lgtpack.mode = DataMode.Part;
            // Set once at construction time and never refreshed by the code here.
            Lgtpack.Datetime = DateTime.Now;

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(Lgtpack);
            HSGTSpecialTemplate template = new HSGTSpecialTemplate(this);
            ChartTemplate = template;

            // The X axis is labelled only at its first and last time points.
            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());

            this.OnStartup += LgtCumulative_OnStartup;

        }

        private async void LgtCumulative_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await this.StartAsync(packs);
        }

        public LGTPack Lgtpack { get; set; }

        public Security Security
        {
            get => _security;
            set
            {
                if (Security.IsNullOrBad(value))
                {
                    return;
                }

                if (value.Equals(this._security))
                {
                    return;
                }
                // The pack gets the new security before the feed restarts, so the restart requests
                // data for it.
                Lgtpack.security = value;

                this._security = value;
                this.StopDataFeed();
                // When hidden, the feed is stopped and stays stopped; the new security is stored,
                // but it loads only after a later StartDataFeed or startup.
                if (this.IsVisible == false)
                {
                    return;
                }
                this.StartDataFeed();
            }
        }
    }
}

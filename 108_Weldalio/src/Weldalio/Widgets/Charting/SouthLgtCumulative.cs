/*
 * Charts the cumulative southbound net-buy line from one LGTPack of type ZJLJ in DataMode.South,
 * dated at construction time. Startup awaits StartAsync on the packs. The Security setter passes a
 * new security to the pack and stops the feed, restarting it only while the chart is visible.
 */
using System;
using System.Collections.Generic;
using GalvoLin;
using Weldalio.Widgets.Analysis.Piplines;
using GalvoLin.Abstractions;
using Weldalio.Widgets.Templates;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Widgets.SeriesPacks;

namespace Weldalio.Widgets.Charting
{
    public class SouthLgtCumulative: ChartPack, ISecuritySettable
    {
        private DateTimeAxis axisX;
        private LineSeriesVisual lineSeries;
        private ContinuousAxis axisY;
        private Security _security;
        public SouthLgtCumulative()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM-dd}", null),
                IsInterregional = false,
                ShowGridLine = false,
                IsGridLineClose = true
            };

            lineSeries = new PolyLineSeriesVisual
            {
                Name = "港股通资金",
                BrushKey = BrushKeys.Blue6
            };

            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                Name = "数据",
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}", null),
                SplitNum = 2
            };

            // Starts as BadSecurity. The setter rejects bad values, so once a real security is
            // assigned it cannot go back to bad.
            _security = Security.BadSecurity;

            // "40" and "41" are the parenthesis markers that HSGTSpecialTemplate.CreateLayout
            // replaces. This chart uses DefaultChartTemplate.
            Name = "港股通资金40累计净买入41";

            Lgtpack = new LGTPack(new SeriesVisual[] { lineSeries });
            Lgtpack.security = _security;
            Lgtpack.type = LGTType.ZJLJ;
            Lgtpack.mode = DataMode.South;
            // Datetime is fixed at construction time and nothing in this class updates it later.
            Lgtpack.Datetime = DateTime.Now;

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(Lgtpack);

            var chartTemplate = new DefaultChartTemplate(this);

            ChartTemplate = chartTemplate;
            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            OnStartup += SouthLgtCumulative_OnStartup;
        }

        private async void SouthLgtCumulative_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }
        /// <summary>
        /// Public and settable. The Security setter writes through this property, so it must hold a
        /// pack before any security is set.
        /// </summary>
        public LGTPack Lgtpack
        {
            set;get;
        }
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // Null or bad values and the security already held are ignored without a restart.
                // Otherwise the pack gets the value before the feed stops, and the feed restarts
                // only while visible.
                if (Security.IsNullOrBad(value))
                    return;

                if (value.Equals(_security))
                    return;

                Lgtpack.security = value;
                _security = value;
                StopDataFeed();
                if (!IsVisible)
                    return;

                StartDataFeed();
            }
        }
    }
}

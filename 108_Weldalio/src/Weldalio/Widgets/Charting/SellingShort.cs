/*
 * Charts one line from an RQYEpack for a single security, with month-day ticks on the time axis.
 * The constructor gives the pack a fixed default security. Startup awaits StartAsync on the packs.
 * A market change, or a new value set through Security, stops the feed and restarts it when the
 * chart is visible.
 */
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using System;
using System.Collections.Generic;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.DataModel;

namespace Weldalio.Widgets.Charting
{
    public class SellingShort : ChartPack, ISecuritySettable
    {
        private DateTimeAxis axisX;
        private LineSeriesVisual lineSeries;
        private ContinuousAxis axisY;
        private SeriesPacks.RQYEpack rqyepack;
        private Security _security;

        public SellingShort()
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
                Name = "融券余额",
                BrushKey = Weldalio.UI.BrushKeys.Blue6
            };

            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}", null),
                SplitNum = 2
            };

            // The default security is created before the pack so the pack has a security even if
            // no caller ever sets Security.
            _security = new Security("USHI", new Code("1A0001"));

            Name = "融券余额";

            rqyepack = new SeriesPacks.RQYEpack(new SeriesVisual[] { lineSeries });
            rqyepack.security = _security;

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(rqyepack);

            var chartTemplate = new DefaultChartTemplate(this);

            ChartTemplate = chartTemplate;

            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            OnStartup += SellingShort_OnStartup;

            OnMarketChanged += SellingShort_OnMarketChanged;
        }
        private void SellingShort_OnMarketChanged(ChartPack arg1, string arg2)
        {
            // Only a visible chart restarts on a market change.
            if (IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }
        }

        private async void SellingShort_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }
        /// <summary>
        /// Null, bad and equal values are ignored, so setting the current security again causes no
        /// refetch. The pack gets the new security before StopDataFeed, so a restart uses it. The
        /// feed stops even when hidden but restarts only while visible.
        /// </summary>
        public Security Security
        {
            set
            {
                if (Security.IsNullOrBad(value))
                    return;
                if (value.Equals(_security))
                    return;

                rqyepack.security = value;
                _security = value;
                StopDataFeed();
                if (!IsVisible)
                    return;

                StartDataFeed();
            }
            get
            {
                return _security;
            }
        }
    }
}

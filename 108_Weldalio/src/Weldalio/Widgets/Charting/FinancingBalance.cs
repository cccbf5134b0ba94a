/*
 * Draws a security's financing balance as a line over dates on one left value axis. The RZYEpack
 * feeds the line. It starts with a fixed default security and with the server time read during
 * construction. The Security setter swaps the pack's security and restarts the feed, and a market
 * change restarts it while the control is visible.
 */
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Widgets.Templates;
using Weldalio.UI;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using System;
using GalvoLin.Interactions;
using Weldalio.Context;

namespace Weldalio.Widgets.Charting
{
    public class FinancingBalance : ChartPack, ISecuritySettable
    {
        DateTimeAxis axisX;

        LineSeriesVisual lineSeries; 

        ContinuousAxis axisY;

        Security _security;

        RZYEpack rzyepack;

        public FinancingBalance()
        {
            // Not interregional, so each point is placed at its own date rather than at an
            // interval position, with month-day labels.
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",

                AxisBrushKey = BrushKeys.L2,

                GridLineBrushKey = BrushKeys.L2,

                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM-dd}"),

                IsInterregional = false,

                ShowGridLine = false,

                //不画边缘的坐标线
                IsGridLineClose = true,
            };

            lineSeries = new PolyLineSeriesVisual()
            {
                Name = "融资余额",

                BrushKey = BrushKeys.Blue6,
            };

            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ShowGridLine = true,

                AxisBrushKey = BrushKeys.L2,

                GridLineBrushKey = BrushKeys.L2,

                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}"),

                SplitNum = 2,
            };

            // The default security stays in use until the setter receives a valid, different one.
            _security = new Security("USHI", new Code("1A0001"));

            this.Name = "融资余额";

            // Datetime is read once here; the startup handler starts the packs without refreshing
            // it.
            rzyepack = new RZYEpack(lineSeries) { security = _security, Datetime = DataCenter.Current.ServerTimeV2 };

            AddYAxis(axisY);

            AddXAxis(axisX);

            AddSeriesPack(rzyepack);

            DefaultChartTemplate chartTemplate = new DefaultChartTemplate(this);

            ChartTemplate = chartTemplate;

            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));

            AddResponsePipline(new DataHeaderDefaultPipline());

            OnMarketChanged += FinancingBalance_OnMarketChanged;

            OnStartup += FinancingBalance_OnStartup;
        }

        async void FinancingBalance_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await this.StartAsync(packs);
        }

        private void FinancingBalance_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (this.IsVisible == true)
            {
                this.RestartDataFeed();
            }
        }

        public Security Security
        {
            set
            {
                if (value.IsNullOrBad())
                {
                    return;
                }

                if (value.Equals(_security))
                {
                    return;
                }

                rzyepack.security = value;

                _security = value;

                // The feed is stopped whether or not the control is visible, but restarted only
                // when it is visible, so a hidden chart stays stopped after a security change.
                this.StopDataFeed();

                if (this.IsVisible == false)
                {
                    return;
                }

                this.StartDataFeed();
            }

            get
            {
                return _security;
            }
        }
    }
}

/*
 * Draws a compact intraday percentage line for one settable security, with hidden axes, a
 * transparent background and interaction off. The constructor builds the axes and the series,
 * wraps the series in a MiniTrendPack, and registers the axes, the pack and three response
 * pipelines. It then hooks the startup and market-change events. The Security setter and the
 * market-change handler are the paths that restart the data feed. ApplyDefault can later turn the
 * compact look into a full chart with visible axes and the default template.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Widgets.Templates;
using Weldalio.Sdk;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    ///  小趋势图
    /// </summary>
    public class MiniTrend : ChartPack , ISecuritySettable, IChartTemplateConfiguarable
    {
        DateTimeAxis axisX;
        PolyLineSeriesVisual lineSeries ;
        ContinuousAxis axisY;

        MiniTrendPack trendPack ;
        /// <summary>
        /// Starts as BadSecurity, so the pack has no usable security until the setter receives a
        /// valid one.
        /// </summary>
        Security _security;

        public MiniTrend()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom) { 
                Name="时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine=false,
                IsAxisShow = false,
                IsGridLineClose = false
            };
            lineSeries = new PolyLineSeriesVisual { Name = "分时小图", BrushKey = BrushKeys.Blue6 };

            // Values show as percentages with two decimals, so 0.0123 displays as about 1.23%. The
            // axis and grid are hidden, but the base line is drawn.
            axisY = new ContinuousAxis(AxisPosition.Right)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:P02}"),
                IsAxisShow = false,
                SplitNum = 1,
                ShowGridLine = false,
                ShowBaseLine = true,
                GridLineBrushKey = Weldalio.UI.BrushKeys.L1,
                GridLinePen = Theme.Pens.MakePen(Weldalio.UI.BrushKeys.L1, 1, DashStyles.Dash),
                IsGridLineClose = false
            };


            this._security = Security.BadSecurity;
            // Places pixel-snapping guidelines half a pen width on each side of the plot area's
            // top and bottom edges. With a pen 2 thick and area.Top at 10, the top guidelines fall
            // at 9 and 11.
            lineSeries.GuideLineGenerater = (area,pen) => {
                GuidelineSet guidelines = new GuidelineSet();
                double halfPenWidth = pen.Thickness / 2;
                guidelines.GuidelinesY.Add(area.Top - halfPenWidth);
                guidelines.GuidelinesY.Add(area.Top + halfPenWidth);
                guidelines.GuidelinesY.Add(area.Bottom - halfPenWidth);
                guidelines.GuidelinesY.Add(area.Bottom + halfPenWidth);
                return guidelines;
            };
            
            // The fill under the line is a vertical gradient from alpha 30 at the top to alpha 0
            // at the bottom, so the shade fades out downward.
            lineSeries.FillBrush = new LinearGradientBrush()
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1),
                GradientStops = new GradientStopCollection()
                         {
                              new GradientStop() { Offset = 0, Color = Color.FromArgb(030,039, 121, 235)},
                              new GradientStop() { Offset = 1, Color = Color.FromArgb(000,039, 121, 235)}

                         }
            };




            this.Name = "分时小图";

            trendPack = new MiniTrendPack(new SeriesVisual[] { lineSeries });
            trendPack.Security = _security;

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(trendPack);
            AddResponsePipline(new XAxisSecurityTradeMinuteTime(this.axisX));
            AddResponsePipline(new YAxisHighLow(axisY,BaseSource.Zero)); 
            AddResponsePipline(new ModifyColor(lineSeries, trendPack));
            EnableInteraction = false;
            ChartTemplate = new MiniTemplate(this, axisY);
            this.SetBackgroundKey(BrushKeys.Transparent);

            this.OnStartup += MiniTrend_OnStartup;
            this.OnMarketChanged += MiniTrend_OnMarketChanged;
        }

        private void MiniTrend_OnMarketChanged(ChartPack arg1, string arg2)
        {
            Logger.Info("MiniTrend MarketChanged arg2 " + arg2 +" ",true);
            // Restarts only for a two-character code found starting at the second character of
            // this security's market text. For market text "UXYZ", arg2 "XY" gives index 1 and
            // restarts the feed, while "UX" gives index 0 and is ignored.
            if (arg2.Length==2 && Security.IsNullOrBad(this._security) == false && _security.Market.ToString().IndexOf(arg2)==1)
            {
                RestartDataFeed();
                Logger.Info($"MiniTrend {_security} Market Init {arg2} ",true);
            }
        }

        private async void MiniTrend_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            // A chart that is not visible returns here without starting its packs.
            if (this.IsVisible == false)
            {
                return;
            }
            await this.StartAsync(packs);
        }

        public Security Security { 
            get => _security;
            set {
                // Null, bad or unchanged values are ignored, so assigning the same security again
                // does not restart the feed.
                if (Security.IsNullOrBad(value)) {
                    return;
                }

                if (value.Equals(this._security))
                {
                    return;
                }
                // The pack gets the new security before the feed is stopped and started, so the
                // restarted feed works with it.
                trendPack.Security = value;
                this._security = value;
                this.StopDataFeed();
                this.StartDataFeed();
            }
        }

        public void ApplyDefault()
        {
            // Switches to the full look: shows both axes, moves Y to the left, adds the data
            // header pipeline and replaces MiniTemplate with the default template.
            this.axisX.IsAxisShow = true;
            this.axisY.Position = AxisPosition.Left;
            this.axisY.IsGridLineClose = true; 
            this.axisY.IsAxisShow = true;

            this.AddResponsePipline(new DataHeaderDefaultPipline());
            var template = new DefaultChartTemplate(this);
            ChartTemplate = template;
        }


    }
}

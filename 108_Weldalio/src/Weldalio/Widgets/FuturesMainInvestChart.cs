/*
 * Draws a bar chart of counts per price-change range. The X axis labels eight range categories,
 * and bars are split into a fall group and a rise group, each with its own brush. On startup a
 * timer re-requests data every 60 seconds. Each reply passes through the response pipeline to
 * ReplotByPiplineResponse. That method sizes the Y axis, moves the two limit counts into the
 * template's header text, hands the remaining counts to every series and replots on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.Templates;
using Weldalio.Widgets.SeriesPacks;
using Rectangle = System.Windows.Shapes.Rectangle;
using Range = GalvoLin.Range;

namespace Weldalio.Widgets
{
    internal class FuturesMainInvestChart : ChartPack, INewThemeColorChangedInterface
    {
        private DiscreteAxis _axisX;
        private ContinuousAxis _axisY;
        private BarSeriesWithSameGapVisual _barSeries;
        private FuturesMainInvestPack _seriesPack;
        private Dictionary<FuturesMainRiseFallType, string> _dicShowName;//序列对应的名称
        /// <summary>
        /// The instance created in the constructor is stopped and replaced in Invest_OnStartup, and
        /// the field is set to null in Invest_OnShutDown.
        /// </summary>
        private System.Timers.Timer _timer;
        private DefaultDataHeaderTemplate _headerTemplate;

        public FuturesMainInvestChart()
        {
            // Its ValueDisplayScheme is replaced further down with a text mapping, so category
            // values show as range labels.
            _axisX = new CategoryAxis(AxisPosition.Bottom)
            {
                Name = "涨跌区间",
                IsInterregional = true,
                ShowGridLine = false,
                IsGridLineClose = true
            };
            // The "{0:F0}" scheme shows whole-number ticks. Range is set on each reply in Replot.
            _axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:F0}")
            };
            // A fixed 25-pixel gap keeps the spacing between bars constant whatever the chart
            // width.
            _barSeries = new BarSeriesWithSameGapVisual()
            {
                Name = "涨跌",
                GapWidth = new GridLength(25, GridUnitType.Pixel)
            };

            _dicShowName = new Dictionary<FuturesMainRiseFallType, string>
            {
                { FuturesMainRiseFallType.FourthFallSection, "≤-3" },
                { FuturesMainRiseFallType.ThirdFallSection, "-3~-2" },
                { FuturesMainRiseFallType.SecondFallSection, "-2~-1" },
                { FuturesMainRiseFallType.FirstFallSection, "-1~0" },
                { FuturesMainRiseFallType.FirstRiseSection, "0~1" },
                { FuturesMainRiseFallType.SecondRiseSection, "1~2" },
                { FuturesMainRiseFallType.ThirdRiseSection, "2~3" },
                { FuturesMainRiseFallType.FourthRiseSection, "≥3" }
            };
            _timer = new System.Timers.Timer();

            Name = "主力涨跌统计";
            _barSeries.ShowData = true;
            _seriesPack = new FuturesMainInvestPack(_barSeries);

            AddXAxis(_axisX);
            AddYAxis(_axisY);
            AddSeriesPack(_seriesPack);

            // Each enum key is converted with ToFormatVisualData so it matches the category value
            // the axis formats, and is shown as its range text, such as "-3~-2". Only the eight
            // plotted sections are mapped. The two limit sections are removed before plotting.
            var formatregex = DisplayFormattingFactory.CreateScheme("");
            formatregex.TextMappings = _dicShowName.ToDictionary(it => it.Key.ToFormatVisualData(), it => it.Value);
            _axisX.ValueDisplayScheme = formatregex;

            // The group names "跌" and "涨" are compared by FillGroupCondition, so renaming one here
            // changes the bar colour to the fallback brush.
            _barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = this.FallGroupCondition,
                Name = "跌"
            });
            _barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = this.RiseGroupCondition,
                Name = "涨"
            });
            // The template's legend calls this same delegate for its swatches, so bars and legend
            // share one brush per group.
            _barSeries.Fill = FillGroupCondition;
            _headerTemplate = new DefaultDataHeaderTemplate(this)
            {
                Margin = new Thickness(5, 4, 0, 0),
                Interval = 8,
                IntersectEnabled = false
            };
            // The template's constructor registers its Y-axis split pipeline, which happens before
            // the two pipelines added just below.
            ChartTemplate = new FuturesMainInvestTemplate(this)
            {
                HeaderTemplate = this._headerTemplate
            };
            ChartVisual.MinOffsets = new PaddingOffset(22, 10, 8, 20);
            ChartVisual.Offsets = new PaddingOffset(new GridLength(22), new GridLength(10), new GridLength(8), new GridLength(9));
            AddResponsePipline(new DataHeaderGroupSum());
            // Registered after DataHeaderGroupSum, this step writes the reply into the axes and
            // series and then replots.
            AddResponsePipline(ReplotByPiplineResponse);
            // Size and theme changes only redraw the canvas with the data already held. No new
            // request is made.
            SizeChanged += DiyInvestWidget_SizeChanged;
            OnStartup += Invest_OnStartup;
            OnShutDown += Invest_OnShutDown;
            OnMarketChanged += Invest_OnMarketChanged;
        }

        private void DiyInvestWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PlotChart();
        }

        public void HandleThemeColorChanged()
        {
            PlotChart();
        }

        /// <summary>
        /// The feed is restarted for the new market only while the chart is visible. A hidden chart
        /// picks up data on its next startup.
        /// </summary>
        private void Invest_OnMarketChanged(ChartWidget arg1, string arg2)
        {
            if (this.IsVisible)
            {
                this.StopDataFeed();
                this.StartDataFeed();
            }
        }

        #region Lifecycle

        private void Invest_OnShutDown(ChartWidget chart, IEnumerable<SeriesPackBase> packs)
        {
            // Stopping before nulling ends further Elapsed callbacks from firing against this
            // chart.
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
        }

        private async void Invest_OnStartup(ChartWidget chart, IEnumerable<SeriesPackBase> packs)
        {
            // Any earlier timer is stopped first, so repeated startups never leave two timers
            // requesting data at the same time.
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
            _timer = new System.Timers.Timer(60000);
            // Elapsed runs on a thread-pool thread, so replies from timer ticks reach the pipeline
            // off the UI thread. ReplotByPiplineResponse handles this through Dispatcher.
            _timer.Elapsed += async (sender, e) =>
            {
                await StartAsync(packs);
            };
            _timer.Start();
            // The first request is made immediately instead of waiting for the first 60-second
            // tick.
            await StartAsync(packs);
        }

        #endregion Lifecycle

        private async System.Threading.Tasks.Task ReplotByPiplineResponse(
            ChartContext chartContext, PipelineDelegate pipelineDelegate)
        {
            // Runs only when the context holds a reply for this chart's pack. Any other reply goes
            // straight on to CancelBackOrder.
            if (chartContext.Data.TryGetDataFromAggrate<SingleReplyData<FuturesMainRiseFallType>>(_seriesPack, out var data))
            {
                // 1.查询所有Series数据
                Range range = null;
                var dicContentData = new Dictionary<SeriesVisual, ContextData>();
                if (!data.IsBad)
                {
                    // This copy is taken before the two limit keys are removed, so the limit
                    // counts are included in the Y maximum.
                    Dictionary<FuturesMainRiseFallType, double> dataSeries = data.Data.ToDictionary(it => it.Key, it => it.Value);

                    //更新柱形图
                    if (data.Data.Count > 0)
                    {
                        int min = 0;                     
                        // The axis is padded 20 percent above the largest count. For example, a
                        // largest count of 50 gives a range of 0 to 60.
                        double max = dataSeries.Values.Max() * 1.2;
                        range = new Range(min, max, min);
                        // CacheData refers to the same reply whose dictionary then loses the limit
                        // keys below.
                        _seriesPack.CacheData = data;

                        // 顶部尺子模板
                        if (this.ChartTemplate is FuturesMainInvestTemplate chartTemple)
                        {
                            // The limit counts are shown as header text, with NaN shown as "--",
                            // and are removed so they are never drawn as bars.
                            if (data.Data.ContainsKey(FuturesMainRiseFallType.OverRiseSection))
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    chartTemple.RiseTopCount.Text = double.IsNaN(data.Data[FuturesMainRiseFallType.OverRiseSection]) ? "--" : data.Data[FuturesMainRiseFallType.OverRiseSection].ToString();
                                }));
                                data.Data.Remove(FuturesMainRiseFallType.OverRiseSection);
                            }
                            if (data.Data.ContainsKey(FuturesMainRiseFallType.OverFallSection))
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    chartTemple.FallTopCount.Text = double.IsNaN(data.Data[FuturesMainRiseFallType.OverFallSection]) ? "--" : data.Data[FuturesMainRiseFallType.OverFallSection].ToString();
                                }));
                                data.Data.Remove(FuturesMainRiseFallType.OverFallSection);
                            }
                        }

                        // Every series in the pack gets the same converted data.
                        foreach (var series in _seriesPack.SeriesVisuals)
                        {
                            dicContentData[series] = data.Data.ToVisualData();
                        }
                    }
                }

                // Replot touches axes and visuals, so it runs directly on the UI thread or is
                // marshalled there with Dispatcher.Invoke.
                if (chartContext.IsUi)
                {
                    Replot(chartContext, range, dicContentData);
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Replot(chartContext, range, dicContentData);
                    }));
                }
            }

            // Reached on every path, including bad, empty or missing replies.
            await pipelineDelegate.CancelBackOrder(chartContext);
        }

        private string FillGroupCondition(Dictionary<string, DataGroup> dicGroup)
        {
            // Groups arrive keyed by the empty string. If that key is missing or the name matches
            // neither group, the neutral C1 brush is used.
            if (dicGroup.ContainsKey(""))
            {
                var group = dicGroup[""];
                if (group.Name == "跌")
                {
                    return BrushKeys.DataFall;
                }
                else if (group.Name == "涨")
                {
                    return BrushKeys.DataRise;
                }
            }
            return BrushKeys.C1;
        }

        /// <summary>
        /// 筛选上涨数据
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool RiseGroupCondition(IVariable variable, Value<double> value)
        {
            // Only variables holding the enum qualify. Integer values 0 through 3 form the rise
            // group.
            if (variable is Value<FuturesMainRiseFallType> val)
            {
                if ((int)val.Data >= 0 && (int)val.Data <= 3)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 筛选下跌数据
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool FallGroupCondition(IVariable variable, Value<double> value)
        {
            // Integer values 6 through 9 form the fall group. Values outside both ranges belong to
            // neither group.
            if (variable is Value<FuturesMainRiseFallType> val)
            {
                if ((int)val.Data >= 6 && (int)val.Data <= 9)
                {
                    return true;
                }
            }
            return false;
        }

        private void PlotChart()
        {
            DrawingCanvas.Replot();
        }

        private void Replot(ChartContext c, Range range, Dictionary<SeriesVisual, ContextData> data)
        {
            // A null range means the reply was bad or empty. In that case nothing is changed and
            // the previous drawing stays on screen.
            if (range != null && data != null)
            {
                _axisY.Range = range;
                foreach (var pair in data)
                {
                    pair.Key.VisualData = pair.Value;
                }
                c.Chart.Replot(c);
            }
        }
    }
}

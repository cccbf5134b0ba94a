using System;
using System.Collections.Generic;
using System.Timers;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// The southbound side of SouthLgtMoney: the daily history of net buying, one bar per trading
    /// day, coloured by sign, refreshed every minute while it runs; its pack asks DataMode.South.
    /// DataAnalysisFactory makes it for DataAnalysis.SouthLgtMoney (the Stock Connect page's
    /// RiseInSouthBound).
    /// </summary>
    public class SouthLgtMoney : LGgtChartPack, Context.ISecuritySettable
    {
        readonly DateTimeAxis _axisX;

        readonly ContinuousAxis _axisY;

        readonly BarSeriesVisual _barSeries;

        readonly System.Windows.Controls.TextBlock HeaderDesc;
        private YAxisSymmetry _netBuyYAxis;

        private XAxisTimeLineBeginEnd _netBuyXAxis;
        public NewLGTPack LgtPackNetBuy { get; set; }

        Security _security;

        private Timer timer;

        public SouthLgtMoney()
        {
            _axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM-dd}"),
                IsInterregional = true,
                ShowGridLine = false,
                IsGridLineClose = true,
            };

            _axisY = new ContinuousAxis(AxisPosition.Left)
            {
                Name = "数据",
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}"),
                SplitNum = 0,
            };

            _barSeries = new BarSeriesVisual()                   
            {
                Name = "港股通成分股资金流向",
                ShowData=false,
                BarWidth =new System.Windows.GridLength(0.8,System.Windows.GridUnitType.Star),
                 SeriesType = QuoteFields.lgt_money

            };
            HeaderDesc = new System.Windows.Controls.TextBlock
            { Margin = new System.Windows.Thickness(0, 0, 16, 0) };

            _security = Security.BadSecurity;

            Name = "港股通成分股历史资金流向";
            // The pack must exist before NetBuyAxisSet registers it with AddSeriesPack further
            // down, or a null pack would be added.
            InitLGTPack();
            _barSeries.YAxisIds = new List<int>() { this._axisY.Id };
            // The symmetric Y pipeline takes its field type from the bar series, so SeriesType has
            // to be assigned before this line.
            _netBuyYAxis = new YAxisSymmetry(this._axisY)
            {
                Type = _barSeries.SeriesType as QuoteField,
            };
            _netBuyXAxis = new XAxisTimeLineBeginEnd(this._axisX);
            // The three RiseFall groups split on the sign of y.Data (above zero, exactly zero,
            // below zero), so each non-null point lands in exactly one group. A null point matches
            // none of them and falls through to BrushKeys.C1 in Fill.
            this._barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = (x, y) =>
                {
                    if (y is not null)
                    {
                        if (y.Data > 0) 
                        {
                            return true;
                        }
                    }
                    return false;
                },
                Name = "涨",
                GroupName = "RiseFall"
            });

            this._barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = (x, y) =>
                {
                    if (y is not null)
                    {
                        // Exact equality is used here, so a tiny nonzero value such as 0.0001
                        // still counts as a rise rather than flat.
                        if (y.Data == 0)
                        {
                            return true;
                        }
                    }
                    return false;
                },
                Name = "平",
                GroupName = "RiseFall"
            });

            this._barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = (x, y) =>
                {
                    if (y is not null)
                    {
                        if (y.Data < 0)
                        {
                            return true;
                        }
                    }
                    return false;
                },
                Name = "跌",
                GroupName = "RiseFall"
            });

            // The lookup is by group Name, so these strings must stay identical to the Name values
            // given in AddGroup above.
            _barSeries.Fill = groups =>
            {
                if (groups.ContainsKey("RiseFall"))
                {
                    var g = groups["RiseFall"];
                    if (g.Name == "跌")
                    {
                        return BrushKeys.DataFall;
                    }
                    else if (g.Name == "平")
                    {
                        return BrushKeys.Orange6;
                    }
                    else if (g.Name == "涨")
                    {
                        return BrushKeys.DataRise;
                    }
                }
                return BrushKeys.C1;
            };

            HSGTSpecialTemplate template = new HSGTSpecialTemplate(this)
            {
                Description = "港股通成分股资金为港股通成分股对应的大单资金净额之和的每个交易日的历史数据，该资金流向并非南向资金，仅供用户参考。"
            };
            ChartTemplate = template;
            AddResponsePipline(new DataHeaderDefaultPipline());
            AddResponsePipline(new NotRecoveragePipeline());
            SelfNodeName = "SouthLgtMoney";
            NetBuyAxisSet();
            this.HeaderDesc.Text = "(非港股通资金)";
            this.HeaderDesc.SetForegroundKey(BrushKeys.C2);
            this.HeaderDesc.SetFontSizeKey(FontKeys.Smaller);
            (template.HeaderTemplate as Templates.DefaultDataHeaderTemplate).dock_main.AddChild(this.HeaderDesc, System.Windows.Controls.Dock.Right);

            OnStartup += SouthLgtMoney_OnStartup;
            OnShutDown += SouthLgtMoney_OnShutDown;
        }

        private void SouthLgtMoney_OnShutDown(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

        private async void SouthLgtMoney_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            // Startup can run more than once; the old timer is stopped first so two one-minute
            // timers never refresh at the same time.
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            timer = new Timer(60000);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread. Each
            // tick moves the pack's date to the current server time, so a session that crosses
            // midnight requests the new day.
            timer.Elapsed += async (sender, e) =>
            {
                LgtPackNetBuy.Datetime = DataCenter.Current.ServerTimeV2;
                await StartAsync(packs);
            };
            timer.Start();
            await StartAsync(packs);
        }

        void NetBuyAxisSet()
        {
            AddYAxis(_axisY);
            AddXAxis(_axisX);

            AddSeriesPack(this.LgtPackNetBuy);

            AddResponsePipline(_netBuyYAxis);
            AddResponsePipline(_netBuyXAxis);
        }

        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // Null, bad, or unchanged securities are ignored. A real change always stops the
                // feed, but the feed restarts only while the control is visible.
                if (Security.IsNullOrBad(value))
                {
                    return;
                }
                if (value.Equals(_security))
                {
                    return;
                }
                _security = value;

                StopDataFeed();
                if (!this.IsVisible)
                {
                    return;
                }
                StartDataFeed();
            }
        }

        private void InitLGTPack()
        {
            this.LgtPackNetBuy = new NewLGTPack(_barSeries)
            {
                Direction = DataMode.South,
                Datetime = DataCenter.Current.ServerTimeV2,
                ReplyParse = ReplyParseType.HistoryNetBuy
            };
        }
    }
}

/*
 * Builds a time-based chart of an account's intraday profit: a date axis, an amount axis and a
 * hidden percentage axis carry a rise/fall shadow, a rate line and two equity lines, all handed to
 * one PositionProfitPack. On startup the chart reads the main broker account's trading day, stamps
 * it on every pack that accepts a date, and starts the data feed. A 60-second timer then refeeds
 * while the template reports itself visible. Broker-account changes and account reassignment clear
 * the pack's cache and restart the feed, while a market change only clears it. The _isRequesting
 * flag stops startup and resize from running while a startup request is in flight.
 */
using Flight.Base;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.Analysis;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using Weldalio.Sdk.ModuleModel;
using System.Threading.Tasks;
using System.Windows;
using Jalsavan.Sdk;
using Weldalio.Util;
using System.Windows.Controls;
using System.Timers;
using Weldalio.Core;
using Timer = System.Timers.Timer;

namespace Weldalio.Widgets
{
    public class PositionProfitChart : ChartWidget, ITradeAccountInterface,IMarketChanged, INewThemeColorChangedInterface
    {
        public PositionProfitChart()
        {
            this._axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",

                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine = false,
                IsGridLineClose = true,
                SplitForeColor = BrushKeys.C3,
                IsDrawTickLabel = false,
                BrushKey = BrushKeys.L2,
                AxisPen = Theme.Pens.MakePen(BrushKeys.L2)
            };

            this._axisNumberY = new ContinuousAxis(AxisPosition.Right)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:0.##}"),
                ShowGridLine = false,
                DrawTextInArea = false,
                SplitForeColor = BrushKeys.C3,
                IsAxisShow = true,
                BrushKey = BrushKeys.L2,
                AxisPen = Theme.Pens.MakePen(BrushKeys.L2),
            };

            // The percentage axis is built with IsAxisShow false, so it scales the rate line
            // without drawing its own scale.
            this._axisPercentY = new ContinuousAxis(AxisPosition.Right)
            {
                Name = "收益率",

                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:0.##}%"),
                ShowGridLine = false,
                DrawTextInArea = false,
                SplitForeColor = BrushKeys.C3,
                IsAxisShow = false,
                BrushKey = BrushKeys.L2,
                AxisPen = Theme.Pens.MakePen(BrushKeys.L2)
            };

            this._todayProfitRatelineSeries = new PolyLineSeriesVisual
            {
                Name = "当日收益率",
                BrushKey = BrushKeys.Blue6,
                LinePen = Theme.Pens.MakePen(BrushKeys.Blue6),
                SeriesType = QuoteFields.TradeProfitRatio
            };

            this._todayProfitRaiseFallShadow = new RaiseFallShadowVisual
            {
                Name = "当日收益",
                BrushKey = BrushKeys.Purple6,
                IsDrawHead = true,
                RaiseBrush = BrushKeys.Red6,
                FallBrush = BrushKeys.Green6,               
                SeriesType = QuoteFields.TradeProfitAmount,
                RaiseFallBase = 0,
                DrawPointLine = true,
                IsVisualEnable = true ,
                HoverElement = new EllipseSolidHitElement {Width=7,Height=7}
            };

            this._currentProfitlineSeries = new PolyLineSeriesVisual
            {
                Name = "当前权益",
                BrushKey = BrushKeys.Gold6,
                LinePen = Theme.Pens.MakePen(BrushKeys.Gold6),
                SeriesType = QuoteFields.TradeCurrentBalance,
                IsVisualEnable = false
            };

            // The pen is transparent, so the connecting line is not drawn and only the head marker
            // shows, given IsDrawHead.
            this._openingEquityLine = new PolyLineSeriesVisual
            {
                Name = "期初权益",
                IsVisualEnable = true,
                IsDrawHead = true,
                BrushKey = BrushKeys.C2,
                LinePen = Theme.Pens.MakePen(BrushKeys.Transparent),
                SeriesType = QuoteFields.TradePreBalance
            };

            this.Name = "持仓收益图";
            var header = new DefaultDataHeaderTemplate(this)
            {
                Margin = new Thickness(5, 4, 0, 0),
                Interval = 0
            };
            this.ChartTemplate = new PositionProfitTemplate(this)
            {
                HeaderTemplate = header
            };

            // Offsets and MinOffsets get the same 12/10/60/20 pixel padding, so the plot area
            // never shrinks below its starting margins.
            this.ChartVisual.Offsets = new PaddingOffset(new GridLength(12d, GridUnitType.Pixel), new GridLength(10d, GridUnitType.Pixel), new GridLength(60d, GridUnitType.Pixel), new GridLength(20d, GridUnitType.Pixel));
            this.ChartVisual.MinOffsets = new PaddingOffset(12d, 10d, 60d, 20d);

            this.AddYAxis(this._axisNumberY);
            this.AddYAxis(this._axisPercentY);
            this.AddXAxis(this._axisX);


            // Only the rate series is bound to the percentage axis here, so its percent values do
            // not stretch the amount axis.
            this._todayProfitRatelineSeries.YAxisIds = new List<int> { this._axisPercentY.Id };
            this._todayProfitRaiseFallShadow.AddGroup(new DataGroup
            {
                GroupCondition = (x, y) =>
                {
                    // The group accepts a point only when its value is a Value<double> above zero;
                    // zero, negative values and any other value type fall outside it.
                    if (y is Value<double> value)
                    {
                        if (value.Data > 0)
                        {
                            return true;
                        }
                    }
                    return false;
                },
                Name = "当日收益",
            });
            // The colour delegate ignores its argument, so every point of the shadow gets the same
            // brush.
            this._todayProfitRaiseFallShadow.Color = (x) => Theme.Brushes[BrushKeys.Purple6];
            // All four series share one pack, so one feed and one cache serve the whole chart and
            // ClearDataCache resets them together.
            this._positionProfitPack = new PositionProfitPack(new SeriesVisual[]
            {
                this._todayProfitRaiseFallShadow,      
                this._todayProfitRatelineSeries,
                this._currentProfitlineSeries,
                this._openingEquityLine, 
            })
            {
              PositionChart =this
            };
            this.AddSeriesPack(this._positionProfitPack);
            // Each axis gets its own symmetry pipeline, so amount and percent ranges are adjusted
            // separately.
            this._yNumberAxisSymmetry = new YAxisSymmetry<DateTime>(this._axisNumberY);
            this._yPercentAxisSymmetry = new YAxisSymmetry<DateTime>(this._axisPercentY);

            // The x-axis pipeline is given a list of split offsets plus start/end pairs in
            // ExceptTime, each built from an hour and a minute, such as 11:30 to 13:29.
            this.AddResponsePipline(new XAxisDateTimeDiscretePipeline(this._axisX)
            {
                TimeOffsetSplits = new List<DiscreteTimeOffsetModel> { new DiscreteTimeOffsetModel(21, 0, true, false), new DiscreteTimeOffsetModel(0, 0, true, true), new DiscreteTimeOffsetModel(2, 30, true, true), new DiscreteTimeOffsetModel(11, 30, false, false), new DiscreteTimeOffsetModel(15, 15, false, false) },
                ExceptTime = new List<Tuple<DiscreteTimeOffsetModel, DiscreteTimeOffsetModel>> { new Tuple<DiscreteTimeOffsetModel, DiscreteTimeOffsetModel>(new DiscreteTimeOffsetModel(2, 30, true, true), new DiscreteTimeOffsetModel(8, 59, false, false)), new Tuple<DiscreteTimeOffsetModel, DiscreteTimeOffsetModel>(new DiscreteTimeOffsetModel(10, 15, false, false), new DiscreteTimeOffsetModel(10, 29, false, false)), new Tuple<DiscreteTimeOffsetModel, DiscreteTimeOffsetModel>(new DiscreteTimeOffsetModel(11, 30, false, false),new DiscreteTimeOffsetModel(13, 29, false, false)) }
            });

            this.AddResponsePipline(new DataHeaderDefaultPipline());
            this.AddResponsePipline(this._yNumberAxisSymmetry);
            this.AddResponsePipline(this._yPercentAxisSymmetry);

            this.OnStartup += this.Chart_OnStartup;
            this.OnShutDown += Chart_OnShutDown;
            this.SizeChanged += OptionProfitChartPack_SizeChanged;
            // Both subscriptions are made per instance and are removed in Dispose.
            DistributedEventBus.Instance.Subscribe<MarketChangedArg>(PositionProfitChart_OnMarketChanged);
            AppService.GetService<ITradeCallerService>().OnBankBrokerChanged += Main_OnBankBrokerChanged;
        }

        private void Main_OnBankBrokerChanged(BrokerAccount obj)
        {
            // Events for any account other than the current main broker account are ignored.
            if (obj != Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            // The cache clear and refeed are queued on the application dispatcher, so they run on
            // the UI thread whatever thread raised the event.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _positionProfitPack.ClearDataCache(false);
                StartDataFeed();
            }));
        }
        private void PositionProfitChart_OnMarketChanged(MarketChangedArg arg)
        {
            // This clears the cache on the thread that delivers the bus event and does not start a
            // new feed; data comes back on the next timer tick or other refeed.
            _positionProfitPack.ClearDataCache(true);
        }

        #region 事件
        private async void OptionProfitChartPack_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizes during a startup request, or before the control is loaded, are dropped
            // rather than queued.
            if (!this.IsLoaded || this._isRequesting)
            {
                return;
            }
            await this.RecalcuReplotSkipRequest();
        }

        private async void Chart_OnStartup(ChartWidget chart, IEnumerable<SeriesPackBase> packs)
        {
            try
            {
                if (!this.IsLoaded || this._isRequesting)
                {
                    return;
                }
                // The flag is raised before the await, so a second startup or a resize arriving
                // meanwhile returns early.
                this._isRequesting = true;
                await DoRequest(packs);
                this._isRequesting = false;
                // The timer is created only once per startup cycle; later startups reuse it until
                // shutdown sets it back to null.
                if (this._requestTimer == null)
                {
                    // An Interval of 60000 ms with AutoReset gives a tick every 60 seconds until
                    // stopped.
                    this._requestTimer = new Timer()
                    {
                        Interval = 60000,
                        AutoReset = true
                    };


                    this._requestTimer.Elapsed += RequestTimer_Elapsed;

                    this._requestTimer.Start();
                }

            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "Chart_OnStartup." + nameof(PositionProfitChart));
                // The flag is reset here as well, or every later startup and resize would be
                // skipped; if the request failed, no timer is created on this attempt.
                this._isRequesting = false;
            }
        }

        void Chart_OnShutDown(ChartWidget chart, IEnumerable<SeriesPackBase> packs)
        {
            // Stopping, disposing and nulling the timer lets the next startup create a fresh one.
            if (_requestTimer != null)
            {
                _requestTimer.Stop();
                _requestTimer.Dispose();
                _requestTimer = null;
            }

        }
        #endregion   
        private void RequestTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The result is null when the template is not a PositionProfitTemplate, and that
            // counts as not visible, so no refeed happens.
            var visible = (ChartTemplate as PositionProfitTemplate)?.IsAllVisiable();
            if (visible != true)
            {
                return;
            }
            // Elapsed is raised by System.Timers.Timer off the UI thread, so the feed start is
            // marshalled to the dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                 StartDataFeed();
            }));

        }

        private async Task DoRequest(IEnumerable<SeriesPackBase> packs)
        {
            // Without a main broker account the method returns quietly, leaving the packs unfed
            // and no warning logged.
            var account = Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (account == null) return;
            var info = await Jalsavan.Sdk.AppService.GetService<ITradeCallerService>().GetTradeLoginInfo(account);
            if (info != null)
            {
                // The trading day from the login info is the date given to the packs, for example
                // every IDatetimeSettable pack gets the same TradingDay before StartAsync runs.
                var dateTime = info.Data.TradingDay;
                foreach (var item in packs)
                {
                    // Packs that do not implement IDatetimeSettable keep whatever date they had.
                    if (item is IDatetimeSettable pack)
                    {
                        pack.Datetime = dateTime;
                    }
                }
                await StartAsync(packs);
            }
            else
            {
                LogHelper.Quote.LogWarn("PositionProfitChart Get TradeLoginInfo Empty !");
            }
        }


        public void HandleThemeColorChanged()
        {
            (ChartTemplate as PositionProfitTemplate)?.ResetIconDrawing();
            // Pens are built from the theme when made, so they are recreated here to pick up the
            // new colours.
            this._axisX.AxisPen = Theme.Pens.MakePen(BrushKeys.L2);
            this._axisNumberY.AxisPen = Theme.Pens.MakePen(BrushKeys.L2);
            this._axisPercentY.AxisPen = Theme.Pens.MakePen(BrushKeys.L2);
            // The returned task is not awaited, so this method returns before the replot
            // completes.
            RecalcuReplotSkipRequest();   
        }
        public override void Dispose()
        {
            // The bus subscription is static, so it is removed here; the broker-change handler
            // added in the constructor is removed here as well.
            DistributedEventBus.Instance.Unsubscribe<MarketChangedArg>(PositionProfitChart_OnMarketChanged);
            AppService.GetService<ITradeCallerService>().OnBankBrokerChanged -= Main_OnBankBrokerChanged;
            base.Dispose();
        }
        #region 实现接口
        public BrokerAccount Account
        {
            get
            {
                // The direct cast throws if the pack does not implement the interface; the
                // null-conditional only covers a null pack.
                return ((ITradeAccountInterface)this._positionProfitPack)?.Account;
            }

            set
            {
                var tradeAccountInterface = this._positionProfitPack as ITradeAccountInterface;
                // Assigning the same account does nothing.
                if (tradeAccountInterface != null && tradeAccountInterface.Account != value)
                {
                    var oldValue = tradeAccountInterface.Account;
                    tradeAccountInterface.Account = value;
                    // The first assignment, from null, only stores the account; later changes
                    // clear the cache and restart the feed, for example null→A stores A, then A→B
                    // clears and refeeds.
                    if (oldValue != null)
                    {
                        ((PositionProfitPack)tradeAccountInterface).ClearDataCache(true);
                        this.StartDataFeed();
                    }
                }
            }
        }
        #endregion
        #region 字段属性
        /// <summary>
        /// The two symmetry pipelines are kept as fields because they are added to the response
        /// pipeline by reference in the constructor.
        /// </summary>
        public Analysis.Piplines.YAxisSymmetry<System.DateTime> _yNumberAxisSymmetry;
        public Analysis.Piplines.YAxisSymmetry<System.DateTime> _yPercentAxisSymmetry;
        public GalvoLin.DateTimeAxis _axisX;
        public GalvoLin.ContinuousAxis _axisNumberY;
        public GalvoLin.ContinuousAxis _axisPercentY;
        public GalvoLin.PolyLineSeriesVisual _todayProfitRatelineSeries;
        public GalvoLin.RaiseFallShadowVisual _todayProfitRaiseFallShadow;
        public GalvoLin.PolyLineSeriesVisual _currentProfitlineSeries;
        public GalvoLin.PolyLineSeriesVisual _openingEquityLine;
        /// <summary>
        /// Set only in Chart_OnStartup, around the startup request.
        /// </summary>
        private bool _isRequesting;
        private PositionProfitPack _positionProfitPack;
        private Timer _requestTimer;
        #endregion
    }
}

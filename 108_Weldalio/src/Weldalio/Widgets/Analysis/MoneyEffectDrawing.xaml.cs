/*
 * Draws an intraday line chart of one fixed security's percentage change from its previous close,
 * with a label that shows the value under the pointer. StartFeed drives the data path. It fetches
 * the trade date, the previous close and the day's trend, turns each minute's latest price into a
 * rounded percentage held in a static dictionary shared by every instance, then calls Render,
 * which lays out the time axis for that date and replots on the UI thread. It then subscribes to
 * pushes, and each pushed minute overwrites one dictionary entry and renders again. A generation
 * counter, bumped by both StartFeed and StopFeed, stops a start that was overtaken while awaiting
 * from subscribing.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using GalvoLin;
using GalvoLin.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using Windows = System.Windows;
using Weldalio.Sdk.ModuleModel;
using System.Threading;
using System.Windows.Input;
using GalvoLin.Interactions;

namespace Weldalio.Widgets.Analysis
{
    
    public partial class MoneyEffectDrawing : RectDrawingCanvasContainer, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Static, so all instances read and replace the same series. StartFeed swaps in a new
        /// dictionary only when the trend reply is not bad; otherwise whatever an earlier call left
        /// is rendered again.
        /// </summary>
        static Dictionary<DateTime, double> list_money_effect_value = new Dictionary<DateTime, double>();
        private const string Unit = "%";
        private ChartVisual chart = new ChartVisual();
        private RectDrawingCanvas chartCanvas = new RectDrawingCanvas(true);
        /// <summary>
        /// The initializer sets IsInterregional to true, but the constructor sets it to false
        /// before the axis is added to the chart.
        /// </summary>
        private DiscreteAxis axisX = new DateTimeAxis(AxisPosition.RIGHT_OR_BOTTOM)
        {
            Name = "时间",
            ValueFormat = "HH:mm",
            SplitValueFormat = "HH:mm",
            IsInterregional = true,
            ShowGridLine = true,
            IsGridLineClose = true
        };
        private StraightLineSeriesVisual lineSeries = new StraightLineSeriesVisual()
        {
            Name = "昨日涨停表现",
            LinePen = QuickPens.DataWhite
        };
        /// <summary>
        /// Shows the value under the pointer, or the default text that Render sets from the
        /// axis-formattable value Tools picks from the data.
        /// </summary>
        private SeriesDataLabel current_label;
        private ContinuousAxis axisY = new ContinuousAxis(AxisPosition.LEFT_OR_TOP)
        {
            ValueFormat = "F2",
            SplitValueFormat = "F2",
            ShowGridLine = true,
            SplitNum = 4,
            SplitUnit = Unit,
            Unit = Unit
        };
        /// <summary>
        /// Used both for the day's trend request and for the push subscription; only latest is read
        /// from the replies, with each item's date_time as the key.
        /// </summary>
        private List<QuoteField> fields = new List<QuoteField>()
        {
            QuoteFields.latest,
            QuoteFields.date_time,
        };
        /// <summary>
        /// The only security charted; pushes whose FullCode differs are ignored in
        /// on_pushed_done_uiAsync.
        /// </summary>
        private Security security = new Security("URFI", new Code("883900"));
        public override RectDrawingCanvas DrawingCanvas => chartCanvas;

        private AxisInteractionCanvas interaction = new AxisInteractionCanvas();

        public override InteractionCanvas InteractionCanvas => interaction;

        private DataPushJob push_job = null;
        /// <summary>
        /// Each StartFeed captures its own incremented value and compares it after its awaits to
        /// learn whether a later stop or start overtook it.
        /// </summary>
        private int feed_generation = 0;
        private ReaderWriterLockSlim rwlocker = new ReaderWriterLockSlim();
        /// <summary>
        /// Divisor for every percentage; StartFeed sets it before any trend point is computed.
        /// </summary>
        private double _USHApre_close = double.NaN;
        public double USHApre_close
        {
            get
            {
                return _USHApre_close;
            }

            set
            {
                _USHApre_close = value;
            }
        }

        /// <summary>
        /// Captures the thread that builds the control, which IsUiThread compares against to decide
        /// whether Render may touch the chart directly.
        /// </summary>
        private int UiThread = Thread.CurrentThread.ManagedThreadId;
        public MoneyEffectDrawing()
        {
            this.Name = "昨日涨停股";

            var blur = new BlurryUserControl();
            blur.SetBackgroundKey(BrushKeys.NotificationCenterWin10);
            blur.BlurContainer = DrawingCanvas;
            blur.Magnification = 0.25;
            blur.BlurRadius = 5;

            interaction.Tip.TextContainer.Margin = new Windows.Thickness(10);
            interaction.Tip.Layers.Children.Insert(0, blur);
            interaction.Tip.FontSize = 11;
            interaction.Tip.Border.BorderThickness = new Windows.Thickness(1);
            interaction.Tip.Border.Padding = new Windows.Thickness(0);
            interaction.Tip.Border.BorderBrush = Brushes.Black;
            interaction.Tip.SetForegroundKey(BrushKeys.TextHighlight);
            // The handler looks up series values by the name given to lineSeries, so the two
            // strings must stay equal.
            this.chart.IntersectChanged += Intersectable_IntersectChangedHandler;
            current_label = new SeriesDataLabel("昨日涨停表现", BrushKeys.DataWhite);
            chart.Offsets = new PaddingOffset(50, 10, 20, 20);
            axisX.IsInterregional = false;
            chart.AddAsixY(axisY);
            chart.AddAsixX(axisX);
            chart.AddSeries(lineSeries);
            chartCanvas.AddChild(chart);
            this.DrawingCanvas.DataSource = chart.DataSource;

            var panel = new DockPanel();

            var desc = new DockPanel() { Margin = new Windows.Thickness(5, 4, 0, 0) };

            var close = new Label() { Focusable = false, Width = 17, Height = 17 };
            close.Content = new WeldalioIcon("DrawingGroup.About");
            ModuleBlock module = new ModuleBlock("昨日涨停股", close);
            string str = "统计昨日涨停股（剔除新股）今日表现。指标反映短期资金追涨后次日收益，当活跃资金短期获得较大收益时，能刺激市场吸引资金；反之则交投下降，市场趋于弱势。";
            DockPanelExtension.AddChild(panel, module, Dock.Top);
           
            DockPanelExtension.AddChild(desc, current_label, Dock.Left);
            DockPanelExtension.AddChild(panel, desc, Dock.Top);
            DockPanelExtension.AddChild(panel, DrawingCanvasArea, Dock.Top);
            // The description text sits inside the canvas area and stays hidden until the icon is
            // clicked.
            var textlabel = UIExtension.CreateIndexDesc(str);
            textlabel.Visibility = Windows.Visibility.Hidden;
            DrawingCanvasArea.Children.Add(textlabel);

            // When both the label row and the canvas area are visible, a click hides the label
            // row, shows the description and stops the feed. In any other state it restores the
            // label row, hides the description and starts the feed again.
            close.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (desc.Visibility == Windows.Visibility.Visible&&DrawingCanvasArea.Visibility== Windows.Visibility.Visible)
                {
                    desc.Visibility = Windows.Visibility.Hidden;
                    textlabel.Visibility = Windows.Visibility.Visible;
                    StopDataFeed();
                }
                else
                {
                    desc.Visibility = Windows.Visibility.Visible;
                    textlabel.Visibility = Windows.Visibility.Hidden;
                    StartDataFeed();
                }
            };

            var border = UIExtension.CreateBorder();
            border.Child = panel;
            this.Content = border;
        }
        /// <summary>
        /// An update that lacks the series key, holds no Value&lt;double&gt;, or holds a bad value
        /// resets the label to its default text rather than keeping the last hovered value.
        /// </summary>
        private void Intersectable_IntersectChangedHandler(Dictionary<string, SeriesData> data)
        {
            if (data.ContainsKey("昨日涨停表现"))
            {
                var value = data["昨日涨停表现"].YValue.ValueData("") as Value<double>;
                if (value != null && !value.IsBad)
                {
                    current_label.SetData($"{value.Data.ToString("F2")}{Unit}");
                    return;
                }

            }
            current_label.SetDefaultData();
        }

        public async static Task<double> RrquestPreClose(Security sec)
        {
            var prev_close = DataPool.GetValue(sec, QuoteFields.prev_close);
            if (prev_close == null)
            {
                var reply = new RealtimeReplyData(await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, 200, sec.Market, new List<Code>
                {
                    sec.Code
                }, new List<QuoteField>
                {
                    QuoteFields.prev_close
                }));
                var pre_close = reply.data[sec][QuoteFields.prev_close];
                return Convert.ToDouble(pre_close);
            }
            else
            {
                return Convert.ToDouble(prev_close);
            }

        }

        public void StopFeed()
        {
            // Incremented before stopping, so that a StartFeed still awaiting will see the change
            // and skip subscribing.
            feed_generation++;
            push_job?.Stop();
        }

        /// <summary>
        /// Splits the axis at 9:30, 10:30, 11:30, 14:00 and 15:00 on trade_date and passes
        /// 11:30–13:00 as an except section of the axis.
        /// </summary>
        public void Render(Dictionary<DateTime, double> l, DateTime trade_date)
        {
            var start = trade_date.AddHours(9).AddMinutes(30);
            var end = trade_date.AddHours(10).AddMinutes(30);
            var am_end = trade_date.AddHours(11).AddMinutes(30);
            var pm_start = trade_date.AddHours(11).AddMinutes(30);
            var pm_start1 = trade_date.AddHours(13);
            var pm_end = trade_date.AddHours(14);
            var natural_end = trade_date.AddHours(15);
            var split_date_time = new List<DateTime>()
            {
                start,
                end,
                am_end,
                pm_end,
                natural_end
            };
            var exceptSections = new List<Section>
            {
                new Section
                {
                    Left = pm_start.ToFormatVisualData(),
                    Right = pm_start1.ToFormatVisualData(),
                }
            };
            axisX.SplitValues = split_date_time.Select(it => it.ToFormatVisualData()).ToList();
           
            axisX.ExceptSections = exceptSections;
            axisX.Ratios = Tools.GetAverageRatiosWithZero(4);
            
            // Off the captured thread, the same steps run through Dispatcher.Invoke, which blocks
            // the caller until they finish.
            if (IsUiThread)
            {
                lineSeries.VisualData = l.ToFormatVisualData();

                this.chartCanvas.Replot();
                double value;
                // The default text is updated only when Tools finds a value; otherwise the earlier
                // default stays and SetDefaultData shows it.
                if (Tools.TryGetAxisFormattableValueFromData<DateTime, double>(axisX, l, out value))
                {
                    current_label.DefaultData = $"{value.ToString("F2")}{Unit}";
                }
                current_label.SetDefaultData();
            }
            else
            {
                 Windows.Application.Current.Dispatcher.Invoke(() => {
                    lineSeries.VisualData = l.ToFormatVisualData();

                    this.chartCanvas.Replot();
                    double value;
                    if (Tools.TryGetAxisFormattableValueFromData<DateTime, double>(axisX, l, out value))
                    {
                        current_label.DefaultData = $"{value.ToString("F2")}{Unit}";
                    }
                    current_label.SetDefaultData();
                });
            }
        }

        public bool IsUiThread => Thread.CurrentThread.ManagedThreadId == UiThread;
        private DateTime datetime;
        
        /// <summary>
        /// Order matters: the trade date sets both the trend request date and the axis, and the
        /// previous close must be known before any percentage is computed.
        /// </summary>
        public async Task StartFeed()
        {
            var generation = ++feed_generation;
            datetime = await Strength.RequestTradeTime();
            string str_datetime = datetime.ToString("yyyyMMdd");

            USHApre_close = await RrquestPreClose(security);

            var reply = await Weldalio.Core.DataCenterExtension.RequestTrendV2(Weldalio.Sdk.NewProtocol.DataCenter, 207, security, str_datetime, fields);
            
            var convertArg = GetTimeConvertArg(security);
            var r = new TrendReplyData(reply, convertArg);

            // Built separately and swapped in whole, so a bad reply leaves the shared dictionary
            // untouched.
            var m = new Dictionary<DateTime, double>();
            if (!r.IsBad())
            {
                foreach (var item in r.data)
                {
                    var d = item.date_time;
                    // Seconds and smaller units are dropped, so each point keys on its minute, and
                    // a later item in the same minute overwrites the earlier one.
                    var d1 = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
                    var l = item.field_values[QuoteFields.latest].ValueAsDouble();

                    // A missing price counts as unchanged from the previous close, so it plots
                    // 0.00 rather than a gap.
                    if (double.IsNaN(l))
                    {
                        l = USHApre_close;

                    }
                    // With a previous close of 2000 and a latest of 2031.63, (31.63 / 2000) * 100
                    // = 1.5815, which is stored as 1.58.
                    m[d1] = Math.Round(((l - USHApre_close) * 1) / USHApre_close * 100, 2);
                }
                list_money_effect_value = m;
            }
            // Runs even when the reply was bad, redrawing whatever the shared dictionary holds
            // against this call's date.
            Render(list_money_effect_value, datetime);
            // Each call not overtaken by a later stop or start makes a new subscription and
            // replaces push_job; StopFeed stops only the job held in push_job.
            if (generation != feed_generation) return;
            push_job = Weldalio.Core.DataCenterExtension.SubscribeTrendV2(Weldalio.Sdk.NewProtocol.DataCenter, "trend_push", security, fields);
            push_job.Pushed += Push_job_Pushed;
        }
        /// <summary>
        /// Reached through Dispatcher.Invoke on the UI thread. It contains no await, so it runs to
        /// the end synchronously. Only the first pushed item is used, with the same minute
        /// truncation and percentage formula as StartFeed. It adds or overwrites that minute in the
        /// shared dictionary before redrawing.
        /// </summary>
        private async void on_pushed_done_uiAsync(TrendPushDataV2 reply)
        {
            if (reply.FullCode == security)
            {
                var d = reply.data[0].date_time;
                var d1 = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
                var l = reply.data[0].field_values[QuoteFields.latest].ValueAsDouble();

                if (double.IsNaN(l))
                {
                    l = USHApre_close;
                }
                list_money_effect_value[d1] = Math.Round(((l - USHApre_close) * 1) / USHApre_close * 100, 2);
                Render(list_money_effect_value, datetime);
            }
        }
        /// <summary>
        /// Parses the pushed response here, then hands it to the UI thread, blocking until
        /// on_pushed_done_uiAsync returns.
        /// </summary>
        private void Push_job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            var r = new TrendPushDataV2(data_response as DataResponseV2, null);
            Windows.Application.Current.Dispatcher.Invoke(new Action<TrendPushDataV2>(on_pushed_done_uiAsync), r);
            
        }

        /// <summary>
        /// The source and target time-zone and daylight settings both come from the same security,
        /// so times stay in that security's market zone.
        /// </summary>
        private Weldalio.Core.Protocols.ConvertTimeArg GetTimeConvertArg(Weldalio.Core.Security security)
        {
            var convertArg = new Weldalio.Core.Protocols.ConvertTimeArg();

            convertArg.TimeZone = time_zone_market_info_service.instance.get_time_zone(security);
            convertArg.IsDayLight = time_zone_market_info_service.instance.get_time_daylights(security);
            convertArg.TimeZoneConvert = time_zone_market_info_service.instance.get_time_zone(security);
            convertArg.IsDayLightConvert = time_zone_market_info_service.instance.get_time_daylights(security);
            return convertArg;
        }

        /// <summary>
        /// Skipped before the control is loaded. One pen built from the Inner brush goes to the
        /// axis and grid lines of both axes, and the chart is replotted right away only when
        /// visible.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            if (IsLoaded == false) return;

            var axisPen = new Pen(Theme.ResourceAs<Brush>(BrushKeys.Inner), 1);
            axisX.GridLinePen = axisPen;
            axisX.AxisPen = axisPen;
            axisY.AxisPen = axisPen;
            axisY.GridLinePen = axisPen;
            if (this.IsVisible) chartCanvas.Replot();
            
        }

        public string color_profile_name { get; set; }

        public override bool isLogicSealMember { get => false; set { } }

        public void OnThemeColorLoaded(object obj, EventArgs e) { }

        /// <summary>
        /// The task from StartFeed is not awaited, so this returns once StartFeed reaches its first
        /// await.
        /// </summary>
        public override void StartDataFeed()
        {
            StartFeed();
        }

        public override void StopDataFeed()
        {
            StopFeed();
        }

        /// <summary>
        /// The market argument is not used. A visible widget restarts its feed, while a hidden one
        /// is left as it is.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }
        }
    }
}

/*
 * Plots the intraday percentage change of two securities against their previous closes, with a
 * hover tip and two legend labels. StartDataFeed runs StartFeed, which fetches the trade date and
 * both previous closes, loads the day's trend history into two time-keyed dictionaries, calls
 * Render, then swaps in fresh push subscriptions. Each push is filtered by security, marshalled to
 * the UI thread, truncated to the minute and merged into those dictionaries. Render rebuilds the
 * time axis for the trade date and copies both dictionaries into the line series. Chart hover
 * updates the labels, which otherwise show defaults set in Render.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.UI;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Interactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets.Analysis
{
    public partial class YestodayBoomStock : RectDrawingCanvasContainer, INewThemeColorChangedInterface
    {


        /// <summary>
        /// Unit and split-unit suffix for the Y axis; the legend labels append a literal % on their
        /// own.
        /// </summary>
        private const string Unit = "%";
        private ChartVisual chart = new ChartVisual();
        private RectDrawingCanvas chartCanvas = new RectDrawingCanvas(true);
        /// <summary>
        /// The canvas hosting the chart; the constructor binds its DataSource to the chart's and
        /// uses it as the blur source for the hover tip background.
        /// </summary>
        public override RectDrawingCanvas DrawingCanvas
        {
            get
            {
                return chartCanvas;
            }
        }

        private AxisInteractionCanvas interaction = new AxisInteractionCanvas();
        public override InteractionCanvas InteractionCanvas
        {
            get
            {
                return interaction;
            }
        }

        /// <summary>
        /// Time axis at the X2 position with HH:mm labels; Render fills in its split values,
        /// excluded midday section and ratios, and the constructor sets IsInterregional back to
        /// false.
        /// </summary>
        private DiscreteAxis axisX = new DateTimeAxis(AxisPosition.X2)
        {
            Name = "时间",
            ValueFormat = "HH:mm",
            SplitValueFormat = "HH:mm",
            IsInterregional = true,
			ShowGridLine = true,			
			IsGridLineClose = true
		};

        /// <summary>
        /// Its Name is the key the intersect handler looks up, so the two strings must match or the
        /// label stays on its fallback.
        /// </summary>
        private StraightLineSeriesVisual lineSeries = new StraightLineSeriesVisual()
        {
            Name = "昨日炸板股",
            LinePen = Factory.CreateFrozenPen(Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(4)), 1),
        };

        /// <summary>
        /// Same rule as above: this Name must match the key read in the intersect handler.
        /// </summary>
        private StraightLineSeriesVisual lineSeries2 = new StraightLineSeriesVisual()
        {
            Name = "上证指数",
            LinePen = QuickPens.DataWhite,
        };

		/// <summary>
		/// Legend labels above the chart; each shows the hovered value, or else the DefaultData
		/// that Render sets.
		/// </summary>
		private SeriesDataLabel zhaban_label = new SeriesDataLabel("昨日炸板股", IndexedPalette.IndexToBrushKey(4));

		private SeriesDataLabel shangzheng_label2 = new SeriesDataLabel("上证指数", BrushKeys.DataWhite) { Margin = new Thickness(8, 0, 0, 0) };

		/// <summary>
		/// Percentage axis with two-decimal values, split into four parts, both suffixed with Unit.
		/// </summary>
		private ContinuousAxis axisY = new ContinuousAxis(AxisPosition.Y)
        {
            ValueFormat = "F2",
            SplitValueFormat = "F2",
            ShowGridLine = true,
            SplitNum = 4,
            SplitUnit = Unit,
            Unit = Unit,
        };

        /// <summary>
        /// Requested for both the history query and the push subscriptions; latest is read as the
        /// price and each point's date_time is used as its key.
        /// </summary>
        private List<QuoteField> fields = new List<QuoteField>
        {
            QuoteFields.latest, QuoteFields.date_time
        };

        /// <summary>
        /// Styles the tip, wires axes and series into the chart, then lays out title, legend row
        /// and canvas in a bordered DockPanel; the constructor does not start the data feed.
        /// </summary>
        public YestodayBoomStock()
        {
			Name = "昨日涨停股";

			var backgound = new Weldalio.UI.Controls.BlurryUserControl();
			backgound.SetBackgroundKey(BrushKeys.NotificationCenterWin10);
			backgound.BlurContainer = DrawingCanvas;			
			backgound.Magnification = 0.25;
			backgound.BlurRadius = 5;
			interaction.Tip.TextContainer.Margin = new System.Windows.Thickness(10);
			// Inserted at index 0 so the blurred background is drawn beneath the tip's other
			// layers.
			interaction.Tip.Layers.Children.Insert(0, backgound);
			interaction.Tip.FontSize = 11;
			interaction.Tip.Border.BorderThickness = new Thickness(1);
			interaction.Tip.Border.Padding = new Thickness(0);
			interaction.Tip.Border.BorderBrush = Brushes.Black;
			interaction.Tip.SetForegroundKey(BrushKeys.TextHighlight);
			// Hover changes on the chart drive the two legend labels through the handler below.
			chart.IntersectChanged += Intersectable_IntersectChangedHandler;

			chart.Offsets = new PaddingOffset(50, 10, 20, 20);

			// Overrides the true set in the field initializer.
			this.axisX.IsInterregional = false;
			chart.AddAsixY(axisY);
			chart.AddAsixX(axisX);

			chart.AddSeries(lineSeries);
			chart.AddSeries(lineSeries2);
			chartCanvas.AddChild(chart);

			// Shares the chart's data source with the canvas.
			DrawingCanvas.DataSource = chart.DataSource;


            DockPanel panel = new DockPanel();
            DockPanel desc = new DockPanel()
            {
                Margin = new Thickness(5, 4, 0, 0)
            };
            var img = new Label()
            {
                Focusable = false,
                Width = 17,
                Height = 17,
                Content = new WeldalioIcon("DrawingGroup.About")
            };

            var title = new ModuleBlock("昨日炸板股", img);
            panel.AddChild(title, Dock.Top);
            // Description shown in place of the legend row when the icon is clicked; it starts
            // collapsed.
            var descText = @"统计昨日炸板股（剔除新股）今日表现。指标反应短期资金追涨后当日炸板次数收益，当活跃资金短期获得较大收益时，能刺激市场吸引资金；反之则交投下降，市场趋于弱势。";
            var textlabel = descText.CreateIndexDesc();
            textlabel.Visibility = Visibility.Collapsed;
            desc.AddChild(zhaban_label, Dock.Left);
            desc.AddChild(shangzheng_label2, Dock.Left);
            panel.AddChild(desc,Dock.Top);            
            panel.AddChild(this.DrawingCanvasArea, Dock.Top);
            this.DrawingCanvasArea.Children.Add(textlabel);
            // The first branch runs only while both the legend row and the canvas area are
            // visible; it shows the description and stops pushes. Any other state restores the
            // legend and restarts the whole feed, history requests included.
            img.MouseLeftButtonDown += (sender,e) =>
            {
                if(desc.Visibility== Visibility.Visible && this.DrawingCanvasArea.Visibility == Visibility.Visible)
                {
                    desc.Visibility = Visibility.Collapsed;
                    textlabel.Visibility = Visibility.Visible;
                    this.StopDataFeed();
                }
                else
                {
                    desc.Visibility = Visibility.Visible;
                    textlabel.Visibility = Visibility.Collapsed;
                    this.StartDataFeed();
                }
            };

            var border = UIExtension.CreateBorder();
            border.Child = panel;
			this.Content = border;

		}

        /// <summary>
        /// Receives the hovered point of each series keyed by series Name. successed is true when
        /// any series was hit and is passed to ToNullOrDefault for a label whose value is missing
        /// or bad. A hovered 1.234 shows as 1.23%.
        /// </summary>
        private void Intersectable_IntersectChangedHandler(Dictionary<string, SeriesData> data)
		{
			var successed = data.Count > 0;
			var zhaban_ok = false;
			if (data.ContainsKey("昨日炸板股"))
			{
				var value = data["昨日炸板股"].YValue.ValueData("") as Value<double>;
				if (value != null && !value.IsBad)
				{
					zhaban_label.SetData($"{value.Data.ToString("F2")}%");
					zhaban_ok = true;
				}
			}
			if (!zhaban_ok)
			{
				zhaban_label.ToNullOrDefault(successed);
			}

			if (data.ContainsKey("上证指数"))
			{
				var value = data["上证指数"].YValue.ValueData("") as Value<double>;
				if (value != null && !value.IsBad)
				{
					shangzheng_label2.SetData($"{value.Data.ToString("F2")}%");
					// Returns early so the fallback below runs only when the index value is
					// missing or bad.
					return;
				}
			}
			shangzheng_label2.ToNullOrDefault(successed);
		}

        /// <summary>
        /// Captured during field initialization, so it holds the thread that constructs the
        /// control; IsUiThread compares the current thread against it.
        /// </summary>
        private int UiThread = Thread.CurrentThread.ManagedThreadId;
        public bool IsUiThread
        {
            get
            {
                return Thread.CurrentThread.ManagedThreadId == UiThread;
            }
        }

        /// <summary>
        /// Percent change per time point for security_boom and security_Hs respectively; StartFeed
        /// replaces them whole, and pushes add or overwrite single minute entries.
        /// </summary>
        private Dictionary<DateTime, double> list_hgt_time_value = new Dictionary<DateTime, double>();
        private Dictionary<DateTime, double> list_sgt_time_value = new Dictionary<DateTime, double>();

        /// <summary>
        /// datetime is expected at midnight of the trade date, since session times are added to it
        /// as offsets. Both branches do the same work; off the UI thread it runs synchronously
        /// through the application dispatcher.
        /// </summary>
        public void Render(DateTime datetime)
        {
			// Ticks fall at 9:30, 10:30, 11:30, 14:00 and 15:00; 13:00 is not a tick but ends the
			// excluded midday gap.
			var time_2 = datetime.AddHours(9).AddMinutes(30);
			var time_3 = datetime.AddHours(10).AddMinutes(30);
			var time_4 = datetime.AddHours(11).AddMinutes(30);
			var time_8 = datetime.AddHours(11).AddMinutes(30).AddSeconds(1);
			var time_9 = datetime.AddHours(13);
			var time_12 = datetime.AddHours(14);
			var time_13 = datetime.AddHours(15);			

			var splits = new List<DateTime>() { time_2,time_3,time_4,time_12,time_13 };

			axisX.SplitValues = splits.Select(it => it.ToFormatVisualData()).ToList();
			// Hides 11:30:01 to 13:00 so the morning and afternoon sessions sit side by side.
			axisX.ExceptSections = new List<Section>()
			{
				new Section {  Left = time_8.ToFormatVisualData(),  Right = time_9.ToFormatVisualData() },
			};

			// Five ticks give four intervals, so 4 is passed.
			axisX.Ratios = Tools.GetAverageRatiosWithZero(splits.Count - 1);
                        
            if (IsUiThread)
            {
                lineSeries.VisualData = list_hgt_time_value.ToFormatVisualData();
                lineSeries2.VisualData = list_sgt_time_value.ToFormatVisualData();
                chartCanvas.Replot();
                // A label's DefaultData changes only when Tools derives a value from the data
                // through the X axis; otherwise the previous default stays, and SetDefaultData
                // shows whichever is current.
                if(Tools.TryGetAxisFormattableValueFromData(axisX,list_hgt_time_value,out double value1))
                {
                    zhaban_label.DefaultData = $"{value1.ToString("F2")}%";
                }
                if (Tools.TryGetAxisFormattableValueFromData(axisX,list_sgt_time_value,out double value2))
                {
                    shangzheng_label2.DefaultData = $"{value2.ToString("F2")}%";
                }
                zhaban_label.SetDefaultData();
                shangzheng_label2.SetDefaultData();
			}
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                    lineSeries.VisualData = list_hgt_time_value.ToFormatVisualData();
                    lineSeries2.VisualData = list_sgt_time_value.ToFormatVisualData();
                    chartCanvas.Replot();
                    if (Tools.TryGetAxisFormattableValueFromData(axisX, list_hgt_time_value, out double value3))
                    {
                        zhaban_label.DefaultData = $"{value3.ToString("F2")}%";
                    }
                    if (Tools.TryGetAxisFormattableValueFromData(axisX, list_sgt_time_value, out double value4))
                    {
                        shangzheng_label2.DefaultData = $"{value4.ToString("F2")}%";
                    }
                    zhaban_label.SetDefaultData();
                    shangzheng_label2.SetDefaultData();
                }));
            }
        }

        /// <summary>
        /// The two securities compared; pushes for any other code are ignored.
        /// </summary>
        Security security_boom = new Security("URFI", new Code("883918"));
        Security security_Hs = new Security("USHI", new Code("1A0001"));
        DataPushJob push_job;
        DataPushJob push_job2;
        /// <summary>
        /// Base of every percent value; NaN until StartFeed fetches them, and a NaN base makes
        /// every computed percent NaN.
        /// </summary>
        double pre_close_boom = double.NaN;
        double pre_close_Hs = double.NaN;
        /// <summary>
        /// Trade date from Strength.RequestTradeTime, reused by Render on every push.
        /// </summary>
        DateTime datetime;
        /// <summary>
        /// Requests run one after another. Each history dictionary is built in a local and swapped
        /// in only when its reply is not bad, so a bad reply keeps the previous series.
        /// </summary>
        public async Task StartFeed()
        {
            datetime = await Strength.RequestTradeTime();
            var str_datetime = datetime.ToString("yyyyMMdd");
            Dictionary<DateTime, double> list_hgt_time_value1 = new Dictionary<DateTime, double>();
            Dictionary<DateTime, double> list_sgt_time_value2 = new Dictionary<DateTime, double>();
            this.pre_close_boom = await MoneyEffectDrawing.RrquestPreClose(security_boom);
            this.pre_close_Hs = await MoneyEffectDrawing.RrquestPreClose(security_Hs);
            var hgt = await NewProtocol.DataCenter.RequestTrendV2(207, security_boom, str_datetime, fields);
            var convert_arg = GetTimeConvertArg(security_boom);
            var stockTrendReplyData = new TrendReplyData(hgt, convert_arg);
            if (!stockTrendReplyData.IsBad())
            {
                foreach (var it in stockTrendReplyData.data)
                {
                    var latest_value = it.field_values[QuoteFields.latest].ValueAsDouble();
                    if(double.IsNaN(latest_value))
                    {
                        latest_value = pre_close_boom;
                    }
                    // Percent change rounded to two places: a previous close of 20 and a latest of
                    // 20.5 give 2.5. A NaN latest falls back to the previous close and plots as 0.
                    list_hgt_time_value1[it.date_time] = Math.Round((latest_value - pre_close_boom) * 1.0 / pre_close_boom * 100, 2);
                }
                this.list_hgt_time_value = list_hgt_time_value1;
            }
            var sgt = await NewProtocol.DataCenter.RequestTrendV2(207, security_Hs, str_datetime, fields);
            var convert_arg2 = GetTimeConvertArg(security_Hs);
            var stockTrendReplyData2 = new TrendReplyData(sgt, convert_arg2);           
            if (!stockTrendReplyData2.IsBad())
            {
                foreach(var it in stockTrendReplyData2.data)
                {
                    var latest_value = it.field_values[QuoteFields.latest].ValueAsDouble();
                    if (double.IsNaN(latest_value))
                    {
                        latest_value = pre_close_Hs;
                    }
                    list_sgt_time_value2[it.date_time] = Math.Round((latest_value - pre_close_Hs) * 1.0 / pre_close_Hs * 100, 2);
                }
                this.list_sgt_time_value = list_sgt_time_value2;
            }
            Render(datetime);
            // Called after the history render and before push_job and push_job2 are overwritten,
            // while the old jobs are still reachable to be stopped.
            StopDataFeed();
            push_job = NewProtocol.DataCenter.SubscribeTrendV2("trend_push", security_boom, fields);
            push_job2 = NewProtocol.DataCenter.SubscribeTrendV2("trend_push", security_Hs, fields);
            // Handlers are attached on every StartFeed call and detached in StopDataFeed, which
            // runs above before the jobs are replaced.
            push_job.Pushed += Push_job_Pushed;
            push_job2.Pushed += Push_job_Pushed;
        }

        /// <summary>
        /// Both jobs share this handler, which tells them apart by FullCode and blocks until the UI
        /// thread has merged the point.
        /// </summary>
        private void Push_job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            var trend_push_data = new TrendPushDataV2(data_response as DataResponseV2 , null);
            if(trend_push_data.FullCode != security_boom && trend_push_data.FullCode!=security_Hs)
            {
                return;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(new Action<TrendPushDataV2>(on_pushed_done_uiAsync), trend_push_data);
        }

        /// <summary>
        /// Only the first entry of the push is used. Its time is cut to the minute, so 10:31:45
        /// becomes 10:31:00 and repeated pushes within a minute overwrite the same point.
        /// </summary>
        private void on_pushed_done_uiAsync(TrendPushDataV2 reply)
        {
            var latest_value = reply.data[0].field_values[QuoteFields.latest].ValueAsDouble();            
            var date_time = reply.data[0].date_time;
            var date_time2 = new DateTime(date_time.Year,date_time.Month,date_time.Day,date_time.Hour,date_time.Minute,0);
            if(reply.FullCode == security_boom)
            {
                if(double.IsNaN(latest_value))
                {
                    latest_value = pre_close_boom;
                }                
                list_hgt_time_value[date_time2] = Math.Round((latest_value - pre_close_boom) * 1.0 / pre_close_boom * 100,2);
            }
            else if(reply.FullCode == security_Hs)
            {
                if(double.IsNaN(latest_value))
                {
                    latest_value = pre_close_Hs;
                }
                list_sgt_time_value[date_time2] = Math.Round((latest_value - pre_close_Hs) * 1.0 / pre_close_Hs * 100, 2);
            }
            // Redraws only when both series hold this minute, keeping the two lines advancing
            // together.
            if (list_hgt_time_value.ContainsKey(date_time2) && list_sgt_time_value.ContainsKey(date_time2))
            {
                Render(datetime);
            }            
        }

        /// <summary>
        /// Builds time conversion arguments from the security's market time zone and daylight flag,
        /// with fixed conversion settings.
        /// </summary>
        private ConvertTimeArg GetTimeConvertArg(Security security)
        {
            var TimeZone = time_zone_market_info_service.instance.get_time_zone(security);            
            var IsDayLight = time_zone_market_info_service.instance.get_time_daylights(security);            
            return new ConvertTimeArg
            {
                TimeZone = TimeZone,
                IsDayLight = IsDayLight,
                TimeZoneConvert = -28800,
                IsDayLightConvert = false
            };
        }





        /// <summary>
        /// Does nothing until the control is loaded. One pen from the Inner brush is shared by both
        /// axes' axis and grid lines, and the chart is replotted only while visible.
        /// </summary>
        public void HandleThemeColorChanged()
        {
			if (IsLoaded == false)
			{
				return;
			}
			var indexPen = new Pen(Theme.ResourceAs<Brush>(BrushKeys.Inner), 1);
			axisX.GridLinePen = indexPen;
			axisX.AxisPen = indexPen;
			axisY.AxisPen =indexPen;
			axisY.GridLinePen =indexPen;
			if (IsVisible)
			{
				chartCanvas.Replot();
			}
		}

		public string color_profile_name
		{
			get;set;
        }
		/// <summary>
		/// Always reports false; assignments are ignored.
		/// </summary>
		public override bool isLogicSealMember { get => false; set { } }
        public void OnThemeColorLoaded(object obj, EventArgs e)
        {

        }

		/// <summary>
		/// Faults from Render or the subscriptions inside StartFeed reach the same continuation,
		/// since it sees any fault of the task.
		/// </summary>
		public override void StartDataFeed()
		{
			// Not awaited; a failure from the requests is logged.
			StartFeed().ContinueWith(t => Logger.Error(t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
		}

		/// <summary>
		/// Detaches the handler before stopping; the fields keep the stopped jobs until StartFeed
		/// replaces them.
		/// </summary>
		public override void StopDataFeed()
		{
			if (this.push_job != null)
			{
				this.push_job.Pushed -= Push_job_Pushed;
				this.push_job.Stop();
			}
			if (this.push_job2 != null)
			{
				this.push_job2.Pushed -= Push_job_Pushed;
				this.push_job2.Stop();
			}
		}

		/// <summary>
		/// Restarts only while visible; a hidden control keeps its current subscriptions and data.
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

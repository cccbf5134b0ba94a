/*
 * Draws a chart of intraday percentage change from the previous close for three securities, with
 * one value label per line that follows the crosshair. StartFeed fetches the trade date and each
 * security's previous close, then loads the day's trend. It turns each price into a rounded
 * percent change keyed by minute, stores these in three static dictionaries, calls Render and then
 * subscribes to pushes. Pushed quotes are marshalled to the UI dispatcher and update the matching
 * dictionary; Render runs once all three series hold the same minute. StopFeed and StartFeed share
 * feed_generation so that a feed stopped or restarted mid-load does not subscribe.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Analysis;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Interactions;
using GalvoLin.Templates;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets.Analysis
{
    /// <summary>
    /// Exposes chartCanvas and the axis interaction layer through the two overrides below, and
    /// reacts to theme changes through the interface.
    /// </summary>
    public class WeightExpression : RectDrawingCanvasContainer,INewThemeColorChangedInterface
    {
        public override RectDrawingCanvas DrawingCanvas => chartCanvas;
        public override InteractionCanvas InteractionCanvas => interaction;

        /// <summary>
        /// Used as the suffix for axis splits, the axis unit and every label text, since all
        /// plotted values are percentages.
        /// </summary>
        const string Unit = "%";

        // chart
        ChartVisual chart = new ChartVisual();
        /// <summary>
        /// The constructor adds chart to this canvas, and Render and HandleThemeColorChanged replot
        /// it.
        /// </summary>
        RectDrawingCanvas chartCanvas = new RectDrawingCanvas(true);

        DiscreteAxis axisX;
        StraightLineSeriesVisual lineSeries;
        StraightLineSeriesVisual lineSeries2;
        StraightLineSeriesVisual lineSeries3;
        SeriesDataLabel current_label;
        SeriesDataLabel current_label2;
        SeriesDataLabel current_label3;
        ContinuousAxis axisY;
        /// <summary>
        /// Sent with both the day's trend requests and the push subscriptions; only latest and
        /// date_time are read back.
        /// </summary>
        List<QuoteField> fields = new List<QuoteField> { QuoteFields.latest, QuoteFields.date_time };
        /// <summary>
        /// These three securities are also the filter in Push_job_Pushed and the branch key in
        /// on_pushed_done_uiAsync, compared by FullCode.
        /// </summary>
        Security security_hs300 = new Security("USHI", new Code("1B0300"));//沪深300
        Security security_zxp = new Security("USZI", new Code("399401"));//中小盘
        Security security_Hs = new Security("USHI", new Code("1A0001"));//上证指数

        // interaction
        AxisInteractionCanvas interaction = new AxisInteractionCanvas();

        // data
        int UiThread = Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// UiThread is captured by a field initializer, so this is true on the thread that
        /// constructed the control; Render uses it to decide whether to go through the dispatcher.
        /// </summary>
        public bool IsUiThread => Thread.CurrentThread.ManagedThreadId == UiThread;

        readonly ReaderWriterLockSlim rwlocker = new ReaderWriterLockSlim();

        /// <summary>
        /// Base prices for percent change: hgt_pre_close belongs to security_hs300, hgt_sgt_close
        /// to security_zxp and hgt_agt_close to security_Hs; they stay NaN until StartFeed fetches
        /// them.
        /// </summary>
        double hgt_pre_close = double.NaN;
        double hgt_sgt_close = double.NaN;
        double hgt_agt_close = double.NaN;
        /// <summary>
        /// Trade date from the last StartFeed, passed to Render again on each push so the axis
        /// stays on that day.
        /// </summary>
        DateTime datetime;
        /// <summary>
        /// Set at the end of StartFeed and stopped by StopFeed with null checks, since they stay
        /// null until the first subscription.
        /// </summary>
        DataPushJob push_job;
        DataPushJob push_job2;
        DataPushJob push_job3;
        /// <summary>
        /// Bumped by both StartFeed and StopFeed; a StartFeed whose captured value no longer
        /// matches after its awaits skips subscribing.
        /// </summary>
        int feed_generation;

        public WeightExpression()
        {
            Name = "权重表现";//这个是用来显示标题的

            // Blurred background inserted beneath the tooltip's content; it blurs the drawing
            // canvas at quarter magnification with radius 5.
            BlurryUserControl blurry = new BlurryUserControl();
            blurry.SetBackgroundKey(BrushKeys.NotificationCenterWin10);
            blurry.BlurContainer = DrawingCanvas;
            blurry.Magnification = 0.25;
            blurry.BlurRadius = 5;

            interaction.Tip.TextContainer.Margin = new Thickness(10);
            interaction.Tip.Layers.Children.Insert(0, blurry);
            interaction.Tip.FontSize = 11;
            interaction.Tip.Border.BorderThickness = new Thickness(1);
            interaction.Tip.Border.Padding = new Thickness(0);
            interaction.Tip.Border.BorderBrush = System.Windows.Media.Brushes.Black;
            interaction.Tip.SetForegroundKey(BrushKeys.TextHighlight);

            // Crosshair movement feeds the three labels through
            // Intersectable_IntersectChangedHandler.
            chart.IntersectChanged += Intersectable_IntersectChangedHandler;
            chart.Offsets = new PaddingOffset(50, 10, 20, 20);

            axisY = new ContinuousAxis(AxisPosition.Left) { ValueFormat = "F2", SplitValueFormat = "F2", ShowGridLine=true , SplitNum = 4, SplitUnit = Unit, Unit = Unit };

            // A DateTimeAxis held in the DiscreteAxis field; Render sets its split values,
            // excluded section and ratios for each trade date.
            axisX = new DateTimeAxis(AxisPosition.Bottom) { Name = "时间", ValueFormat = "HH:mm", SplitValueFormat = "HH:mm", IsInterregional = true, ShowGridLine = true, IsGridLineClose = true };
            // This later assignment leaves IsInterregional false.
            axisX.IsInterregional = false;
            chart.AddAsixY(axisY);
            chart.AddAsixX(axisX);

            // Series names must match the keys that Intersectable_IntersectChangedHandler looks up
            // in the intersection dictionary.
            lineSeries = new StraightLineSeriesVisual { Name = "权重", LinePen = QuickPens.DataWhite };
            lineSeries2 = new StraightLineSeriesVisual { Name = "中小盘", LinePen = Factory.CreateFrozenPen(Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(4)), 1) };
            lineSeries3 = new StraightLineSeriesVisual { Name = "上证指数", LinePen = Factory.CreateFrozenPen(Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(6)), 1) };

            // Label colors for the second and third series use the same palette indices as those
            // series' pens.
            current_label = new SeriesDataLabel("权重", IndexedPalette.IndexToBrushKey(15));
            current_label2 = new SeriesDataLabel("中小盘", IndexedPalette.IndexToBrushKey(4)) { Margin = new Thickness(8, 0, 0, 0) };
            current_label3 = new SeriesDataLabel("上证指数", IndexedPalette.IndexToBrushKey(6)) { Margin = new Thickness(8, 0, 0, 0) };

            chart.AddSeries(lineSeries);
            chart.AddSeries(lineSeries2);
            chart.AddSeries(lineSeries3);
            
            chartCanvas.AddChild(chart);
            // Points the drawing canvas at the chart's data source.
            DrawingCanvas.DataSource = chart.DataSource;

            // Layout from top to bottom is the titled ModuleBlock, the row of three labels docked
            // left in order, then the drawing area, all wrapped in a border as the control's
            // content.
            DockPanel root_panel = new DockPanel();

            DockPanel open_interest_panel = new DockPanel();
            DockPanel panel = new DockPanel() { Margin = new Thickness(5, 4, 0, 0) };
            ModuleBlock block = new ModuleBlock("权重表现", open_interest_panel);
            root_panel.AddChild(block, Dock.Top);

            panel.AddChild(current_label, Dock.Left);
            panel.AddChild(current_label2, Dock.Left);
            panel.AddChild(current_label3, Dock.Left);

            root_panel.AddChild(panel, Dock.Top);
            root_panel.AddChild(DrawingCanvasArea, Dock.Top);

            Border border = UIExtension.CreateBorder();
            border.Child = root_panel;
            Content = border;
        }

        /// <summary>
        /// Receives the series points under the crosshair, keyed by series Name. A good double
        /// value sets the label to two decimals plus %, so 1.234 shows as 1.23%. A missing key or
        /// bad value hands the label to ToNullOrDefault, together with whether any series was hit.
        /// </summary>
        void Intersectable_IntersectChangedHandler(Dictionary<string, SeriesData> data)
        {
            var is_intersected = data.Count > 0;

            if (data.ContainsKey("权重") && ((data["权重"].YValue.ValueData)("") as Value<double>) is Value<double> holding && !holding.IsBad)
                current_label.SetData($"{holding.Data.ToString("F2")}{Unit}");
            else
                current_label.ToNullOrDefault(is_intersected);

            if (data.ContainsKey("中小盘") && ((data["中小盘"].YValue.ValueData)("") as Value<double>) is Value<double> deal && !deal.IsBad)
                current_label2.SetData($"{deal.Data.ToString("F2")}{Unit}");
            else
                current_label2.ToNullOrDefault(is_intersected);

            if (data.ContainsKey("上证指数") && ((data["上证指数"].YValue.ValueData)("") as Value<double>) is Value<double> toa && !toa.IsBad)
                current_label3.SetData($"{toa.Data.ToString("F2")}{Unit}");
            else
                current_label3.ToNullOrDefault(is_intersected);
        }

        /// <summary>
        /// These are static, so every instance of this class shares them. Each maps a minute to a
        /// percent change rounded to two places; StartFeed replaces a dictionary whole once its
        /// reply is good, and pushes write into the current one in place.
        /// </summary>
        static Dictionary<DateTime, double> list_hgt_time_value = new Dictionary<DateTime, double>();
        static Dictionary<DateTime, double> list_sgt_time_value = new Dictionary<DateTime, double>();
        static Dictionary<DateTime, double> list_agt_time_value = new Dictionary<DateTime, double>();


        /// <summary>
        /// Bumping feed_generation first makes any StartFeed still awaiting skip its subscription,
        /// then the existing push jobs are stopped; their Pushed handlers stay attached.
        /// </summary>
        public void StopFeed()
        {
            feed_generation++;
            push_job?.Stop();
            push_job2?.Stop();
            push_job3?.Stop();
        }

        /// <summary>
        /// 数据绘制 调用完子线程数据请求后需再调用此方法才能显示
        /// </summary>
        public void Render(DateTime datetime)
        {
            // Axis marks are offsets from datetime. With datetime at midnight of the trade day,
            // splits fall at 9:30, 10:30, 11:30, 14:00 and 15:00, and 11:30:01 to 13:00 is cut out
            // of the axis.
            DateTime am30 = datetime.AddHours(9).AddMinutes(30);
            DateTime am40 = datetime.AddHours(10).AddMinutes(30);
            DateTime am50 = datetime.AddHours(11).AddMinutes(30);
            DateTime pm1 = datetime.AddHours(11).AddMinutes(30).AddSeconds(1);
            DateTime pm2 = datetime.AddHours(13);
            DateTime pm3 = datetime.AddHours(14);
            DateTime pm5 = datetime.AddHours(15);
            List<DateTime> split = new List<DateTime> { am30, am40, am50, pm3, pm5 };

            axisX.SplitValues = split.Select(it => it.ToFormatVisualData()).ToList();
            axisX.ExceptSections = new List<Section> { new Section
            {
                Left = pm1.ToFormatVisualData(),
                Right = pm2.ToFormatVisualData()
            } };
            // Ratios come from Tools.GetAverageRatiosWithZero(4), while the split list holds five
            // values.
            axisX.Ratios = Tools.GetAverageRatiosWithZero(4);

            // Both branches do the same work. Series data and labels belong to WPF objects, so off
            // the UI thread the block runs through Dispatcher.Invoke, which blocks until it
            // finishes.
            if (IsUiThread)
            {
                lineSeries.VisualData = list_hgt_time_value.ToFormatVisualData();
                lineSeries2.VisualData = list_sgt_time_value.ToFormatVisualData();
                lineSeries3.VisualData = list_agt_time_value.ToFormatVisualData();
                chartCanvas.Replot();

                // When TryGetAxisFormattableValueFromData fails, the previous DefaultData is kept,
                // and SetDefaultData below shows whatever default is stored.
                if (Tools.TryGetAxisFormattableValueFromData(axisX, list_hgt_time_value, out double o))
                    current_label.DefaultData = $"{o.ToString("F2")}{Unit}";
                if (Tools.TryGetAxisFormattableValueFromData(axisX, list_sgt_time_value, out double p))
                    current_label2.DefaultData = $"{p.ToString("F2")}{Unit}";
                if (Tools.TryGetAxisFormattableValueFromData(axisX, list_agt_time_value, out double r))
                    current_label3.DefaultData = $"{r.ToString("F2")}{Unit}";

                current_label.SetDefaultData();
                current_label2.SetDefaultData();
                current_label3.SetDefaultData();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    lineSeries.VisualData = list_hgt_time_value.ToFormatVisualData();
                    lineSeries2.VisualData = list_sgt_time_value.ToFormatVisualData();
                    lineSeries3.VisualData = list_agt_time_value.ToFormatVisualData();
                    chartCanvas.Replot();

                    if (Tools.TryGetAxisFormattableValueFromData(axisX, list_hgt_time_value, out double o))
                        current_label.DefaultData = $"{o.ToString("F2")}{Unit}";
                    if (Tools.TryGetAxisFormattableValueFromData(axisX, list_sgt_time_value, out double p))
                        current_label2.DefaultData = $"{p.ToString("F2")}{Unit}";
                    if (Tools.TryGetAxisFormattableValueFromData(axisX, list_agt_time_value, out double r))
                        current_label3.DefaultData = $"{r.ToString("F2")}{Unit}";

                    current_label.SetDefaultData();
                    current_label2.SetDefaultData();
                    current_label3.SetDefaultData();
                });
            }
        }

        /// <summary>
        /// Returns a new dictionary built from the entries in ascending time; the input is not
        /// changed.
        /// </summary>
        private Dictionary<DateTime, double> DealWithData(Dictionary<DateTime, double> data)
        {
            return data.OrderBy(it => it.Key).ToDictionary(it => it.Key, it => it.Value);
        }
        /// <summary>
        /// Awaits run in order: trade time, three previous closes, then three trend requests. Each
        /// series is replaced only when its reply is not bad, so a failed reply leaves the earlier
        /// series plotted.
        /// </summary>
        public async Task StartFeed()
        {
            // Captured before any await so the check before subscribing can tell whether StopFeed
            // or another StartFeed ran meanwhile.
            int generation = ++feed_generation;
            datetime = await Strength.RequestTradeTime();
            string str_datetime = datetime.ToString("yyyyMMdd");
            Dictionary<DateTime, double> list_hgt_time_value1 = new Dictionary<DateTime, double>();
            Dictionary<DateTime, double> list_sgt_time_value2 = new Dictionary<DateTime, double>();
            Dictionary<DateTime, double> list_agt_time_value3 = new Dictionary<DateTime, double>();
            // Previous closes are fetched before the trends because every point is computed
            // relative to them.
            hgt_pre_close = await MoneyEffectDrawing.RrquestPreClose(security_hs300);
            hgt_sgt_close = await MoneyEffectDrawing.RrquestPreClose(security_zxp);
            hgt_agt_close = await MoneyEffectDrawing.RrquestPreClose(security_Hs);

            var resp1 = await NewProtocol.DataCenter.RequestTrendV2(207, security_hs300, str_datetime, fields);
            var arg1 = GetTimeConvertArg(security_hs300);
            var data1 = new TrendReplyData(resp1, arg1);
            if (!data1.IsBad())
            {
                foreach (var it in data1.data)
                {
                    // A NaN latest is replaced by the previous close, which plots as 0%.
                    double latest = it.field_values[QuoteFields.latest].ValueAsDouble();
                    if (double.IsNaN(latest))
                        latest = hgt_pre_close;
                    var origin_datetime = it.date_time;

                    // Seconds are dropped so each minute holds one point, and a later point in the
                    // same minute overwrites it: 10:31:05 and 10:31:50 both land at 10:31:00.
                    var convert_datetime = new DateTime(origin_datetime.Year, origin_datetime.Month, origin_datetime.Day,
                        origin_datetime.Hour, origin_datetime.Minute, 0);
                    //计算涨跌幅
                    list_hgt_time_value1[convert_datetime] = Math.Round((latest - hgt_pre_close) * 1.0 / hgt_pre_close * 100, 2);
                }
                list_hgt_time_value = list_hgt_time_value1;
            }
            var resp2 = await NewProtocol.DataCenter.RequestTrendV2(207, security_zxp, str_datetime, fields);
            var arg2 = GetTimeConvertArg(security_zxp);
            var data2 = new TrendReplyData(resp2, arg2);
            if (!data2.IsBad())
            {
                foreach (var it in data2.data)
                {
                    double latest = it.field_values[QuoteFields.latest].ValueAsDouble();
                    if (double.IsNaN(latest))
                        latest = hgt_sgt_close;
                    var origin_datetime = it.date_time;

                    var convert_datetime = new DateTime(origin_datetime.Year, origin_datetime.Month, origin_datetime.Day,
                        origin_datetime.Hour, origin_datetime.Minute, 0);
                    //计算涨跌幅
                    list_sgt_time_value2[convert_datetime] = Math.Round((latest - hgt_sgt_close) * 1.0 / hgt_sgt_close * 100, 2);
                }
                list_sgt_time_value = list_sgt_time_value2;
            }

            var resp3 = await NewProtocol.DataCenter.RequestTrendV2(207, security_Hs, str_datetime, fields);
            var arg3 = GetTimeConvertArg(security_Hs);
            var data3 = new TrendReplyData(resp3, arg3);
            if (!data3.IsBad())
            {
                foreach (var it in data3.data)
                {
                    double latest = it.field_values[QuoteFields.latest].ValueAsDouble();
                    if (double.IsNaN(latest))
                        latest = hgt_agt_close;
                    var origin_datetime = it.date_time;

                    var convert_datetime = new DateTime(origin_datetime.Year, origin_datetime.Month, origin_datetime.Day,
                        origin_datetime.Hour, origin_datetime.Minute, 0);
                    //计算涨跌幅
                    list_agt_time_value3[convert_datetime] = Math.Round((latest - hgt_agt_close) * 1.0 / hgt_agt_close * 100, 2);
                }
                list_agt_time_value = list_agt_time_value3;
            }

            // Render runs before the generation check, so the loaded series are drawn even when
            // subscription is then skipped.
            Render(datetime);

            // Returns without subscribing if StopFeed or another StartFeed ran during the awaits
            // above.
            if (generation != feed_generation)
                return;
            push_job = NewProtocol.DataCenter.SubscribeTrendV2("trend_push", security_hs300, fields);
            push_job2 = NewProtocol.DataCenter.SubscribeTrendV2("trend_push", security_zxp, fields);
            push_job3 = NewProtocol.DataCenter.SubscribeTrendV2("trend_push", security_Hs, fields);
            // All three jobs share one handler, which tells them apart by FullCode.
            push_job.Pushed += Push_job_Pushed;
            push_job2.Pushed += Push_job_Pushed;
            push_job3.Pushed += Push_job_Pushed;
        }

        /// <summary>
        /// Runs on the push job's thread. Replies for other securities are dropped, and the rest
        /// are handed synchronously to the UI dispatcher.
        /// </summary>
        private void Push_job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            var data = new TrendPushDataV2(data_response as DataResponseV2,null);
            if (data.FullCode != security_hs300 && data.FullCode != security_zxp && data.FullCode != security_Hs)
                return;

            Application.Current.Dispatcher.Invoke(new Action<TrendPushDataV2>(on_pushed_done_uiAsync), data);
        }

        /// <summary>
        /// Only the first data item of the reply is read, converted as in StartFeed and written to
        /// the matching security's dictionary. Anything other than security_hs300 or security_zxp
        /// goes to the security_Hs branch, which the filter in Push_job_Pushed limits to
        /// security_Hs.
        /// </summary>
        private void on_pushed_done_uiAsync(TrendPushDataV2 reply)
        {
            double latest = reply.data[0].field_values[QuoteFields.latest].ValueAsDouble();
            var origin_datetime = reply.data[0].date_time;
            var convert_datetime = new DateTime(origin_datetime.Year, origin_datetime.Month, origin_datetime.Day,
               origin_datetime.Hour, origin_datetime.Minute, 0);
            if (reply.FullCode == security_hs300)
            {
                if (double.IsNaN(latest))
                    latest = hgt_pre_close;
                list_hgt_time_value[convert_datetime] = Math.Round((latest - hgt_pre_close) * 1.0 / hgt_pre_close * 100, 2);
            }
            else if(reply.FullCode == security_zxp)
            {
                if (double.IsNaN(latest))
                    latest = hgt_sgt_close;
                list_sgt_time_value[convert_datetime] = Math.Round((latest - hgt_sgt_close) * 1.0 / hgt_sgt_close * 100, 2);
            }
            else
            {
                if (double.IsNaN(latest))
                    latest = hgt_agt_close;
                list_agt_time_value[convert_datetime] = Math.Round((latest - hgt_agt_close)*1.0 / hgt_agt_close * 100, 2);
            }
            // Redraws only when all three series have a point for this minute, so a minute is
            // first drawn when the last of its three pushes arrives; later pushes in the same
            // minute redraw again.
            if (list_hgt_time_value.ContainsKey(convert_datetime) && list_sgt_time_value.ContainsKey(convert_datetime)&&list_agt_time_value.ContainsKey(convert_datetime))
                Render(datetime);
        }

        /// <summary>
        /// Builds the time conversion for TrendReplyData from the security's market time zone and
        /// daylight flag, with fixed conversion values.
        /// </summary>
        ConvertTimeArg GetTimeConvertArg(Security security)
        {
            return new ConvertTimeArg
            {
                TimeZone = time_zone_market_info_service.instance.get_time_zone(security),
                IsDayLight = time_zone_market_info_service.instance.get_time_daylights(security),
                TimeZoneConvert = -28800,
                IsDayLightConvert = false
            };
        }

        #region Interface
        public string color_profile_name { get; set; }
        /// <summary>
        /// Always reports false and ignores assignments.
        /// </summary>
        public override bool isLogicSealMember { get => false; set { } }

        /// <summary>
        /// Does nothing until loaded. It builds one pen from BrushKeys.Inner for both axes' lines
        /// and grids and replots only while visible; otherwise the new pens appear on the next
        /// replot.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            if (!IsLoaded)
                return;

            var pen = new Pen(Theme.ResourceAs<Brush>(BrushKeys.Inner), 1);

            axisX.GridLinePen = pen;
            axisX.AxisPen = pen;
            axisY.AxisPen = pen;
            axisY.GridLinePen = pen;

            if (IsVisible)
                chartCanvas.Replot();
        }

        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
        }

        public override void StartDataFeed()
        {
            // StartFeed's task is not awaited; the continuation runs only on a fault and logs the
            // exception.
            StartFeed().ContinueWith(t => Logger.Error(t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
        }

        public override void StopDataFeed()
        {
            StopFeed();
        }

        /// <summary>
        /// Ignores market and restarts the feed only while visible, so a hidden widget keeps its
        /// current feed.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }
        }

        #endregion
    }
}

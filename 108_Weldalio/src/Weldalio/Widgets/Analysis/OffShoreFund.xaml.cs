/*
 * Shows two intraday line series, hgt and sgt, on a time axis with one label each that shows the
 * latest or hovered value in 亿. StartDataFeed runs StartFeed once at once and then every 60
 * seconds on a System.Timers.Timer. StartFeed gets the trade date, downloads that day's JSON file,
 * turns it into two time-keyed dictionaries in deal_data, and passes them to Render. Render moves
 * itself onto the thread that built the control, then resets the axis ticks, the series data and
 * the label defaults. Clicking the info icon switches between the chart legend and a description
 * text, and stops or restarts the feed to match.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Interactions;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Analysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Widgets.Analysis
{
    public class OffShoreFund:RectDrawingCanvasContainer, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Added after every value shown in the two labels; axisY sets the same text as its own
        /// unit.
        /// </summary>
        private const string Unit = "亿";

        #region Variable

        private ChartVisual chart = new ChartVisual { };//折线图
        private RectDrawingCanvas chartCanvas = new RectDrawingCanvas(true) { };//画布控件
        private DiscreteAxis axisX;//水平坐标轴
        /// <summary>
        /// The Name of each series must match the keys that Intersectable_IntersectChangedHandler
        /// looks up, and palette indexes 4 and 6 match the two labels below so line and label
        /// colours agree.
        /// </summary>
        private StraightLineSeriesVisual lineSeries = new StraightLineSeriesVisual
        {
            Name = "沪股通",
            LinePen = Factory.CreateFrozenPen(Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(4)))
        },
            lineSeries2 = new StraightLineSeriesVisual
            {
                Name = "深股通",
                LinePen = Factory.CreateFrozenPen(Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(6)))
            };//折线图上的2条折线
        private SeriesDataLabel hgt_label = new SeriesDataLabel(name: "沪股通", colorKey: IndexedPalette.IndexToBrushKey(4))
        { };
        private SeriesDataLabel sgt_label = new SeriesDataLabel(name: "深股通", colorKey: IndexedPalette.IndexToBrushKey(6))
        {
            Margin = new Thickness(8, 0, 0, 0)
        };        
        /// <summary>
        /// G4 shows at most four significant digits, so 123.456 is shown as "123.5".
        /// </summary>
        private ContinuousAxis axisY = new ContinuousAxis(AxisPosition.Left)
        {
            ValueFormat = "G4",
            SplitValueFormat = "G4",
            ShowGridLine = true,
            SplitNum = 4,
            SplitUnit = "亿",
            Unit = "亿",
        };
        private AxisInteractionCanvas interaction = new AxisInteractionCanvas { };//显示弹出标签的画布
        private System.Threading.ReaderWriterLockSlim rwlocker = new System.Threading.ReaderWriterLockSlim();
        public override RectDrawingCanvas DrawingCanvas => chartCanvas;

        public override InteractionCanvas InteractionCanvas => interaction;

        /// <summary>
        /// Null while no feed is running; StartDataFeed replaces it and StopFeed stops it and sets
        /// it back to null.
        /// </summary>
        private System.Timers.Timer sub_timer;

        /// <summary>
        /// One value per minute for each series, keyed by a full DateTime on the trade day; a
        /// repeated minute overwrites the earlier value.
        /// </summary>
        class Data
        {
            public void Clear()
            {
                sgt?.Clear();
                hgt?.Clear();
            }
            public Dictionary<DateTime, double> sgt { get;  set; } = new Dictionary<DateTime, double>();
            public Dictionary<DateTime, double> hgt { get;  set; } = new Dictionary<DateTime, double>();
        }
        /// <summary>
        /// Set at the end of the constructor and read by IsUiThread, so Render can tell whether it
        /// must go through the dispatcher.
        /// </summary>
        private int UiThread;
        #endregion


        public OffShoreFund() {
            chart.IntersectChanged += Intersectable_IntersectChangedHandler;
            // The initializer sets IsInterregional to true, but the next line changes it to false,
            // so the axis ends up with false.
            axisX = new DateTimeAxis(AxisPosition.HorizontalCenter) { Name = "时间", ValueFormat = "HH:mm", SplitValueFormat = "HH:mm", IsInterregional = true, ShowGridLine = true, IsGridLineClose = true };
            axisX.IsInterregional = false;

            #region UI

            DockPanel dockPanel = new DockPanel();
            DockPanel dockPanel2 = new DockPanel();

            base.Name = "境外资金";

            // Blurs the chart canvas at a quarter of its scale and places it behind the tooltip
            // text as its background.
            Weldalio.UI.Controls.BlurryUserControl blur = new Weldalio.UI.Controls.BlurryUserControl();
            blur.SetBackgroundKey(BrushKeys.NotificationCenterWin10);
            blur.BlurContainer = DrawingCanvas;
            blur.Magnification = 0.25;
            blur.BlurRadius = 5;
            interaction.Tip.TextContainer.Margin = new Thickness(10);
            // Inserted at index 0 so the blur comes before every other layer of the tip.
            interaction.Tip.Layers.Children.Insert(0, blur);
            interaction.Tip.FontSize = 11;
            interaction.Tip.Border.BorderThickness = new Thickness(1);
            interaction.Tip.Border.Padding = new Thickness(0);
            interaction.Tip.Border.BorderBrush = Brushes.Black;
            interaction.Tip.SetForegroundKey(BrushKeys.TextHighlight);

            dockPanel2 = new DockPanel
            {
                Margin = new Thickness(5, 4, 0, 0)
            };

            Label Tag = new Label() { 
            Focusable=false,
            Width=17,Height=17};
            Tag.Content = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.About");

            ModuleBlock moduleBlock = new ModuleBlock("境外资金",Tag);

            // Starts collapsed and is added inside DrawingCanvasArea, so it takes the chart area's
            // place only while the legend row is hidden.
            string textString = "沪深港通资金流向表明外资对A股的青睐程度。若资金大幅流入，表明外资进场吸纳筹码；反之则表示外资出逃，需保持谨慎。";
            UIElement textlabel = UIExtension.CreateIndexDesc(textString);
            textlabel.Visibility = Visibility.Collapsed;
            var border1 = UIExtension.CreateBorder();
            dockPanel2.AddChild(hgt_label, Dock.Left);
            dockPanel2.AddChild(sgt_label, Dock.Left);
            dockPanel.AddChild(moduleBlock, Dock.Top);
            dockPanel.AddChild(dockPanel2, Dock.Top);
            dockPanel.AddChild(DrawingCanvasArea, Dock.Top);
            DrawingCanvasArea.Children.Add(textlabel);
            // When the legend and chart are both visible, a click hides the legend, shows the text
            // and stops polling; any other state restores the legend and restarts polling.
            Tag.MouseLeftButtonDown += (sender, e) =>
            {
                if (dockPanel2.IsVisible && DrawingCanvasArea.IsVisible)
                {
                    dockPanel2.Visibility = Visibility.Collapsed;
                    textlabel.Visibility = Visibility.Visible;
                    StopDataFeed();
                }
                else
                {
                    dockPanel2.Visibility = Visibility.Visible;
                    textlabel.Visibility = Visibility.Collapsed;
                    StartDataFeed();
                }
            };
            border1.Child = dockPanel;
            base.Content = border1;

            #endregion

            // The 50-unit left offset leaves room for the Y-axis labels.
            chart.Offsets = new PaddingOffset(50, 10, 20, 20);

            chart.AddAsixY(axisY);
            chart.AddAsixX(axisX);
            chart.AddSeries(lineSeries);
            chart.AddSeries(lineSeries2);
            chartCanvas.AddChild(chart);
            this.DrawingCanvas.DataSource = chart.DataSource;


            // Must run on the thread that creates the control, since IsUiThread compares later
            // callers against this id.
            this.UiThread = Thread.CurrentThread.ManagedThreadId;
        }
        /// <summary>
        /// Receives the series under the pointer, keyed by series Name. An empty dictionary means
        /// nothing is hovered. Each label gets the value, or falls back through ToNullOrDefault
        /// when its series is missing or its value is bad.
        /// </summary>
        private void Intersectable_IntersectChangedHandler(Dictionary<string, SeriesData> data)
        {
            #region 沪股通
            bool Is_Intersected = data.Count > 0;//需要判断是否有相交数据
            if (data.ContainsKey("沪股通"))//判断是否有沪股通
            {
                // The value is used only if it is a Value<double> that is not marked IsBad;
                // otherwise the label falls back the same way as when the series is absent.
                if (data["沪股通"].YValue.ValueData("") is Value<double> var && !var.IsBad)
                {
                    hgt_label.SetData($"{var.Data.ToString("G4")}{OffShoreFund.Unit}");
                }
                else
                    hgt_label.ToNullOrDefault(Is_Intersected);
            }
            else//数据里只有一条是深股通时，沪股通无data，改为-。
                hgt_label.ToNullOrDefault(Is_Intersected);
            #endregion
            #region 深股通
            if (data.ContainsKey("深股通"))
            {
                if (data["深股通"].YValue.ValueData("") is Value<double> var && !var.IsBad)
                {
                    sgt_label.SetData($"{var.Data.ToString("G4")}{OffShoreFund.Unit}");
                }
                else
                    sgt_label.ToNullOrDefault(Is_Intersected);
            }
            else
                sgt_label.ToNullOrDefault(Is_Intersected);
            #endregion
        }

        /// <summary>
        /// Builds the file path from the yyyyMMdd date string that StartFeed passes in. A bad
        /// response gives an empty string, which deal_data turns into an empty Data.
        /// </summary>
        private async Task<string> async_requestAsync(string str_date)
        {
            #region "/zx/freeclient/homepage/hsgtdata/"

            DataResponseV2 log = await DataCenter.RequestInfoServerFileV2("/zx/freeclient/homepage/hsgtdata/" + str_date + ".json");
            if (log.IsBad)
            {
                return string.Empty;
            }
            // Builds the reply object on a thread-pool task so the calling thread does not do that
            // work itself.
            InfoServerFileReplyData infoServerFileReplyData = await Task.Run(() => new InfoServerFileReplyData(log));
            string data = infoServerFileReplyData.data;
            return data;
            #endregion

        }

        /// <summary>
        /// Safe to call more than once: once the timer is null, later calls do nothing.
        /// </summary>
        public void StopFeed()
        {
            if (sub_timer != null)
            {
                sub_timer.Stop();
                sub_timer = null;
            }
        }
        /// <summary>
        /// Returns an empty Data when the text is empty or does not contain "sgt". Any error while
        /// reading either array clears both dictionaries, so a half-read file never shows on the
        /// chart.
        /// </summary>
        private Data deal_data(string str_data, DateTime tradeTime)
        {
            Data data = new Data();
            if (!string.IsNullOrEmpty(str_data))
            {
                // Only checks that the text contains "sgt". A missing "hgt" or "data" node throws
                // inside the try and ends with the cleared result.
                if (str_data.IndexOf("sgt") >= 0)
                {
                    try
                    {
                        var iv = JObject.Parse(str_data);

                        foreach (var item in iv["hgt"]["data"].Children())
                        {
                            var nameObject = item[("time")];
                            var valueObject = item[("value")];
                            DateTime time = DateTime.ParseExact(nameObject.ToString(), "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                            // ParseExact gives the parsed time on the current date, so the hour
                            // and minute are moved onto the trade date; "09:31" becomes 09:31:00
                            // on tradeTime's day.
                            var time2 = new DateTime(tradeTime.Year, tradeTime.Month, tradeTime.Day, time.Hour, time.Minute, 0);
                            // Converted with the current culture's number format.
                            var value = Convert.ToDouble(valueObject.ToString());
                            data.hgt[time2] = value;
                        }
                        foreach (JToken item in iv["sgt"]["data"].Children())
                        {
                            var nameObject = item[("time")];
                            var valueObject = item[("value")];
                            DateTime time = DateTime.ParseExact(nameObject.ToString(), "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                            var time2 = new DateTime(tradeTime.Year, tradeTime.Month, tradeTime.Day, time.Hour, time.Minute, 0);
                            var value = Convert.ToDouble(valueObject.ToString());
                            data.sgt[time2] = value;

                        }
                    }
                    catch (Exception)
                    {
                        // Drops anything already added, so both series stay empty instead of
                        // partly filled.
                        data.Clear();
                    }
                }
            }
            return data;
        }
        public bool IsUiThread => Thread.CurrentThread.ManagedThreadId == this.UiThread;

        /// <summary>
        /// 图表渲染数据
        /// </summary>
        private void Render(Data data, DateTime tradeDay)
        {
            // Timer callbacks run on a thread-pool thread, so the axis, series and label updates
            // are marshalled to the dispatcher unless already on the thread that built the control.
            if (!IsUiThread)
            {
                // Invoke blocks the timer thread until the render ends. The call re-enters Render
                // on the dispatcher thread, where the check passes.
                Application.Current.Dispatcher.Invoke(() => Render(data, tradeDay));
                return;
            }
            // The offsets are added to tradeDay as it is passed in. When it holds midnight, the
            // ticks fall at 09:10, 10:30, 11:30, 14:00 and 15:00.
            var openTime = tradeDay.AddHours(9).AddMinutes(10);
            var closeTime = tradeDay.AddHours(10).AddMinutes(30);
            var lunchOpenTime = tradeDay.AddHours(11).AddMinutes(30);
            var lunchCloseTime = tradeDay.AddHours(11).AddMinutes(30);
            var startLunchTime = tradeDay.AddHours(13);
            var endLunchTime = tradeDay.AddHours(14);
            var closeMarketTime = tradeDay.AddHours(15);
            var timeList = new List<DateTime>()
            {
                openTime,
                closeTime,
                lunchOpenTime,
                endLunchTime,
                closeMarketTime,
            };

            axisX.SplitValues = timeList.Select(it => it.ToFormatVisualData()).ToList();
            // Removes the span from lunchCloseTime (11:30) to startLunchTime (13:00) from the
            // axis, so the break takes no width.
            axisX.ExceptSections = new List<Section> {
                        new Section
                        {
                            Left = lunchCloseTime.ToFormatVisualData(),
                            Right = startLunchTime.ToFormatVisualData()
                        }
                    };
            // Passes 4 for the five ticks, the number of gaps between them.
            axisX.Ratios = Tools.GetAverageRatiosWithZero(timeList.Count - 1);

            lineSeries.VisualData = data.hgt.ToFormatVisualData();
            lineSeries2.VisualData = data.sgt.ToFormatVisualData();
            // Replots first, so the axis and series hold the new data before the default label
            // values are worked out from them.
            chartCanvas.Replot();
            // When no value can be found, DefaultData keeps its previous text.
            if (Tools.TryGetAxisFormattableValueFromData(axisX, data.hgt, out double var))
            {
                hgt_label.DefaultData = $"{var.ToString("G4")}{OffShoreFund.Unit}";
            }

            if (Tools.TryGetAxisFormattableValueFromData(axisX, data.sgt, out double var2))
            {
                sgt_label.DefaultData = $"{var2.ToString("G4")}{OffShoreFund.Unit}";
            }

            //更新展示数据
            hgt_label.SetDefaultData();
            sgt_label.SetDefaultData();
        }

        /// <summary>
        /// Runs from the timer thread and once from StartDataFeed. If the widget is no longer
        /// visible after the download, the timer is stopped and nothing is drawn. Errors from
        /// parsing or rendering are caught and ignored; errors from the two requests are not caught
        /// here.
        /// </summary>
        public async Task StartFeed()
        {
            var date_time = await Strength.RequestTradeTime();
            string today = date_time.ToString("yyyyMMdd");
            string str_data = await async_requestAsync(today);
            if (!this.IsVisible)
            {
                StopFeed();
                return;
            }

            try
            {
                Data data = deal_data(str_data, date_time);
                Render(data, date_time);
            }
            catch (Exception)
            {
            }
        }
        #region 主题颜色

        /// <summary>
        /// Does nothing before the control is loaded. Builds one 1-pixel pen from the Inner brush
        /// for the grid and axis lines of both axes, and redraws only while the widget is visible.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            if (!IsLoaded)
            {
                return;
            }

            Brush InnerBrush = Theme.ResourceAs<Brush>(BrushKeys.Inner);
            Pen InnerPen = new Pen(InnerBrush, 1);
            axisX.GridLinePen = InnerPen;
            axisX.AxisPen = InnerPen;
            axisY.AxisPen = InnerPen;
            axisY.GridLinePen = InnerPen;

            if (IsVisible)
            {
                chartCanvas.Replot();
            }
        }
        public string color_profile_name { get; set; } 

        /// <summary>
        /// Always reads false; the setter ignores the value it is given.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Stops any earlier timer first, so only one timer polls at a time. 60 * 1000 ms is a
        /// 60-second interval. The direct StartFeed call at the end fetches data at once, without
        /// waiting for the first tick.
        /// </summary>
        public override void StartDataFeed()
        {
            if (this.sub_timer != null)
            {
                sub_timer.Stop();
                sub_timer = null;
            }
            sub_timer = new System.Timers.Timer(60 * 1000);
            sub_timer.Elapsed += async (object sender, ElapsedEventArgs e) =>
            {
                await StartFeed();
            };
            sub_timer.Start();
            StartFeed();
        }
        public override void StopDataFeed()
        {
            StopFeed();
        }
        /// <summary>
        /// Restarts polling only while the widget is visible; a hidden widget keeps its current
        /// state.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (this.IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }
        }
    }
}

/*
 * Provides a WPF chart that plots two daily attention series for a block over HTTP: one for the
 * block itself and one read from the "market" field of a fixed block request.
 * AttentionChartContainer starts both requests together in Render, sorts and scales the results,
 * and draws them as two lines with one axis split per month. Two labels above the chart show the
 * values at the hovered point, or the latest values when nothing is hovered. The file also holds a
 * converter with shared flash brushes for cell backgrounds, and a queue that clears hidden
 * security grids once more than 20 are held.
 */
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.UI;
using System.Media;
using System.ComponentModel.Design;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Globalization;
using System.Windows.Controls;
using System;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Interactivity;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.UI.Controls;
using GalvoLin;
using System.Collections.Concurrent;
using GalvoLin.Abstractions;
using GalvoLin.Interactions;
using System.Linq;
using Newtonsoft.Json.Linq;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Dynamic;
using Weldalio.Sdk.Controls;
using System.Net.Http;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 关注度图
    /// </summary>
    public class AttentionChartContainer : RectDrawingCanvasContainer
        , IRecommendBlockDataSettable, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Suffix for every label and Y split; DoRequest divides raw values by 10000 so plotted
        /// numbers match it.
        /// </summary>
        const string Unit = "万";
        #region 字段
        /// <summary>图表控件</summary>
        ChartVisual chart;
        /// <summary>画布控件</summary>
        RectDrawingCanvas chartCanvas;
        /// <summary>X轴配置</summary>
        DiscreteAxis axisX;
        /// <summary>实线序列</summary>
        StraightLineSeriesVisual lineSeries;
        /// <summary>虚线序列</summary>
        StraightLineSeriesVisual lineSeries2;
        /// <summary>概念关注度标签</summary>
        SeriesDataLabel current_label;
        /// <summary>A股平均关注度标签</summary>
        SeriesDataLabel a_label;
        /// <summary>Y轴</summary>
        ContinuousAxis axisY;
        /// <summary>交互画布</summary>
        AxisInteractionCanvas interaction;
        BlurryUserControl Blurry;

        /// <summary>
        /// Latest values of each series, shown when no point is hovered; NaN until the first Render
        /// completes, so labels first show the culture's NaN text.
        /// </summary>
        double last_current_value;
        double last_a_value;
        /// <summary>
        /// Incremented by each Render; a Render whose requests finish after a newer one has started
        /// sees a different value and drops its results.
        /// </summary>
        int renderVersion;

        ReaderWriterLockSlim rwlocker;

        #endregion
        public override RectDrawingCanvas DrawingCanvas => chartCanvas;
        public override InteractionCanvas InteractionCanvas => interaction;
        public AttentionChartContainer()
        {
            chart = new ChartVisual();
            chartCanvas = new RectDrawingCanvas(true);
            // Starts as interregional; Render switches this off once real data and month splits
            // are set.
            axisX = new DateTimeAxis(AxisPosition.Bottom) { Name = "时间", ValueFormat = "yyyyMMdd", SplitValueFormat = "yyyy/MM", IsInterregional = true, ShowGridLine = false, IsGridLineClose = true, IsDataFull = true };
            lineSeries = new StraightLineSeriesVisual() { Name = "概念关注度", LinePen = QuickPens.DataRise };
            // Uses palette index 6, the same key as a_label, so the label colour matches the
            // dashed line.
            lineSeries2 = new StraightLineSeriesVisual() { Name = "A股平均关注度", LinePen = Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(6)).CreateFrozenPen() };
            current_label = new SeriesDataLabel("概念关注度", BrushKeys.DataRise);
            a_label = new SeriesDataLabel("A股平均关注度", IndexedPalette.IndexToBrushKey(6));
            axisY = new ContinuousAxis(AxisPosition.Left) { ValueFormat = "G4", SplitValueFormat = "G4", ShowGridLine = true, SplitNum = 4, SplitUnit = Unit };
            interaction = new AxisInteractionCanvas();

            Blurry = new BlurryUserControl();
            last_current_value = double.NaN;
            last_a_value = double.NaN;
            rwlocker = new ReaderWriterLockSlim();

            Blurry.SetBackgroundKey(BrushKeys.NotificationCenterWin10);
            // The tooltip background blurs the drawing canvas behind it.
            Blurry.BlurContainer = DrawingCanvas;
            Blurry.Magnification = 0.25;
            Blurry.BlurRadius = 5;
            interaction.Cross.IsXShow = false;
            interaction.Cross.IsLabelShow = false;
            interaction.Tip.SetFontSizeKey(FontKeys.Smaller);
            interaction.Tip.Border.Padding = new Thickness(5);
            // Inserted at index 0 so the blur sits beneath the tooltip's other layers.
            interaction.Tip.Layers.Children.Insert(0, Blurry);
            interaction.Tip.Border.BorderThickness = new Thickness(1);
            interaction.Tip.Border.SetBorderBrushKey(BrushKeys.Border);
            interaction.Tip.Border.Padding = new Thickness(0);
            interaction.Tip.TextContainer.Margin = new Thickness(4);
            //控件布局
            chart.Offsets = new GalvoLin.Abstractions.PaddingOffset(54, 5, 10, 20);
            Border b = new Border() { BorderThickness = new Thickness(0), BorderBrush = Brushes.LightGoldenrodYellow };
            b.Padding = new Thickness(4);
            b.Child = DrawingCanvasArea;
            chartCanvas.SetBackgroundKey(BrushKeys.Module);
            chartCanvas.AddChild(chart);
            // The canvas reads the chart's own data source, so series data set on the chart is
            // what the canvas draws.
            chartCanvas.DataSource = chart.DataSource;
            b.Margin = new Thickness(0, 2, 0, 0);
            chart.AddAsixX(axisX);
            chart.AddAsixY(axisY);
            chart.AddSeries(lineSeries);
            chart.AddSeries(lineSeries2);
            // Hover changes drive the two labels through Intersectable_IntersectChangedHandler.
            chart.IntersectChanged += Intersectable_IntersectChangedHandler;

            DockPanel dockPanel = new DockPanel();
            WrapPanel tip = new WrapPanel() { Orientation = Orientation.Horizontal };
            dockPanel.AddChild(tip, Dock.Top);
            dockPanel.AddChild(b, Dock.Top);
            current_label.SetFontSizeKey(FontKeys.Smaller);
            a_label.SetFontSizeKey(FontKeys.Smaller);
            tip.Margin = new Thickness(5, 4, 0, 0);
            tip.Children.Add(current_label);
            a_label.Margin = new Thickness(5, 0, 0, 0);
            tip.Children.Add(a_label);
            MinWidth = 250;
            Content = dockPanel;
        }

        /// <summary>
        /// Called with hovered series data keyed by the same strings used as series names. An empty
        /// dictionary means no hit and restores both latest values; otherwise each label
        /// independently takes the hovered Y value or falls back to its latest value when the key
        /// is missing, null or bad. Example: a hovered value of 0.98765 shows as "0.9877" with the
        /// unit appended.
        /// </summary>
        private void Intersectable_IntersectChangedHandler(Dictionary<string, SeriesData> data)
        {
            if (data.Count == 0)
            {
                SetDefaultData();
                return;
            }

            SeriesData _series;
            if (data.ContainsKey("概念关注度") && (_series = data["概念关注度"]) != null
                && _series.YValue.ValueData("") is Value<double> value && !value.IsBad)
            {
                current_label.SetData($"{value.Data.ToString("G4")}{Unit}");
            }
            else
            {
                current_label.SetData($"{last_current_value.ToString("G4")}{Unit}");
            }

            SeriesData _aSeries;
            if (data.ContainsKey("A股平均关注度") && (_aSeries = data["A股平均关注度"]) != null
                && _aSeries.YValue.ValueData("") is Value<double> aValue && !aValue.IsBad)
            {
                a_label.SetData($"{aValue.Data.ToString("G4")}{Unit}");
            }
            else
            {
                a_label.SetData($"{last_a_value.ToString("G4")}{Unit}");
            }
        }

        /// <summary>
        /// Writes the cached latest values into both labels; used after hover ends and after each
        /// Render.
        /// </summary>
        private void SetDefaultData()
        {
            current_label.SetData($"{last_current_value.ToString("G4")}{Unit}");
            a_label.SetData($"{last_a_value.ToString("G4")}{Unit}");
        }

        /// <summary>
        /// Starts the block request and the "000001" request with isMarket true concurrently, then
        /// waits for both. LastOrDefault on an empty result gives a default pair, so an empty
        /// series sets its label to 0 rather than NaN.
        /// </summary>
        public async Task Render(string blockId)
        {
            var version = ++renderVersion;
            var szATask = Process(true, "000001");
            var mainTask = Process(false, blockId);

            await Task.WhenAll(szATask, mainTask);
            // A newer Render has started meanwhile; its results take precedence, so this one
            // leaves the chart untouched.
            if (version != renderVersion) return;
            var mainLine = mainTask.Result;
            var aLine = szATask.Result;

            var m_data = mainLine.LastOrDefault();
            var a_data = aLine.LastOrDefault();
            this.last_current_value = m_data.Value;
            this.last_a_value = a_data.Value;
            SetDefaultData();
            lineSeries.VisualData = (mainLine.ToFormatVisualData());
            lineSeries2.VisualData = (aLine.ToFormatVisualData());
            this.axisX.IsInterregional = false;
            // One split per month: grouping the date-sorted keys by year and month and taking each
            // group's first key gives the earliest day present in that month. Example: if a
            // month's data starts on its 3rd day, that day becomes the split.
            var dist = mainLine.GroupBy(it => it.Key.ToString("yyyyMM")).Select(it => it.ElementAt(0).Key).ToList();
            dist.AddRange(aLine.GroupBy(it => it.Key.ToString("yyyyMM")).Select(it => it.ElementAt(0).Key));
            // Both series contribute months, so splits are merged, deduplicated and sorted to
            // cover either line's range.
            dist = dist.Distinct().OrderBy(it => it).ToList();
            this.axisX.SplitValues = dist.Select(it => it.ToFormatVisualData()).ToList();
            chartCanvas.Replot();
        }

        /// <summary>
        /// Redraws with the current data and pens without fetching anything.
        /// </summary>
        public void Replot()
        {
            chartCanvas.Plot();
        }

        /// <summary>
        /// Fetches one series and returns it ordered by date.
        /// </summary>
        async Task<Dictionary<DateTime, double>> Process(bool isMarket, string blockId)
        {
            var data = await DoRequest(isMarket, blockId);
            return DealWithData(data);
        }

        Dictionary<DateTime, double> DealWithData(Dictionary<DateTime, double> data)
        {

            // Rebuilds the dictionary from date-ordered pairs; Render relies on this enumeration
            // order for LastOrDefault and the month grouping.
            return data.OrderBy(it => it.Key).ToDictionary((it) => it.Key, (it) => it.Value);

        }

        /// <summary>
        /// Used both as the client's base address and as the prefix of the request string.
        /// </summary>
        const string ZXBaseUrl = "http://zx.attention-data.example";

        async Task<Dictionary<DateTime,double>> DoRequest(bool isMarket,string blockId)
        {
            Dictionary<DateTime, double> dic = new Dictionary<DateTime, double>();
            // The response is read as an object whose properties are named by day in yyyyMMdd
            // form, each holding a "market" field and a field named by the block id.
            JToken token = await Singleton<HttpClientCore>.getInstance().MakeClient(new Uri(ZXBaseUrl)).GetWebJsonResult($"{ZXBaseUrl}/hotevent/api/getselfstocknum?blockid={blockId}");
            // A bad token leaves the empty dictionary, which flows through as an empty series.
            if (token.IsNotBadObject())
            {
                try
                {
                    // The market request takes the "market" field and the block request takes the
                    // block id field, so both requests use the same endpoint and differ only in
                    // the field read.
                    if (isMarket)
                    {
                        // Any failure in building the dictionary is swallowed and leaves dic
                        // empty: a date name that does not parse, or two entries mapping to the
                        // same key (for example two non-property tokens both become
                        // DateTime.MinValue), empties the whole series rather than just one day.
                        dic = token.AsParallel().ToDictionary(it => GetKeyTime(it), it => GetValue<double>(it, "market"));
                    }
                    else
                    {
                        dic = token.AsParallel().ToDictionary(it => GetKeyTime(it), it => GetValue<double>(it, blockId));
                    }
                }
                catch
                {
                }
            }

            // Scales to the display unit. Example: 123456 becomes 12.3456, labelled "12.35" plus
            // the unit.
            return dic.OrderBy(it => it.Key).ToDictionary(it => it.Key, it => it.Value/10000.0);
        }

        /// <summary>
        /// Non-property tokens or empty names map to DateTime.MinValue; a name that is not exactly
        /// yyyyMMdd makes ParseExact throw, which DoRequest's catch absorbs.
        /// </summary>
        DateTime GetKeyTime(JToken token)
        {
            if (token is JProperty json && !string.IsNullOrEmpty(json.Name))
            {
                return DateTime.ParseExact(json.Name, "yyyyMMdd", CultureInfo.InvariantCulture);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns default(T), 0 for double, when the field is missing, is an object or array, is
        /// not a JValue, or holds null or an empty string, so such days are plotted as 0 rather
        /// than skipped.
        /// </summary>
        T GetValue<T>(JToken token,string key)
        {
            if(token is JProperty json && json.Value[key] != null && !json.Value[key].HasValues && json.Value[key] is JValue value && !string.IsNullOrEmpty(value.Value?.ToString()))
            {
                return json.Value[key].Value<T>();
            }
            return default(T);
        }

        /// <summary>
        /// Always reports false; assignments are ignored.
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

        RecommendBlockData _recommendBlockData;

        /// <summary>
        /// The setter ignores null or blank block ids, which keeps the previous block, and ignores
        /// a value equal to the current one; any other value triggers a fresh fetch.
        /// </summary>
        public RecommendBlockData RecommendBlockData
        {
            get
            {
                return _recommendBlockData;
            }
            set
            {
                if (value is null || string.IsNullOrEmpty(value.BlockId))
                {
                    return;
                }

                if (_recommendBlockData == value) return;
                this._recommendBlockData = value;
                StartDataFeed();
            }
        }

        /// <summary>
        /// Re-fetches the current block only while visible; a hidden chart keeps its old data.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (this.IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }
        }

        /// <summary>
        /// Render is not awaited, so calls can overlap; renderVersion makes sure only the latest
        /// one applies its results.
        /// </summary>
        public override void StartDataFeed()
        {
            if (this.RecommendBlockData == null) return;
            Render(this.RecommendBlockData.BlockId);
        }

        public override void StopDataFeed()
        {

        }

        /// <summary>
        /// Builds one 1-pixel pen from the Inner brush and shares it across both axes' axis and
        /// grid lines; nothing is done before the control is loaded, and a redraw happens only
        /// while visible.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            if (this.IsLoaded)
            {
                Pen pen = new Pen(Theme.ResourceAs<Brush>(BrushKeys.Inner), 1);
                this.axisX.GridLinePen = pen;
                this.axisX.AxisPen = pen;
                this.axisY.AxisPen = pen;
                this.axisY.GridLinePen = pen;
                if (this.IsVisible)
                {
                    Replot();
                }
            }
        }

        public string color_profile_name { get; set; }

        void UpdateTitle()
        {
        }

        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
        }
    }

    /// <summary>
    /// 关注度图
    /// </summary>
    public class AttentionChart : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Owns its own container; this wrapper sets no block, so data arrives only once something
        /// assigns RecommendBlockData on the container.
        /// </summary>
        private AttentionChartContainer attentionChart = new AttentionChartContainer();
        public AttentionChart()
        {
            // Hosts the container inside an interaction group, which becomes this control's
            // content.
            RectInteractionGroup group = new RectInteractionGroup(null, 1, 1, attentionChart);
            Content = group;
        }
        public void Replot() {
            this.attentionChart.Replot();
        }
    }


    /// <summary>
    /// Maps a CellData to its background brush, falling back to Transparent for null backgrounds or
    /// any other value.
    /// </summary>
    public class background_color_converter : IValueConverter
    {

        /// <summary>
        /// Theme colours are read once, when the type is first used.
        /// </summary>
        public static Color m_color_ascend = Theme.ResourceColor("PalleteColor.Rise.Flash");
        public static Color m_color_decend = Theme.ResourceColor("PalleteColor.Fall.Flash");
        public static Color m_color_default = Colors.Transparent;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is CellData data)
            {
                if (data.background == null)
                {
                    return Brushes.Transparent;
                }
                else
                {
                    return data.background;
                }
            }
            else
            {
                return Brushes.Transparent;
            }
        }

        /// <summary>
        /// Returns the value unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public static ColorAnimation m_rise_color_animation = null;
        public static ColorAnimation m_fall_color_animation = null;

        /// <summary>
        /// Created once and shared. With zero duration and a 1000 ms begin time, the colour holds
        /// the rise flash for one second and then switches straight to transparent; the fall
        /// animation does the same after 1500 ms.
        /// </summary>
        public static ColorAnimation get_rise_animation()
        {
            if (m_rise_color_animation == null)
            {
                m_rise_color_animation = new ColorAnimation() { From = m_color_ascend, To = m_color_default, Duration = TimeSpan.FromMilliseconds(0), BeginTime = TimeSpan.FromMilliseconds(1000) };
            }
            return m_rise_color_animation;
        }

        public static ColorAnimation get_fall_animation()
        {
            if (m_fall_color_animation == null)
            {
                m_fall_color_animation = new ColorAnimation() { From = m_color_decend, To = m_color_default, Duration = TimeSpan.FromMilliseconds(0), BeginTime = TimeSpan.FromMilliseconds(1500) };
            }
            return m_fall_color_animation;
        }

        static SolidColorBrush RiseBackgroundBrush;
        static SolidColorBrush FallBackgroundBrush;

        /// <summary>
        /// Reuses the current brush while its animated colour is still the flash colour, so cells
        /// flashed within the same window share one brush and end together. Once the animation has
        /// ended and the colour reads as transparent, a new brush and animation start.
        /// </summary>
        public static Brush Get_Rise_Brush()
        {
            if (RiseBackgroundBrush == null || RiseBackgroundBrush.Color.Equals(m_color_default))
            {
                RiseBackgroundBrush = new SolidColorBrush() { Color = m_color_ascend };
                RiseBackgroundBrush.BeginAnimation(SolidColorBrush.ColorProperty, get_rise_animation());
            }

            return RiseBackgroundBrush;
        }

        public static Brush Get_fall_Brush()
        {
            if (FallBackgroundBrush == null || FallBackgroundBrush.Color.Equals(m_color_default))
            {
                FallBackgroundBrush = new SolidColorBrush() { Color = m_color_decend };
                FallBackgroundBrush.BeginAnimation(SolidColorBrush.ColorProperty, get_fall_animation());
            }

            return FallBackgroundBrush;
        }
    }

    /// <summary>
    /// Keeps the most recent 20 queued security grids and releases older ones; Current is the
    /// shared instance.
    /// </summary>
    internal class SecurityGridReleaseResourceManager
    {
        public static SecurityGridReleaseResourceManager Current = new SecurityGridReleaseResourceManager();
        System.Collections.Generic.Queue<SecurityGridWidget> GridQueue = new System.Collections.Generic.Queue<SecurityGridWidget>();
        public SecurityGridReleaseResourceManager()
        {
        }

        /// <summary>
        /// Favourites, the industry type block and stock-id blocks are never queued. Duplicates are
        /// not checked, so one grid can occupy several slots.
        /// </summary>
        public void AddQue(SecurityGridWidget grid)
        {
            if (grid.block.isBlockStockId || grid.block.Equals(Core.Blocks.my_favourite) || grid.block.Equals(Core.Blocks.industry_type))
            {
                return;
            }

            // At 20 entries the oldest is removed before the new grid joins, so the queue does not
            // grow past 20. The removed grid is cleared only if it is still hidden when the
            // dispatcher reaches idle priority; a visible one is not cleared and is not re-queued.
            if (GridQueue.Count >= 20)
            {
                var que_grid = GridQueue.Dequeue();
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    if (!que_grid.IsVisible)
                    {
                        Logger.Debug($"SecurityGrid Dequeue:{que_grid.Name} 总共{GridQueue.Count}个", true);
                        que_grid.Clear();
                    }
                }));
            }

            Logger.Debug($"SecurityGrid Enqueue:{grid.Name} 总共{GridQueue.Count}个", true);
            GridQueue.Enqueue(grid);
        }

        /// <summary>
        /// Rotates the queue once through its starting count, re-enqueuing every other item and
        /// dropping each occurrence of grid, so the order of the rest is preserved.
        /// </summary>
        public void RemoveQue(SecurityGridWidget grid)
        {
            if (GridQueue.Contains(grid))
            {
                for (int i = 0, n = GridQueue.Count; i < n; i++)
                {
                    var item = GridQueue.Dequeue();
                    if (grid != item)
                    {
                        GridQueue.Enqueue(item);
                    }
                    else
                    {
                        Logger.Debug($"SecurityGrid Remove:{grid.Name} 总共{GridQueue.Count}个", true);
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GalvoLin.Abstractions;
using GalvoLin.Interactions;
using ToolTip = GalvoLin.Interactions.ToolTip;
using Weldalio.UI;

namespace GalvoLin
{
    /// <summary>
    /// A chart's components: its series and axes, and which axes each series maps to.
    /// </summary>
    public class ChartAssembly : VisualAssembly, IChartComponentizable
    {
        public ChartAssembly(ChartVisual visual)
            : base(visual)
        {
            visual.Assembly = this;
        }

        public HashSet<SeriesVisual> SeriesCollection { get; } = new HashSet<SeriesVisual>();

        public HashSet<AxisVisual> AxisYCollection { get; } = new HashSet<AxisVisual>();

        public HashSet<AxisVisual> AxisXCollection { get; } = new HashSet<AxisVisual>();

        public override event VisualChangedHandler SeriesChanged;

        /// <summary>
        /// True once every series holds data.
        /// </summary>
        public override bool IsDataComplete => SeriesCollection.All(it => it.VisualData != null);

        public void AddSeries(SeriesVisual series)
        {
            series.Assembly = this;
            if (SeriesCollection.Add(series))
                SeriesChanged?.Invoke(series, Operations.Add);
        }

        public void RemoveSeries(SeriesVisual series)
        {
            if (SeriesCollection.Remove(series))
            {
                series.Assembly = null;
                SeriesChanged?.Invoke(series, Operations.Remove);
            }
        }

        public void AddAxisX(AxisVisual axis)
        {
            axis.Assembly = this;
            AxisXCollection.Add(axis);
        }

        public void AddAxisY(AxisVisual axis)
        {
            axis.Assembly = this;
            AxisYCollection.Add(axis);
        }

        private SeriesVisual FindSeries(int seriesId) => SeriesCollection.FirstOrDefault(it => it.Id == seriesId);

        private static AxisVisual Mapping(HashSet<AxisVisual> axes, List<int> ids)
        {
            return ids != null && ids.Count > 0
                ? axes.FirstOrDefault(it => ids.Contains(it.Id))
                : axes.FirstOrDefault();
        }

        /// <summary>
        /// The x axis of a series: the one its XAxisIds name, else the first.
        /// </summary>
        public AxisVisual FindXById(int seriesId) => Mapping(AxisXCollection, FindSeries(seriesId)?.XAxisIds);

        /// <summary>
        /// The y axis of a series: the one its YAxisIds name, else the first.
        /// </summary>
        public AxisVisual FindYById(int seriesId) => Mapping(AxisYCollection, FindSeries(seriesId)?.YAxisIds);

        public AxisVisual GetMappingAxisY(int seriesId) => FindYById(seriesId);

        /// <summary>
        /// The series that map to an axis.
        /// </summary>
        public List<SeriesVisual> GetSeriesOf(AxisVisual axis)
        {
            return SeriesCollection.Where(it => FindXById(it.Id) == axis || FindYById(it.Id) == axis).ToList();
        }

        /// <summary>
        /// Gives every axis the data of its series and places them all in the plot area: an x
        /// axis takes its series' x values in order, a y axis its Range or else the span of its
        /// series' values; then each series is placed through its axes.
        /// </summary>
        public void Calculate(Rect plotArea)
        {
            foreach (var axis in AxisXCollection)
            {
                axis.PlotArea = plotArea;
                var values = GetSeriesOf(axis).Where(it => it.IsVisualEnable)
                    .Select(it => it.VisualData as TwoDimensionalContextData).Where(it => it != null)
                    .SelectMany(it => it.ChartCroods).Where(it => !it.IsBad).Select(it => it.X)
                    .Distinct().OrderBy(it => it).ToList();
                if (axis is DateTimeAxis time)
                    axis.VisualData = new DateTimeAxisContextData(values, time.IsInterregional, time.SplitValues, time.Ratios, time.ExceptSections);
                else
                    axis.VisualData = new DiscreteAxisContextData(values, (axis as DiscreteAxis)?.IsInterregional ?? true);
                axis.CalculateRequireData();
            }
            foreach (var axis in AxisYCollection)
            {
                axis.PlotArea = plotArea;
                var continuous = axis as ContinuousAxis;
                var range = continuous?.Range ?? Range.FromValues(GetSeriesOf(axis).Where(it => it.IsVisualEnable)
                    .Select(it => it.VisualData as TwoDimensionalContextData).Where(it => it != null)
                    .SelectMany(it => it.ChartCroods).Where(it => !it.IsBad).Select(it => it.Y.Data));
                axis.VisualData = new ContinuousAxisContextData(range, continuous?.SplitNum ?? 4);
                axis.CalculateRequireData();
            }
            foreach (var series in SeriesCollection)
            {
                series.PlotArea = plotArea;
                if (series.VisualData is TwoDimensionalContextData data)
                {
                    data.XContextData = FindXById(series.Id)?.VisualData as DiscreteAxisContextData;
                    data.YContextData = FindYById(series.Id)?.VisualData as ContinuousAxisContextData;
                    data.Current = data.Copy();
                }
                series.CalculateRequireData();
            }
        }
    }

    /// <summary>
    /// The whole of a chart as one visual: draws its axes, then its series, in the plot area
    /// that its offsets leave.
    /// </summary>
    public class ChartVisual : VisualModule
    {
        public ChartVisual()
        {
            new ChartAssembly(this);
        }

        public ChartAssembly ChartAssembly => Assembly as ChartAssembly;

        /// <summary>
        /// What the chart draws from: its assembly of series and axes (a RectDrawingCanvas takes it).
        /// </summary>
        public VisualAssembly DataSource => ChartAssembly;

        public void AddAsixX(AxisVisual axis) => ChartAssembly.AddAxisX(axis);

        public void AddAsixY(AxisVisual axis) => ChartAssembly.AddAxisY(axis);

        public void AddSeries(SeriesVisual series) => ChartAssembly.AddSeries(series);

        /// <summary>
        /// Each series' point under the mouse, as the interaction canvas over this chart finds them.
        /// </summary>
        public event IntersectChangedHandler IntersectChanged;

        internal void OnIntersectChanged(Dictionary<string, SeriesData> data) => IntersectChanged?.Invoke(data);

        /// <summary>
        /// The room left around the plot area for the axes' labels.
        /// </summary>
        public PaddingOffset Offsets { get; set; } = new PaddingOffset(50, 10, 20, 20);

        /// <summary>
        /// The least room left around the plot area, whatever Offsets say.
        /// </summary>
        public PaddingOffset MinOffsets { get; set; }

        /// <summary>
        /// The plot area in a chart of the given size.
        /// </summary>
        public Rect GetPlotArea(Size size)
        {
            var rect = Offsets.GetPlotArea(size);
            if (MinOffsets != null)
            {
                var min = MinOffsets.GetPlotArea(size);
                rect = Rect.Intersect(rect, min);
                if (rect.IsEmpty)
                    rect = min;
            }
            return rect;
        }

        public void Resize(Size size)
        {
            PlotArea = GetPlotArea(size);
            ChartAssembly.Calculate(PlotArea);
        }

        /// <summary>
        /// Drops every series' data, so that the chart draws only its frame.
        /// </summary>
        public void ClearMainContent()
        {
            foreach (var series in ChartAssembly.SeriesCollection)
                series.Clear();
            ChartAssembly.Calculate(PlotArea);
        }

        public override void PlotToDc(DrawingContext dc)
        {
            foreach (var axis in ChartAssembly.AxisYCollection.Concat(ChartAssembly.AxisXCollection))
            {
                if (axis.IsVisualEnable)
                    axis.PlotToDc(dc);
            }
            foreach (var series in ChartAssembly.SeriesCollection)
            {
                if (series.IsVisualEnable)
                    series.PlotToDc(dc);
            }
        }
    }

    /// <summary>
    /// The canvas a chart is drawn on.
    /// </summary>
    public class ChartDrawingCanvas : FrameworkElement
    {
        public ChartDrawingCanvas(ChartVisual visual)
        {
            Visual = visual;
            ClipToBounds = true;
        }

        public ChartVisual Visual { get; }

        public void Replot()
        {
            Visual.Resize(new Size(ActualWidth, ActualHeight));
            InvalidateVisual();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Replot();
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            Visual.PlotToDc(dc);
        }
    }

    /// <summary>
    /// The crosshair's two lines.
    /// </summary>
    public class CrossVisual : ICrossConfiguaration
    {
        public bool IsYShow { get; set; } = true;

        public bool IsXShow { get; set; } = true;

        public bool IsCrossShow { get; set; } = true;

        public bool IsLabelShow { get; set; } = true;

        public Line X { get; } = new Line { StrokeThickness = 1, IsHitTestVisible = false, Visibility = Visibility.Collapsed };

        public Line Y { get; } = new Line { StrokeThickness = 1, IsHitTestVisible = false, Visibility = Visibility.Collapsed };

        /// <summary>
        /// Shows the lines through a point of the plot area, or hides them for null.
        /// </summary>
        public void MoveTo(Point? point, Rect plotArea)
        {
            bool show = IsCrossShow && point.HasValue;
            X.Visibility = show && IsXShow ? Visibility.Visible : Visibility.Collapsed;
            Y.Visibility = show && IsYShow ? Visibility.Visible : Visibility.Collapsed;
            if (!show)
                return;
            var p = point.Value;
            X.X1 = plotArea.Left; X.X2 = plotArea.Right; X.Y1 = X.Y2 = p.Y;
            Y.Y1 = plotArea.Top; Y.Y2 = plotArea.Bottom; Y.X1 = Y.X2 = p.X;
        }
    }

    /// <summary>
    /// The layer over a chart that follows the mouse: finds each series' point under it,
    /// reports them (IntersectChanged), moves the crosshair and shows the tip.
    /// </summary>
    public class InteractionCanvas : Canvas, IIntersectable, ChartInteractionConfiguarable
    {
        private ChartVisual _visual;

        public InteractionCanvas(ChartVisual visual) : this()
        {
            _visual = visual;
        }

        /// <summary>
        /// An interaction canvas whose chart is given later (Visual), as a RectDrawingCanvasContainer does.
        /// </summary>
        protected InteractionCanvas()
        {
            Background = Brushes.Transparent;
            Cross.X.SetResourceReference(Shape.StrokeProperty, BrushKeys.L1);
            Cross.Y.SetResourceReference(Shape.StrokeProperty, BrushKeys.L1);
            Children.Add(Cross.X);
            Children.Add(Cross.Y);
            Tip = new DiyToolTip();
            MouseMove += (s, e) => Intersect(e.GetPosition(this));
            MouseLeave += (s, e) => Intersect(null);
        }

        public event IntersectChangedHandler IntersectChanged;

        /// <summary>The chart this canvas follows the mouse over.</summary>
        public ChartVisual Visual
        {
            get => _visual;
            set => _visual = value;
        }

        public bool TryDataInBounds { get; set; } = true;

        public bool IsCrossShow { get; set; } = true;

        public bool IsToolTipShow { get; set; } = true;

        public CrossVisual Cross { get; } = new CrossVisual();

        private ToolTip _tip;

        public ToolTip Tip
        {
            get => _tip;
            set
            {
                if (_tip != null)
                    Children.Remove(_tip);
                _tip = value;
                if (_tip != null)
                {
                    _tip.Visibility = Visibility.Collapsed;
                    Children.Add(_tip);
                }
            }
        }

        /// <summary>
        /// The tip's settings.
        /// </summary>
        public ChartInteractionConfiguarable DataToolTip => this;

        /// <summary>
        /// Each series' point at the mouse (by name), none when the mouse is off the plot area
        /// (or, with TryDataInBounds off, anywhere over the chart).
        /// </summary>
        public Dictionary<string, SeriesData> Intersect(Point? mouse)
        {
            var result = new Dictionary<string, SeriesData>();
            if (_visual == null)
                return result;
            var area = _visual.PlotArea;
            Point? at = mouse.HasValue && (!TryDataInBounds || area.Contains(mouse.Value)) ? mouse : null;
            if (at.HasValue)
            {
                foreach (var series in _visual.ChartAssembly.SeriesCollection)
                {
                    if (!series.IsVisualEnable || !series.TryGetNearest(at.Value.X, out var c))
                        continue;
                    result[series.Name] = new SeriesData
                    {
                        Name = series.Name,
                        AxisX = _visual.ChartAssembly.FindXById(series.Id),
                        AxisY = _visual.ChartAssembly.FindYById(series.Id),
                        XValue = c.X,
                        YValue = c.Y,
                        Color = series.Color(series.GetGroups(c.X, c.Y)),
                    };
                }
            }
            Cross.MoveTo(at.HasValue && result.Count > 0 ? at : null, area);
            ShowTip(at, result);
            IntersectChanged?.Invoke(result);
            _visual.OnIntersectChanged(result);
            return result;
        }

        private void ShowTip(Point? at, Dictionary<string, SeriesData> data)
        {
            if (Tip == null)
                return;
            if (!IsToolTipShow || !at.HasValue || data.Count == 0)
            {
                Tip.Visibility = Visibility.Collapsed;
                return;
            }
            if (Tip is DiyToolTip diy)
            {
                diy.SetTitle(data.Values.First().AxisX?.ValueDisplayScheme?.GetTextFull(data.Values.First().XValue) ?? string.Empty);
                diy.SetData(data.ToDictionary(it => it.Key, it => it.Value.AxisY?.ValueDisplayScheme?.GetTextFull(it.Value.YValue)));
            }
            else
            {
                Tip.PushData(data.Values.ToList());
                Tip.Visibility = Visibility.Visible;
            }
            // The tip stands on the half of the plot area away from the mouse.
            bool left = at.Value.X > _visual.PlotArea.Left + _visual.PlotArea.Width / 2;
            SetLeft(Tip, left ? _visual.PlotArea.Left : _visual.PlotArea.Right - Tip.ActualWidth);
            SetTop(Tip, _visual.PlotArea.Top);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalvoLin.Abstractions;
using Weldalio.Sdk.ModuleModel;

namespace GalvoLin
{
    /// <summary>
    /// The canvas that one or more charts draw on (041's GenericCanvasContainer
    /// and 108's analysis drawings). Replot lays each chart out in the canvas's size and draws again; Plot
    /// draws again as laid out. A canvas made without interaction lets the mouse through to what is under it.
    /// </summary>
    public class RectDrawingCanvas : Canvas
    {
        private readonly List<ChartVisual> charts = new List<ChartVisual>();
        private VisualAssembly dataSource;

        public RectDrawingCanvas(bool isEnableInteraction)
        {
            IsHitTestVisible = isEnableInteraction;
            ClipToBounds = true;
        }

        public IReadOnlyList<ChartVisual> Charts => charts;

        /// <summary>The components the canvas follows: a series added or removed draws the canvas again.</summary>
        public VisualAssembly DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource != null)
                    dataSource.SeriesChanged -= OnSeriesChanged;
                dataSource = value;
                if (dataSource != null)
                    dataSource.SeriesChanged += OnSeriesChanged;
            }
        }

        public void AddChild(ChartVisual chart)
        {
            if (!charts.Contains(chart))
                charts.Add(chart);
        }

        public void Replot()
        {
            var size = new Size(ActualWidth, ActualHeight);
            foreach (var chart in charts)
                chart.Resize(size);
            InvalidateVisual();
        }

        public void Plot()
        {
            InvalidateVisual();
        }

        private void OnSeriesChanged(VisualModule visual, Operations op)
        {
            Replot();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Replot();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            foreach (var chart in charts.Where(it => it.IsVisualEnable))
                chart.PlotToDc(dc);
        }
    }

    /// <summary>
    /// The interaction canvas of a RectDrawingCanvasContainer: it follows the mouse over the container's
    /// chart, which the container gives it once the chart is on its canvas.
    /// </summary>
    public class AxisInteractionCanvas : InteractionCanvas
    {
    }

    /// <summary>
    /// A chart widget drawn on a RectDrawingCanvas with an interaction canvas over it, both in
    /// DrawingCanvasArea; the subclass gives the two canvases and its data feed.
    /// </summary>
    public abstract class RectDrawingCanvasContainer : UserControl, ILogicSealMember, IMarketChanged
    {
        protected RectDrawingCanvasContainer()
        {
            // The subclass's canvases made by field initialisers are there already; one made in its
            // constructor is added by the subclass.
            if (DrawingCanvas != null)
                DrawingCanvasArea.Children.Add(DrawingCanvas);
            if (InteractionCanvas != null)
                DrawingCanvasArea.Children.Add(InteractionCanvas);
            Loaded += (s, e) => ConnectInteraction();
        }

        /// <summary>The panel that holds the drawing and interaction canvases (and what the subclass adds).</summary>
        public Grid DrawingCanvasArea { get; } = new Grid();

        public abstract RectDrawingCanvas DrawingCanvas { get; }

        public abstract InteractionCanvas InteractionCanvas { get; }

        public abstract bool isLogicSealMember { get; set; }

        public abstract void MarketChanged(string market);

        public abstract void StartDataFeed();

        public abstract void StopDataFeed();

        /// <summary>The interaction canvas follows the first chart on the drawing canvas.</summary>
        private void ConnectInteraction()
        {
            if (InteractionCanvas != null && InteractionCanvas.Visual == null)
                InteractionCanvas.Visual = DrawingCanvas?.Charts.FirstOrDefault();
        }
    }
}

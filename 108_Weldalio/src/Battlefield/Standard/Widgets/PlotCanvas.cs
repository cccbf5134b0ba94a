/*
 * A WPF element that owns a single bitmap-cached DrawingVisual and draws every series of its
 * parent Chart into it. The drawing is redone whenever the element's width or height changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Battlefield.Standard.Widgets
{
    internal class PlotCanvas : FrameworkElement
    {
        internal Chart ParentChart
        {
            get;
            set;
        }

        private DrawingVisual RootVisual
        {
            get;
        } = new DrawingVisual
        {
            CacheMode = new BitmapCache
            {
                SnapsToDevicePixels = true,
                RenderAtScale = 1.0,                
            }
        };

        internal PlotCanvas(Chart parent_chart)
        {
            ParentChart = parent_chart;
            // Drawing is clipped to this element's bounds.
            ClipToBounds = true;
            // Registering the visual, together with the two overrides at the bottom, is what makes
            // WPF render it.
            AddVisualChild(RootVisual);            
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (sizeInfo.WidthChanged || sizeInfo.HeightChanged)
            {
                Replot();
            }
        }

        internal void Replot()
        {
            FullPlot(new Size(ActualWidth, ActualHeight));
        }

        public void FullPlot(Size full_size)
        {
            var rect = new Rect(0, 0, full_size.Width, full_size.Height);
            // RenderOpen discards the visual's earlier content, so each call redraws everything.
            // Series are drawn in collection order, so later ones paint over earlier ones, and
            // each one receives the full rectangle.
            var dc = RootVisual.RenderOpen();
            foreach (var series in ParentChart.Serieses)
            {
                series.Plot(dc, rect);
            }
            // The drawing becomes the visual's content only when the context is closed.
            dc.Close();
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            // There is only one child, so every index returns the root visual.
            return RootVisual;
        }
    }
}

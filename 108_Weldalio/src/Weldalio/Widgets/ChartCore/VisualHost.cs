using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// An element that shows the drawing visuals the renderers add to it.
    /// </summary>
    public class VisualHost : FrameworkElement
    {
        private readonly VisualCollection _visuals;

        public VisualHost()
        {
            _visuals = new VisualCollection(this);
        }

        public void AddVisual(Visual visual) => _visuals.Add(visual);

        public void Clear() => _visuals.Clear();

        protected override int VisualChildrenCount => _visuals.Count;

        protected override Visual GetVisualChild(int index) => _visuals[index];
    }
}

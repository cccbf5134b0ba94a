using System.Windows.Controls;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A panel that holds chart visuals and adds or removes them by VisualType.
    /// </summary>
    public interface IChartCanvas
    {

        Panel AsPanel();

        void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType = VisualType.MainVisual, CurdType curd = CurdType.Add);

        /// <summary>
        /// Places the given polyline visual by its index relative to the visual named
        /// targetVisualName.
        /// </summary>
        void AdjustVisualIndex(string targetVisualName, IPolyLineVisual visual);

        void ReplotMainVisual();
        void ReplotTitleInfoVisual();
    }
}

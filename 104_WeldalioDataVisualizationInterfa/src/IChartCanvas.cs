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

        /// <summary>
        /// Whether the visual is one of the canvas's visuals.
        /// </summary>
        bool IsContainsVisual(IPaintDrawingVisual visual);

        /// <summary>
        /// Moves a visual of the canvas under all the others.
        /// </summary>
        void AdjustVisualsToButtom(IPaintDrawingVisual visual);

        void ReplotMainVisual();
        void ReplotTitleInfoVisual();
    }
}

using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Holds chart visuals and also exposes the plot area and element mask.
    /// </summary>
    public interface IChartContainer
    {

        void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType = VisualType.MainVisual, CurdType curd = CurdType.Add);

        void ReplaceVisuals(IPaintDrawingVisual oldVisual, IPaintDrawingVisual newVisual, VisualType visualType);

        IPlotArea GetPlotAreaData();

        /// <summary>
        /// Moves the visual to the bottom of the drawing order.
        /// </summary>
        void AdjustVisualsToButtom(IPaintDrawingVisual visual);

        IElementMask GetElementMask();
    }
}

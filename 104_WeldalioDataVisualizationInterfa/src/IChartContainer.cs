using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Holds chart visuals and also exposes the plot area and element mask.
    /// </summary>
    public interface IChartContainer
    {

        void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType = VisualType.MainVisual, CurdType curd = CurdType.Add);

        /// <summary>
        /// Adds or removes the visual as the three-argument form does; the level places it in the
        /// drawing order: backgroundImage under every other visual, any other level by the
        /// visual's own z-index.
        /// </summary>
        void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType, VisualLevelType visualLevelType, CurdType curd = CurdType.Add);

        /// <summary>
        /// Whether the visual is on the container now.
        /// </summary>
        bool IsContainsVisual(IPaintDrawingVisual visual);

        void ReplaceVisuals(IPaintDrawingVisual oldVisual, IPaintDrawingVisual newVisual, VisualType visualType);

        IPlotArea GetPlotAreaData();

        /// <summary>
        /// Moves the visual to the bottom of the drawing order.
        /// </summary>
        void AdjustVisualsToButtom(IPaintDrawingVisual visual);

        IElementMask GetElementMask();
    }
}

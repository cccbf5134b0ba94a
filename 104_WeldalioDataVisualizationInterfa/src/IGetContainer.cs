using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    public interface IGetContainer
    {
        IChartContainer MasterChart { set; get; }
        IChartCanvas GetChartCanvas();
        void IninFloatMask();
        IFloatElementMask GetFloatElementMask();

        ICrossLineController CrossLineController { get; set; }
        bool IsMini { set; get; }

        void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType = VisualType.MainVisual, CurdType curd = CurdType.Add);

        IPlotArea GetPlotAreaData();

        IElementMask GetElementMask();

        /// <summary>The grid that holds the chart's canvas and masks (063's OrderLineChartFunction asks whether it shows).</summary>
        System.Windows.FrameworkElement ChartGrid { get; }
    }
}

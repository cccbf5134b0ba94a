using GalvoLin.Interface;
using Weldalio.Handle;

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

        /// <summary>
        /// These default members forward to MasterChart and throw while it is null.
        /// </summary>
        public void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType, CurdType curd)
        {
            MasterChart.AdjustVisuals(visual, visualType, curd);
        }
        public IPlotArea GetPlotAreaData()
        {
            return MasterChart.GetPlotAreaData();
        }
        public IElementMask GetElementMask()
        {
            return MasterChart.GetElementMask();
        }
    }
}

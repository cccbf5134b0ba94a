using System.Windows.Media;

namespace GalvoLin.Interface
{
    /// <summary>
    /// A drawing visual that a chart canvas holds and replots: DoPlot redraws it from its own
    /// parameters, AsDrawingVisual hands the visual itself to the canvas.
    /// </summary>
    public interface IPaintDrawingVisual
    {
        DrawingVisual AsDrawingVisual();

        void DoPlot();
    }
}

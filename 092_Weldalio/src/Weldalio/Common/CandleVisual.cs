/*
 * Abstract DrawingVisual base for chart layers: subclasses implement DoPlot to render from the
 * shared CandleParameter and the flags here, and AsDrawingVisual to return the visual for display.
 */
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Interface;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Common
{
    public abstract class CandleVisual : DrawingVisual, IPaintDrawingVisual
    {
        public bool IsUsePercentage
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to true, so wicks are drawn with one DrawLine each unless this is changed.
        /// </summary>
        public bool IsUseDrawLine
        {
            get;
            set;
        } = true;

        public KLineSourcePrice SourcePrice
        {
            get; set;
        }

        public bool IsOverTurn { get; set; }

        public CandleParameter CandleParameter { get; set; } = new CandleParameter();

        public abstract void DoPlot();

        public abstract DrawingVisual AsDrawingVisual();
    }
}

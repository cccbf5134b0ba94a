/*
 * Holds one candle data set together with the visual that draws it, which starts as a
 * NormalKLineVisual.
 */
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    class BoolMelviNexColorChangeData
    {
        internal CandleLineDataSet SeriesData = new CandleLineDataSet();
        internal CandleVisual ColumnPlotter = new NormalKLineVisual();
    }
}

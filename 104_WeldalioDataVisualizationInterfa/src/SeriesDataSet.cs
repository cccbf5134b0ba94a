/*
 * Base for chart data sets; each subclass decides what Clear empties.
 */
namespace Weldalio.DataVisualization.Interface
{
    public abstract class SeriesDataSet
    {
        public abstract void Clear();
    }
}

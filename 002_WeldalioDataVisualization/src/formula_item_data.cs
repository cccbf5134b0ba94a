
/*
 * Wraps a single double, value1, and nothing else.
 */
namespace Weldalio.DataVisualization
{
    // 指标的数据结构
    public class formula_item_data
    {
        public double value1;
    }
}

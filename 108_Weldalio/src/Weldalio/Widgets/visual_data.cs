/*
 * Input for grid layers: a min and max for each axis, which FindZeroPoint reads, and a grid line
 * count that defaults to one.
 */
namespace Weldalio.Widgets
{
    public class range
    {
        public double min;
        public double max;
        public range(double _min, double _max)
        {
            min = _min;
            max = _max;
        }
    }
    public class grid_data : visual_data
    {
        public range x_range;
        public range y_range;
        public int grid_line_count = 1;
    }
}

/*
 * Holds a lower and an upper bound of one axis scale segment.
 */
namespace Weldalio.Widgets
{
    public class axis_range<scale_type>
    {
        public axis_range(scale_type minimum, scale_type maximum)
        {
            min = minimum;
            max = maximum;
        }

        public scale_type min { get; set; }
        public scale_type max { get; set; }
    }
}

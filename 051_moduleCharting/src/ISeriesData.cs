/*
 * Declares the series contract of emptiness plus stick width and spacing, a generic setter for
 * algorithm input, and a helper that classifies one value against the previous one.
 */
using Weldalio.Sdk;

namespace Module.Charting
{
    public interface ISeriesData
    {

        bool is_empty { get; }
        double stick_width { get; set; }
        double stick_interval { get; set; }

    }

    public interface ISetAlgorithmData<T>
    {
        void SetalgorithmData(T data);
    }

}
namespace Module.Charting.SeriesPacks
{
    public static class SeriesMarkExt
    {
        public static SeriesMark GetMark(double today, double yesterday)
        {
            // NaN on either side gives noset before any comparison; otherwise e.g. (10.5, 10.2)
            // gives rise, (9, 10) fall and (3, 3) flat.
            if (double.IsNaN(today) || double.IsNaN(yesterday))
                return SeriesMark.noset;
            if (today > yesterday)
                return SeriesMark.rise;
            if (today < yesterday)
                return SeriesMark.fall;
            return SeriesMark.flat;
        }
    }
}

namespace Weldalio.Sdk
{
    /// <summary>
    /// A volume or amount as the chart axes label it (for the star-sky legend,
    /// the chart groups' axis slider, the trade condition line), by the unit rule of 108's
    /// numeric_axis.get_unit: the value counted in unit_scale (a lot's shares, 1 for plain numbers),
    /// then in 亿 when max passes 100000000 units, in 万 when it passes 10000, else as it is.
    /// </summary>
    public static partial class Helpers
    {
        public static string ConverVolumeToString(double volume, double unit_scale, double max, string format, bool ShowUnit = true)
        {
            if (double.IsNaN(volume))
                return string.Empty;
            if (unit_scale == 0 || double.IsNaN(unit_scale))
                unit_scale = 1;
            double abs_max = System.Math.Abs(double.IsNaN(max) ? volume : max);
            double unit = 1;
            string unit_name = string.Empty;
            if (abs_max > 100000000 * unit_scale)
            {
                unit = 100000000;
                unit_name = "亿";
            }
            else if (abs_max > 10000 * unit_scale)
            {
                unit = 10000;
                unit_name = "万";
            }
            return (volume / unit_scale / unit).ToString(format) + (ShowUnit ? unit_name : string.Empty);
        }
    }
}

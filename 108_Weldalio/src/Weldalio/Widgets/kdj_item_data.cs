namespace Weldalio.Widgets
{
    /// <summary>
    /// One period's values of an indicator pack, kept by time: the KDJ lines in k/d/j, other packs
    /// put their own lines there (MACD, BOLL, RSI, BIAS; volume, close and open for the volume packs).
    /// A value the pack does not compute stays NaN, which the range and title code skip.
    /// </summary>
    public class kdj_item_data
    {
        public double k_value = double.NaN;
        public double d_value = double.NaN;
        public double j_value = double.NaN;
        public double extra_value = double.NaN;
    }
}

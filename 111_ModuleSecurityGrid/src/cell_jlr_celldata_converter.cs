/*
 * Formats the number before the bar of a "number|x" CellData as short text with a magnitude
 * suffix, and passes "--" through for cells without a bar.
 */
using Weldalio.Sdk;
using System;
using System.Windows.Data;

namespace Module.SecurityGrid
{
    public class cell_jlr_celldata_converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is CellData))
            {
                return "";
            }
            var vl = (value as CellData).value.Split('|');
            if (vl.Length == 2)
            {
                var m = System.Convert.ToDouble(vl[0]);
                var result = Math.Abs(m / 100000000);
                var sgl = m >= 0 ? string.Empty : "-";
                // Example: 250000000 gives 2.5, so "2.50亿"; exactly 100000000 gives 1, which is
                // not above 1, so it falls to the 万 branch as "10000万".
                if (result > 1)
                {
                    return sgl + result.ToString("F2") + "亿";
                }
                else
                {
                    result = Math.Abs(m / 10000);
                    // Example: -50000 scales to 5, giving "-5万" with no decimals.
                    return (result > 1) ? sgl + result.ToString("F0") + "万" : sgl + result.ToString();
                }
            }
            else
            {
                var m = (value as CellData).value;
                if (m.Equals("--"))
                {
                    return "--";
                }
            }
            // Any other value without exactly one bar also yields an empty string.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}

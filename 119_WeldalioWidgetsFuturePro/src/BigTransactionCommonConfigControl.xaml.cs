/*
 * Maps a bound value to display text through a converter parameter of "key:text" pairs separated
 * by '|', and ConvertBack passes the value back unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Weldalio.Widgets.FuturePro
{
    class BigTransactionGeneralConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value.ToString();
            var dic = new System.Collections.Generic.Dictionary<string, string>();
            var strParameter = parameter as string;
            if (strParameter != null)
            {
                // Pieces without exactly one ':' are skipped, and a repeated key makes
                // Dictionary.Add throw. With "0:Off|1:On", value 1 yields "On"; value 2 matches
                // nothing and yields the first enumerated pair's text; a missing parameter yields
                // null.
                var parameters = strParameter.Split('|');
                foreach (var item in parameters)
                {
                    var values = item.Split(':');
                    if (values.Length != 2)
                    {
                        continue;
                    }
                    dic.Add(values[0], values[1]);
                }
            }
            if (dic.ContainsKey(str))
            {
                return dic[str];
            }
            if (dic.Count > 0)
            {
                return System.Linq.Enumerable.First(dic).Value;
            }
            return null;
        }
    }
}

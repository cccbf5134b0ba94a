/*
 * Extension that reads a quote field from a value dictionary as a double, converting the stored
 * type where it can and returning NaN otherwise.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Response
{
    public static class ResponseExtension
    {
        /// <summary>
        /// 取浮点数值
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static double GetDoubleValue(this IDictionary<QuoteField, object> dictionary, QuoteField field)
        {
            if (dictionary is null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }
            // Only double, int, long and parseable strings convert. A missing key, a float or text
            // such as "abc" gives NaN, while "3.5" gives 3.5 under the current culture's number
            // format.
            if (dictionary.TryGetValue(field, out var value))
            {
                if (value is double d)
                {
                    return d;
                }
                else if (value is int i)
                {
                    return i;
                }
                
                else if (value is string st)
                {
                    if (double.TryParse(st, out var res))
                    {
                        return res;
                    }
                }
                else if (value is long l)
                {
                    return l;
                }
                return double.NaN;
            }
            return double.NaN;
        }
    }
}

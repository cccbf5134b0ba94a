using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Reading one field of a realtime row (RealtimeReplyDataWithCache.Data's values), as the
    /// field grid reads the day's limit prices.
    /// </summary>
    public static class RealtimeRowExtension
    {
        /// <summary>
        /// The field's value as a number; NaN when the row does not hold it or holds no number.
        /// </summary>
        public static double get_value(this Dictionary<Field, object> row, Field field)
        {
            if (row == null || field == null || !row.TryGetValue(field, out var value))
            {
                return double.NaN;
            }
            return value.TryValueAsDouble(out var number) ? number : double.NaN;
        }
    }
}

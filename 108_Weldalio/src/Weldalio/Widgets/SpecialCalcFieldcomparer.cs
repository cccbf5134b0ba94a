/*
 * Orders securities by the value of one quote field, taken from a per-security field dictionary,
 * and negates the result when descending.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;

#pragma warning disable 419, 1591

namespace Weldalio.Widgets
{
    public class SpecialCalcFieldcomparer : IComparer<Security>
    {
        private readonly bool is_decend;
        private readonly QuoteField _sort_field;
        private readonly Dictionary<Security, Dictionary<Field, object>> _data;

        public SpecialCalcFieldcomparer(Dictionary<Security, Dictionary<Field, object>> data, bool is_data_decend, QuoteField sort_field)
        {
            is_decend = is_data_decend;
            _data = data;
            _sort_field = sort_field;
        }
        #region IComparer<Security> 成员
        
        public virtual int Compare(Security x, Security y)
        {
            int result = 0;
            // A missing security, a missing field, or a first value that is not IComparable makes
            // the pair equal.
            if (_data.TryGetValue(x, out var vx) &&
                _data.TryGetValue(y, out var vy) &&
                vx.TryGetValue(_sort_field, out var fx) &&
                vy.TryGetValue(_sort_field, out var fy) &&
                fx is System.IComparable)
            {
                fx = BadValueConvert(fx);
                fy = BadValueConvert(fy);

                //如果是字符串排序，需要处理 额度(--) 在最后的情况
                if(fx is string xx && fy is string yy)
                {
                    // These early returns skip the descending negation, so "--" strings stay at
                    // the end in both directions.
                    if(xx.ValueAsString() == "--")
                    {
                        return yy.ValueAsString() == "--" ? 0 : 1;
                    }

                    if (yy.ValueAsString() == "--")
                    {
                        return -1;
                    }
                }

                if ((fx as System.IComparable).CompareTo(fy) > 0) result = 1;
                else if ((fx as System.IComparable).CompareTo(fy) < 0) result = -1;
                else result = 0;
            }
            // With descending, 1 becomes -1, so the larger value sorts first.
            return is_decend ? -result : result;
        }

        private object BadValueConvert(object value)
        {
            // A string is replaced by the text that TryValueAsString gives back, and that text is
            // returned whether or not the call succeeds.
            if(value is string time_string)
            {
                time_string.TryValueAsString(out var text);
                return text;
            }

            // Bad values get an extreme so that they end up last either way: MaxValue sorts last
            // when ascending, and MinValue sorts last once the descending sign is flipped.
            if (value.IsBad() && is_decend)
            {
                value = double.MinValue;
            }
            else if (value.IsBad())
            {
                value = double.MaxValue;
            }
            return value;
        }
        #endregion
    }
}

/*
 * Derives the number of unchanged securities in a category: the category total minus the rise
 * count minus the fall count. It returns NaN when any of the three values is not an int.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 平数：（total_stock_count_in_current_kind）-（rise_count）-（fall_count）
    /// </summary>
    public class CalculatorFlatCount : CalculatorBase, ICalculatorInterface
    {
        public CalculatorFlatCount()
            : base(QuoteFields.PPJS, new QuoteField[] { QuoteFields.total_stock_count_in_current_kind, QuoteFields.rise_count ,QuoteFields.fall_count })
        { }
        public object Calculator(Security security)
        {
            try
            {
                var temp_total_stock_count_in_current_kind = DataPool.GetValue(security, QuoteFields.total_stock_count_in_current_kind);
                var temp_rise_count = DataPool.GetValue(security, QuoteFields.rise_count);
                var temp_fall_count = DataPool.GetValue(security, QuoteFields.fall_count);

                // All three values must pass IsInt before the unboxing casts. Example: 50 total,
                // 20 rising and 18 falling give 12. Success returns a boxed int, while failure
                // returns a double NaN.
                if (IsInt(temp_total_stock_count_in_current_kind)
                    && IsInt(temp_rise_count) && IsInt(temp_fall_count))
                {
                    return (int)temp_total_stock_count_in_current_kind - (int)temp_rise_count - (int)temp_fall_count;
                }
            }
            catch (Exception)
            { }
            return double.NaN;
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

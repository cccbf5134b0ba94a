/*
 * Fills PPJS by subtracting rise_count and fall_count from total_stock_count_in_current_kind for
 * the security.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorFlatCount : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorFlatCount()
            : base(Weldalio.Core.QuoteFields.PPJS, new QuoteField[] { 
                Weldalio.Core.QuoteFields.total_stock_count_in_current_kind ,
                Weldalio.Core.QuoteFields.rise_count ,
                Weldalio.Core.QuoteFields.fall_count ,
            }, null)
        {

        }
        public object Calculator(Security security)
        {
            try
            {
                object total_stock_count_in_current_kind = DataPool.GetValue(security, Weldalio.Core.QuoteFields.total_stock_count_in_current_kind);
                object rise_count = DataPool.GetValue(security, Weldalio.Core.QuoteFields.rise_count);
                object fall_count = DataPool.GetValue(security, Weldalio.Core.QuoteFields.fall_count);

                // The three values are unboxed as int only when all three pass IsInt. So the
                // result is a boxed int on success and a boxed double NaN otherwise. Example:
                // total 50, rise 20 and fall 25 give 5.
                if (IsInt(total_stock_count_in_current_kind) && IsInt(rise_count) && IsInt(fall_count))
                {
                    return (int)total_stock_count_in_current_kind - (int)rise_count - (int)fall_count;
                }

            }
            catch (Exception)
            {

            }
            return double.NaN;
        }
        #region ICalculatorInterface 成员

        public QuoteField GetCalcField()
        {
            return calc_field;
        }

        #endregion
    }
}

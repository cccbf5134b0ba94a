/*
 * Returns all_buy_count minus all_sell_count when both values pass IsDouble, and NaN otherwise.
 * There is no try block, so an exception from the reads or casts reaches the caller.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// level2委差（只有一行显示部分券商支持的，主要是期货支持）
    /// </summary>
    class CalculatorLevel2CommissionDifference : CalculatorBase, ICalculatorInterface
    {
        public CalculatorLevel2CommissionDifference()
            : base(QuoteFields.Level2commission_difference,
            new QuoteField[] {  QuoteFields.all_sell_count, QuoteFields.all_buy_count }, null)
        {
        }

        public object Calculator(Security security)
        {
            Object val1 = DataPool.GetValue(security, QuoteFields.all_sell_count);
            Object val2 = DataPool.GetValue(security, QuoteFields.all_buy_count);
            if (IsDouble(val1) && IsDouble(val2))
            {
                // For example, 1200 buy orders against 900 sell orders gives 300.
                return (double)val2 - (double)val1;
            }
            return Double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

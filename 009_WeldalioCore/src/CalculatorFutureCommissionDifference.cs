/*
 * Fills futures_commission_difference for a security from its bid_count and ask_count fields.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 期货的委差 = 委买-委卖
    /// </summary>
    class CalculatorFutureCommissionDifference : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorFutureCommissionDifference()
            : base(Weldalio.Core.QuoteFields.futures_commission_difference, new QuoteField[] { 
                Weldalio.Core.QuoteFields.bid_count,
                Weldalio.Core.QuoteFields.ask_count,
            }, null)
        {

        }
        public object Calculator(Security security)
        {
            try
            {
                object bid_count = DataPool.GetValue(security, Weldalio.Core.QuoteFields.bid_count);
                object ask_count = DataPool.GetValue(security, Weldalio.Core.QuoteFields.ask_count);

                // Both values must pass IsDouble before unboxing; otherwise, or on an exception,
                // the result is double.NaN. Example: bid_count 300 and ask_count 120 give 180, and
                // a larger ask_count gives a negative value.
                if (IsDouble(bid_count) && IsDouble(ask_count))
                {
                    return (double)bid_count - (double)ask_count;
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

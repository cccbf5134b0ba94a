/*
 * Computes the real-time turnover rate in percent as transaction_volume times 100 over ZYLTGB. It
 * returns double.NaN when an input fails IsDouble or a lookup throws.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 实时换手率
    /// </summary>
    public class CalculatorRealTurnOverRate : CalculatorBase, ICalculatorInterface
    {

        public CalculatorRealTurnOverRate() : base(QuoteFields.real_turnover_rate, new QuoteField[] { QuoteFields.transaction_volume, QuoteFields.ZYLTGB })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                object trans = DataPool.GetValue(security, QuoteFields.transaction_volume);

                object ltgb = DataPool.GetValue(security, QuoteFields.ZYLTGB);

                // A zero ZYLTGB falls through to the missing value below.
                if (IsDouble(trans) && IsDouble(ltgb) && (double)ltgb != 0)
                {
                    // Example: transaction_volume 2,000,000 with ZYLTGB 50,000,000 gives
                    // 2,000,000*100/50,000,000 = 4.
                    return (double)trans * 100 / (double)ltgb;
                }

            }
            catch (Exception ex)
            {
            }

            // Also reached when a lookup or cast throws, since the catch swallows the exception.
            return double.NaN;
        }



        public QuoteField GetCalcField()
        {
            return this.calc_field;
        }
    }
}

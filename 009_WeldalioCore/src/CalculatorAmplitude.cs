/*
 * Computes QuoteFields.amplitude as high minus low, as a percentage of the absolute prev_close.
 * All three inputs come from Protocols.DataPool, and the result is double.NaN when any input fails
 * IsDouble or a step throws.
 */
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// 振幅
    /// </summary>
    internal class CalculatorAmplitude : CalculatorBase, ICalculatorInterface
    {
        public CalculatorAmplitude() : base(QuoteFields.amplitude, new[] {QuoteFields.high, QuoteFields.low, QuoteFields.prev_close }, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                var high = Protocols.DataPool.GetValue(security, QuoteFields.high);
                var low = Protocols.DataPool.GetValue(security, QuoteFields.low);
                var prevClose = Protocols.DataPool.GetValue(security, QuoteFields.prev_close);
                if (IsDouble(high) && IsDouble(low) && IsDouble(prevClose))
                {
                    // Example: high 11, low 9, prev_close 10 gives (11 - 9) / 10 * 100 = 20. A
                    // zero prev_close gives infinity or NaN rather than an exception, because
                    // double division does not throw.
                    return ((double)high - (double)low) / Math.Abs((double)prevClose) * 100.0;
                }
            }
            catch (Exception)
            {

            }
            return double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return this.calc_field;
        }
    }
}

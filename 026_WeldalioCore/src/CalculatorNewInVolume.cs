/*
 * Subtracts out_volume from transaction_volume for the new_in_volume field, with the same inputs
 * and arithmetic as CalculatorInVolume. A value that fails IsDouble or a thrown lookup gives
 * double.NaN.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 内盘
    /// </summary>
    public class CalculatorNewInVolume : CalculatorBase, ICalculatorInterface
    {

        public CalculatorNewInVolume() : base(QuoteFields.new_in_volume, new QuoteField[] { QuoteFields.transaction_volume, QuoteFields.out_volume })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                object trans = DataPool.GetValue(security, QuoteFields.transaction_volume);

                object outVol = DataPool.GetValue(security, QuoteFields.out_volume);

                if (IsDouble(trans) && IsDouble(outVol))
                {
                    // Example: transaction_volume 8000 and out_volume 8500 give -500, since the
                    // difference is not clamped at zero.
                    return (double)trans - (double)outVol;
                }

            }
            catch (Exception ex)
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

/*
 * Subtracts out_volume from transaction_volume for the in_volume field; if either value fails
 * IsDouble or a lookup throws, the result is double.NaN.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 内盘
    /// </summary>
    public class CalculatorInVolume : CalculatorBase, ICalculatorInterface
    {

        public CalculatorInVolume() : base(QuoteFields.in_volume, new QuoteField[] { QuoteFields.transaction_volume, QuoteFields.out_volume })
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
                    // Example: transaction_volume 10000 and out_volume 6000 give 4000.
                    return (double)trans - (double)outVol;
                }

            }
            catch (Exception ex)
            {
            }

            return double.NaN;
        }



        /// <summary>
        /// Reports the quote field held in the base class's calc_field.
        /// </summary>
        public QuoteField GetCalcField()
        {
            return this.calc_field;
        }
    }
}

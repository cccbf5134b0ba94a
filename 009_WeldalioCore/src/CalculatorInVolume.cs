/*
 * Fills in_volume as transaction_volume minus out_volume for a security.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorInVolume : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorInVolume()
            : base(Weldalio.Core.QuoteFields.in_volume, new QuoteField[] { 
                Weldalio.Core.QuoteFields.transaction_volume ,
                Weldalio.Core.QuoteFields.out_volume ,
            }, null)
        {
        }
        public object Calculator(Security security)
        {
            try
            {
                object transaction_volume = DataPool.GetValue(security, Weldalio.Core.QuoteFields.transaction_volume);
                object out_volume = DataPool.GetValue(security, Weldalio.Core.QuoteFields.out_volume);

                // Both values must pass IsDouble before unboxing; otherwise, or on an exception,
                // the result is double.NaN. Example: transaction_volume 10000 and out_volume 6500
                // give 3500.
                if (IsDouble(transaction_volume) && IsDouble(out_volume))
                {
                    return (double)transaction_volume - (double)out_volume;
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

/*
 * Computes a convertible bond's turnover rate as transaction_volume divided by ZQYE, both read
 * from DataPool for the given security, returning NaN when either value fails IsDouble or the read
 * throws.
 */
using System;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    internal class CalculatorConvertibleBondsTurnOverRate : CalculatorBase,ICalculatorInterface
    {
        /// <summary>
        /// Passes BondTurnOverRate as the calculated field and transaction_volume and ZQYE as its
        /// inputs.
        /// </summary>
        public CalculatorConvertibleBondsTurnOverRate():base(QuoteFields.BondTurnOverRate,new QuoteField[] {QuoteFields.transaction_volume,QuoteFields.ZQYE}, null)
        {
        }
                
        public object Calculator(Security security)
        {
            try
            {
                object tvalue = DataPool.GetValue(security, QuoteFields.transaction_volume);
                object qvalue = DataPool.GetValue(security, QuoteFields.ZQYE);

                // For example, 500 / 10000 gives 0.05; a ZQYE of zero gives Infinity rather than
                // an exception, since double division does not throw.
                if (IsDouble(tvalue) && IsDouble(qvalue))
                    return (double)tvalue / (double)qvalue;
            }
            catch (Exception ex)
            {
                Logger.Error("CalculatorConvertibleBondsTurnOverRate Calc Error " + ex.ToString(), true);
            }
            // Reached after a failed type check or a logged exception.
            return Double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

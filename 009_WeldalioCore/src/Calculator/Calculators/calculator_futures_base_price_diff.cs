/*
 * Returns spot_price minus latest for one security, or NaN when either value is not a double or a
 * read throws.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_futures_base_price_diff : CalculatorBase, ICalculatorInterface
    {
        public calculator_futures_base_price_diff()
            : base(QuoteFields.futures_base_diff, new QuoteField[] { QuoteFields.latest, QuoteFields.spot_price }, null)
        {
        }
        /**
         * 期货基差=标的指数现货价格-期货指数现价
         **/
        public object Calculator(Security security)
        {
            try
            {
                object futuresPrice = Protocols.DataPool.GetValue(security, QuoteFields.latest);
                object secPrice = Protocols.DataPool.GetValue(security, QuoteFields.spot_price);
                // Both raw objects are checked before the unboxing casts, so a missing or
                // non-double value gives NaN; e.g. spot 4000 and latest 3990 give 10.
                if (IsDouble(futuresPrice) && IsDouble(secPrice))
                {
                    return (double)secPrice - (double)futuresPrice;
                }
            }
            catch (Exception exc) { }
            return double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

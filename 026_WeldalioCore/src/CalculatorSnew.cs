/*
 * Supplies one price value: latest when it passes IsDouble, otherwise prev_close, so a security
 * without a latest trade still shows its previous close. If neither qualifies, it returns
 * double.NaN.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 最新/收盘,现货最新和昨收合并
    /// </summary>
    public class CalculatorSnew : CalculatorBase, ICalculatorInterface
    {

        public CalculatorSnew() : base(QuoteFields.snew, new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                object latest = DataPool.GetValue(security, QuoteFields.latest);

                if (IsDouble(latest))
                {
                    return (double)latest;
                }

                // Read only when latest fails IsDouble, so a latest that passes always takes
                // priority.
                object prev_close = DataPool.GetValue(security, QuoteFields.prev_close);
                if (IsDouble(prev_close))
                {
                    return (double)prev_close;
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

/*
 * Computes the after-hours change as a percentage: UsaAfterPrice minus latest, divided by latest
 * and multiplied by 100. NaN is returned when a price is missing or zero, or when an exception is
 * caught.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// 美港股盘后价涨跌幅
    /// </summary>
    class CalculatorUsaAfterRisePercentage : CalculatorBase, ICalculatorInterface
    {
        public CalculatorUsaAfterRisePercentage()
            : base(QuoteFields.UsaAfterRisePercentage,
            new QuoteField[] {QuoteFields.UsaAfterPrice, QuoteFields.latest}, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                Object val = DataPool.GetValue(security, QuoteFields.UsaAfterPrice);
                if (IsDouble(val) )
                {
                    // When UsaAfterPrice is NaN, latest is used for both prices, so the result is
                    // 0.
                    if (Double.IsNaN((double)val))
                    {
                        //港美股，盘后价值为空时，要显示0
                         val = DataPool.GetValue(security, QuoteFields.latest);
                    }
                }

                if (IsDouble(val))
                {
                    double prevValue = 0;
                    Object prev_settlement_ = DataPool.GetValue(security, QuoteFields.latest);
                    if (IsDouble(prev_settlement_))
                    {
                        prevValue = (double)prev_settlement_;
                    }


                    double latest = (double)val;
                    // No NaN test guards the base, so a NaN base passes the zero test and yields
                    // NaN. The division uses prevValue itself, not its absolute value. For
                    // example, 10.5 against 10 gives 5.
                    if (latest != 0 && prevValue != 0)
                    {
                        return (latest - prevValue) / prevValue *100;

                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            return Double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

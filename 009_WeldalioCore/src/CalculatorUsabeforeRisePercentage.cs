/*
 * Computes the pre-market change as a percentage: UsaBeforePrice minus prev_close, divided by
 * prev_close and multiplied by 100. A missing or zero price, or a caught exception, gives NaN.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// 美港股盘前价涨跌幅
    /// </summary>
    class CalculatorUsabeforeRisePercentage : CalculatorBase, ICalculatorInterface
    {
        public CalculatorUsabeforeRisePercentage()
            : base(QuoteFields.USaBeforeRisePercentage,
            new QuoteField[] { QuoteFields.UsaBeforePrice, QuoteFields.prev_close }, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                Object val = DataPool.GetValue(security, QuoteFields.UsaBeforePrice);
                if (IsDouble(val))
                {
                    // Falling back to prev_close for a NaN pre-market price makes both operands
                    // equal, so the result is 0.
                    if (Double.IsNaN((double)val))
                    {
                        //港美股，盘前价值为空时，要显示0
                        val = DataPool.GetValue(security, QuoteFields.prev_close);
                    }
                }

                if (IsDouble(val))
                {
                    double prevValue = 0;
                    Object prev_settlement_ = DataPool.GetValue(security, QuoteFields.prev_close);
                    if (IsDouble(prev_settlement_))
                    {
                        prevValue = (double)prev_settlement_;
                    }

                    double latest = (double)val;
                    // No NaN test guards the base, so a NaN prev_close passes and yields NaN. No
                    // absolute value is taken, so the sign also depends on the sign of prevValue.
                    // For example, 20.5 against 20 gives 2.5.
                    if (latest != 0 && prevValue != 0)
                    {
                        return (latest - prevValue) / prevValue * 100 ;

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

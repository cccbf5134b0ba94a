/*
 * Computes the pre-market change as UsaBeforePrice minus prev_close. NaN is returned when either
 * price is missing or zero, or when an exception is caught.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;


namespace Weldalio.Core
{
    /// <summary>
    /// 美港股盘前价涨跌额
    /// </summary>
    class CalculatorUsaBeforeRiseAmount : CalculatorBase, ICalculatorInterface
    {
        public CalculatorUsaBeforeRiseAmount()
            : base(QuoteFields.USaBeforeRiseAmount,
            new QuoteField[] { QuoteFields.UsaBeforePrice, QuoteFields.prev_close}, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                Object val = DataPool.GetValue(security, QuoteFields.UsaBeforePrice);
                if (IsDouble(val))
                {
                    // A NaN pre-market price is replaced by prev_close, which makes the difference
                    // 0 rather than NaN when prev_close is present.
                    if (Double.IsNaN((double)val))
                    {
                        //港美股，盘前价值为空时，要显示0
                        val = DataPool.GetValue(security, QuoteFields.prev_close);
                    }
                }

                if (IsDouble(val))
                {
                    double prevValue = 0;
                    // prev_close is read again as the base. A value that fails IsDouble leaves the
                    // base at 0, and the guard below turns that into NaN.
                    Object prev_settlement_ = DataPool.GetValue(security, QuoteFields.prev_close);
                    if (IsDouble(prev_settlement_))
                    {
                        prevValue = (double)prev_settlement_;
                    }
                    double latest = (double)val;
                    if (latest != 0 && prevValue != 0 && false == Double.IsNaN(prevValue))
                    {
                        // For example, a pre-market price of 20.5 with prev_close 20 gives 0.5.
                        return latest - prevValue;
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

/*
 * Computes the change of the after-hours price UsaAfterPrice measured against the latest price.
 * NaN is returned when either price is missing or zero, or when an exception is caught.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// 美港股盘后价涨跌额
    /// </summary>
    class CalculatorUsaAfterRiseAmount : CalculatorBase, ICalculatorInterface
    {
        public CalculatorUsaAfterRiseAmount()
            : base(QuoteFields.UsaAfterRiseAmount,
            new QuoteField[] { QuoteFields.UsaAfterPrice, QuoteFields.latest}, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                Object val = DataPool.GetValue(security, QuoteFields.UsaAfterPrice);
                if (IsDouble(val))
                {
                    // A NaN after-hours price is replaced by latest, so the difference below
                    // becomes latest minus latest, which is 0.
                    if (Double.IsNaN((double)val))
                    {
                        //港美股，盘后价值为空时，要显示0
                        val = DataPool.GetValue(security, QuoteFields.latest);
                    }
                }

                if (IsDouble(val))
                {
                    double prevValue = 0;
                    // The base is also read from latest. If it fails IsDouble, it stays 0 and the
                    // guard below returns NaN.
                    Object prev_settlement_ = DataPool.GetValue(security, QuoteFields.latest);
                    if (IsDouble(prev_settlement_))
                    {
                        prevValue = (double)prev_settlement_;
                    }
                    double latest = (double)val;
                    if (latest != 0 && prevValue != 0 && false == Double.IsNaN(prevValue))
                    {
                        // For example, an after-hours price of 10.2 against latest 10 gives about
                        // 0.2.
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

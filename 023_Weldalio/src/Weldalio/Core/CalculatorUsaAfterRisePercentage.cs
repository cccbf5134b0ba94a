/*
 * Computes the after-hours price's percentage change from latest as UsaAfterRisePercentage. If
 * UsaAfterPrice is a NaN double, latest is used in its place. The result is NaN on a zero or
 * missing price, or on an exception.
 */
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
  public class CalculatorUsaAfterRisePercentage : CalculatorBase, ICalculatorInterface
  {
    public CalculatorUsaAfterRisePercentage()
      : base(QuoteFields.UsaAfterRisePercentage, new QuoteField[] { QuoteFields.UsaAfterPrice, QuoteFields.latest })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        object obj = DataPool.GetValue(security, QuoteFields.UsaAfterPrice);

        //如果盘后价没有 就去最新价
        if (IsDouble(obj))
        {
          // A NaN after-hours price is replaced by latest, so the percentage then comes out as 0
          // whenever latest is nonzero.
          if (double.IsNaN((double)obj))
          {
            //获取最新价。
            obj = DataPool.GetValue(security, QuoteFields.latest);
          }
        }

        //计算盘后计算额
        if (IsDouble(obj))
        {
          double old_price = 0;

          //获取最新价。
          object latest = DataPool.GetValue(security, QuoteFields.latest);
          if (IsDouble(latest))
          {
            old_price = (double)latest;
          }

          double Double_Obj = (double)obj;

          // Example: (10.5 − 10.0) / 10.0 × 100 = 5. A latest value that isn't a double leaves
          // old_price at 0 and returns NaN instead of dividing.
          if (Double_Obj != 0 && old_price != 0)
          {
            return (Double_Obj - old_price) / old_price * 100;
          }
        }
      }
      catch (Exception)
      {

      }
      return double.NaN;

    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

}

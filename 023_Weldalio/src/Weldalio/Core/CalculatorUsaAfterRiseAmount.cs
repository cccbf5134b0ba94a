/*
 * Computes the after-hours price minus latest as UsaAfterRiseAmount. If UsaAfterPrice is a NaN
 * double, latest is used in its place. The result is NaN when either price is zero or missing, or
 * when anything throws.
 */
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
  public class CalculatorUsaAfterRiseAmount : CalculatorBase, ICalculatorInterface
  {
    public CalculatorUsaAfterRiseAmount()
      : base(QuoteFields.UsaAfterRiseAmount, new QuoteField[] { QuoteFields.UsaAfterPrice, QuoteFields.latest })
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
          // When the after-hours price is NaN it is replaced by latest, so a nonzero latest then
          // yields latest − latest = 0 instead of NaN.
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
          // A latest value that isn't a double leaves old_price at 0, which returns NaN. Example:
          // after-hours 10.5 against latest 10.0 gives 0.5.
          if (Double_Obj != 0 && old_price != 0 && !double.IsNaN(old_price))
          {
            return Double_Obj - old_price;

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

/*
 * Computes the pre-market price minus prev_close as USaBeforeRiseAmount. If UsaBeforePrice is a
 * NaN double, prev_close is used in its place. The result is NaN when either price is zero or
 * missing, or when anything throws.
 */
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
  public class CalculatorUsaBeforeRiseAmount : CalculatorBase, ICalculatorInterface
  {
    public CalculatorUsaBeforeRiseAmount()
      : base(QuoteFields.USaBeforeRiseAmount, new QuoteField[] { QuoteFields.UsaBeforePrice, QuoteFields.prev_close })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        object obj = DataPool.GetValue(security, QuoteFields.UsaBeforePrice);

        //如果盘前价没有 就去昨收
        if (IsDouble(obj))
        {
          // A NaN pre-market price is replaced by prev_close, so a nonzero prev_close then yields
          // prev_close − prev_close = 0 instead of NaN.
          if (double.IsNaN((double)obj))
          {
            //获取昨收。
            obj = DataPool.GetValue(security, QuoteFields.prev_close);

          }
        }

        //计算盘前计算额
        if (IsDouble(obj))
        {
          double old_price = 0;

          //获取昨收。
          object prev_close = DataPool.GetValue(security, QuoteFields.prev_close);
          if (IsDouble(prev_close))
          {
            old_price = (double)prev_close;
          }


          double Double_Obj = (double)obj;
          // A prev_close that isn't a double leaves old_price at 0, which returns NaN. Example:
          // pre-market 21.0 against prev_close 20.0 gives 1.0.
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

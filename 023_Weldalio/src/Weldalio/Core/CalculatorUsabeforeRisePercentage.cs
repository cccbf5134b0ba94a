/*
 * Computes the pre-market price's percentage change from prev_close as USaBeforeRisePercentage. If
 * UsaBeforePrice is a NaN double, prev_close is used in its place. The result is NaN on a zero or
 * missing price, or on an exception.
 */
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
  public class CalculatorUsabeforeRisePercentage : CalculatorBase, ICalculatorInterface
  {
    public CalculatorUsabeforeRisePercentage()
      : base(QuoteFields.USaBeforeRisePercentage, new QuoteField[] { QuoteFields.UsaBeforePrice, QuoteFields.prev_close })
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
          // A NaN pre-market price is replaced by prev_close, so the percentage then comes out as
          // 0 whenever prev_close is nonzero.
          if (double.IsNaN((double)obj))
          {
            //获取昨收。
            obj = DataPool.GetValue(security, QuoteFields.prev_close);

          }
        }

        //计算盘前涨跌幅
        if (IsDouble(obj))
        {
          //计算比例
          double old_price = 0;

          //获取昨收。
          object prev_close = DataPool.GetValue(security, QuoteFields.prev_close);
          if (IsDouble(prev_close))
          {
            old_price = (double)prev_close;
          }

          double Double_Obj = (double)obj;

          // Example: (21.0 − 20.0) / 20.0 × 100 = 5. A prev_close that isn't a double leaves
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

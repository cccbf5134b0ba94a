/*
 * Returns all_buy_count minus all_sell_count from DataPool as Level2commission_difference. If
 * either value is not a double, or anything throws, it returns double.NaN.
 */
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
  public class CalculatorLevel2CommissionDifference : CalculatorBase, ICalculatorInterface
  {
    public CalculatorLevel2CommissionDifference()
      : base(QuoteFields.Level2commission_difference,
      new QuoteField[]{
           QuoteFields.all_sell_count ,QuoteFields.all_buy_count
           })
    {

    }

    public object Calculator(Security security)
    {
      try
      {
        object all_sell_count = DataPool.GetValue(security, QuoteFields.all_sell_count);
        object all_buy_count = DataPool.GetValue(security, QuoteFields.all_buy_count);

        if (IsDouble(all_sell_count) && IsDouble(all_buy_count))
        {
          // Example: a buy count of 5,000 and a sell count of 3,200 give 1,800. Unlike the
          // five-level calculator, a side that isn't a double is not replaced with 0.0.
          return (double)all_buy_count - (double)all_sell_count;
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

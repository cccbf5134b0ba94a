/*
 * Computes commission_ratio from the five bid and five ask counts as (bid total − ask total) × 100
 * / (bid total + ask total). Any count that is not a double, or is a NaN double, is treated as
 * 0.0. The result is NaN when the combined total is not positive or anything throws.
 */
using Weldalio.DataModel.Business;
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
  public class calculator_commission_ratio : CalculatorBase, ICalculatorInterface
  {
    public calculator_commission_ratio()
      : base(QuoteFields.commission_ratio,
      new QuoteField[]{
           QuoteFields.bid_count_1  , QuoteFields.bid_count_2
          ,QuoteFields.bid_count_3  , QuoteFields.bid_count_4
          ,QuoteFields.bid_count_5  , QuoteFields.ask_count_1
          ,QuoteFields.ask_count_2  , QuoteFields.ask_count_3
          ,QuoteFields.ask_count_4  , QuoteFields.ask_count_5})
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        object bid_count_1 = DataPool.GetValue(security, QuoteFields.bid_count_1);
        object bid_count_2 = DataPool.GetValue(security, QuoteFields.bid_count_2);
        object bid_count_3 = DataPool.GetValue(security, QuoteFields.bid_count_3);
        object bid_count_4 = DataPool.GetValue(security, QuoteFields.bid_count_4);
        object bid_count_5 = DataPool.GetValue(security, QuoteFields.bid_count_5);

        object ask_count_1 = DataPool.GetValue(security, QuoteFields.ask_count_1);
        object ask_count_2 = DataPool.GetValue(security, QuoteFields.ask_count_2);
        object ask_count_3 = DataPool.GetValue(security, QuoteFields.ask_count_3);
        object ask_count_4 = DataPool.GetValue(security, QuoteFields.ask_count_4);
        object ask_count_5 = DataPool.GetValue(security, QuoteFields.ask_count_5);
        
        // The || short-circuits, so the (double) cast runs only on a value already known to be a
        // double. A non-double or NaN value becomes 0.0.
        if (!IsDouble(bid_count_1)
          || double.IsNaN((double)bid_count_1))
        {
          bid_count_1 = 0.0;
        }

        if (!IsDouble(bid_count_2)
          || double.IsNaN((double)bid_count_2))
        {
          bid_count_2 = 0.0;
        }

        if (!IsDouble(bid_count_3) || double.IsNaN((double)bid_count_3))
        {
          bid_count_3 = 0.0;
        }

        if (!IsDouble(bid_count_4) || double.IsNaN((double)bid_count_4))
        {
          bid_count_4 = 0.0;
        }

        if (!IsDouble(bid_count_5) || double.IsNaN((double)bid_count_5))
        {
          bid_count_5 = 0.0;
        }

        if (!IsDouble(ask_count_1) || double.IsNaN((double)ask_count_1))
        {
          ask_count_1 = 0.0;
        }

        if (!IsDouble(ask_count_2) || double.IsNaN((double)ask_count_2))
        {
          ask_count_2 = 0.0;
        }

        if (!IsDouble(ask_count_3) || double.IsNaN((double)ask_count_3))
        {
          ask_count_3 = 0.0;
        }

        if (!IsDouble(ask_count_4) || double.IsNaN((double)ask_count_4))
        {
          ask_count_4 = 0.0;
        }

        if (!IsDouble(ask_count_5) || double.IsNaN((double)ask_count_5))
        {
          ask_count_5 = 0.0;
        }
        if (IsDouble(bid_count_1) && IsDouble(bid_count_2) && IsDouble(bid_count_3)
          && IsDouble(bid_count_4)
          && IsDouble(bid_count_5)
          && IsDouble(ask_count_1)
          && IsDouble(ask_count_2) && IsDouble(ask_count_3) && IsDouble(ask_count_4)
          && IsDouble(ask_count_5))
        {
          double buy_total = (double)bid_count_1 + (double)bid_count_2 + (double)bid_count_3
                              + (double)bid_count_4 + (double)bid_count_5;

          double sell_total = (double)ask_count_1 + (double)ask_count_2 + (double)ask_count_3
                             + (double)ask_count_4 + (double)ask_count_5;


          double Sum = buy_total + sell_total;
          // Scaling by 100 turns the ratio into a percentage, which runs from −100 (asks only) to
          // 100 (bids only) when every count is non-negative.
          double Difference = (double)(buy_total - sell_total) * 100;

          // Example: bids 600 and asks 200 give Sum 800 and Difference 40,000, so the ratio is 50.
          // An empty book (Sum 0) or a negative Sum returns NaN instead of dividing.
          if (Sum > 0)
          {
            return Difference / Sum;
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

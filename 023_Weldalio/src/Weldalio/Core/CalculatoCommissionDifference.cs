/*
 * Computes, for one security, the total quantity on the five bid levels minus the total on the
 * five ask levels, with every count read from DataPool. The constructor registers
 * commission_difference with CalculatorBase as the output field and the ten count fields as its
 * inputs. Calculator replaces any count that IsNormalDouble rejects with 0.0 before summing. If
 * the final IsDouble guard fails or anything throws, it returns double.NaN.
 */
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
  public class CalculatoCommissionDifference : CalculatorBase, ICalculatorInterface
  {
    public CalculatoCommissionDifference()
      : base(QuoteFields.commission_difference,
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

        // Each count that IsNormalDouble rejects becomes 0.0, so one unusable level lowers its
        // side's total instead of turning the whole result into NaN; bids 100, 200, unusable, 0, 0
        // still sum to 300.
        if (!IsNormalDouble(bid_count_1))
        {
          bid_count_1 = 0.0;
        }

        if (!IsNormalDouble(bid_count_2))
        {
          bid_count_2 = 0.0;
        }

        if (!IsNormalDouble(bid_count_3))
        {
          bid_count_3 = 0.0;
        }

        if (!IsNormalDouble(bid_count_4))
        {
          bid_count_4 = 0.0;
        }

        if (!IsNormalDouble(bid_count_5))
        {
          bid_count_5 = 0.0;
        }

        if (!IsNormalDouble(ask_count_1))
        {
          ask_count_1 = 0.0;
        }

        if (!IsNormalDouble(ask_count_2))
        {
          ask_count_2 = 0.0;
        }

        if (!IsNormalDouble(ask_count_3))
        {
          ask_count_3 = 0.0;
        }

        if (!IsNormalDouble(ask_count_4))
        {
          ask_count_4 = 0.0;
        }

        if (!IsNormalDouble(ask_count_5))
        {
          ask_count_5 = 0.0;
        }

        // Every value here has either passed IsNormalDouble or been replaced by 0.0, and the
        // direct (double) casts below rely on each one being a boxed double.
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


          // Example: bids 100+200+300+0+0 = 600 and asks 150+150+0+0+0 = 300 give 300; a negative
          // result means more quantity sits on the ask side.
          return buy_total - sell_total;
        }
      }
      catch (Exception)
      {

      }
      // Reached when the guard above fails or when a read or cast throws.
      return double.NaN;

    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

}

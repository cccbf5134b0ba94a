/*
 * Multiplies the AfterVolume and latest values from DataPool to give AfterMoney, with both fields
 * registered as inputs with CalculatorBase. If either value is not a double, or anything throws,
 * it returns double.NaN.
 */
using Weldalio.DataModel.Business;
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Calculator.Calculators
{
  /// <summary>
  /// 即时   盘后成交额
  /// </summary>
  public class CalculatorAfterMoney : CalculatorBase, ICalculatorInterface
  {
    public CalculatorAfterMoney()
      : base(QuoteFields.AfterMoney, new QuoteField[] { QuoteFields.AfterVolume, QuoteFields.latest })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        object AfterVolume = DataPool.GetValue(security, QuoteFields.AfterVolume);
        object latest = DataPool.GetValue(security, QuoteFields.latest);

        if (IsDouble(AfterVolume) && IsDouble(latest))
        {
          // Example: an AfterVolume of 1,000 at a latest price of 12.5 gives 12,500.
          return (double)AfterVolume * (double)latest;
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

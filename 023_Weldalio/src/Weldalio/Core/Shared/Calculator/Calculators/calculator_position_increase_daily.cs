/*
 * Computes position_increase_daily as the current position minus the previous position, both read
 * with DataPool.GetDoubleValue. An exception returns double.NaN.
 */
using Weldalio.DataModel.Business;
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Shared.Calculator.Calculators
{
  /// <summary>
  /// 日增仓
  /// </summary>
  class calculator_position_increase_daily : CalculatorBase, ICalculatorInterface
  {
    public calculator_position_increase_daily()
      : base(QuoteFields.position_increase_daily,
      new QuoteField[] { QuoteFields.position, QuoteFields.pre_posistion })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        double pre_lot_increase = DataPool.GetDoubleValue(security, QuoteFields.position);
        double open_lot_increase = DataPool.GetDoubleValue(security, QuoteFields.pre_posistion);
        // pre_lot_increase holds position and open_lot_increase holds pre_posistion. Example:
        // 12,000 − 10,500 gives 1,500.
        return pre_lot_increase - open_lot_increase;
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

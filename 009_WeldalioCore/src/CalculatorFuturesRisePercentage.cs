/*
 * Fills futures_rise_percentage with the move from a reference price to latest, as a percentage of
 * the reference's magnitude. The reference is chosen as in CalculatorFuturesRiseAmount:
 * pre_settlement over prev_close.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 期货涨跌幅 (latest - prev_close)/abs(prev_close)
    /// </summary>
    class CalculatorFuturesRisePercentage : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorFuturesRisePercentage()
            : base(Weldalio.Core.QuoteFields.futures_rise_percentage, new QuoteField[] {
                Weldalio.Core.QuoteFields.pre_settlement,
                Weldalio.Core.QuoteFields.latest,
                Weldalio.Core.QuoteFields.prev_close,
            }, null)
        {

        }
        public object Calculator(Security security)
        {
            try
            {
                object latestValue = DataPool.GetValue(security, Weldalio.Core.QuoteFields.latest);
                if (latestValue == null)
                {
                    return double.NaN;
                }
                if (IsDouble(latestValue))
                {
                    double calcPrevClose = 0;
                    object prev_close = DataPool.GetValue(security, Weldalio.Core.QuoteFields.prev_close);
                    object pre_settlement = DataPool.GetValue(security, Weldalio.Core.QuoteFields.pre_settlement);
                    if (IsDouble(prev_close))
                    {
                        calcPrevClose = (double)prev_close;
                    }
                    if (IsDouble(pre_settlement) && !double.IsNaN((double)pre_settlement))
                    {
                        calcPrevClose = (double)pre_settlement;
                    }
                    double latest = (double)latestValue;
                    // Unlike the rise-amount calculator, a zero reference returns 0.0 here rather
                    // than NaN. A NaN reference is not filtered: it passes this test and yields
                    // NaN from the division.
                    if (calcPrevClose != 0)
                    {
                        // A zero latest is treated as having no price and gives NaN.
                        if (latest == 0)
                        {
                            return double.NaN;
                        }
                        // Math.Abs keeps the sign tied to the direction of the move even when the
                        // reference is negative. Example: latest 3430 against reference 3500 gives
                        // −70 / 3500 × 100 = −2. Reference −50 and latest −40 give 10 / 50 × 100 =
                        // 20.
                        return ((latest - calcPrevClose) / Math.Abs(calcPrevClose) * 100.0);
                    }
                    else if (calcPrevClose == 0)
                    {
                        return 0.0;
                    }
                }
            }
            catch (Exception)
            {

            }
            return double.NaN;
        }
        #region ICalculatorInterface 成员

        public QuoteField GetCalcField()
        {
            return calc_field;
        }

        #endregion
    }
}

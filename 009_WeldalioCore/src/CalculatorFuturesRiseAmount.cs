/*
 * Fills futures_rise_amount as latest minus a reference price. The reference is pre_settlement
 * when that is a usable double, otherwise prev_close.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 期货涨跌额 latest - prev_close
    /// </summary>
    class CalculatorFuturesRiseAmount : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorFuturesRiseAmount()
            : base(Weldalio.Core.QuoteFields.futures_rise_amount, new QuoteField[] { 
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
                // A null latest returns NaN at once; a non-null value that fails IsDouble also
                // ends as NaN at the bottom.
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
                    // This runs after the prev_close check so that a valid pre_settlement
                    // overrides it; a NaN pre_settlement leaves prev_close in place.
                    if (IsDouble(pre_settlement) && !double.IsNaN((double)pre_settlement))
                    {
                        calcPrevClose = (double)pre_settlement;
                    }
                    double latest = (double)latestValue;
                    // A zero latest, a zero reference (including when neither field was a double)
                    // or a NaN reference gives NaN instead of a difference. Example: latest 3520,
                    // pre_settlement 3500 and prev_close 3490 give 20.
                    if (latest != 0 && calcPrevClose != 0 && !double.IsNaN(calcPrevClose))
                    {
                        return latest - calcPrevClose;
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

/*
 * Returns the text limitup when the latest price has reached upperlim and the first ask price is
 * bad or zero. Otherwise it returns the change from prev_close as a percentage string, or NaN when
 * prev_close is NaN or zero.
 */
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// 停板价格
    /// 如果最新价>=涨停价且(卖一价为零或卖一价未赋值，则返回涨停) 否则显示涨跌幅
    /// </summary>
    class CalculatorIslimitUp : CalculatorBase, ICalculatorInterface
    {
        public CalculatorIslimitUp()
            : base(
            QuoteFields.DATE1,
            new QuoteField[]
            {
                QuoteFields.latest,
                QuoteFields.upperlim,
                QuoteFields.ask_price_1,
                QuoteFields.prev_close,
            }, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                double latest = DataPool.GetDoubleValue(security, QuoteFields.latest);
                double upper = DataPool.GetDoubleValue(security, QuoteFields.upperlim);
                double ask1 = DataPool.GetDoubleValue(security, QuoteFields.ask_price_1);
                double prev = DataPool.GetDoubleValue(security, QuoteFields.prev_close);

                // Limit detection needs both conditions. A price at or above upperlim with ask1
                // still quoted falls through to the percentage.
                if (latest.ValueAsDouble() >= upper.ValueAsDouble())
                {
                    if (ask1.IsBad() || ask1.ValueAsDouble() == 0)
                    {
                        return "limitup";
                    }
                }

                if (double.IsNaN(prev) || prev == 0)
                    return Double.NaN;
                // For example, latest 11 against prev_close 10 gives the string 10. Because of the
                // absolute value, the sign follows the direction of the price.
                return ((latest - prev) / Math.Abs(prev) * 100).ToString();
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

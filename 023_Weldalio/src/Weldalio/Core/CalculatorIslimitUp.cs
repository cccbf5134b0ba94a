/*
 * Returns "limitup" when the latest price is at or above the upper limit and the first ask price
 * is missing or zero. Otherwise it returns the rise against prev_close as a string, or NaN when
 * prev_close is 0 or NaN.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// MARKET.csv 涨停字段
    /// 1.当现价大于等于涨停价且卖一中没有价格时，返回"limitup"
    /// 2.否则返回当前品种的涨幅：(现价-昨收价)/昨收价*100
    /// 3.昨收价为0或为空时返回空
    /// 
    /// C#数据类型：Object
    /// </summary>
    public class CalculatorIslimitUp : CalculatorBase, ICalculatorInterface
    {
        public CalculatorIslimitUp()
            : base(QuoteFields.DATE1, new QuoteField[] { QuoteFields.latest,
                QuoteFields.upperlim,  QuoteFields.ask_price_1, QuoteFields.prev_close })
        { }
        public object Calculator(Security security)
        {
            try
            {
                var latest = DataPool.GetDoubleValue(security, QuoteFields.latest);
                var upperlim = DataPool.GetDoubleValue(security, QuoteFields.upperlim);
                var sell_one = DataPool.GetDoubleValue(security, QuoteFields.ask_price_1);
                var prev_close = DataPool.GetDoubleValue(security, QuoteFields.prev_close);

                // The first ask is treated as empty when IsBad reports it or its value equals 0.
                // Example: latest 11, upperlim 11 and no ask gives "limitup".
                if (latest.ValueAsDouble() >= upperlim.ValueAsDouble() && (sell_one.IsBad() || sell_one.ValueAsDouble() == 0))
                {
                    return "limitup";
                }

                if (prev_close != 0 && !double.IsNaN(prev_close))
                {
                    // Both successful branches return a string; only failure returns a double.
                    // Example: latest 11 and prev_close 10 give "10". A NaN latest gives the
                    // string form of NaN here.
                    return ((latest - prev_close) / Math.Abs(prev_close) * 100).ToString();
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

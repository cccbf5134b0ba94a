/*
 * Computes the day's highest gain in percent as (high - base) / |base| * 100. The base is
 * pre_settlement when it is nonzero and not NaN, and prev_close otherwise.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core {
    /// <summary>
    /// Market.csv价格字段 
    /// 当日最高涨幅
    /// 【（high-昨结算价）/ （昨结算价）】
    /// 如果昨结算价为0或者为空,使用 【（high-prev_close）/ （prev_close）】
    /// 如果high和prev_close均为空 返回空字段
    /// </summary>
    public class CalculatorTodayHighestPercentage : CalculatorBase, ICalculatorInterface {

        public CalculatorTodayHighestPercentage() : base(QuoteFields.TodayHighestPercentage, new QuoteField[] {
            QuoteFields.high,
			QuoteFields.prev_close,
        }) { }

        public object Calculator(Security security) {
            try {
				var high =DataPool.GetDoubleValue (security, QuoteFields.high);
				// A NaN high returns at once, without reading either base field.
				if (double.IsNaN (high)) {
					return double.NaN;
				}
				double lastprice = 0;
				var last = DataPool.GetDoubleValue (security, QuoteFields.pre_settlement);
				// pre_settlement wins whenever it is neither NaN nor zero; otherwise
				// prev close is used.
				if (!double.IsNaN (last) && last != 0) {
					lastprice = last;
				} else {
					lastprice = DataPool.GetDoubleValue (security, QuoteFields.prev_close);
				}
                // A zero or NaN fallback prev_close leads to NaN. Example: high 10.8, prev_close
                // 10 and no pre_settlement give 8.
                if (!double.IsNaN (lastprice) && lastprice != 0) {
					return (high - lastprice) / Math.Abs (lastprice) * 100;
				}

            } catch (Exception e) {
                // Exceptions are logged with the calculator name, then fall through to NaN.
                Logger.Error("CalculatorTodayHighestPercentage Error "+e, true);
            }
            return double.NaN;
        }
        public QuoteField GetCalcField() {
            return calc_field;
        }
    }
}

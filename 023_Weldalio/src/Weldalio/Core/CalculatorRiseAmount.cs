/*
 * Computes a price change as latest minus a base price. The base is pre_settlement when it is a
 * valid double, and prev_close otherwise. The method returns NaN when latest or the base is 0, NaN
 * or not a double.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core {
    /// <summary>
    /// Market.csv价格字段 涨跌
    /// 计算方式 =  现价 - 昨结算（昨结算无效时用昨收）
    /// null  =  当现价为0，或昨收为0或者为空或非数字时
    /// </summary>
    public class CalculatorRiseAmount: CalculatorBase, ICalculatorInterface {
        public CalculatorRiseAmount(): base(QuoteFields.rise_amount, new QuoteField[] {
            QuoteFields.latest,QuoteFields.prev_close
        }) { }


        public object Calculator(Security security) {
            try {
                var latest = DataPool.GetValue(security, QuoteFields.latest);
                if (latest == null) {
                    return double.NaN;
                }
                if (IsDouble(latest)) {
                    double last = 0;
                    var lastvalue = DataPool.GetValue(security, QuoteFields.prev_close);
                    var settlevalue = DataPool.GetValue(security, QuoteFields.pre_settlement);
                    // prev_close is read first, then replaced by pre_settlement when that is a
                    // non-NaN double, the same order as CalculatorFuturesRiseAmount.
                    if (IsDouble(lastvalue)) {
                        last = (double)lastvalue;
                    }
                    if (IsDouble(settlevalue) && !double.IsNaN((double)settlevalue)) {
                        last = (double)settlevalue;
                    }
                    double latestvalue = (double)latest;
                    // Example: latest 10.5, no pre_settlement and prev_close 10 give 0.5. A latest
                    // of 0 gives NaN.
                    if (latestvalue != 0 && last != 0 && !double.IsNaN(last))
                    {
                        return latestvalue - last;
                    }
                }
            } catch (Exception) {

            }
            return double.NaN;
        }
        public QuoteField GetCalcField() {
            return calc_field;
        }
    }
}

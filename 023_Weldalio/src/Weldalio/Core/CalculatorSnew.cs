/*
 * Returns the latest price when it passes IsDouble, otherwise prev_close, and otherwise NaN.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core {
    /// <summary>
    /// 计算方式snew=latest，若latest为空或者null，返回prev_close
    /// </summary>
    public class CalculatorSnew : CalculatorBase, ICalculatorInterface {
        public CalculatorSnew() : base(QuoteFields.snew,  new QuoteField[] {
            QuoteFields.latest,QuoteFields.prev_close }) { }

        public object Calculator(Security security) {
            try {
                var latestprice = DataPool.GetValue(security, QuoteFields.latest);
                if (IsDouble(latestprice)) {
                    return (double)latestprice;
                }
                // Read only when latest fails IsDouble. Example: latest missing and prev_close
                // 10.2 give 10.2; if both are missing the result is NaN.
                var closeprice = DataPool.GetValue(security, QuoteFields.prev_close);
                if (IsDouble(closeprice)) {
                    return (double)closeprice;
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

using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core {
	/// <summary>
	/// Market.csv价格字段 
	/// 当日最高涨幅差
	/// 【（latest - high）/ 昨结算价】
	/// 如果昨结算价为0或者为空,使用 【（latest- high）/ （prev_close）】
	/// C#数据类型：Double
	/// </summary>
	public class CalculatorTodayHighestPercentageDifference : CalculatorBase, ICalculatorInterface {

		public CalculatorTodayHighestPercentageDifference() : base(QuoteFields.TodayHighestPercentageDifference, new QuoteField[] {
			QuoteFields.latest,
			QuoteFields.high,
			QuoteFields.prev_close,
        }) { }

		public object Calculator(Security security) {
			try {
				var latest =DataPool.GetDoubleValue (security, QuoteFields.latest);
				var high =DataPool.GetDoubleValue (security, QuoteFields.high);
				if (double.IsNaN (latest) || double.IsNaN (high)) {
					return double.NaN;
				}
				double lastprice = 0;
				var last = DataPool.GetDoubleValue (security, QuoteFields.pre_settlement);
				// Pre-settlement wins whenever it is neither NaN nor zero. Otherwise prev close
				// is used as the base.
				if (!double.IsNaN (last) && last != 0) {
					lastprice = last;
				} else {
					lastprice = DataPool.GetDoubleValue (security, QuoteFields.prev_close);
				}
				if (!double.IsNaN (lastprice) && lastprice != 0) {
					// The result is normally zero or negative because latest does not exceed high.
					// Example: latest 10.5, high 11 and base 10 gives -5.
					return (latest - high) / Math.Abs (lastprice) * 100;
				}

			} catch (Exception e) {
				Logger.Error("CalculatorTodayHighestPercentageDifference Error "+e, true);
			}
			return double.NaN;
		}
		public QuoteField GetCalcField() {
			return calc_field;
		}
	}
}

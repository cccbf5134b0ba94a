/*
 * Computes a percentage change, (latest - base) / |base| * 100. pre_settlement is the base when it
 * is valid; otherwise prev_close is used.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core {
	/// <summary>
	/// Market.csv价格字段 涨跌幅
	/// 计算方式 =  （现价 - 昨结算）* 100 / 昨结算（昨结算无效时用昨收）
    /// null  =  当现价为空或非数字时
    /// 0     =  昨收为0时
	/// </summary>
	public class CalculatorRisePercentage : CalculatorBase, ICalculatorInterface
	{
		public  CalculatorRisePercentage(): base(QuoteFields.rise_percentage , new QuoteField[] 
        {
			QuoteFields.latest,QuoteFields.prev_close
        }){ }


		public object Calculator(Security security)
		{
			try
			{
				var latest =DataPool.GetValue (security, QuoteFields.latest);
				if (latest == null) {
					return double.NaN;
				}
				if (IsDouble(latest)) {
					double last = 0;
					var settlevalue = DataPool.GetValue (security, QuoteFields.pre_settlement);
					// prev_close is read only when pre_settlement is missing or NaN. The
					// rise-amount calculators, by contrast, read both fields.
					if (IsDouble (settlevalue) && !double.IsNaN((double)settlevalue))
					{
						last = (double)settlevalue;
					} else {
						var lastvalue = DataPool.GetValue (security, QuoteFields.prev_close);
						if (IsDouble(lastvalue)) {
							last = (double)lastvalue;
						}
					}

					double latestvalue = (double)latest;
                    if (latestvalue != 0 && last != 0 && !double.IsNaN(last))
                    {
                        // Example: latest 9.5 and base 10 give -5.
                        return (latestvalue - last) / Math.Abs(last) * 100;
                    }
                    // A zero base, including the case where neither base field is a double,
                    // returns 0 rather than NaN. A zero latest over a nonzero base returns NaN.
                    if (last == 0)
                    {
                        return 0d;
                    }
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

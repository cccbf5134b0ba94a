/*
 * Computes a futures percentage change, (latest - base) / |base| * 100. The base is pre_settlement
 * when it is valid, and prev_close otherwise.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	/// <summary>
	/// 计算方式 =  （现价 - 昨结算）* 100 / 昨结算（昨结算无效时用昨收）
    /// null = 当现价为空或非数字时
    /// 0    = 昨收为0时
	/// </summary>
	public class CalculatorFuturesRisePercentage : CalculatorBase, ICalculatorInterface
	{
		public  CalculatorFuturesRisePercentage(): base(QuoteFields.futures_rise_percentage , new QuoteField[] 
        {
			QuoteFields.pre_settlement,QuoteFields.latest,QuoteFields.prev_close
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
					var lastvalue = DataPool.GetValue (security, QuoteFields.prev_close);
					var settlevalue = DataPool.GetValue (security, QuoteFields.pre_settlement);
					// The order matches the rise-amount calculator: prev_close is read first, then
					// replaced by a non-NaN pre_settlement.
					if (IsDouble (lastvalue)) {
						last = (double)lastvalue;
					}
					if (IsDouble (settlevalue) && !double.IsNaN((double)settlevalue)) {
						last = (double)settlevalue;
					}
					double latestvalue = (double)latest;

                    //柜台品种 当昨收和现价都是0 显示--的bug
                    if (latestvalue != 0 && last != 0 && !double.IsNaN(last))
                    {
                        // Math.Abs keeps the sign of the change even when the base is negative.
                        // Example: latest 3465 and base 3500 give -1.
                        return (latestvalue - last) / Math.Abs(last) * 100;
                    }
                    // Reached when latest is 0 or the base is 0 or NaN. A zero base returns 0
                    // rather than NaN. A zero latest over a nonzero base, or a NaN base, falls
                    // through to NaN.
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

/*
 * Computes the order imbalance in percent as (bid_count - ask_count) * 100 / (bid_count +
 * ask_count).
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	/// <summary>
	/// 比例 = （委买 -  委卖）*  100 / （委买 +  委卖）
	/// </summary>
	public class CalculatorFuturesCommissionRatio : CalculatorBase, ICalculatorInterface
	{
		public  CalculatorFuturesCommissionRatio(): base(QuoteFields.futures_commission_ratio , new QuoteField[] 
        {
			QuoteFields.bid_count,QuoteFields.ask_count
        }){ }


		public object Calculator(Security security)
		{
			try
			{
				var bid_count =DataPool.GetValue (security, QuoteFields.bid_count);
				var ask_count = DataPool.GetValue (security, QuoteFields.ask_count);
				if (IsDouble (bid_count) && IsDouble (ask_count)) {
					var buy = (double)bid_count;
					var sell =(double) ask_count;
					// Example: 300 bids and 100 asks give 200*100/400 = 50. If both counts are 0,
					// the division is 0/0, which in double arithmetic gives NaN rather than an
					// exception.
					return (buy - sell) * 100 / (buy + sell);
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

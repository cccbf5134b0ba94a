/*
 * Computes the total bid count minus the total ask count for a futures security. It returns NaN
 * unless both values pass IsDouble.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	/// <summary>
	/// 计算方式 =  委买 -  委卖 
	/// </summary>
	public class CalculatorFutureCommissionDifference : CalculatorBase, ICalculatorInterface
	{
		public  CalculatorFutureCommissionDifference(): base(QuoteFields.futures_commission_difference, new QuoteField[] 
        {
			QuoteFields.bid_count,QuoteFields.ask_count
        }){ }


		public object Calculator(Security security)
		{
			try
			{
				var bid_count =DataPool.GetValue (security, QuoteFields.bid_count);
				var ask_count = DataPool.GetValue (security, QuoteFields.ask_count);
				// Example: bid_count 300 and ask_count 450 give -150. Exceptions from the casts
				// are swallowed by the empty catch and end in NaN.
				if (IsDouble (bid_count) && IsDouble (ask_count))
				{
					return  (double)bid_count - (double)ask_count;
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

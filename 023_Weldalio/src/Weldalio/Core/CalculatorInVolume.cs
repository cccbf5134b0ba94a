/*
 * Computes inner volume as transaction_volume minus out_volume. It returns NaN unless both values
 * pass IsDouble.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	/// <summary>
	/// 计算方式 = cj -  wc 
	/// </summary>
	public class CalculatorInVolume : CalculatorBase, ICalculatorInterface
	{
		public  CalculatorInVolume(): base(QuoteFields.in_volume , new QuoteField[] 
        {
			QuoteFields.transaction_volume,QuoteFields.out_volume
        }){ }


		public object Calculator(Security security)
		{
			try
			{
				var transaction_volume =DataPool.GetValue (security, QuoteFields.transaction_volume);
				var out_volume = DataPool.GetValue (security, QuoteFields.out_volume);
				if (IsDouble (transaction_volume) && IsDouble (out_volume))
				{
					// Example: volume 10000 and out_volume 6200 give 3800. The result is not
					// clamped, so an out_volume above the total gives a negative value.
					return  ((double)transaction_volume -  (double)out_volume );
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

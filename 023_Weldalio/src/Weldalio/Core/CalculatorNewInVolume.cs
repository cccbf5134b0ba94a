/*
 * Computes transaction_volume minus out_volume for the new_in_volume field, using the same inputs
 * and formula as CalculatorInVolume.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	/// <summary>
	/// NewInVolume.csv  内盘
	/// 计算方式 = cj -  wc 
	/// </summary>
	public class CalculatorNewInVolume : CalculatorBase, ICalculatorInterface
	{
		public  CalculatorNewInVolume(): base(QuoteFields.new_in_volume , new QuoteField[] 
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
					// Both values must pass IsDouble before the unboxing casts. Otherwise, or on
					// any exception, the method returns NaN. Example: 8000 minus 5000 gives 3000.
					return  (double)transaction_volume -  (double)out_volume;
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

/*
 * Computes turnover on the ZYLTGB share base as transaction_volume * 100 / ZYLTGB.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	/// <summary>
	/// 计算方式 =  transaction_volume * 100 /  ZYLTGB 
	/// </summary>
	public class CalculatorRealTurnOverRate : CalculatorBase, ICalculatorInterface
	{
		public  CalculatorRealTurnOverRate(): base(QuoteFields.real_turnover_rate , new QuoteField[] 
        {
			QuoteFields.transaction_volume,QuoteFields.ZYLTGB
        }){ }


		public object Calculator(Security security)
		{
			try
			{
				var transaction_volume =DataPool.GetValue (security, QuoteFields.transaction_volume);
				var free_float_shares = DataPool.GetValue (security, QuoteFields.ZYLTGB);
				// A zero ZYLTGB is rejected, so there is no division by zero. Example: volume
				// 2,000,000 and ZYLTGB 100,000,000 give 2.
				if (IsDouble (transaction_volume) && IsDouble (free_float_shares) && (double)free_float_shares != 0) {
					return (double)transaction_volume * 100 / (double)free_float_shares;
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

/*
 * Subtracts out_volume from transaction_volume for a security. NaN is returned when either value
 * fails IsDouble or when an exception is caught.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
	/// <summary>
	/// 外盘与内盘的差额
	/// </summary>
	class CalculatorNewInVolume : CalculatorBase, ICalculatorInterface
	{
		public CalculatorNewInVolume()
			: base(QuoteFields.new_in_volume, new QuoteField[] { QuoteFields.transaction_volume, QuoteFields.out_volume }, null)
		{
		}

		public object Calculator(Security security)
		{
			try
			{
				Object val1 = DataPool.GetValue(security, QuoteFields.transaction_volume);
				Object val2 = DataPool.GetValue(security, QuoteFields.out_volume);
				if (IsDouble(val1) && IsDouble(val2))
				{
					// For example, a transaction_volume of 10,000 with an out_volume of 6,000
					// gives 4,000.
					return (double)val1 - (double)val2;
				}
			}
			catch (System.Exception ex)
			{
			}
			return Double.NaN;
		}

		public QuoteField GetCalcField()
		{
			return calc_field;
		}
	}
}

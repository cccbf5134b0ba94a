/*
 * Computes transaction_volume as a percentage of ZYLTGB for a security. Inputs that fail IsDouble,
 * a zero ZYLTGB, or a caught exception all lead to NaN.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
	/// <summary>
	/// 轮动换手率
	/// </summary>
	class CalculatorRealTurnOverRate : CalculatorBase, ICalculatorInterface
	{
		public CalculatorRealTurnOverRate()
            : base(QuoteFields.real_turnover_rate, new QuoteField[] { QuoteFields.transaction_volume, QuoteFields.ZYLTGB }, null)
		{
		}

		public object Calculator(Security security)
		{
			try
			{
				Object val1 = DataPool.GetValue(security, QuoteFields.transaction_volume);
				Object val2 = DataPool.GetValue(security, QuoteFields.ZYLTGB);
				// The zero test runs before the division, so the result is never an infinity.
				if (IsDouble(val1) && IsDouble(val2) && (double)val2 != 0)
				{
					// Volume as a percentage of ZYLTGB. For example, 2,000,000 * 100 / 50,000,000
					// gives 4. A zero ZYLTGB gives NaN below.
					return (double)val1 * 100 / (double)val2;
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

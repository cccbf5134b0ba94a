/*
 * Computes ZCFZBL as FZHJ divided by ZCZJ times 100, reading both from the data pool, and returns
 * NaN when either fails IsDouble or an exception is thrown.
 */
using System;

namespace Weldalio.Core
{
	public class CalculatorCalcZcfzl : CalculatorBase, ICalculatorInterface
	{
		public CalculatorCalcZcfzl() : base(QuoteFields.ZCFZBL, new QuoteField[] { QuoteFields.FZHJ, QuoteFields.ZCZJ })
		{
		}

		public object Calculator(Security security)
		{
			try
			{
				object fzhj = Protocols.DataPool.GetValue(security, QuoteFields.FZHJ);
				object zczj = Protocols.DataPool.GetValue(security, QuoteFields.ZCZJ);

				if (IsDouble(fzhj) && IsDouble(zczj))
				{
					// Example: 40 over 200 gives 20; a zero ZCZJ gives infinity or NaN, not an
					// exception.
					return (double)fzhj / (double)zczj * 100.0;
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

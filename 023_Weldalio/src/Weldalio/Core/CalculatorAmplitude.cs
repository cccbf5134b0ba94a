/*
 * Computes amplitude as the high-low range, as a percentage of the absolute previous close, all
 * read from the shared data pool; inputs that fail IsDouble or any thrown exception yield NaN.
 */
using System;

namespace Weldalio.Core
{
	public class CalculatorAmplitude : CalculatorBase, ICalculatorInterface
	{
		public CalculatorAmplitude() : base(QuoteFields.amplitude, new QuoteField[] { QuoteFields.high, QuoteFields.low, QuoteFields.prev_close })
		{
		}

		public object Calculator(Security security)
		{
			try
			{
				object high = Protocols.DataPool.GetValue(security, QuoteFields.high);
				object low = Protocols.DataPool.GetValue(security, QuoteFields.low);
				object preclose = Protocols.DataPool.GetValue(security, QuoteFields.prev_close);

				if (IsDouble(high) && IsDouble(low) && IsDouble(preclose))
				{
					// Example: high 11, low 9 and previous close 10 give 20.
					return (((double)high - (double)low) / Math.Abs((double)preclose)) * 100;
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

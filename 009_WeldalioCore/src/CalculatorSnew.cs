/*
 * Returns the latest price of a security, falling back to prev_close when latest fails IsDouble.
 * NaN is returned when neither value passes or when an exception is caught.
 */
using System;
using Weldalio.Core.Protocols;

using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
	class CalculatorSnew : CalculatorBase, ICalculatorInterface
    {
		public CalculatorSnew()
			: base(QuoteFields.snew,
			new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close }, null)
		{
		}

		public object Calculator(Security security)
        {
			try
			{
				Object val1 = DataPool.GetValue(security, QuoteFields.latest);
				// A latest value that passes IsDouble is returned as it is, even when it is zero.
				if (IsDouble(val1))
				{
					return (double)val1;
				}

				Object val2 = DataPool.GetValue(security, QuoteFields.prev_close);
				if (IsDouble(val2))
				{
					return (double)val2;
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

/*
 * Computes how far the day's high stands above a base price, as a percentage. The base is
 * pre_settlement when it is a non-zero number and prev_close otherwise. A NaN high or an unusable
 * base gives NaN.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
	class CalculatorTodayHighestPercentage : CalculatorBase, ICalculatorInterface
	{
		public CalculatorTodayHighestPercentage()
            : base(QuoteFields.TodayHighestPercentage,
			new QuoteField[] { QuoteFields.high, QuoteFields.prev_close }, null)
		{
		}

		public object Calculator(Security security)
		{
			try
			{
				double highestvalue = DataPool.GetDoubleValue(security, QuoteFields.high);
				if (Double.IsNaN(highestvalue))
				{
					return Double.NaN;
				}

				double prevValue = 0;
				double prev_settlement = DataPool.GetDoubleValue(security, QuoteFields.pre_settlement);
				if (!Double.IsNaN(prev_settlement) && prev_settlement != 0)
				{
					prevValue = prev_settlement;
				}
				else
				{
					prevValue = DataPool.GetDoubleValue(security, QuoteFields.prev_close);
				}

				if (!Double.IsNaN(prevValue) && prevValue != 0)
				{
					// For example, a high of 10.5 against a base of 10 gives 5. The absolute value
					// keeps a negative base from flipping the sign.
					return (highestvalue - prevValue) / Math.Abs(prevValue) * 100;
				}
			}
			catch (System.Exception ex)
			{
				Logger.Error("CalculatorTodayHighestPercentage Error " + ex.ToString(), true);
			}
			return Double.NaN;
		}

		public QuoteField GetCalcField()
		{
			return calc_field;
		}
	}
}

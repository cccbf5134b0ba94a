/*
 * Computes the gap between the latest price and the day's high as a percentage of a base price.
 * The base is pre_settlement when it is a non-zero number and prev_close otherwise. A NaN latest
 * or high, or a NaN or zero base, gives NaN.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    class CalculatorTodayHighestPercentageDifference : CalculatorBase, ICalculatorInterface
	{
        public CalculatorTodayHighestPercentageDifference()
            : base(QuoteFields.TodayHighestPercentageDifference,
            new QuoteField[] { QuoteFields.latest, QuoteFields.high, QuoteFields.prev_close }, null)
		{
		}

		public object Calculator(Security security)
		{
			try
			{
				double latest = DataPool.GetDoubleValue(security, QuoteFields.latest);
				double highest = DataPool.GetDoubleValue(security, QuoteFields.high);
				if (Double.IsNaN(latest) || Double.IsNaN(highest))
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
					// The result is zero or negative whenever latest is at or below high. For
					// example, latest 9.8, high 10.2 and base 10 give about -4.
					return (latest - highest) / Math.Abs(prevValue) * 100;
				}
			}
			catch (System.Exception ex)
			{
				Logger.Error("CalculatorTodayHighestPercentageDifference Error " + ex.ToString(), true);
			}
			return Double.NaN;
		}

		public QuoteField GetCalcField()
		{
			return calc_field;
		}
	}
}

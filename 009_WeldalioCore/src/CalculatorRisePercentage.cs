using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;

namespace Weldalio.Core
{
	class CalculatorRisePercentage : CalculatorBase, ICalculatorInterface
	{
		public CalculatorRisePercentage()
            : base(QuoteFields.rise_percentage,
            new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close}, null)
        {
		}

		public object Calculator(Security security)
		{
			try
			{
				Object val = DataPool.GetValue(security, QuoteFields.latest);
				if (val == null)
				{
					return Double.NaN;
				}
				if (IsDouble(val))
				{
					double prevValue = 0;
					Object prev_settlement = DataPool.GetValue(security, QuoteFields.pre_settlement);
					// pre_settlement is preferred. prev_close is read only when pre_settlement is
					// missing or NaN.
					if (IsDouble(prev_settlement) && !Double.IsNaN((double)prev_settlement))
					{
						prevValue = (double)prev_settlement;
					}
					else
					{
						Object prev_close = DataPool.GetValue(security, QuoteFields.prev_close);
						if (IsDouble(prev_close))
						{
							prevValue = (double)prev_close;
						}
					}

					double latest = (double)val;
					// With the absolute value, the sign follows the price direction even for a
					// negative base. For example, 9 against 10 gives -10. A NaN base passes this
					// test and yields NaN, and so does a zero latest price.
					if (prevValue != 0 && latest != 0)
					{
						return (latest - prevValue) / Math.Abs(prevValue) * 100;
					}
					else if (prevValue == 0)
					{
						// A zero or absent base reports 0 rather than NaN.
						return 0;
					}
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

/*
 * Computes the price change of a security as latest minus a base price. pre_settlement replaces
 * prev_close as the base whenever it passes IsDouble and is not NaN.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;

namespace Weldalio.Core
{
	class CalculatorRiseAmount : CalculatorBase, ICalculatorInterface
	{
		public CalculatorRiseAmount()
			: base(QuoteFields.rise_amount,
			new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close }, null)
		{
		}

		public object Calculator(Security security)
		{
			try
			{
				Object val = DataPool.GetValue(security, QuoteFields.latest);
				// A null latest returns NaN at once, before either base is read.
				if (val == null)
				{
					return Double.NaN;
				}
				if (IsDouble(val))
				{
					double prevValue = 0;
					Object prev_settlement_ = DataPool.GetValue(security, QuoteFields.prev_close);
					Object prev_settlement = DataPool.GetValue(security, QuoteFields.pre_settlement);
					if (IsDouble(prev_settlement_))
					{
						prevValue = (double)prev_settlement_;
					}
					//如果BasePrice又能取到值就用BasePrice当成昨收
					if (IsDouble(prev_settlement) && !Double.IsNaN((double)prev_settlement))
					{
						prevValue = (double)prev_settlement;
					}
					double latest = (double)val;
					// A zero latest, a zero base or a NaN base gives NaN. For example, latest 10.5
					// with pre_settlement 10 gives 0.5.
					if (latest != 0 && prevValue != 0 && false == Double.IsNaN(prevValue))
					{
						return latest - prevValue;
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

using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
	/// <summary>
	/// 增仓
	/// </summary>
	class CalculatorOpenClosePosition : CalculatorBase, ICalculatorInterface
    {
        public CalculatorOpenClosePosition()
			: base(QuoteFields.open_close_position,
			new QuoteField[] { QuoteFields.position_increase, QuoteFields.volclass }, null)
		{
		}

		public object Calculator(Security security)
		{
			try
			{
				double cc = DataPool.GetDoubleValue(security, QuoteFields.position_increase);
				// A missing position_increase gives NaN rather than a label.
				if (double.IsNaN(cc))
					return Double.NaN;
				double volclass = DataPool.GetDoubleValue(security, QuoteFields.volclass);
				string opencloseposition = string.Empty;
				// The sign of position_increase picks open versus close. volclass then picks the
				// label as 0, below 4, or 4 and above.
				if (cc > 0)//持仓增
				{
					if(volclass==0)//双开
                    {
						opencloseposition = "双开";
					}
					else if(volclass<4)//出现增仓
					{
						opencloseposition = "空开";
					}
					else
                    {
						opencloseposition = "多开";
					}
				}
				else if (cc < 0)//持仓减
				{
					// On a decrease, the below-4 and 4-and-above labels swap sides compared with
					// the increase branch.
					if (volclass == 0)
					{
						opencloseposition = "双平";
					}
					else if (volclass < 4)
					{
						opencloseposition = "多平";
					}
					else
					{
						opencloseposition = "空平";
					}
				}
				else
				{
					// An unchanged position is reported as 换手.
					opencloseposition = "换手";
				}
				return opencloseposition;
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

/*
 * Computes turnover in percent. For Markets.JalsavanIndex securities it first tries
 * transaction_amount * 100 / shared_capitalization. All other securities, or a failed first
 * attempt, use transaction_volume * 100 / outstanding_shares. Both formulas need positive inputs
 * and otherwise return NaN.
 */
using Weldalio.DataModel.Business;
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	/// <summary>
	/// 计算方式 =  transaction_volume * 100 /  outstanding_shares 参数是成交量和流通股本
	/// JalsavanIndex 市场：transaction_amount * 100 / shared_capitalization
	/// </summary>
	public class CalculatorTurnoverRate : CalculatorBase, ICalculatorInterface
	{
		public  CalculatorTurnoverRate(): base(QuoteFields.turnover_rate  , new QuoteField[] 
        {
			QuoteFields.transaction_volume,QuoteFields.outstanding_shares, QuoteFields.transaction_amount, QuoteFields.shared_capitalization
        }){ }


		public object Calculator(Security security)
		{
			try
			{

                // JalsavanIndex uses amount over shared capitalization. If those are missing or not
                // positive, it falls through to the volume formula below rather than returning.
                if (security.Market.Equals(Markets.JalsavanIndex)) {

                    var transaction_amount = DataPool.GetValue(security, QuoteFields.transaction_amount);
                    var shared_capitalization = DataPool.GetValue(security, QuoteFields.shared_capitalization);
                    if (IsDouble(transaction_amount) && IsDouble(shared_capitalization)) {
                        double transaction_amount1 = (double)transaction_amount;
                        double shared_capitalization1 = (double)shared_capitalization;

                        // Example: amount 5e8 and shared_capitalization 2e10 give 2.5.
                        if (transaction_amount1 > 0 && shared_capitalization1 > 0) {
                            return ((double)transaction_amount * 100 / shared_capitalization1);
                        }

                    }

                }

				// The values are read as object and must pass IsDouble before unboxing. Otherwise
				// the method skips to NaN.
				object transaction_volume =DataPool.GetValue (security, QuoteFields.transaction_volume);
				object outstanding_shares = DataPool.GetValue (security, QuoteFields.outstanding_shares);
				if (IsDouble (transaction_volume) && IsDouble (outstanding_shares)) {
					double vol = (double)transaction_volume;
					double outs = (double)outstanding_shares;
					// A zero or negative volume, or zero or negative shares, returns NaN, so a
					// security with no trades shows NaN rather than 0. Example: volume 3e6 and
					// outstanding 1e8 give 3.
					if (vol > 0 && outs > 0) {
						return ((double)transaction_volume * 100 / outs);
					}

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

/*
 * Computes turnover rate in percent from one of two input pairs, chosen by market. Securities in
 * Markets.JalsavanIndex first try transaction_amount over shared_capitalization. Every security,
 * including those whose first pair fails, then tries transaction_volume over outstanding_shares.
 * Both pairs need positive values, and double.NaN is returned when neither gives a result or a
 * lookup throws.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 换手率
    /// </summary>
    public class CalculatorTurnoverRate : CalculatorBase, ICalculatorInterface
    {

        /// <summary>
        /// Lists all four inputs so both the amount-based and the volume-based paths are covered.
        /// </summary>
        public CalculatorTurnoverRate() : base(QuoteFields.turnover_rate, new QuoteField[] { QuoteFields.transaction_volume, QuoteFields.outstanding_shares ,QuoteFields.transaction_amount,QuoteFields.shared_capitalization})
        {

        }

        /// <summary>
        /// JalsavanIndex uses amount over shared capitalization. Other markets use volume over
        /// outstanding shares. Both results are in percent.
        /// </summary>
        public object Calculator(Security security)
        {
            try
            {

                // If the JalsavanIndex branch cannot produce a value, control falls through to the
                // volume-based block below rather than returning NaN.
                if (security.Market.Equals(Markets.JalsavanIndex))
                {
                    object trans = DataPool.GetValue(security, QuoteFields.transaction_amount);

                    object share = DataPool.GetValue(security, QuoteFields.shared_capitalization);

                    if (IsDouble(trans) && IsDouble(share))
                    {
                        double trans_value = (double)trans;
                        double share_value = (double)share;

                        // Example: transaction_amount 5,000,000 over shared_capitalization
                        // 100,000,000 gives 5.
                        if (trans_value > 0 && share_value > 0)
                            return trans_value * 100 / share_value;
                    }
                }
                
                {
                    object trans = DataPool.GetValue(security, QuoteFields.transaction_volume);

                    object out_stand = DataPool.GetValue(security, QuoteFields.outstanding_shares);

                    if (IsDouble(trans) && IsDouble(out_stand))
                    {
                        double trans_value = (double)trans;
                        double out_stand_value = (double)out_stand;

                        // Example: transaction_volume 300,000 over outstanding_shares 20,000,000
                        // gives 1.5; a zero or negative input skips the division.
                        if (trans_value > 0 && out_stand_value > 0)
                            return trans_value * 100 / out_stand_value;
                    }
                }


            }
            catch (Exception ex)
            {
            }

            // Reached when both paths are skipped or an exception is caught.
            return double.NaN;
        }



        public QuoteField GetCalcField()
        {
            return this.calc_field;
        }
    }
}

/*
 * Computes an order-count difference for a security: the bid counts of levels one to five are
 * summed, and the ask counts of the same levels are subtracted from that sum. All ten counts are
 * read from DataPool. NaN is returned whenever the result cannot be formed.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// 委差
    /// </summary>
    class CalculatoCommissionDifference : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// The dependency list names exactly the ten level counts that Calculator reads, and
        /// commission_difference is registered as the calculated field.
        /// </summary>
        public CalculatoCommissionDifference()
            : base(QuoteFields.commission_difference,
            new QuoteField[] { QuoteFields.bid_count_1, QuoteFields.bid_count_2, QuoteFields.bid_count_3, QuoteFields.bid_count_4, QuoteFields.bid_count_5,
            QuoteFields.ask_count_1, QuoteFields.ask_count_2, QuoteFields.ask_count_3, QuoteFields.ask_count_4, QuoteFields.ask_count_5}, null)
        {
        }

        public object Calculator( Security security)
        {
            try
            {
                Object v1 = DataPool.GetValue(security, QuoteFields.bid_count_1);
                Object v2 = DataPool.GetValue(security, QuoteFields.bid_count_2);
                Object v3 = DataPool.GetValue(security, QuoteFields.bid_count_3);
                Object v4 = DataPool.GetValue(security, QuoteFields.bid_count_4);
                Object v5 = DataPool.GetValue(security, QuoteFields.bid_count_5);
                Object v6 = DataPool.GetValue(security, QuoteFields.ask_count_1);
                Object v7 = DataPool.GetValue(security, QuoteFields.ask_count_2);
                Object v8 = DataPool.GetValue(security, QuoteFields.ask_count_3);
                Object v9 = DataPool.GetValue(security, QuoteFields.ask_count_4);
                Object v10 = DataPool.GetValue(security, QuoteFields.ask_count_5);

                // Any level whose value fails IsNormalDouble is counted as zero, so one missing or
                // abnormal level does not void the whole sum.
                if (!IsNormalDouble(v1))
                    v1 = 0d;
                if (!IsNormalDouble(v2))
                    v2 = 0d;
                if (!IsNormalDouble(v3))
                    v3 = 0d;
                if (!IsNormalDouble(v4))
                    v4 = 0d;
                if (!IsNormalDouble(v5))
                    v5 = 0d;
                if (!IsNormalDouble(v6))
                    v6 = 0d;
                if (!IsNormalDouble(v7))
                    v7 = 0d;
                if (!IsNormalDouble(v8))
                    v8 = 0d;
                if (!IsNormalDouble(v9))
                    v9 = 0d;
                if (!IsNormalDouble(v10))
                    v10 = 0d;

                // The values are unboxed and added only when all ten pass IsDouble. Otherwise
                // control falls through to the NaN return.
                if (IsDouble(v1) && IsDouble(v2) && IsDouble(v3) && IsDouble(v4) && IsDouble(v5)
           && IsDouble(v6) && IsDouble(v7) && IsDouble(v8) && IsDouble(v9) && IsDouble(v10))
                {
                    double s1 = (double)v1 + (double)v2 + (double)v3 + ( double)v4 + (double)v5;
                    double s2 = (double)v6 + (double)v7 + (double)v8 + (double)v9 + (double)v10;

                    // For example, bids of 100, 50, 30, 20 and 10 sum to 210, and asks of 80, 40,
                    // 30, 20 and 10 sum to 180, which gives 30. A positive result means more bid
                    // orders than ask orders.
                    return s1 - s2;
                }
            }
            catch (System.Exception ex)
            {
            }
            // This return is reached both when the IsDouble check fails and when an exception is
            // caught and discarded.
            return Double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

/*
 * Computes a percentage rise for index-future contracts from the latest and previous close of a
 * related security, chosen by the first letters of the contract code. The constructor declares
 * those related securities and fields through RegestorReleatedCodeInfo, and Calculator then reads
 * them from DataPool. Any other market, codes starting with "T", and any thrown error all give
 * NaN.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Calculator.Calculators
{
    /// <summary>
    /// 计算股指期货主力连续合约的涨跌幅
    /// </summary>
    internal class calculator_futures_subject_rise : CalculatorBase, ICalculatorInterface
    {
        private Security IndexSecurity016 = new Security("USHI1B0016");
        private Security IndexSecurity905 = new Security("USHI1B0905");
        private Security IndexSecurity300 = new Security("USZI399300");

        /// <summary>
        /// The two registrations below cover the three securities that Calculator reads, with their
        /// latest and prev_close fields.
        /// </summary>
        public calculator_futures_subject_rise() : base(QuoteFields.subject_rise, new[] { QuoteFields.latest })
        {
            var relate = new CalculatorReleatedCodeInfo();
            relate.Securities = new[] { IndexSecurity016, IndexSecurity905 };
            relate.Fields = new[] { QuoteFields.latest, QuoteFields.prev_close };
            RegestorReleatedCodeInfo(relate);

            relate = new CalculatorReleatedCodeInfo();
            relate.Securities = new[] { IndexSecurity300 };
            relate.Fields = new[] { QuoteFields.latest, QuoteFields.prev_close };
            RegestorReleatedCodeInfo(relate);
        }

        public object Calculator(Security security)
        {
            try
            {
                //只针对股指期货进行计算
                if (!security.Market.Equals(Markets.IndexFuture))
                    return double.NaN;
                double latest = 0, prev_close = 0;

                // Order matters: "IH" and "IC" are tested before the "T" check, and every other
                // code falls to the last branch. A code shorter than two characters makes
                // Substring throw, and the catch turns that into NaN.
                if (security.Code.ToString().Substring(0, 2) == "IH")
                {
                    latest = DataPool.GetDoubleValue(new Security("USHI1B0016"), QuoteFields.latest);
                    prev_close = DataPool.GetDoubleValue(new Security("USHI1B0016"), QuoteFields.prev_close);
                }

                else if (security.Code.ToString().Substring(0, 2) == "IC")
                {
                    latest = DataPool.GetDoubleValue(new Security("USHI1B0905"), QuoteFields.latest);
                    prev_close = DataPool.GetDoubleValue(new Security("USHI1B0905"), QuoteFields.prev_close);
                }

                //国债品种不生成涨跌幅
                else if (security.Code.ToString().StartsWith("T"))
                {
                    return double.NaN;
                }

                //主要是沪深300的期货合约
                else
                {
                    latest = DataPool.GetDoubleValue(new Security("USZI399300"), QuoteFields.latest);
                    prev_close = DataPool.GetDoubleValue(new Security("USZI399300"), QuoteFields.prev_close);
                }
                // Example: latest 3050 and prev_close 3000 give (50 / 3000) * 100 ≈ 1.667. A
                // prev_close of 0 is not caught, so the division yields Infinity, or NaN when
                // latest is also 0.
                return (latest - prev_close) / prev_close * 100;
            }
            catch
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

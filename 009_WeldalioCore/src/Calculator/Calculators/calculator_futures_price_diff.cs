/*
 * Computes the spread between an index-futures contract's latest price and the latest price of its
 * reference index, which is chosen by the first two letters of the contract code. The constructor
 * registers the four reference index securities, with the latest field, as related codes through
 * RegestorReleatedCodeInfo in two groups. Calculator returns NaN for any security outside
 * Markets.IndexFuture, for an unknown prefix, and for any exception.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_futures_price_diff : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// These codes match the ones looked up in Calculator, which builds new Security instances,
        /// so in this class the fields are used only for registration.
        /// </summary>
        private Security IndexSecurity016 = new Security("USHI1B0016");
        private Security IndexSecurity905 = new Security("USHI1B0905");
        private Security IndexSecurity300 = new Security("USZI399300");
        private Security IndexSecurityZZ1000 = new Security("USHI1B0852");
        public calculator_futures_price_diff()
            : base(QuoteFields.futures_price_diff, new QuoteField[] { QuoteFields.latest }, null)
        {
            CalculatorReleatedCodeInfo cri = new CalculatorReleatedCodeInfo();
            cri.Securities = new Security[] { IndexSecurity016, IndexSecurity905, IndexSecurityZZ1000 };
            cri.Fields = new QuoteField[] { QuoteFields.latest };
            RegestorReleatedCodeInfo(cri);

            cri = new CalculatorReleatedCodeInfo();
            cri.Securities = new Security[] { IndexSecurity300 };
            cri.Fields = new QuoteField[] { QuoteFields.latest };
            RegestorReleatedCodeInfo(cri);
        }
        public object Calculator(Security security)
        {
            try
            {
                if (!security.Market.Equals(Markets.IndexFuture))
                {
                    return double.NaN;
                }
                Object futuresPrice = Protocols.DataPool.GetValue(security, QuoteFields.latest);
                double secprice = 0;
                // A code shorter than two characters makes Substring throw, and the catch turns
                // that into NaN.
                if (security.Code.ToString().Substring(0,2) == "IH")
                {
                    secprice= (double)Protocols.DataPool.GetValue(new Security("USHI1B0016"), QuoteFields.latest);
                }
                else if (security.Code.ToString().Substring(0, 2) == "IC")
                {
                    secprice = (double)Protocols.DataPool.GetValue(new Security("USHI1B0905"), QuoteFields.latest);
                }
                else if (security.Code.ToString().Substring(0, 2) == "IM")
                {
                    secprice = (double)Protocols.DataPool.GetValue(new Security("USHI1B0852"), QuoteFields.latest);
                }
                else if (security.Code.ToString().Substring(0, 2) == "IF")
                {
                    secprice = (double)Protocols.DataPool.GetValue(new Security("USZI399300"), QuoteFields.latest);
                }
                else
                {
                    return double.NaN;
                }
                // The result is reference minus futures: reference 4000.0 and futures 3990.5 give
                // 9.5, while a null or non-double futuresPrice makes the cast throw and gives NaN.
                return secprice - (double)futuresPrice;
            }
            catch (Exception ext)
            {
                return double.NaN;
            }
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

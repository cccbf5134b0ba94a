/*
 * Returns the latest price of the reference index that matches an index-futures contract, chosen
 * by the first two letters of its code: IH, IC, IM or IF. It passes an empty field list to the
 * base and instead registers the four reference index securities, with their latest field, as
 * related codes in two groups. Non-IndexFuture securities, unknown prefixes and any exception
 * during lookup or casting all give NaN.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_futures_sport_price : CalculatorBase, ICalculatorInterface
    {
        private Security IndexSecurity016 = new Security("USHI1B0016");
        private Security IndexSecurity905 = new Security("USHI1B0905");
        private Security IndexSecurity300 = new Security("USZI399300");
        private Security IndexSecurityZZ1000 = new Security("USHI1B0852");
        public calculator_futures_sport_price()
            : base(QuoteFields.futures_spot_price, new List<QuoteField>(), null)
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
                if (security.Market.Equals(Markets.IndexFuture))
                {
                    double secprice = 0;
                    // Substring throws for codes shorter than two characters, and the catch below
                    // turns that into NaN.
                    if (security.Code.ToString().Substring(0, 2) == "IH")
                    {
                        // The cast unboxes the stored value, so a missing or non-double entry
                        // throws and ends as NaN; an IH contract whose index has latest 2650.2
                        // returns 2650.2.
                        secprice = (double)Protocols.DataPool.GetValue(new Security("USHI1B0016"), QuoteFields.latest);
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
                    if (IsDouble(secprice))
                    {
                        return secprice;
                    }
                }
            }
            catch (Exception exc) { }
            return double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

/*
 * Supplies futures_spot_price. For an index-future contract it returns the latest price of an
 * index security chosen by the code prefix: IH to USHI1B0016, IC to USHI1B0905 and other non-T
 * codes to USZI399300, with T codes giving NaN. For any other security it returns that security's
 * own spot_price. The constructor registers the three index securities with the latest field, in
 * the same two groups as calculator_futures_price_diff.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    //* FUTURES_SPOT_PRICE：期指现货价格：沪深300等的最新价
    //期指现货价格：存放在：FUTURES_SPOT_PRICE，分类规则是：
    //沪深的指数：取市场的指数：指数的最新价
    //其他，当做个股处理（个股比如沪深300）：取沪深300的指数的最新价
    
 
    class calculator_futures_sport_price : CalculatorBase, ICalculatorInterface
    {
        Security IndexSecurity016 = new Security("USHI1B0016");
        Security IndexSecurity905 = new Security("USHI1B0905");
        Security IndexSecurity300 = new Security("USZI399300");

        public calculator_futures_sport_price()
            : base(QuoteFields.futures_spot_price, QuoteFields.spot_price)
        {
            CalculatorReleatedCodeInfo ci = new CalculatorReleatedCodeInfo();
            ci.Securities = new Security[] { IndexSecurity016, IndexSecurity905 };
            ci.Fields = new QuoteField[] { QuoteFields.latest };

            RegestorReleatedCodeInfo(ci);

            // A new info object is built for the second group so the one already registered stays
            // unchanged.
            ci = new CalculatorReleatedCodeInfo();
            ci.Securities = new Security[] { IndexSecurity300 };
            ci.Fields = new QuoteField[] { QuoteFields.latest };

            RegestorReleatedCodeInfo(ci);
        }


        public object Calculator(Security security)
        {
            try
            {
                //若为股指期货合约，则:沪深300等的最新价

                if (security.Market.Equals(Markets.IndexFuture))
                {
                    double value=0;
                    if (security.Code.ToString().Substring(0, 2) == "IH")
                    {
                        value = (double)Protocols.DataPool.GetValue(new Security("USHI1B0016"), QuoteFields.latest);

                    }
                    else if (security.Code.ToString().Substring(0, 2) == "IC")
                    {
                        value = (double)Protocols.DataPool.GetValue(new Security("USHI1B0905"), QuoteFields.latest);
                    }
                    else
                    {
                        // T is tested only after the IH and IC prefixes, so codes such as T00Y
                        // return NaN.
                        if (security.Code.ToString().Substring(0, 1) == "T")
                            return double.NaN;

                        value = (double)Protocols.DataPool.GetValue(new Security("USZI399300"), QuoteFields.latest);
                    }

                    // The cast above already throws for a null or non-double value, sending
                    // control to the catch and NaN.
                    if (IsDouble(value))
                        return value;
                    else
                        return double.NaN;
                }


                object spot_price_value = Protocols.DataPool.GetValue(security, QuoteFields.spot_price);
                if (IsDouble(spot_price_value))
                {
                    // Once IsDouble accepts it, the boxed value is returned as it is, not cast to
                    // double.
                    return spot_price_value;
                }
            }
            catch (Exception)
            {
                return double.NaN;
            }
            return double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

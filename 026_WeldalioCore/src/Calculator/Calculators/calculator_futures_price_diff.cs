/*
 * Computes futures_price_diff for index-future contracts as the latest price of an index security
 * minus the contract's own latest price, returning NaN for other markets. The contract code's
 * prefix picks the index: IH uses USHI1B0016, IC uses USHI1B0905, codes starting with T get NaN,
 * and all others use USZI399300. The constructor registers those three securities with the latest
 * field in two groups, and calculator_futures_base_price_diff reuses both the registrations and
 * this Calculator.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    //#T,TF 国债期货，合约根据期限不同，分为 最近交割月（主力合约）、下季月、下两月、再下季月。对应标记分别为 T00Y,T01Y, T02Y, T03Y.各合约对应的Market均为FR.
    //Market CFR（中国金融期货交易所）包括：
    //* IF
    //* IH
    //* IC
    //注：Market FR, 不是国外期货：期货的基差，存放在:FUTURES_PRICE_DIFF，品种分为三类来进行处理：（“IHxx” 沪深300， “ICxx”中证500， T,TF）
    //1.IH,IC, 标的=指数最新价 - 期指最新价
    //2.T,TF： 暂时不计算
    //3.其他类别(IF)： 标的 = 沪深300最新价 - 期指最新价
    //4.存放到FUTURES_PRICE_DIFF字段中

    class calculator_futures_price_diff : CalculatorBase, ICalculatorInterface
    {
        Security IndexSecurity016 = new Security("USHI1B0016");
        Security IndexSecurity905 = new Security("USHI1B0905");
        Security IndexSecurity300 = new Security("USZI399300");
        public calculator_futures_price_diff()
            : base(QuoteFields.futures_price_diff, QuoteFields.latest )
        {
            CalculatorReleatedCodeInfo ci = new CalculatorReleatedCodeInfo();
            ci.Securities = new Security[] { IndexSecurity016, IndexSecurity905 };
            ci.Fields = new QuoteField[] { QuoteFields.latest };

            RegestorReleatedCodeInfo(ci);

            // A fresh object is built for the second group so the instance already registered is
            // not altered.
            ci = new CalculatorReleatedCodeInfo();
            ci.Securities = new Security[] { IndexSecurity300 };
            ci.Fields = new QuoteField[] { QuoteFields.latest };

            RegestorReleatedCodeInfo(ci);
        }


        public object Calculator(Security security)
        {
            try
            {
                Market market = security.Market;
                if (! market.Equals(Markets.IndexFuture) )
                    return double.NaN;

                object o = Protocols.DataPool.GetValue(security, QuoteFields.latest);
                double value = 0;
                if (security.Code.ToString().Substring(0, 2) == "IH")
                {
                    value =(double) Protocols.DataPool.GetValue(new Security("USHI1B0016"), QuoteFields.latest);
                }
                else if (security.Code.ToString().Substring(0, 2) == "IC")
                {
                    value = (double)Protocols.DataPool.GetValue(new Security("USHI1B0905"), QuoteFields.latest);
                }
                else
                {
                    // The T test runs only after IH and IC fail, so any code starting with T, such
                    // as T00Y, yields NaN.
                    if (security.Code.ToString().Substring(0, 1) == "T")
                        return double.NaN;

                    value = (double)Protocols.DataPool.GetValue(new Security("USZI399300"), QuoteFields.latest);
                }

                // e.g. index 4,000 against contract 3,990 gives 10; a null or non-double value
                // makes a cast throw and the catch returns NaN, as does a code shorter than two
                // characters.
                return value - (double)o;
            }
            catch (Exception)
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

/*
 * Computes futures_base_diff. For an index-future contract it delegates to
 * calculator_futures_price_diff; for any other security it returns spot_price minus latest from
 * that security's own quotes. The constructor copies the embedded calculator's related-code
 * registrations into this one through RegestorReleatedCodeInfo.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    //*FUTURES_BASE_DIFF：期指现货基差：   沪深300等的最新价 - 期指基差
    //期指现货基差：存放在：FUTURES_BASE_DIFF，分类规则是：
    //其他，当做个股处理（个股比如沪深300）：标的 = 沪深300最新价 - 期指最新价 


    class calculator_futures_base_price_diff : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this instance already exists when
        /// its registrations are copied below.
        /// </summary>
        calculator_futures_price_diff related_calc = new calculator_futures_price_diff();

        public calculator_futures_base_price_diff()
            : base(QuoteFields.futures_base_diff, QuoteFields.latest, QuoteFields.spot_price)
        {
            foreach (CalculatorReleatedCodeInfo ci in related_calc.GetReleatedCodeInfos())
            {
                RegestorReleatedCodeInfo(ci);
            }
        }


        public object Calculator(Security security)
        {
            try
            {
                //若为股指期货合约，则：沪深300等的最新价 - 期指基差
                object latest_value = Protocols.DataPool.GetValue(security, QuoteFields.latest);
                if (security.Market == Markets.IndexFuture)
                {
                    return related_calc.Calculator(security);
                }

                object spot_price_value = Protocols.DataPool.GetValue(security, QuoteFields.spot_price);

                if (IsDouble(latest_value) && IsDouble(spot_price_value))
                {
                    // Both values must pass IsDouble before unboxing; e.g. spot 3,900 and latest
                    // 3,880 give 20.
                    return (double)spot_price_value - (double)latest_value;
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

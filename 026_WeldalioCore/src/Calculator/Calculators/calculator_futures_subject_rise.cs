/*
 * Computes subject_rise for index-future contracts as the percent change of an index, (latest −
 * prev_close) / prev_close × 100, and returns NaN for any other market. The index is picked by the
 * contract code: IH uses USHI1B0016, IC uses USHI1B0905, codes starting with T get NaN, and the
 * rest use USZI399300. The constructor registers these securities with both latest and prev_close,
 * the two fields read here.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    //* SUBJECT_RISE：标的涨幅：沪深300等的最新价-沪深前收价/ 沪深前收价
    //其他，当做个股处理（个股比如沪深300）：取沪深300的指数的涨幅
    class calculator_futures_subject_rise : CalculatorBase, ICalculatorInterface
    {
        Security IndexSecurity016 = new Security("USHI1B0016");
        Security IndexSecurity905 = new Security("USHI1B0905");
        Security IndexSecurity300 = new Security("USZI399300");

        public calculator_futures_subject_rise()
            : base(QuoteFields.subject_rise, QuoteFields.latest)
        {
            CalculatorReleatedCodeInfo ci = new CalculatorReleatedCodeInfo();
            ci.Securities = new Security[] { IndexSecurity016, IndexSecurity905 };
            // Both latest and prev_close are registered, since Calculator reads both from each
            // index.
            ci.Fields = new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close };

            RegestorReleatedCodeInfo(ci);

            ci = new CalculatorReleatedCodeInfo();
            ci.Securities = new Security[] { IndexSecurity300 };
            ci.Fields = new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close };

            RegestorReleatedCodeInfo(ci);
        }


        public object Calculator(Security security)
        {
            try
            {
                Market market = security.Market;
                if (!market.Equals(Markets.IndexFuture))
                    return double.NaN;

                double latest =0;
                double prev_close = 0;
                if (security.Code.ToString().Substring(0, 2) == "IH")
                {
                    latest = Protocols.DataPool.GetDoubleValue(new Security("USHI1B0016"), QuoteFields.latest);
                    prev_close = Protocols.DataPool.GetDoubleValue(new Security("USHI1B0016"), QuoteFields.prev_close);
                }
                else if (security.Code.ToString().Substring(0, 2) == "IC")
                {
                    latest = Protocols.DataPool.GetDoubleValue(new Security("USHI1B0905"), QuoteFields.latest);
                    prev_close = Protocols.DataPool.GetDoubleValue(new Security("USHI1B0905"), QuoteFields.prev_close);
                }
                else
                {
                    // Reached only after IH and IC fail, so a code like T00Y returns NaN; a code
                    // shorter than two characters throws in Substring and the catch returns NaN.
                    if (security.Code.ToString().Substring(0, 1) == "T")
                        return double.NaN;

                    latest = Protocols.DataPool.GetDoubleValue(new Security("USZI399300"), QuoteFields.latest);
                    prev_close = Protocols.DataPool.GetDoubleValue(new Security("USZI399300"), QuoteFields.prev_close);
                }

                // e.g. latest 4,040 and prev_close 4,000 give 1; a zero prev_close gives infinity
                // or NaN, since double division does not throw.
                return (latest - prev_close) / prev_close * 100;
            }
            catch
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

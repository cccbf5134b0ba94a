/*
 * Computes a security's rise amount as its latest price minus a reference price, returning NaN
 * when no usable pair exists. The constructor passes the output field and the four input fields to
 * CalculatorBase. Calculator reads each input from Protocols.DataPool, and GetCalcField reports
 * the field passed to the base. References are tried in this order: open, previous settlement,
 * previous close. The first one accepted jumps straight to the subtraction.
 */
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 四级期货计算涨跌额(相对开盘)
    /// </summary>
    public class CalculatorFuturesRiseAmountByOpen : CalculatorBase, ICalculatorInterface
    {
        public CalculatorFuturesRiseAmountByOpen()
            : base(QuoteFields.rise_amount_byOpen, new QuoteField[] { QuoteFields.latest, QuoteFields.pre_settlement, QuoteFields.open, QuoteFields.prev_close })
        {
        }
        public object Calculator(Security security)
        {
            try
            {
                object o1 = Protocols.DataPool.GetValue(security, QuoteFields.latest);
                if (o1 == null)
                    return Double.NaN;
                if (IsDouble(o1))
                {
                    double preClose = double.NaN;
                    object o2 = Protocols.DataPool.GetValue(security, QuoteFields.open);
                    if (IsDouble(o2) && !double.IsNaN((double)o2))
                    {
                        // The open is used only for home futures or options while the global
                        // RiseType.ShowRiseType is OpenPrice; every other case falls through to
                        // the settlement check.
                        if ((security.Market.IsHomeFutures() || security.Market.IsOption()))
                        {
                            if (RiseType.ShowRiseType == RiseType.RiseFallModeType.OpenPrice)
                            {
                                preClose = (double)o2;
                                goto next;
                            }
                        }
                    }
                    object o4 = Protocols.DataPool.GetValue(security, QuoteFields.pre_settlement);
                    // Settlement is taken for any market that is not home futures, or for home
                    // futures and options in SettlementPrice mode. For example, home futures in
                    // ClosingPrice mode skip it and use the previous close.
                    if (IsDouble(o4) && !double.IsNaN((double)o4))
                    {
                        //结算价方法参考帮助文档【涨跌计算规则.docx】
                        if (security.Market.IsNotHomeFutures() ||
                            ((security.Market.IsHomeFutures() || security.Market.IsOption()) && RiseType.ShowRiseType == RiseType.RiseFallModeType.SettlementPrice))
                        {
                            //前结算价
                            preClose = (double)o4;
                            goto next;
                        }
                    }
                    //昨收盘
                    object o5 = Protocols.DataPool.GetValue(security, QuoteFields.prev_close);
                    // Previous close is the last resort: if IsDouble rejects it, preClose stays
                    // NaN and the method ends with NaN.
                    if (IsDouble(o5))
                    {
                        preClose = (double)o5;
                    }
                next:
                    double d1 = (double)o1;
                    // Example: in OpenPrice mode, latest 105.5 and open 100 give 5.5. A NaN on
                    // either side falls through to the final NaN return.
                    if (!(Double.IsNaN(d1) || Double.IsNaN(preClose)))
                        return d1 - preClose;
                }
            }
            catch (Exception)
            {
                // Any exception, such as a failed unboxing cast, yields NaN instead of
                // propagating.
                return Double.NaN;
            }
            return Double.NaN; ;
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}

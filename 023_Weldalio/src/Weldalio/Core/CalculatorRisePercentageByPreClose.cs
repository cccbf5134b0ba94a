/*
 * Computes the percentage change of the latest price against the previous settlement or, failing
 * that, the previous close, as (latest - reference) / |reference| * 100. It follows the by-open
 * percentage calculator without the open step, and keeps the same rule that a zero reference means
 * missing.
 */
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    //涨跌幅(相对昨收)
    //（最新价 - 前收盘价）/ ABS（前收盘价）* 100
    public class CalculatorRisePercentageByPreClose : CalculatorBase, ICalculatorInterface
    {
        public CalculatorRisePercentageByPreClose()
            : base(QuoteFields.rise_percentage_byPreClose, new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close })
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
                    // Zero marks "no reference found"; the zero test below turns that case into
                    // NaN.
                    double preClose = 0;
                    object o2 = Protocols.DataPool.GetValue(security, QuoteFields.pre_settlement);
                    // Settlement is accepted for non-home-futures markets, or for home futures and
                    // options in SettlementPrice mode; it then skips the close lookup.
                    if (IsDouble(o2) && !double.IsNaN((double)o2))
                    {
                        //结算价方法参考帮助文档【涨跌计算规则.docx】
                        if (security.Market.IsNotHomeFutures() ||
                            ((security.Market.IsHomeFutures() || security.Market.IsOption()) && RiseType.ShowRiseType == RiseType.RiseFallModeType.SettlementPrice))
                        {
                            //前结算价
                            preClose = (double)o2;
                            goto next;
                        }
                    }
                    object o3 = Protocols.DataPool.GetValue(security, QuoteFields.prev_close);
                    if (IsDouble(o3))
                    {
                        preClose = (double)o3;
                    }
                next:
                    double d1 = (double)o1;
                    // Example: latest 10.2 over close 10 gives about 2, up to floating-point
                    // rounding. A reference left at 0 returns NaN rather than dividing by zero.
                    if (preClose != 0)
                        return (d1 - preClose) / Math.Abs(preClose) * 100;
                    if (preClose == 0)
                        return Double.NaN;
                }
            }
            catch (Exception)
            {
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

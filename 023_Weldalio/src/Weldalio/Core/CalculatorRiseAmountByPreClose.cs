/*
 * Computes the latest price minus the previous close, substituting the previous settlement where
 * the market rules call for it. It returns NaN for missing data or any exception. Both reference
 * fields are read up front, and an accepted settlement overwrites the close.
 */
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    //涨跌额(相对昨收)
    //最新价 – 前收盘价
    public class CalculatorRiseAmountByPreClose : CalculatorBase, ICalculatorInterface
    {
        public CalculatorRiseAmountByPreClose()
            : base(QuoteFields.rise_amount_byPreClose, new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close })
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
                    object o2 = Protocols.DataPool.GetValue(security, QuoteFields.prev_close);
                    object o3 = Protocols.DataPool.GetValue(security, QuoteFields.pre_settlement);
                    // The close is taken first as the default reference; it may be replaced just
                    // below.
                    if (IsDouble(o2))
                    {
                        preClose = (double)o2;
                    }
                    // Settlement replaces the close for non-home-futures markets, and for home
                    // futures or options only in SettlementPrice mode. In OpenPrice or
                    // ClosingPrice mode they keep the close; unlike the by-open calculators, the
                    // open is never used here.
                    if (IsDouble(o3) && !double.IsNaN((double)o3))
                    {
                        //结算价方法参考帮助文档【涨跌计算规则.docx】
                        if (security.Market.IsNotHomeFutures() ||
                            ((security.Market.IsHomeFutures() || security.Market.IsOption()) && RiseType.ShowRiseType == RiseType.RiseFallModeType.SettlementPrice))
                        {
                            //前结算价
                            preClose = (double)o3;
                        }
                    }
                    double d1 = (double)o1;
                    // Example: latest 3520 against previous close 3500 gives 20. If neither
                    // reference is a usable double, preClose stays NaN and the final NaN return is
                    // reached.
                    if (!(Double.IsNaN(d1) || Double.IsNaN(preClose)))
                        return d1 - preClose;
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

/*
 * Turns the quotes of a header security and its linked security into a premium percentage, a
 * price-and-change label and a colour key. The widget fills the public fields, then calls the
 * three methods; CalacAG also stores HuanSuanPrice for the widget's tooltip.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using System;

namespace Weldalio.Widgets
{
    public class AGPREMIUM
    {
        public double PreClose;
        public double linkedPreClose;
        public double Linked_LastestPrice;//关联a股价格
        public double LastestPrice;//gdr价格
        public double link_rise_percentage;//关联a股涨跌幅
        public double HuanSuanBiLi; //换股比例
        public double HuanSuanPrice; //换算后的GDR价格
        public double Rate; //汇率
        public Security LinkedSec;
        public Security HeaderSec;
        public String SecurityName; //std 名称
        /// <summary>
        /// The conversion inputs start at NaN, so CalacAG returns NaN until HuanSuanBiLi and Rate
        /// are both loaded.
        /// </summary>
        public AGPREMIUM()
        {
            this.HuanSuanBiLi = double.NaN;
            this.HuanSuanPrice = double.NaN;
            this.Rate = double.NaN;
            SecurityName = string.Empty;

        }

        /// <summary>
        /// Returns the premium in percent, or NaN. Example with an A-share header: linked price
        /// 2.0, Rate 7.0 and HuanSuanBiLi 10 give HuanSuanPrice 1.4, and a header price of 1.54
        /// gives (1.54 / 1.4 − 1) × 100 = 10.
        /// </summary>
        public double CalacAG()
        {

            if (double.IsNaN(HuanSuanBiLi) || double.IsInfinity(HuanSuanBiLi) || double.IsNaN(Rate))
            {
                this.HuanSuanPrice = double.NaN;
                return double.NaN;
            }


            double agpremium = 0;
            double Linked_latest = this.Linked_LastestPrice;
            double GDR_latest = this.LastestPrice;

            // A missing or zero latest price falls back to the previous close, so a premium can
            // still be shown without a trade price.
            if (double.IsNaN(Linked_latest) || Linked_latest == 0)
            {
                Linked_latest = this.linkedPreClose;
            }
            if (double.IsNaN(GDR_latest) || GDR_latest == 0)
            {
                GDR_latest = this.PreClose;
            }

            // For an A-share header, the linked price is converted and the header price is
            // compared with it. Otherwise, the header price is converted and the linked price is
            // compared.
            if (HeaderSec.Market.IsOneOfShanghaiShenzhenStockA()) //A股溢价
            {
                HuanSuanPrice = Linked_latest * this.Rate / HuanSuanBiLi;
                agpremium = GDR_latest / HuanSuanPrice - 1;

            }
            else //GDR溢价
            {
                HuanSuanPrice = GDR_latest * this.Rate / HuanSuanBiLi;
                agpremium = Linked_latest / HuanSuanPrice - 1;

            }
            agpremium = agpremium * 100;
            // A zero HuanSuanPrice makes the division infinite or NaN, and both are reported as
            // NaN.
            if (!double.IsInfinity(agpremium) && !double.IsNaN(agpremium))
                return agpremium;
            else
                return double.NaN;
        }

        /// <summary>
        /// Formats the linked price with that security's decimal count, plus its change; 12.3 and
        /// 1.5 with two decimals give "12.30 (+1.50%)". Without a latest price, it shows the
        /// previous close with a 0.00 change.
        /// </summary>
        public String CalcPrice()
        {
            var dec = LinkedSec.GetCodeDecimal();

            string f = "F" + dec.ToString();
            string strLat = String.Empty;
            string strPerc = String.Empty;
            strLat = Linked_LastestPrice.ToString(f);
            strPerc = link_rise_percentage > 0 ? String.Format("+{0}", link_rise_percentage.ToString("F2")) : link_rise_percentage.ToString("F2");
            if (double.IsNaN(Linked_LastestPrice) || Linked_LastestPrice == 0)
            {
                strLat = linkedPreClose.ToString(f);
                strPerc = 0d.ToString("F2");
            }
            return string.Format("{0} ({1}%)", strLat, strPerc);
        }
        /// <summary>
        /// Colours the price by comparing the linked latest price with its previous close; no
        /// latest price counts as unchanged.
        /// </summary>
        public String GetPriceForeground()
        {
            if (double.IsNaN(Linked_LastestPrice) || Linked_LastestPrice == 0)
            {
                return BrushKeys.DataUnchanged;
            }
            if (Linked_LastestPrice > linkedPreClose)
            {
                return BrushKeys.DataRise;
            }
            else if (Linked_LastestPrice == linkedPreClose)
            {
                return BrushKeys.DataUnchanged;
            }
            else
            {
                return BrushKeys.DataFall;
            }
        }
    }
}

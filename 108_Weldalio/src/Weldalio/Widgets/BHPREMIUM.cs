using System;
using Weldalio.Core;
using Weldalio.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
namespace Weldalio.Widgets
{
    public class BHPREMIUM
    {
        public double bondlatestPrice;//可交换债最新价
        public double stocklatestPrice; //正股最新价
        public string BondCodeName = string.Empty; //可交换债代码
        public double link_rise_percentage;//正股最新价对应的联动涨幅
        public double HuanSuanPrice;//换算价格
        public Security LinkedSec; //正股

        #region 计算转股溢价率
        /// <summary>
        /// Returns the percentage by which bondlatestPrice sits above the stock value derived from
        /// stocklatestPrice and ZGJG; failures and non-finite results come back as
        /// FieldValue.bad_value.
        /// </summary>
        public FieldValue CalacBH(double ZGJG)
            {
                try
                {

                    // Example: stock 10, ZGJG 8 gives 10*100/8 = 125. A zero ZGJG makes this
                    // infinite rather than throwing.
                    double stockPrice = stocklatestPrice * 100 /  ZGJG;
                    // Bond 130 against 125 gives (130-125)/125*100 = 4.
                    double result = (bondlatestPrice - stockPrice) / stockPrice * 100;
                    // NaN or an infinite result becomes bad_value; otherwise it is wrapped and
                    // returned.
                    return (double.IsNaN(result) || double.IsInfinity(result)) ? FieldValue.bad_value : new FieldValue(result);
                }
                catch (Exception exp)
                {
                    // Exceptions are reported to the APM center under the widget name
                    // BondLinkHsWidget before falling back to bad_value.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "BondLinkHsWidget", Business = "CalacBH" }, exp);

                    return FieldValue.bad_value;
                }
            }
            #endregion
    }
}

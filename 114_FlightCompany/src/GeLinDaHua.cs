/*
 * Describes one company with two counters, one ctp直连模式 and one ctp代理模式, each holding two
 * endpoints. The category comes from va.vb.b(), and AppID and CompanyType stay unset.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 格林大华
    /// </summary>
    public class GeLinDaHua : ICompany
    {
        private string _Category;
        private string _CompanyID;
        private string _CompanyName;
        private List<Counter> _CounterList;
        /// <summary>
        /// 类别
        /// </summary>
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
        /// <summary>
        /// 公司标识
        /// </summary>
        public string CompanyID
        {
            get { return _CompanyID; }
            set { _CompanyID = value; }
        }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        /// <summary>
        /// 柜台列表
        /// </summary>
        public List<Counter> CounterList
        {
            get { return _CounterList; }
            set { _CounterList = value; }
        }

        private string _AppID;
        /// <summary>
        /// AppID
        /// </summary>
        public string AppID
        {
            get { return _AppID; }
            set { _AppID = value; }
        }

        private CompanyType _CompanyType;
        /// <summary>
        /// 柜台类型
        /// </summary>
        public CompanyType CompanyType
        {
            get { return _CompanyType; }
            set { _CompanyType = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public GeLinDaHua()
        {
            CompanyID = va.vb.IS();
            Category = va.vb.b();
            CompanyName = va.vb.Is();
            CounterList = new List<Counter>();
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.IT(), CounterType = CounterType.ctp直连模式, BrokerID = va.vb.It(), AuthCode = va.vb.IU() });
            // This is the only counter in these files typed ctp代理模式. It draws its own BrokerID and
            // AuthCode calls, unlike DongHua, where both counters share the same ones.
            CounterList.Add(new Counter { CounterID = 2, CounterName = va.vb.Iu(), CounterType = CounterType.ctp代理模式, BrokerID = va.vb.IV(), AuthCode = va.vb.Iv() });
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = va.vb.Fn(), TradeIP = va.vb.IW(), QuoteIP = va.vb.Iw() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = va.vb.FP(), TradeIP = va.vb.IX(), QuoteIP = va.vb.Ix() });
            // ApiIDs 1 and 2 appear on both counters, so an ApiID is unique only within its
            // counter, and a lookup must pair it with the CounterID.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // On this counter, TradeIP and QuoteIP come from the same call, so trade and quote
            // share one address. The first counter uses separate calls for each.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = va.vb.Fn(), TradeIP = va.vb.IY(), QuoteIP = va.vb.IY() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = va.vb.FP(), TradeIP = va.vb.Iy(), QuoteIP = va.vb.Iy() });
        }
    }
}

/*
 * Describes one futures company with two counters, each holding two API endpoints. The category,
 * ID and name are set by field initializers, which run before the constructor body, so the
 * constructor only builds the counter list. AppID and CompanyType are left unset.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 大越期货
    /// </summary>
    public class DaYue : ICompany
    {
        /// <summary>
        /// Field initializers run when the object is created, before DaYue() executes, so these
        /// three values are in place even though the constructor never assigns them.
        /// </summary>
        private string _Category = va.vb.Z();
        private string _CompanyID = va.vb.hm();
        private string _CompanyName = va.vb.hN();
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
        public DaYue()
        {
            CounterList = new List<Counter>();
            // Counter order here is ctp直连模式 first and 电信柜台模式 second, the reverse of DaDi. Code
            // that picks a counter by index cannot assume a fixed counter type at each position.
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.hn(), CounterType = CounterType.ctp直连模式, BrokerID = va.vb.hO(), AuthCode = va.vb.ho() });
            // This counter sets Extension to a CounterEx holding SafeMode and Password values; the
            // first counter leaves Extension unset.
            CounterList.Add(new Counter
            {
                CounterID = 2,
                CounterName = va.vb.hP(),
                CounterType = CounterType.电信柜台模式,
                AuthCode = va.vb.hp(),
                AuthFile = va.vb.hQ(),
                Extension = new CounterEx { SafeMode = va.vb.hq(), Password = va.vb.hR() }
            });
            // ApiIDs are 2 and 3 for the first counter and 11 and 12 for the second, so neither
            // counter's endpoints start at 1.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = va.vb.Fn(), TradeIP = va.vb.hr(), QuoteIP = va.vb.hS() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = va.vb.FP(), TradeIP = va.vb.hs(), QuoteIP = va.vb.hT() });
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 11, ApiName = va.vb.Fn(), TradeIP = va.vb.ht(), QuoteIP = va.vb.hU() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 12, ApiName = va.vb.FP(), TradeIP = va.vb.hu(), QuoteIP = va.vb.hV() });
        }
    }
}

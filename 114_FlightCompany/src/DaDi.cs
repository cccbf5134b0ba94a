/*
 * Describes one futures company as an ICompany, made of a category, an ID, a name and a list of
 * counters, each with its own list of API endpoints. The constructor fills everything except AppID
 * and CompanyType, which stay null and the enum default until a caller sets them. The category is
 * the literal "Futures" here, while the name, the ID and every endpoint value come from va.vb
 * calls.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 大地期货
    /// </summary>
    public class DaDi : ICompany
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
        public DaDi()
        {
            // Unlike the other company classes shown, which call va.vb for the category, this one
            // uses a string literal.
            Category = "Futures";
            CompanyName = va.vb.ha();
            CompanyID = va.vb.hB();
            CounterList = new List<Counter>();
            // The counter at index 0 (CounterID 1) is typed 電信柜台模式 and carries AuthCode and
            // AuthFile but no BrokerID. Index 1 (CounterID 2) is ctp直连模式, with a BrokerID and no
            // AuthFile.
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.hb(),CounterType = CounterType.电信柜台模式,
                AuthCode = va.vb.hC(),AuthFile = va.vb.hc() });
            CounterList.Add(new Counter { CounterID = 2, CounterName = va.vb.hD(), CounterType = CounterType.ctp直连模式, BrokerID = va.vb.hd(), AuthCode = va.vb.hE() });
            // ApiInfos are attached by list index, so they depend on the counter order above,
            // where index 0 is CounterID 1 and index 1 is CounterID 2. Reordering the Add calls
            // would swap the two endpoint sets.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = va.vb.Fn(), TradeIP = va.vb.he(), QuoteIP = va.vb.hF() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = va.vb.FP(), TradeIP = va.vb.hf(), QuoteIP = va.vb.hG() });
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // ApiIDs on the second counter run from 10 to 13, so they do not overlap the first
            // counter's 1 and 2.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 10, ApiName = va.vb.hg(), TradeIP = va.vb.hH(), QuoteIP = va.vb.hh() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 11, ApiName = va.vb.hI(), TradeIP = va.vb.hi(), QuoteIP = va.vb.hJ() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 12, ApiName = va.vb.hj(), TradeIP = va.vb.hK(), QuoteIP = va.vb.hk() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 13, ApiName = va.vb.hL(), TradeIP = va.vb.hl(), QuoteIP = va.vb.hM() });
        }
    }
}

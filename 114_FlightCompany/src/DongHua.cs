/*
 * Describes one futures company with two ctp直连模式 counters, built with collection initializers. The
 * counters take the same BrokerID and AuthCode calls and differ in name and endpoints, with one
 * endpoint on the first and two on the second. AppID and CompanyType stay unset.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 东华期货
    /// </summary>
    public class DongHua : ICompany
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
        public DongHua()
        {
            CompanyID = va.vb.hZ();
            Category = va.vb.Z(); 
            CompanyName = va.vb.hz();
            // Both counters take BrokerID from va.vb.Ia() and AuthCode from va.vb.IB(), so they
            // carry identical broker and auth values and differ only in name and endpoint list.
            CounterList = new List<Counter>()
            {
                new Counter{CounterID=1,CounterName=va.vb.IA(),CounterType=CounterType.ctp直连模式,BrokerID = va.vb.Ia(),AuthCode=va.vb.IB() },
                new Counter{CounterID=2,CounterName=va.vb.Ib(),CounterType=CounterType.ctp直连模式,BrokerID = va.vb.Ia(),AuthCode=va.vb.IB() },
            };
            // The endpoints are assigned by index after the list is built, so index 0 must remain
            // CounterID 1, which gets a single endpoint.
            CounterList[0].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo{ApiID=1,ApiName=va.vb.Fn(),TradeIP=va.vb.IC(),QuoteIP=va.vb.Ic() } 
            }; 
            // The second counter's ApiIDs are 11 and 12, distinct from the first counter's 1.
            CounterList[1].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo{ApiID=11,ApiName=va.vb.Fn(),TradeIP=va.vb.ID(),QuoteIP=va.vb.Id() },
                new ApiInfo{ApiID=12,ApiName=va.vb.FP(),TradeIP=va.vb.IE(),QuoteIP=va.vb.Ie() },
            };
        }
    }
}

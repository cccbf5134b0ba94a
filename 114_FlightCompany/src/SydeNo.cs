/*
 * Describes one futures company with a ctp直连模式 counter and a 电信柜台模式 counter, both created with
 * collection initializers. Of the company classes shown, only SydeNo and DaDi are added to the
 * list built by CompanyCollection. AppID and CompanyType stay unset.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 东吴期货
    /// </summary>
    public class SydeNo : ICompany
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
        public SydeNo()
        {
            CompanyID = va.vb.IF();
            Category = va.vb.Z();
            CompanyName = va.vb.If();
            // The second counter carries AuthCode and AuthFile but no BrokerID, the same shape as
            // DaDi's 电信柜台模式 counter.
            CounterList = new List<Counter>() {
                new Counter{CounterID=1,CounterName=va.vb.IG(),CounterType=CounterType.ctp直连模式,BrokerID = va.vb.Ig(),AuthCode=va.vb.IH() },
                new Counter{CounterID=2,CounterName=va.vb.Ih(),CounterType=CounterType.电信柜台模式,AuthCode=va.vb.II(),AuthFile=va.vb.Ii() },
            };
            // The first counter's two endpoints take their names from va.vb.e() and va.vb.G(), and
            // each uses separate calls for TradeIP and QuoteIP.
            CounterList[0].ApiInfos = new List<ApiInfo>() {
                new ApiInfo{ApiID=1,ApiName=va.vb.e(),TradeIP =va.vb.IJ(),QuoteIP=va.vb.Ij() },
                new ApiInfo { ApiID = 2, ApiName = va.vb.G(), TradeIP = va.vb.IK(), QuoteIP = va.vb.Ik() }
            };
            // Each of the four endpoints here sets IsFens to true and uses one call for both
            // TradeIP and QuoteIP, so trade and quote share an address. The first counter sets
            // neither. ApiIDs 1 and 2 repeat across the two counters, so they must be matched
            // together with the CounterID.
            CounterList[1].ApiInfos = new List<ApiInfo>() {
                new ApiInfo { ApiID = 1, ApiName = va.vb.IL(), TradeIP = va.vb.Il(), QuoteIP = va.vb.Il(), IsFens = true},
                new ApiInfo { ApiID = 2, ApiName = va.vb.IM(), TradeIP = va.vb.Im(), QuoteIP = va.vb.Im(), IsFens = true},
                new ApiInfo { ApiID = 3, ApiName = va.vb.bJ(), TradeIP = va.vb.IN(), QuoteIP = va.vb.IN(), IsFens = true},
                new ApiInfo { ApiID = 4, ApiName = va.vb.bK(), TradeIP = va.vb.In(), QuoteIP = va.vb.In(), IsFens = true}
            };
        }
    }
}

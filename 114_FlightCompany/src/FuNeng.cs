/*
 * Describes one company with a single ctp直连模式 counter and one endpoint. It is the only class shown
 * whose AppID is set, through a field initializer. Its category comes from va.vb.aL(), not the Z()
 * call used by DaYue, DongHai, DongHua and SydeNo. CompanyType stays unset.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 富能期货
    /// </summary>
    public class FuNeng : ICompany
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

        /// <summary>
        /// The initializer runs at object creation, before the constructor, and the constructor
        /// does not touch AppID, so this value stands unless a caller overrides it.
        /// </summary>
        private string _AppID = va.vb.IO();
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
        public FuNeng()
        {
            CompanyID = va.vb.Io();
            // The category comes from aL() here, a different call from the one used by most of the
            // other company classes.
            Category = va.vb.aL();
            CompanyName = va.vb.IP();
            CounterList = new List<Counter>();
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.Ip(), CounterType = CounterType.ctp直连模式, BrokerID = va.vb.IQ(), AuthCode = va.vb.Iq() });
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // The ApiName comes from aR(), not from Fn() or FP().
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = va.vb.aR(), TradeIP = va.vb.IR(), QuoteIP = va.vb.Ir() });
        }
    }
}

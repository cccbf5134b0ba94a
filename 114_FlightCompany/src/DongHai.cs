/*
 * Describes one futures company with a single ctp直连模式 counter that has one API endpoint. The
 * constructor sets the ID, the category and the name from va.vb and leaves AppID and CompanyType
 * unset.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 东海期货
    /// </summary>
    public class DongHai : ICompany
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
        public DongHai()
        {
            // CompanyID is assigned before Category and CompanyName here. The order has no effect,
            // because each setter only stores its value.
            CompanyID = va.vb.hv();
            Category = va.vb.Z(); 
            CompanyName = va.vb.hW();
            CounterList = new List<Counter>();
            // With a single counter, 0 is the only valid index into CounterList, and reading index
            // 1 would throw ArgumentOutOfRangeException.
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.hw(), CounterType = CounterType.ctp直连模式, BrokerID = va.vb.hX(), AuthCode = va.vb.hx() });
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // The ApiName comes from va.vb.e(), not the Fn()/FP() pair that DaDi, DaYue, DongHua
            // and GeLinDaHua use.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = va.vb.e(), TradeIP = va.vb.hY(), QuoteIP = va.vb.hy() });
        }
    }
}

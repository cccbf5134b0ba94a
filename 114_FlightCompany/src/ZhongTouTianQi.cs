/*
 * Describes a company with two Unitrade counters that share the same BrokerID and AuthCode calls
 * (UC, Uc) and differ in name and addresses. Each counter gets two API entries named by the bJ and
 * bK calls, which no other company in this group uses. The constructor does not set AppID or
 * CompanyType.
 */
using System;
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class ZhongTouTianQi:ICompany
    {
        private String _category;
        /// <summary>
        /// 分类
        /// </summary>
        public String Category
        {
            get { return _category; }
            set { _category = value; }
        }

        private String _companyID;
        /// <summary>
        /// 公司ID
        /// </summary>
        public String CompanyID
        {
            get { return _companyID; }
            set { _companyID = value; }
        }

        private String _companyName;
        /// <summary>
        /// 公司名称
        /// </summary>
        public String CompanyName
        {
            get { return _companyName; }
            set { _companyName = value; }
        }


        private List<Counter> _counterList;
        /// <summary>
        /// 监控列表
        /// </summary>
        public List<Counter> CounterList
        {
            get { return _counterList; }
            set { _counterList = value; }
        }

        private String _appID;
        /// <summary>
        /// 掌证宝账户
        /// </summary>
        public String AppID
        {
            get { return _appID; }
            set { _appID = value; }
        }


        private CompanyType _companyType;
        /// <summary>
        /// 公司类型
        /// </summary>
        public CompanyType CompanyType
        {
            get { return _companyType; }
            set { _companyType = value; }
        }

        public ZhongTouTianQi()
        {
            CompanyID = va.vb.Ua();

            Category = va.vb.dZ();
            CompanyName = va.vb.UB();

            // Both counters must be added before their ApiInfos are assigned, because
            // CounterList[1] does not exist until the second Add.
            CounterList = new List<Counter>();
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.Ub(), CounterType = CounterType.Unitrade, BrokerID = va.vb.UC(), AuthCode = va.vb.Uc() });
            CounterList.Add(new Counter { CounterID = 2, CounterName = va.vb.UD(), CounterType = CounterType.Unitrade, BrokerID = va.vb.UC(), AuthCode = va.vb.Uc() });

            // ApiIDs 1 and 2 map to bJ and bK on both counters, so the same ApiID names the same
            // API on either counter. Each counter reaches it through its own TradeIP and QuoteIP
            // calls: Ud/UE and Ue/UF here, Uf/UG and Ug/UH on the second counter.
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.bJ(), TradeIP = va.vb.Ud(), QuoteIP = va.vb.UE() });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.bK(), TradeIP = va.vb.Ue(), QuoteIP = va.vb.UF() });

            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.bJ(), TradeIP = va.vb.Uf(), QuoteIP = va.vb.UG() });
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.bK(), TradeIP = va.vb.Ug(), QuoteIP = va.vb.UH() });
        }
    }
}

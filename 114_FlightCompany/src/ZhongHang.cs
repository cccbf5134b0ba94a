/*
 * Describes a company with one Unitrade counter and one SPTrade counter, each given a single API
 * entry. Its Category comes from va.vb.dZ, not the dm call used by NormeVik and YingDa. The
 * properties are unchecked get/set pairs, and the constructor does not set AppID or CompanyType.
 */
using System;
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class ZhongHang : ICompany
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

        public ZhongHang()
        {
            Category = va.vb.dZ();
            CompanyName = va.vb.TX();
            // CompanyID is assigned after name and category here. The setters only store values,
            // so the order of these three assignments has no effect.
            CompanyID = va.vb.Tx();

            // Index 0 must be the Unitrade counter and index 1 the SPTrade counter, because the
            // ApiInfos assignments below address them by position.
            CounterList = new List<Counter>();
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.TY(), CounterType = CounterType.Unitrade, BrokerID = va.vb.Ty(), AuthCode = va.vb.TZ() });
            CounterList.Add(new Counter { CounterID = 2, CounterName = va.vb.Tz(), CounterType = CounterType.SPTrade, BrokerID = va.vb.dO(), AuthCode = va.vb.tA() });

            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.aR(), TradeIP = va.vb.ta(), QuoteIP =va.vb.tB()});

            CounterList[1].ApiInfos = new List<ApiInfo>();
            // The SPTrade entry passes va.vb.tb as both TradeIP and QuoteIP, so one address serves
            // both trading and quotes. The Unitrade entry above keeps the two separate.
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.PK(), TradeIP =  va.vb.tb(), QuoteIP = va.vb.tb() });
        }


    }
}

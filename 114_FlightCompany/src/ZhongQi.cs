/*
 * Describes a company with a single Unitrade counter holding two API entries, all filled in the
 * constructor from va.vb calls. AppID and CompanyType are not set here.
 */
using System;
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class ZhongQi : ICompany
    {
        private String _category;
        /// <summary>
        /// 分类
        /// </summary>
        public String Category
        {
            get{ return _category; }
            set{ _category = value;}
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
        public List< Counter> CounterList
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

        public ZhongQi()
        {
            // The identity setters store values with no validation, so whatever these calls
            // return, including null, becomes the property value.
            CompanyID = va.vb.tp();

            Category = va.vb.dZ();
            CompanyName = va.vb.tQ();

            CounterList = new List<Counter>();
            // With only one counter, CounterList[0] is the only valid index. Code that reads a
            // second counter, as the other companies provide, would fail here.
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.tq(), CounterType = CounterType.Unitrade, BrokerID = va.vb.CW(), AuthCode = va.vb.tR() });

            CounterList[0].ApiInfos = new List<ApiInfo>();
            // ApiIDs 1 and 2 pair with the e and k name calls, the same pairing ZhongTian uses for
            // its Unitrade counter. Each entry has separate TradeIP and QuoteIP calls.
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.e(), TradeIP = va.vb.tr(), QuoteIP = va.vb.tS() });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.k(), TradeIP = va.vb.ts(), QuoteIP = va.vb.tT() });
        }
    }
}

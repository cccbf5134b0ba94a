/*
 * Describes a company with one Unitrade and one SPTrade counter, each carrying two API entries.
 * The lists are built with collection initializers instead of repeated Add calls, which gives the
 * same contents and order. AppID and CompanyType remain unassigned.
 */
using System;
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class ZhongTian:ICompany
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

        public ZhongTian()
        {
            CompanyID = va.vb.tt();

            Category = va.vb.dZ();
            CompanyName = va.vb.tU();

            // The initializer creates the list and both counters in one expression. The Unitrade
            // counter comes first, so it is CounterList[0] below.
            CounterList = new List<Counter>
            {
                
                new Counter { CounterID = 1, CounterName = va.vb.tu(), CounterType = CounterType.Unitrade, AuthCode = va.vb.tV(), BrokerID = va.vb.tv() },
                new Counter { CounterID = 2, CounterName = va.vb.tW(), CounterType = CounterType.SPTrade, AuthCode = va.vb.tw(), BrokerID = va.vb.tX() }
            };
            
            // Assigning a whole initialized list replaces any ApiInfos the Counter already holds
            // rather than appending to it.
            CounterList[0].ApiInfos = new List<ApiInfo> { 
                new ApiInfo { ApiID = 1, ApiName = va.vb.e(), TradeIP = va.vb.tx(), QuoteIP = va.vb.tY() },
                new ApiInfo { ApiID = 2, ApiName = va.vb.k(), TradeIP = va.vb.ty(), QuoteIP = va.vb.tZ() }
            };

            // For the SPTrade counter, each entry uses one call for both TradeIP and QuoteIP: tz
            // for ApiID 1 and UA for ApiID 2. This matches ZhongHang's SPTrade entry, while the
            // Unitrade entries above keep separate addresses.
            CounterList[1].ApiInfos = new List<ApiInfo> { 
                new ApiInfo { ApiID = 1, ApiName = va.vb.e(), TradeIP = va.vb.tz(), QuoteIP = va.vb.tz() },
                new ApiInfo { ApiID = 2, ApiName = va.vb.k(), TradeIP = va.vb.UA(), QuoteIP = va.vb.UA() }
            };



        }
    }
}

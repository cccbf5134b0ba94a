/*
 * Describes another company as an ICompany with two counters. The first is a Sftware-type counter
 * that carries an AuthCode, an AuthFile and an EntrustWay but no BrokerID. The second is a
 * Unitrade counter that carries a BrokerID and an AuthCode. The constructor fills the identity
 * fields, adds both counters, then attaches API lists to them by index 0 and 1, so the Add order
 * fixes which list goes where. AppID and CompanyType are left unassigned.
 */
using System;
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class YingDa:ICompany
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

        public YingDa()
        {
            CompanyID = va.vb.sl();
            Category = va.vb.dm();
            CompanyName = va.vb.sM();

            // The Sftware counter is added first and the Unitrade counter second, and the later
            // ApiInfos assignments rely on exactly this order. Swapping the two Adds would hand
            // the eight IsFens entries to the Unitrade counter.
            CounterList = new List<Counter>();

            //测试柜台
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.sm(), CounterType = CounterType.Sftware, AuthCode = va.vb.sN(), AuthFile = va.vb.sn(), EntrustWay = va.vb.qn() });

            //研发中心柜台（一代柜台）
            CounterList.Add(new Counter { CounterID = 2, CounterName = va.vb.sO(), CounterType = CounterType.Unitrade, BrokerID = va.vb.so(), AuthCode =va.vb.sP()});

            //二代
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // The first counter's entries use ApiIDs 11 to 18 rather than starting at 1, and each
            // is flagged IsFens. Each entry passes the same call result as both TradeIP and
            // QuoteIP, so trade and quote share one address; for ApiID 11 both come from va.vb.sQ.
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 11, ApiName = va.vb.sp(), TradeIP = va.vb.sQ(), QuoteIP = va.vb.sQ(), IsFens = true });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 12, ApiName = va.vb.sq(), TradeIP = va.vb.sR(), QuoteIP = va.vb.sR(), IsFens = true });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 13, ApiName = va.vb.sr(), TradeIP = va.vb.sS(), QuoteIP = va.vb.sS(), IsFens = true });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 14, ApiName = va.vb.ss(), TradeIP = va.vb.sT(), QuoteIP = va.vb.sT(), IsFens = true });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 15, ApiName = va.vb.st(), TradeIP = va.vb.sU(), QuoteIP = va.vb.sU(), IsFens = true });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 16, ApiName = va.vb.su(), TradeIP = va.vb.sV(), QuoteIP = va.vb.sV(), IsFens = true });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 17, ApiName = va.vb.sv(), TradeIP = va.vb.sW(), QuoteIP = va.vb.sW(), IsFens = true });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 18, ApiName = va.vb.sw(), TradeIP = va.vb.sX(), QuoteIP = va.vb.sX(), IsFens = true });

            //一代
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // The second counter numbers its entries 1 to 4 and uses the shared e/G/k/M name calls
            // also seen on NormeVik's counters, with separate trade and quote calls for each
            // entry.
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.e(), TradeIP = va.vb.sx(), QuoteIP = va.vb.sY() });
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.G(), TradeIP = va.vb.sy(), QuoteIP = va.vb.sZ() });
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 3, ApiName = va.vb.k(), TradeIP = va.vb.sz(), QuoteIP = va.vb.TA() });
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 4, ApiName = va.vb.M(), TradeIP = va.vb.Ta(), QuoteIP = va.vb.TB() });
        }
    }
}

/*
 * Builds a fixed ICompany description of one company. The constructor fills the ID, category and
 * name from va.vb calls, then creates five Unitrade counters and gives each its own list of API
 * entries with trade and quote addresses. Those lists are attached by list position, so the order
 * of the counter Add calls decides which entry list each counter receives. The properties are
 * plain get/set pairs over private fields with no checks. AppID and CompanyType are not assigned
 * here, so they read as null and the enum's default value until something sets them.
 */
using System;
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class NormeVik:ICompany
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


        /// <summary>
        /// The setter swaps in whatever list it is given, including null. Code that indexes
        /// CounterList after a replacement sees the new list's positions, not the ones built in the
        /// constructor.
        /// </summary>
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

        /// <summary>
        /// Each call builds new Counter and ApiInfo objects and new lists, so two NormeVik
        /// instances never share a list. Editing one instance's counters leaves the other
        /// unchanged.
        /// </summary>
        public NormeVik()
        {
            CompanyID = va.vb.Tb();
            Category = va.vb.dm();
            CompanyName = va.vb.TC();

            CounterList = new List<Counter>();
            

            // All five counters use the same BrokerID and AuthCode calls (va.vb.TD and va.vb.Td)
            // and differ only in CounterID and name. CounterID is one more than the list index
            // each counter lands at; for example, CounterID 3 sits at CounterList[2].
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.Tc(), CounterType = CounterType.Unitrade, BrokerID = va.vb.TD(), AuthCode = va.vb.Td() });
            CounterList.Add(new Counter { CounterID = 2, CounterName = va.vb.TE(), CounterType = CounterType.Unitrade, BrokerID = va.vb.TD(), AuthCode = va.vb.Td() });
            CounterList.Add(new Counter { CounterID = 3, CounterName = va.vb.Te(), CounterType = CounterType.Unitrade, BrokerID = va.vb.TD(), AuthCode = va.vb.Td() });
            CounterList.Add(new Counter { CounterID = 4, CounterName = va.vb.TF(), CounterType = CounterType.Unitrade, BrokerID = va.vb.TD(), AuthCode = va.vb.Td() });
            CounterList.Add(new Counter { CounterID = 5, CounterName = va.vb.Tf(), CounterType = CounterType.Unitrade, BrokerID = va.vb.TD(), AuthCode = va.vb.Td() });

            //普通柜台
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // Each counter gets a fresh list assigned before any Add, so the Adds never depend on
            // what Counter holds in ApiInfos by default. ApiID restarts at 1 for every counter, so
            // an entry is identified only by its counter together with its ApiID.
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.e(), TradeIP = va.vb.TG(), QuoteIP = va.vb.Tg() });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.G(), TradeIP = va.vb.TH(), QuoteIP = va.vb.Th() });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 3, ApiName = va.vb.h(), TradeIP = va.vb.TI(), QuoteIP = va.vb.Ti() });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 4, ApiName = va.vb.k(), TradeIP = va.vb.TJ(), QuoteIP = va.vb.Tj() });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 5, ApiName = va.vb.M(), TradeIP = va.vb.TK(), QuoteIP = va.vb.Tk() });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 6, ApiName = va.vb.n(), TradeIP = va.vb.TL(), QuoteIP = va.vb.Tl() });

            //两融信用
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // The credit counter reuses the e, G, k and M name calls from the first counter but
            // has its own TradeIP and QuoteIP calls. It has four entries instead of six; the h and
            // n entries are not included.
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.e(), TradeIP = va.vb.TM(), QuoteIP = va.vb.Tm() });
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.G(), TradeIP = va.vb.TN(), QuoteIP = va.vb.Tn() });
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 3, ApiName = va.vb.k(), TradeIP = va.vb.TO(), QuoteIP = va.vb.To() });
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 4, ApiName = va.vb.M(), TradeIP = va.vb.TP(), QuoteIP = va.vb.Tp() });

            //交易员柜台
            CounterList[2].ApiInfos = new List<ApiInfo>();
            CounterList[2].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.e(), TradeIP = va.vb.TQ(), QuoteIP = va.vb.Tq() });
            CounterList[2].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.k(), TradeIP = va.vb.TR(), QuoteIP = va.vb.Tr() });

            //理财柜台
            CounterList[3].ApiInfos = new List<ApiInfo>();
            CounterList[3].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.e(), TradeIP = va.vb.TS(), QuoteIP = va.vb.Ts() });
            CounterList[3].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.k(), TradeIP = va.vb.TT(), QuoteIP = va.vb.Tt() });

            //专业客户版
            CounterList[4].ApiInfos = new List<ApiInfo>();
            // Only this last counter takes its API names from its own calls (TU, Tv) instead of
            // the shared e/G/k/M set.
            CounterList[4].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.TU(), TradeIP = va.vb.Tu(), QuoteIP = va.vb.TV() });
            CounterList[4].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.Tv(), TradeIP = va.vb.TW(), QuoteIP = va.vb.Tw() });
        }
    }
}

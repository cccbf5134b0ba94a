/*
 * Describes a company with three fixed counters and a fourth that is added only when
 * Util.InnerUser.IsInner() returns true, so the list holds either three or four counters. Counters
 * 1 and 3 are Sftware type and share the same AuthCode, AuthFile and EntrustWay calls. Counter 2
 * is Unitrade with a BrokerID. API lists are attached by index after all fixed counters are added,
 * and AppID and CompanyType are left unassigned.
 */
using System;
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class ZhongLiang:ICompany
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

        public ZhongLiang()
        {
            CompanyID = va.vb.tC();

            Category = va.vb.dZ();
            CompanyName = va.vb.tc();

            // The three Adds must come before any CounterList[i].ApiInfos assignment. If a counter
            // were dropped here, indexing up to 2 would throw ArgumentOutOfRangeException.
            CounterList = new List<Counter>();
            CounterList.Add(new Counter { CounterID = 1, CounterName = va.vb.tD(), CounterType = CounterType.Sftware, AuthCode = va.vb.td(), AuthFile = va.vb.tE(), EntrustWay = va.vb.Nr() });
            CounterList.Add(new Counter { CounterID = 2, CounterName = va.vb.te(), CounterType = CounterType.Unitrade, BrokerID = va.vb.IQ(), AuthCode = va.vb.tF() });
            CounterList.Add(new Counter { CounterID = 3, CounterName = va.vb.tf(), CounterType = CounterType.Sftware, AuthCode = va.vb.td(), AuthFile = va.vb.tE(), EntrustWay = va.vb.Nr() });
           
            //通用柜台（五星）
            CounterList[0].ApiInfos = new List<ApiInfo>();
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.Fn(), TradeIP = va.vb.tG(), QuoteIP = va.vb.tg() });
            CounterList[0].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.FP(), TradeIP = va.vb.tH(), QuoteIP = va.vb.th() });

            //通用柜台（众领）
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // The Unitrade counter reuses the first counter's Fn and FP name calls with its own
            // trade and quote addresses.
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.Fn(), TradeIP = va.vb.tI(), QuoteIP = va.vb.ti() });
            CounterList[1].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.FP(), TradeIP = va.vb.tJ(), QuoteIP = va.vb.tj() });

            //专业交易席位(柜台)
            CounterList[2].ApiInfos = new List<ApiInfo>();
            // The third counter lists its names in the order k, e, M, G. Here ApiID 1 pairs with
            // k, whereas the NormeVik and YingDa Unitrade counters pair ApiID 1 with e.
            CounterList[2].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.k(), TradeIP = va.vb.tK(), QuoteIP = va.vb.tk() });
            CounterList[2].ApiInfos.Add(new ApiInfo { ApiID = 2, ApiName = va.vb.e(), TradeIP = va.vb.tL(), QuoteIP = va.vb.tl() });
            CounterList[2].ApiInfos.Add(new ApiInfo { ApiID = 3, ApiName = va.vb.M(), TradeIP = va.vb.tM(), QuoteIP = va.vb.tm() });
            CounterList[2].ApiInfos.Add(new ApiInfo { ApiID = 4, ApiName = va.vb.G(), TradeIP = va.vb.tN(), QuoteIP = va.vb.tn() });
            // The optional counter is appended last, so CounterList[3] exists exactly when this
            // branch runs and not otherwise. Readers of CounterList cannot rely on a count of
            // four. The counter reuses the Unitrade counter's BrokerID and AuthCode calls (IQ,
            // tF).
            if (Util.InnerUser.IsInner())
            {
                CounterList.Add(new Counter { CounterID = 4, CounterName = va.vb.tO(), CounterType = CounterType.Unitrade, BrokerID = va.vb.IQ(), AuthCode = va.vb.tF() });
                CounterList[3].ApiInfos = new List<ApiInfo>();
                CounterList[3].ApiInfos.Add(new ApiInfo { ApiID = 1, ApiName = va.vb.Fn(), TradeIP = va.vb.to(), QuoteIP = va.vb.tP() });
            }
        }
    }
}

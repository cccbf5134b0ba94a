/*
 * Builds a fixed ICompany whose constructor appends a CounterType.Hengtai counter and a
 * CounterType.CTP counter, then gives each of them two ApiInfo entries. Only the Hengtai counter
 * also sets AuthFile and EntrustWay. The accessors store and return values unchecked, and AppID
 * and CompanyType keep their defaults.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class RenteLin : ICompany
    {

        #region ICompany 成员

        private string m_Category;
        public string Category
        {
            get
            {
                return m_Category;
            }
            set
            {
                m_Category = value;
            }
        }

        private string m_CompanyID;
        public string CompanyID
        {
            get
            {
                return m_CompanyID;
            }
            set
            {
                m_CompanyID = value;
            }
        }

        private string m_CompanyName;
        public string CompanyName
        {
            get
            {
                return m_CompanyName;
            }
            set
            {
                m_CompanyName = value;
            }
        }

        private List<Counter> m_CounterList;
        public List<Counter> CounterList
        {
            get
            {
                return m_CounterList;
            }
            set
            {
                m_CounterList = value;
            }
        }

        private string m_AppID;
        public string AppID
        {
            get
            {
                return m_AppID;
            }
            set
            {
                m_AppID = value;
            }
        }

        private CompanyType m_CompanyType;
        public CompanyType CompanyType
        {
            get
            {
                return m_CompanyType;
            }
            set
            {
                m_CompanyType = value;
            }
        }
        #endregion

        public RenteLin()
        {
            // The identity values are set in a different order than in the other constructors, but
            // each setter only stores a field, so the order has no effect.
            Category = "简易版";
            CompanyName = "远帆投资";
            CompanyID = "远帆投资_远帆投资公司编号";
            // The Hengtai counter is added first with CounterID 2 and the CTP counter second with
            // CounterID 1. So CounterList[0] below is CounterID 2 and CounterList[1] is CounterID
            // 1, because indexes follow Add order, not the IDs. Reordering these Adds would attach
            // each address list to the other counter.
            CounterList = new List<Counter>();
            //恒钛交易线路
            CounterList.Add(new Counter() { CounterID = 2, CounterName = "恒钛交易线路", CounterType = CounterType.Hengtai, BrokerID = "远帆投资_恒钛交易服务器经纪公司编号", AuthCode = "远帆投资_恒钛交易服务器授权码", AuthFile = "远帆投资_恒钛交易服务器授权文件", EntrustWay = "委托方式有限融资融券" });

            //CTP交易线路
            CounterList.Add(new Counter() { CounterID = 1, CounterName = "CTP交易线路", CounterType = CounterType.CTP, BrokerID = "远帆投资_CTP交易服务器经纪公司编号", AuthCode = "远帆投资_CTP交易服务器授权码" });
            #region 恒钛交易线路

            //恒钛交易线路
            CounterList[0].ApiInfos = new List<ApiInfo>();

            //恒钛交易线路-交易服务器
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = "交易服务器", TradeIP = "远帆投资_恒钛交易服务器", QuoteIP = "远帆投资_恒钛交易服务器行情" });

            //恒钛交易线路-行情服务器
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = "行情服务器", TradeIP = "远帆投资_恒钛行情服务器", QuoteIP = "远帆投资_恒钛行情服务器行情" });

            #endregion

            #region CTP交易服务器

            //CTP交易线路
            CounterList[1].ApiInfos = new List<ApiInfo>();

            //CTP交易服务器
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = "交易服务器", TradeIP = "远帆投资_CTP交易服务器", QuoteIP = "远帆投资_CTP交易服务器行情" });
            // In each counter, entry 1 is named as the trading server and entry 2 as the quote
            // server, yet every entry still fills both TradeIP and QuoteIP.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = "行情服务器", TradeIP = "远帆投资_CTP行情服务器", QuoteIP = "远帆投资_CTP行情服务器行情" });
            #endregion
        }
    }
}

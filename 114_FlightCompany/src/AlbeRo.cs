/*
 * Describes one fixed trading company as an ICompany. The constructor sets its identity strings
 * and builds two counters, each with an ordered list of ApiInfo entries that pair a trade address
 * with a quote address. Every property is a plain read-write wrapper over a private field, so
 * callers can replace any value or list after construction. The counters are created first and
 * their ApiInfos are attached afterwards by list position. AppID and CompanyType are never
 * assigned here and keep their defaults.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class AlbeRo : ICompany
    {

        #region ICompany 成员

        /// <summary>
        /// Backing field with no initializer, so Category is null until the constructor or a caller
        /// sets it.
        /// </summary>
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

        /// <summary>
        /// The constructor replaces this initially null field with a new two-element list.
        /// </summary>
        private List<Counter> m_CounterList;
        /// <summary>
        /// Returns the stored list itself rather than a copy, so adding or removing counters
        /// through this getter changes this company's own configuration.
        /// </summary>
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

        /// <summary>
        /// The constructor does not set this, so AppID stays null unless a caller assigns it.
        /// </summary>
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

        /// <summary>
        /// The constructor does not set this, so it holds the enum's default value, the one backed
        /// by zero.
        /// </summary>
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

        /// <summary>
        /// CounterList must be assigned before CounterList[0] and CounterList[1] are indexed, or
        /// the indexers would throw. The first counter gets nine ApiInfo entries with ApiID 1 to 9
        /// and the second gets eight with ApiID 1 to 8. Because ApiID restarts for each counter, an
        /// ID identifies an entry only together with its counter. Both counters use CounterType.CTP
        /// and the same BrokerID and AuthCode strings.
        /// </summary>
        public AlbeRo()
        {
            CompanyID = "松涛_松涛金融公司编号";
            Category = "火爆快期";
            CompanyName = "松涛金融";

            //期货&股票线路
            CounterList = new List<Counter>() 
            {
                new Counter() { CounterID = 1, CounterName = "期货交易线路", CounterType = CounterType.CTP, BrokerID = "松涛_经纪公司编号", AuthCode = "松涛_交易服务器授权码" },
                //期权交易线路
                new Counter() { CounterID = 2, CounterName = "期权交易线路", CounterType = CounterType.CTP, BrokerID = "松涛_经纪公司编号", AuthCode = "松涛_交易服务器授权码" }
            };

            //期货&股票线路
            CounterList[0].ApiInfos = new List<ApiInfo>()
            {
                //交易服务器
                new ApiInfo() { ApiID = 1, ApiName = "交易服务器", TradeIP = "松涛_交易服务器", QuoteIP = "松涛_行情服务器"},
                //备用服务器1
                new ApiInfo() { ApiID = 2, ApiName = "备用服务器", TradeIP = "松涛_交易服务器2", QuoteIP = "松涛_行情服务器2"},
                //备用服务器2
                new ApiInfo() { ApiID = 3, ApiName = "备用服务器2", TradeIP = "松涛_交易服务器3", QuoteIP = "松涛_行情服务器3"},
                //备用服务器3
                new ApiInfo() { ApiID = 4, ApiName = "备用服务器3", TradeIP = "松涛_交易服务器4", QuoteIP = "松涛_行情服务器4"},
                //备用服务器4
                new ApiInfo() { ApiID = 5, ApiName = "备用服务器4", TradeIP = "松涛_交易服务器5", QuoteIP = "松涛_行情服务器5"},
                //备用服务器5
                new ApiInfo() { ApiID = 6, ApiName = "备用服务器5", TradeIP = "松涛_交易服务器6", QuoteIP = "松涛_行情服务器6"},
                //备用服务器6
                new ApiInfo() { ApiID = 7, ApiName = "备用服务器6", TradeIP = "松涛_交易服务器7", QuoteIP = "松涛_行情服务器7"},
                //备用服务器7
                new ApiInfo() { ApiID = 8, ApiName = "备用服务器7", TradeIP = "松涛_交易服务器8", QuoteIP = "松涛_行情服务器8"},
                //备用服务器8
                new ApiInfo() { ApiID = 9, ApiName = "备用服务器8", TradeIP = "松涛_交易服务器9", QuoteIP = "松涛_行情服务器9"}
            };
            //期权交易线路
            CounterList[1].ApiInfos = new List<ApiInfo>()
            {
                //交易服务器
                new ApiInfo() { ApiID = 1, ApiName = "交易服务器", TradeIP = "松涛_交易服务器10", QuoteIP = "松涛_行情服务器10"},
                //备用服务器1
                new ApiInfo() { ApiID = 2, ApiName = "备用服务器", TradeIP = "松涛_交易服务器11", QuoteIP = "松涛_行情服务器11"},
                //备用服务器2
                new ApiInfo() { ApiID = 3, ApiName = "备用服务器2", TradeIP = "松涛_交易服务器12", QuoteIP = "松涛_行情服务器12"},
                //备用服务器3
                new ApiInfo() { ApiID = 4, ApiName = "备用服务器3", TradeIP = "松涛_交易服务器13", QuoteIP = "松涛_行情服务器13"},
                //备用服务器4
                new ApiInfo() { ApiID = 5, ApiName = "备用服务器4", TradeIP = "松涛_交易服务器14", QuoteIP = "松涛_行情服务器14"},
                //备用服务器5
                new ApiInfo() { ApiID = 6, ApiName = "备用服务器5", TradeIP = "松涛_交易服务器15", QuoteIP = "松涛_行情服务器15"},
                //备用服务器6
                new ApiInfo() { ApiID = 7, ApiName = "备用服务器6", TradeIP = "松涛_交易服务器16", QuoteIP = "松涛_行情服务器16"},
                //备用服务器7
                new ApiInfo() { ApiID = 8, ApiName = "备用服务器7", TradeIP = "松涛_交易服务器17", QuoteIP = "松涛_行情服务器17"}
            };
        }
    }
}

/*
 * Builds the fixed connection settings for a set of firms. Each firm class fills CompanyID,
 * Category, CompanyName and a CounterList of trading counters in its parameterless constructor,
 * taking its strings from its own text helper and from the shared CommonText helper. Each counter
 * then gets a list of ApiInfo entries, each naming a trade address and a quote address. Those
 * lists are attached by list index, so they depend on the order in which the counters were added.
 * AppID and CompanyType are left for callers to set after construction. CounterEx holds values
 * marked XmlIgnore, so XmlSerializer writes none of its shown properties.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Flight.Company
{
    /// <summary>
    /// 交易柜台信息
    /// </summary>
    [Serializable()]
    public class CounterEx
    {
        /// <summary>
        /// Filled by the field initializer as soon as an instance is created, so SafeMode already
        /// has the CommonText value before any caller assigns it. Because of XmlIgnore,
        /// XmlSerializer never writes or reads this value, and a deserialized instance keeps this
        /// initial value rather than a saved one.
        /// </summary>
        private string _SafeMode = CommonText.SafeMode();
        /// <summary>
        /// Has no initializer, so it stays null until set. Like the other properties here it is
        /// excluded from XML by XmlIgnore. XmlIgnore does not affect binary serialization, which
        /// the Serializable attribute still allows on the fields.
        /// </summary>
        private string _Password;
        /// 交易保护模式
        [XmlIgnore]
        public string SafeMode
        {
            get { return _SafeMode; }
            set { _SafeMode = value; }
        }

        /// 交易员登录密码
        [XmlIgnore]
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        /// <summary>
        /// 询价需要交易保护模式
        /// </summary>
        [XmlIgnore]
        public bool IsQuoteNeedSafeMode
        {
            // Backed by a field declared after the property. The order has no effect in C#, and
            // the field starts as false.
            get { return _IsQuoteNeedSafeMode; }
            set { _IsQuoteNeedSafeMode = value; }
        }
        /// <summary>
        /// Defaults to false, so a new CounterEx does not require the safe mode for quotes unless a
        /// caller sets this.
        /// </summary>
        private bool _IsQuoteNeedSafeMode;


    }

    /// <summary>
    /// 交易柜台API信息
    /// </summary>
    [Serializable()]
    public class ApiInfo
    {
        /// API 编号
        public int ApiID
        {
            // The constructors below number entries 1, 2, 3 and so on within each counter. The
            // exception is the second counter of the last class, which uses 11 to 14, so an ID is
            // not the entry's position in the list.
            get { return _ApiID; }
            set { _ApiID = value; }
        }
        private int _ApiID;

        /// API 名称
        public string ApiName
        {
            get { return _ApiName; }
            set { _ApiName = value; }
        }
        private string _ApiName;

        /// 交易端 IP
        public string TradeIP
        {
            // Some constructors fill TradeIP and QuoteIP from the same text call, for example the
            // first counter of the first firm class. Others use separate trade and quote calls, so
            // code reading these must not assume the two differ.
            get { return _TradeIP; }
            set { _TradeIP = value; }
        }
        private string _TradeIP;

        /// 行情端 IP
        public string QuoteIP
        {
            get { return _QuoteIP; }
            set { _QuoteIP = value; }
        }
        private string _QuoteIP;

        /// 客户端显示 IP
        public string DisplayIP
        {
            // No constructor in this file assigns DisplayIP, so it stays null on every entry built
            // here until a caller sets it.
            get { return _DisplayIP; }
            set { _DisplayIP = value; }
        }
        private string _DisplayIP;

        /// 是否FENS方式
        public bool IsFens
        {
            // No shown constructor sets IsFens, so every entry built here has it false.
            get { return _IsFens; }
            set { _IsFens = value; }
        }
        private bool _IsFens;

    }

    /// <summary>
    /// 江海汇信公司信息
    /// </summary>
    [Serializable()]
    public class JiangHaiHuiRentetia : ICompany
    {
        /// 业务种类
        public string Category
        {
            // Set in the constructor from CommonText.Category(), the category shared with most of
            // the other firm classes.
            get { return _Category; }
            set { _Category = value; }
        }
        private string _Category;

        /// 公司编号
        public string CompanyID
        {
            get { return _CompanyID; }
            set { _CompanyID = value; }
        }
        private string _CompanyID;

        /// 公司名称
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        private string _CompanyName;

        /// <summary>
        /// 交易柜台列表
        /// </summary>
        public List<Counter> CounterList
        {
            // Returns the same list instance each time with no copy, so changes a caller makes to
            // it or to its counters affect this object directly.
            get { return _CounterList; }
            set { _CounterList = value; }
        }
        private List<Counter> _CounterList;

        /// <summary>
        /// Builds the whole object graph in one step: identity fields first, then two counters,
        /// then an API list for each counter. The API lists are attached through CounterList[0] and
        /// CounterList[1], so they must come after the list is created. Inserting a counter at the
        /// front would shift which counter each list lands on.
        /// </summary>
        public JiangHaiHuiRentetia()
        {
            // CompanyID and CompanyName come from this firm's text helper, while Category comes
            // from the shared CommonText helper.
            CompanyID = JiangHaiHuiRentetiaText.CompanyID();
            Category = CommonText.Category();
            CompanyName = JiangHaiHuiRentetiaText.CompanyName();

            // The first counter is of a different counter type from the second. It carries
            // AuthCode, AuthFile and EntrustWay but no BrokerID. The second counter carries
            // BrokerID and AuthCode instead, so which fields are filled depends on the counter
            // type.
            CounterList = new List<Counter>()
            {
                new Counter(){CounterID=1,CounterName=JiangHaiHuiRentetiaText.Counter1Name(),
                    CounterType=Base.CounterType.LTS,AuthCode=JiangHaiHuiRentetiaText.Counter1AuthCode(),AuthFile=JiangHaiHuiRentetiaText.Counter1AuthFile(),EntrustWay=JiangHaiHuiRentetiaText.Counter1EntrustWay()},
                new Counter(){CounterID=2,CounterName=JiangHaiHuiRentetiaText.Counter2Name(),CounterType=Base.CounterType.InDev,
                    BrokerID=JiangHaiHuiRentetiaText.Counter2BrokerID(),AuthCode=JiangHaiHuiRentetiaText.Counter2AuthCode()}
            };

            //以上柜台 此项必填
            CounterList[0].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo(){ApiID=1,ApiName=CommonText.ApiName1(),TradeIP=JiangHaiHuiRentetiaText.Counter1Api1IP(),QuoteIP=JiangHaiHuiRentetiaText.Counter1Api1IP()},
                new ApiInfo(){ApiID=2,ApiName=CommonText.ApiName2(),TradeIP=JiangHaiHuiRentetiaText.Counter1Api2IP(),QuoteIP=JiangHaiHuiRentetiaText.Counter1Api2IP()},
                new ApiInfo(){ApiID=3,ApiName=CommonText.ApiName3(),TradeIP=JiangHaiHuiRentetiaText.Counter1Api3IP(),QuoteIP=JiangHaiHuiRentetiaText.Counter1Api3IP()},
                new ApiInfo(){ApiID=4,ApiName=CommonText.ApiName4(),TradeIP=JiangHaiHuiRentetiaText.Counter1Api4IP(),QuoteIP=JiangHaiHuiRentetiaText.Counter1Api4IP()}
            };


            // Unlike the first counter, whose four entries take both addresses from one call and
            // their names from CommonText, the second counter's two entries use separate trade and
            // quote calls and per-firm names.
            CounterList[1].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo(){ApiID=1,ApiName=JiangHaiHuiRentetiaText.Counter2Api1Name(),TradeIP=JiangHaiHuiRentetiaText.Counter2Api1TradeIP(),QuoteIP=JiangHaiHuiRentetiaText.Counter2Api1QuoteIP()},
                new ApiInfo(){ApiID=2,ApiName=JiangHaiHuiRentetiaText.Counter2Api2Name(),TradeIP=JiangHaiHuiRentetiaText.Counter2Api2TradeIP(),QuoteIP=JiangHaiHuiRentetiaText.Counter2Api2QuoteIP()}
            };
        }

        /// 软件开发商向江海汇新申请的 App 编码
        public string AppID
        {
            // Not assigned in the constructor, so it is null after construction until a caller
            // supplies it.
            get { return _AppID; }
            set { _AppID = value; }
        }
        private string _AppID;

        /// 期货公司交易方式
        public CompanyType CompanyType
        {
            // Never assigned in this class, so it holds the default value of the CompanyType enum
            // (the value 0) unless a caller sets it.
            get { return _CompanyType; }
            set { _CompanyType = value; }
        }
        private CompanyType _CompanyType;
    }


    /// <summary>
    /// 金瑞泓利公司信息
    /// </summary>
    [Serializable()]
    public class JinRui : ICompany
    {
        /// 业务种类
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
        private string _Category;

        /// 公司编号
        public string CompanyID
        {
            get { return _CompanyID; }
            set { _CompanyID = value; }
        }
        private string _CompanyID;

        /// 公司名称
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        private string _CompanyName;

        /// <summary>
        /// 交易柜台列表
        /// </summary>
        public List<Counter> CounterList
        {
            // Same shared-reference behaviour as the other firm classes: the getter hands out the
            // live list.
            get { return _CounterList; }
            set { _CounterList = value; }
        }
        private List<Counter> _CounterList;

        /// <summary>
        /// Builds three counters of the same type that all share one BrokerID and one AuthCode call
        /// and differ only in ID and name. The API lists are then attached by index 0, 1 and 2,
        /// matching the order of the Add calls.
        /// </summary>
        public JinRui()
        {
            // CompanyID and CompanyName come from this class's text helper, and Category from
            // CommonText, as in the first firm class.
            CompanyID = JinRuiText.CompanyID();
            Category = CommonText.Category();
            CompanyName = JinRuiText.CompanyName();
            CounterList = new List<Counter>();
            CounterList.Add(new Counter() { CounterID = 1, CounterName = JinRuiText.Counter1Name(), CounterType = Base.CounterType.InDev, BrokerID = JinRuiText.BrokerID(), AuthCode = JinRuiText.AuthCode() });
            CounterList.Add(new Counter() { CounterID = 2, CounterName = JinRuiText.Counter2Name(), CounterType = Base.CounterType.InDev, BrokerID = JinRuiText.BrokerID(), AuthCode = JinRuiText.AuthCode() });
            CounterList.Add(new Counter() { CounterID = 3, CounterName = JinRuiText.Counter3Name(), CounterType = Base.CounterType.InDev, BrokerID = JinRuiText.BrokerID(), AuthCode = JinRuiText.AuthCode() });

            //以上柜台 此项必填
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // The first counter gets eight entries, IDs 1 to 8. Each takes its name and separate
            // trade and quote addresses from per-counter, per-entry text calls.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = JinRuiText.Counter1Api1Name(), TradeIP = JinRuiText.Counter1Api1TradeIP(), QuoteIP = JinRuiText.Counter1Api1QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = JinRuiText.Counter1Api2Name(), TradeIP = JinRuiText.Counter1Api2TradeIP(), QuoteIP = JinRuiText.Counter1Api2QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = JinRuiText.Counter1Api3Name(), TradeIP = JinRuiText.Counter1Api3TradeIP(), QuoteIP = JinRuiText.Counter1Api3QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = JinRuiText.Counter1Api4Name(), TradeIP = JinRuiText.Counter1Api4TradeIP(), QuoteIP = JinRuiText.Counter1Api4QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 5, ApiName = JinRuiText.Counter1Api5Name(), TradeIP = JinRuiText.Counter1Api5TradeIP(), QuoteIP = JinRuiText.Counter1Api5QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 6, ApiName = JinRuiText.Counter1Api6Name(), TradeIP = JinRuiText.Counter1Api6TradeIP(), QuoteIP = JinRuiText.Counter1Api6QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 7, ApiName = JinRuiText.Counter1Api7Name(), TradeIP = JinRuiText.Counter1Api7TradeIP(), QuoteIP = JinRuiText.Counter1Api7QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 8, ApiName = JinRuiText.Counter1Api8Name(), TradeIP = JinRuiText.Counter1Api8TradeIP(), QuoteIP = JinRuiText.Counter1Api8QuoteIP() });
            // The second counter gets its own new list of four entries, so entries are never
            // shared between counters.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = JinRuiText.Counter2Api1Name(), TradeIP = JinRuiText.Counter2Api1TradeIP(), QuoteIP = JinRuiText.Counter2Api1QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = JinRuiText.Counter2Api2Name(), TradeIP = JinRuiText.Counter2Api2TradeIP(), QuoteIP = JinRuiText.Counter2Api2QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = JinRuiText.Counter2Api3Name(), TradeIP = JinRuiText.Counter2Api3TradeIP(), QuoteIP = JinRuiText.Counter2Api3QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = JinRuiText.Counter2Api4Name(), TradeIP = JinRuiText.Counter2Api4TradeIP(), QuoteIP = JinRuiText.Counter2Api4QuoteIP() });
            // The third counter gets two entries. Every counter in this class therefore ends up
            // with a non-null ApiInfos list.
            CounterList[2].ApiInfos = new List<ApiInfo>();
            CounterList[2].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = JinRuiText.Counter3Api1Name(), TradeIP = JinRuiText.Counter3Api1TradeIP(), QuoteIP = JinRuiText.Counter3Api1QuoteIP() });
            CounterList[2].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = JinRuiText.Counter3Api2Name(), TradeIP = JinRuiText.Counter3Api2TradeIP(), QuoteIP = JinRuiText.Counter3Api2QuoteIP() });
        }

        /// 软件开发商向金瑞北京申请的 App 编码
        public string AppID
        {
            // Stays null after construction, as in the other firm classes.
            get { return _AppID; }
            set { _AppID = value; }
        }
        private string _AppID;

        /// 期货公司交易方式
        public CompanyType CompanyType
        {
            // Left at the enum's default value because the constructor does not set it.
            get { return _CompanyType; }
            set { _CompanyType = value; }
        }
        private CompanyType _CompanyType;
    }


    /// <summary>
    /// 金仕期货公司信息
    /// </summary>
    [Serializable()]
    public class JinShi : ICompany
    {
        /// 业务种类
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
        private string _Category;

        /// 公司编号
        public string CompanyID
        {
            get { return _CompanyID; }
            set { _CompanyID = value; }
        }
        private string _CompanyID;

        /// 公司名称
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        private string _CompanyName;

        /// <summary>
        /// 交易柜台列表
        /// </summary>
        public List<Counter> CounterList
        {
            get { return _CounterList; }
            set { _CounterList = value; }
        }
        private List<Counter> _CounterList;

        /// <summary>
        /// Builds a single counter and one API list for it. Because there is only one counter,
        /// index 0 is the only valid index when attaching ApiInfos.
        /// </summary>
        public JinShi()
        {
            CompanyID = JinShiText.CompanyID();
            Category = CommonText.Category();
            CompanyName = JinShiText.CompanyName();
            // This counter carries BrokerID and AuthCode and no AuthFile, following the same field
            // pattern as the other counters of this type.
            CounterList = new List<Counter>()
            {
                new Counter(){CounterID=1,CounterName=JinShiText.Counter1Name(),
                    CounterType=Base.CounterType.InDev,BrokerID=JinShiText.BrokerID(),AuthCode=JinShiText.AuthCode()}
            };

            //以上柜台 此项必填
            CounterList[0].ApiInfos = new List<ApiInfo>()
            {
                new ApiInfo(){ApiID=1,ApiName=CommonText.ApiName3(),TradeIP=JinShiText.Counter1Api1TradeIP(),QuoteIP=JinShiText.Counter1Api1QuoteIP()},
                new ApiInfo(){ApiID=2,ApiName=CommonText.ApiName4(),TradeIP=JinShiText.Counter1Api2TradeIP(),QuoteIP=JinShiText.Counter1Api2QuoteIP()},
                new ApiInfo(){ApiID=3,ApiName=JinShiText.Counter1Api3Name(),TradeIP=JinShiText.Counter1Api3TradeIP(),QuoteIP=JinShiText.Counter1Api3QuoteIP()}
            };

        }

        /// 软件开发商向期货公司申请的 App 编码
        public string AppID
        {
            // Null until assigned by the caller.
            get { return _AppID; }
            set { _AppID = value; }
        }
        private string _AppID;


        /// 期货公司交易方式
        public CompanyType CompanyType
        {
            // Not set by the constructor, so it keeps the enum default.
            get { return _CompanyType; }
            set { _CompanyType = value; }
        }
        private CompanyType _CompanyType;
    }


    /// <summary>
    /// 江苏东证方真期货公司信息
    /// </summary>
    [Serializable()]
    public class JSD_FangZhen : ICompany
    {
        /// 业务种类
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
        private string _Category;

        /// 公司编号
        public string CompanyID
        {
            get { return _CompanyID; }
            set { _CompanyID = value; }
        }
        private string _CompanyID;

        /// 公司名称
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        private string _CompanyName;

        /// <summary>
        /// 交易柜台列表
        /// </summary>
        public List<Counter> CounterList
        {
            get { return _CounterList; }
            set { _CounterList = value; }
        }
        private List<Counter> _CounterList;

        /// <summary>
        /// Builds one counter of a third counter type, which is given a BrokerID and an AuthCode,
        /// and one API entry for it.
        /// </summary>
        public JSD_FangZhen()
        {
            CompanyID = JSD_FangZhenText.CompanyID();
            Category = CommonText.Category();
            CompanyName = JSD_FangZhenText.CompanyName();
            // Uses the Add-based style rather than a collection initializer; the result is the
            // same single-element list.
            CounterList = new List<Counter>();
            CounterList.Add(new Counter() { CounterID = 1, CounterName = JSD_FangZhenText.Counter1Name(), CounterType = Base.CounterType.CTP, BrokerID = JSD_FangZhenText.BrokerID(), AuthCode = JSD_FangZhenText.AuthCode() });

            //以上柜台 此项必填
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // The single entry takes both TradeIP and QuoteIP from the same text call, so both
            // addresses are equal.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = JSD_FangZhenText.Counter1Api1Name(), TradeIP = JSD_FangZhenText.Counter1Api1IP(), QuoteIP = JSD_FangZhenText.Counter1Api1IP() });
        }

        /// 软件开发商向期货公司申请的 App 编码
        public string AppID
        {
            // Null after construction unless set.
            get { return _AppID; }
            set { _AppID = value; }
        }
        private string _AppID;

        /// 期货公司交易方式
        public CompanyType CompanyType
        {
            // Left at the enum default.
            get { return _CompanyType; }
            set { _CompanyType = value; }
        }
        private CompanyType _CompanyType;
    }


    /// <summary>
    /// 路正期货公司信息
    /// </summary>
    [Serializable()]
    public class LuZheng : ICompany
    {
        /// 业务种类
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
        private string _Category;

        /// 公司编号
        public string CompanyID
        {
            get { return _CompanyID; }
            set { _CompanyID = value; }
        }
        private string _CompanyID;

        /// 公司名称
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        private string _CompanyName;

        /// <summary>
        /// 交易柜台列表
        /// </summary>
        public List<Counter> CounterList
        {
            get { return _CounterList; }
            set { _CounterList = value; }
        }
        private List<Counter> _CounterList;

        /// <summary>
        /// Builds two counters with different field sets, then attaches a nine-entry list to the
        /// first and an eight-entry list to the second by index.
        /// </summary>
        public LuZheng()
        {
            CompanyID = LuZhengText.CompanyID();
            // Category comes from LuZhengText, not from the CommonText.Category() used by
            // JiangHaiHuiRentetia, JinRui, JinShi and JSD_FangZhen. A change to the common category
            // does not reach this firm.
            Category = LuZhengText.Category();
            CompanyName = LuZhengText.CompanyName();
            CounterList = new List<Counter>();
            // The first counter has AuthCode and AuthFile but no BrokerID. The second has BrokerID
            // and AuthCode. Both take AuthCode from the same LuZhengText.AuthCode() call, so they
            // share one authorization code.
            CounterList.Add(new Counter() { CounterID = 1, CounterName = LuZhengText.Counter1Name(), CounterType = Base.CounterType.LTS, AuthCode = LuZhengText.AuthCode(), AuthFile = LuZhengText.Counter1AuthFile() });
            CounterList.Add(new Counter() { CounterID = 2, CounterName = LuZhengText.Counter2Name(), CounterType = Base.CounterType.InDev, BrokerID = LuZhengText.Counter2BrokerID(), AuthCode = LuZhengText.AuthCode() });

            //以上柜台 此项必填
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // Names mix shared and per-firm sources: IDs 1, 2 and 5 use CommonText names 1, 2 and
            // 3, and the rest use this firm's helper. A change to a CommonText name shows up here
            // and in other firms at once.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = CommonText.ApiName1(), TradeIP = LuZhengText.Counter1Api1TradeIP(), QuoteIP = LuZhengText.Counter1Api1QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = CommonText.ApiName2(), TradeIP = LuZhengText.Counter1Api2TradeIP(), QuoteIP = LuZhengText.Counter1Api2QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = LuZhengText.Counter1Api3Name(), TradeIP = LuZhengText.Counter1Api3TradeIP(), QuoteIP = LuZhengText.Counter1Api3QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = LuZhengText.Counter1Api4Name(), TradeIP = LuZhengText.Counter1Api4TradeIP(), QuoteIP = LuZhengText.Counter1Api4QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 5, ApiName = CommonText.ApiName3(), TradeIP = LuZhengText.Counter1Api5TradeIP(), QuoteIP = LuZhengText.Counter1Api5QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 6, ApiName = LuZhengText.Counter1Api6Name(), TradeIP = LuZhengText.Counter1Api6TradeIP(), QuoteIP = LuZhengText.Counter1Api6QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 7, ApiName = LuZhengText.Counter1Api7Name(), TradeIP = LuZhengText.Counter1Api7TradeIP(), QuoteIP = LuZhengText.Counter1Api7QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 8, ApiName = LuZhengText.Counter1Api8Name(), TradeIP = LuZhengText.Counter1Api8TradeIP(), QuoteIP = LuZhengText.Counter1Api8QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 9, ApiName = LuZhengText.Counter1Api9Name(), TradeIP = LuZhengText.Counter1Api9TradeIP(), QuoteIP = LuZhengText.Counter1Api9QuoteIP() });
            // The second counter's first four entries use CommonText names 1 to 4 in order.
            // Entries 5 to 8 use this firm's names.
            CounterList[1].ApiInfos = new List<ApiInfo>();
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = CommonText.ApiName1(), TradeIP = LuZhengText.Counter2Api1TradeIP(), QuoteIP = LuZhengText.Counter2Api1QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = CommonText.ApiName2(), TradeIP = LuZhengText.Counter2Api2TradeIP(), QuoteIP = LuZhengText.Counter2Api2QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = CommonText.ApiName3(), TradeIP = LuZhengText.Counter2Api3TradeIP(), QuoteIP = LuZhengText.Counter2Api3QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = CommonText.ApiName4(), TradeIP = LuZhengText.Counter2Api4TradeIP(), QuoteIP = LuZhengText.Counter2Api4QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 5, ApiName = LuZhengText.Counter2Api5Name(), TradeIP = LuZhengText.Counter2Api5TradeIP(), QuoteIP = LuZhengText.Counter2Api5QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 6, ApiName = LuZhengText.Counter2Api6Name(), TradeIP = LuZhengText.Counter2Api6TradeIP(), QuoteIP = LuZhengText.Counter2Api6QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 7, ApiName = LuZhengText.Counter2Api7Name(), TradeIP = LuZhengText.Counter2Api7TradeIP(), QuoteIP = LuZhengText.Counter2Api7QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 8, ApiName = LuZhengText.Counter2Api8Name(), TradeIP = LuZhengText.Counter2Api8TradeIP(), QuoteIP = LuZhengText.Counter2Api8QuoteIP() });
        }

        /// 软件开发商向期货公司申请的 App 编码
        public string AppID
        {
            // Null after construction until a caller assigns it.
            get { return _AppID; }
            set { _AppID = value; }
        }
        private string _AppID;

        /// 期货公司交易方式
        public CompanyType CompanyType
        {
            // Keeps the enum default because the constructor does not set it.
            get { return _CompanyType; }
            set { _CompanyType = value; }
        }
        private CompanyType _CompanyType;
    }


    /// <summary>
    /// 麦克期货公司信息
    /// </summary>
    [Serializable()]
    public class MaiKe : ICompany
    {
        /// 业务种类
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
        private string _Category;

        /// 公司编号
        public string CompanyID
        {
            get { return _CompanyID; }
            set { _CompanyID = value; }
        }
        private string _CompanyID;

        /// 公司名称
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        private string _CompanyName;

        /// <summary>
        /// 交易柜台列表
        /// </summary>
        public List<Counter> CounterList
        {
            get { return _CounterList; }
            set { _CounterList = value; }
        }
        private List<Counter> _CounterList;

        /// <summary>
        /// Sets Category, CompanyName and CompanyID in a different order from the other classes.
        /// The order has no effect because each is a plain property assignment. Category comes from
        /// this firm's helper, not from CommonText.
        /// </summary>
        public MaiKe()
        {
            Category = MaiKeText.Category();
            CompanyName = MaiKeText.CompanyName();
            CompanyID = MaiKeText.CompanyID();
            CounterList = new List<Counter>();
            // Both counters share one BrokerID call and one AuthCode call and differ only in ID
            // and name.
            CounterList.Add(new Counter() { CounterID = 1, CounterName = MaiKeText.Counter1Name(), CounterType = Base.CounterType.InDev, BrokerID = MaiKeText.BrokerID(), AuthCode = MaiKeText.AuthCode() });
            CounterList.Add(new Counter() { CounterID = 2, CounterName = MaiKeText.Counter2Name(), CounterType = Base.CounterType.InDev, BrokerID = MaiKeText.BrokerID(), AuthCode = MaiKeText.AuthCode() });

            //以上柜台 此项必填
            CounterList[0].ApiInfos = new List<ApiInfo>();
            // The first counter's four entries take their names and separate trade and quote
            // addresses from this firm's helper, numbered 1 to 4.
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 1, ApiName = MaiKeText.Counter1Api1Name(), TradeIP = MaiKeText.Counter1Api1TradeIP(), QuoteIP = MaiKeText.Counter1Api1QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 2, ApiName = MaiKeText.Counter1Api2Name(), TradeIP = MaiKeText.Counter1Api2TradeIP(), QuoteIP = MaiKeText.Counter1Api2QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 3, ApiName = MaiKeText.Counter1Api3Name(), TradeIP = MaiKeText.Counter1Api3TradeIP(), QuoteIP = MaiKeText.Counter1Api3QuoteIP() });
            CounterList[0].ApiInfos.Add(new ApiInfo() { ApiID = 4, ApiName = MaiKeText.Counter1Api4Name(), TradeIP = MaiKeText.Counter1Api4TradeIP(), QuoteIP = MaiKeText.Counter1Api4QuoteIP() });
            CounterList[1].ApiInfos = new List<ApiInfo>();
            // The second counter's entries are numbered 11 to 14, not 1 to 4. Their shared names
            // come in the order 3, 4, 1, 2, so ApiID 11 carries the third CommonText name and
            // ApiID 13 the first. Code looking up an entry by ID must use these numbers.
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 11, ApiName = CommonText.ApiName3(), TradeIP = MaiKeText.Counter2Api1TradeIP(), QuoteIP = MaiKeText.Counter2Api1QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 12, ApiName = CommonText.ApiName4(), TradeIP = MaiKeText.Counter2Api2TradeIP(), QuoteIP = MaiKeText.Counter2Api2QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 13, ApiName = CommonText.ApiName1(), TradeIP = MaiKeText.Counter2Api3TradeIP(), QuoteIP = MaiKeText.Counter2Api3QuoteIP() });
            CounterList[1].ApiInfos.Add(new ApiInfo() { ApiID = 14, ApiName = CommonText.ApiName2(), TradeIP = MaiKeText.Counter2Api4TradeIP(), QuoteIP = MaiKeText.Counter2Api4QuoteIP() });
        }

        /// 软件开发商向期货公司申请的 App 编码
        public string AppID
        {
            // Stays null until the caller sets it.
            get { return _AppID; }
            set { _AppID = value; }
        }
        private string _AppID;

        /// 期货公司交易方式
        public CompanyType CompanyType
        {
            // Not assigned in the constructor, so it holds the enum's default value.
            get { return _CompanyType; }
            set { _CompanyType = value; }
        }
        private CompanyType _CompanyType;
    }
}

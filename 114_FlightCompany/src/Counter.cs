/*
 * Holds one counter's settings as plain get/set properties with no checks or derived values: ID,
 * name, type, broker ID, authorisation code and file, its API entries, external company and
 * counter IDs, an entrust way and an extension object. The company classes create instances with
 * object initialisers and fill ApiInfos afterwards by list index.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class Counter
    {
        /// <summary>
        /// CounterID
        /// </summary>
        private int counterID;
        /// <summary>
        /// CounterID
        /// </summary>
        public int CounterID
        {
            // The company classes number counters from 1 in the order they add them, so a
            // counter's CounterID is its CounterList index plus one.
            get { return counterID; }
            set { counterID = value; }
        }

        /// <summary>
        /// CounterName
        /// </summary>
        private string counterName;
        /// <summary>
        /// CounterName
        /// </summary>
        public string CounterName
        {
            get { return counterName; }
            set { counterName = value; }
        }

        /// <summary>
        /// CounterType
        /// </summary>
        private CounterType counterType;
        /// <summary>
        /// CounterType
        /// </summary>
        public CounterType CounterType
        {
            get { return counterType; }
            set { counterType = value; }
        }

        /// <summary>
        /// BrokerID
        /// </summary>
        private string brokerID;
        /// <summary>
        /// BrokerID
        /// </summary>
        public string BrokerID
        {
            get { return brokerID; }
            set { brokerID = value; }
        }

        /// <summary>
        /// AuthCode
        /// </summary>
        private string authCode;
        /// <summary>
        /// AuthCode
        /// </summary>
        public string AuthCode
        {
            get { return authCode; }
            set { authCode = value; }
        }

       
        /// <summary>
        /// ApiInfos
        /// </summary>
        private List<ApiInfo> apiInfos;
        /// <summary>
        /// ApiInfos
        /// </summary>
        public List<ApiInfo> ApiInfos
        {
            // There is no constructor, so this list is null until assigned; the company
            // constructors always assign a new list before their first Add.
            get { return apiInfos; }
            set { apiInfos = value; }
        }

        /// <summary>
        /// 授权文件
        /// </summary>
        private string authFile;
        /// <summary>
        /// 授权文件
        /// </summary>
        public string AuthFile
        {
            // The company constructors in this code set none of AuthFile, OutCompanyID,
            // OutCounterID, EntrustWay or Extension, so on those objects these properties keep
            // their defaults.
            get { return authFile; }
            set { authFile = value; }
        }


        private string outCompanyID;
        /// <summary>
        /// 外部CompanyID
        /// </summary>
        public string OutCompanyID
        {
            get { return outCompanyID; }
            set { outCompanyID = value; }
        }

        private string outCounterID;
        /// <summary>
        /// 外部CounterID
        /// </summary>
        public string OutCounterID
        {
            get { return outCounterID; }
            set { outCounterID = value; }
        }

        /// <summary>
        /// 委托途径
        /// </summary>
        private string entrustWay;
        /// <summary>
        /// 委托途径
        /// </summary>
        public string EntrustWay
        {
            get { return entrustWay; }
            set { entrustWay = value; }
        }

        /// <summary>
        /// This field has no access modifier, so it is private by C# default, like the explicitly
        /// private fields above.
        /// </summary>
        CounterEx mExtension;
        public CounterEx Extension
        {
            get { return mExtension; }
            set { mExtension = value; }
        }


    }
}

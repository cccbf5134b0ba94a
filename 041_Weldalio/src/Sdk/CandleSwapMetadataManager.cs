using System.Collections.Generic;
using Newtonsoft.Json;

using Weldalio.Core;
using Weldalio.Sdk;
using System.Collections.Concurrent;
using System.Net.Http;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 异常返回 {"code":-1000, "msg":"获取换月信息异常"}
    /// 
    /// 非下市换月日期品种请求返回统一视为第0版本
    /// 
    /// example 无下市信息品种 - stock_list=IF1502
    /// 返回
    /// {
    ///    "code": "0",
    ///    "msg": "",
    ///    "data": {
    ///        "timestamp": 100
    ///    }
    /// }
    /// 
    /// example 无效品种 - stock_list=szz50
    /// 返回
    /// {
    ///    "code": "0",
    ///    "msg": "",
    ///    "data": {
    ///        "timestamp": 100
    ///    }
    /// }
    /// 
    /// example 无效品种带有下市信息 - stock_list=sfzz50
    /// 返回
    /// {
    ///    "code": "0",
    ///    "msg": "",
    ///    "data": {
    ///        "timestamp": 100
    ///    }
    /// }
    /// 
    /// example 正确数据 - stock_list=RB1503
    /// 返回
    /// {
    ///    "code": "0",
    ///    "msg": "",
    ///    "data": {
    ///        "timestamp": 100,
    ///        "contract_list": [{
    ///            "start_date": "2015/03/03",
    ///            "end_date": "2015/03/11",
    ///            "contract_name": "rb1503"
    ///        }, {
    ///            "start_date": "2015/03/12",
    ///            "end_date": "2015/03/22",
    ///            "contract_name": "rb1505"
    ///        }]
    ///    }
    /// }
    /// 
    /// </summary>
    /// 
    public class SwapMonthReply
    {
        /// <summary>
        /// Code arrives as a string such as "0" for success and "-1000" on failure, so compare as
        /// text.
        /// </summary>
        public string Code { get; set; }
        public string Msg { get; set; }
        public SwapMonthInfo Data { get; set; }
    }

    public class SwapMonthInfo
    {
        /// <summary>
        /// Securities without delisting roll-over data, and invalid ones, all come back with only
        /// this timestamp and count as version 0.
        /// </summary>
        public long TimeStamp { get; set; }
        public bool Need_update { get; set; }
        /// <summary>
        /// Absent when the security has no roll-over data, so this may be null rather than empty.
        /// </summary>
        public List<SwapContractInfo> Contract_list { get; set; }


    }

    public class SwapContractInfo
    {
        /// <summary>
        /// Dates arrive as "yyyy/MM/dd" strings and are not parsed here.
        /// </summary>
        public string Start_date { get; set; }

        public string End_date { get; set; }

        /// <summary>
        /// Contract names may differ in case from the requested security, e.g. a request for RB1503
        /// returns rb1503.
        /// </summary>
        public string Contract_name { get; set; }
    }
}

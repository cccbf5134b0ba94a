using System.Text.Json.Serialization;

namespace Weldalio.Core.DataModel.Statistic
{
    /// <summary>
    /// DNS结果
    /// </summary>
    public class DnsOrConnectInfo
    {
        /// <summary>
        /// 应用 ID。修改不在Logging进行
        /// </summary>
        [JsonPropertyName("appid")]
        public string Appid { get; set; } = Protocols.Global.Settings.CoreAppid;
        /// <summary>
        /// 同 Logging 的traceId。修改 不在Logging进行
        /// </summary>
        [JsonPropertyName("traceId")]
        public string TraceId { get; set; }
        /// <summary>
        /// 客户端上报的公网IP
        /// </summary>
        [JsonPropertyName("cip")]
        public string Cip { get; set; }
        /// <summary>
        /// 客户端外部 IP。修改 不在Logging进行
        /// </summary>
        [JsonPropertyName("xrealip")]
        public string Xrealip { get; set; }
        /// <summary>
        /// WEB客户端版本号
        /// </summary>
        [JsonPropertyName("appVer")]
        public string AppVer { get; set; }
        /// <summary>
        /// 登录账户
        /// </summary>
        [JsonPropertyName("uid")]
        public string Uid { get; set; }
        /// <summary>
        /// “查看详情”带入的qsid
        /// </summary>
        [JsonPropertyName("qsid")]
        public string Qsid { get; set; }
        /// <summary>
        /// 测试服开关：1则查询测试服，0则查询正式服
        /// </summary>
        [JsonPropertyName("nts")]
        public int Nts { get; set; }
        /// <summary>
        /// 测试白名单：1则表明此用户为测试白名单用户,0则不是
        /// </summary>
        [JsonPropertyName("isTestUser")]
        public int IsTestUser { get; set; }
        /// <summary>
        /// 二类户开关：1则查询二类户，0则查询正式服
        /// </summary>
        [JsonPropertyName("isLevel2")]
        public int IsLevel2 { get; set; }
        /// <summary>
        /// 是否是机构账户：1则查询机构账户，0则查询正式服
        /// </summary>
        [JsonPropertyName("isAgency")]
        public int IsAgency { get; set; }
        /// <summary>
        /// DNS探测发起源国家 修改不在Logging进行
        /// </summary>
        [JsonPropertyName("elk_country")]
        public string ElkCountry { get; set; } = string.Empty;
        /// <summary>
        /// DNS探测发起源省 修改不在Logging进行
        /// </summary>
        [JsonPropertyName("elk_province")]
        public string ElkProvince { get; set; } = string.Empty;
        /// <summary>
        /// DNS探测发起源城市 修改不在Logging进行
        /// </summary>
        [JsonPropertyName("elk_city")]
        public string ElkCity { get; set; } = string.Empty;
        /// <summary>
        /// DNS探测发起源运营商 修改不在Logging进行
        /// </summary>
        [JsonPropertyName("elk_isp")]
        public string ElkIsp { get; set; } = string.Empty;
        /// <summary>
        /// DNS探测发起源缩写 修改不在Logging进行
        /// </summary>
        [JsonPropertyName("elk_region")]
        public string elkRegion { get; set; }
        /// <summary>
        /// 请求时间
        /// </summary>
        [JsonPropertyName("time")]
        public int Time { get; set; }
        /// <summary>
        /// 请求类型。修改不在Logging进行
        /// </summary>
        [JsonPropertyName("type")]
        public string Type { get; set; }
        /// <summary>
        /// DNS 服务器类型。枚举类型，修改不在Logging进行
        /// </summary>
        [JsonPropertyName("dnsServerType")]
        public string DnsServerType { get; set; }
        /// <summary>
        /// 请求domain
        /// </summary>
        [JsonPropertyName("domain")]
        public string Domain { get; set; }
        /// <summary>
        /// 请求时,指定的	dns ip和端口。修改不在Logging进行
        /// </summary>
        [JsonPropertyName("dnsServer")]
        public string dnsServer { get; set; }

        /// <summary>
        /// 解析后的ip列表
        /// </summary>
        [JsonPropertyName("ipList")]
        public string IpList { get; set; }
        /// <summary>
        /// dns 代码的版本。修改不在Logging进行
        /// </summary>
        [JsonPropertyName("dnsVer")]
        public string DnsVer { get; set; }
        /// <summary>
        /// 错误码。与request code一致
        /// </summary>
        [JsonPropertyName("errCode")]
        public string ErrCode { get; set; }
        /// <summary>
        /// 错误说明
        /// </summary>
        [JsonPropertyName("errMessage")]
        public string ErrMessage { get; set; }
        /// <summary>
        /// 耗时(单位:ms)
        /// </summary>
        [JsonPropertyName("timeCost")]
        public int TimeCost { get; set; }
        /// <summary>
        /// ip来源(1.优选 2.本地配置 3.domain)。修改不在Logging进行
        /// </summary>
        [JsonPropertyName("ipSource")]
        public string IpSource { get; set; }
        /// <summary>
        /// 连接的服务器的ip和端口
        /// </summary>
        [JsonPropertyName("serverIp")]
        public string ServerIp { get; set; }
        /// <summary>
        /// 连接的服务器的ip和端口
        /// </summary>
        [JsonPropertyName("serverPort")]
        public int ServerPort { get; set; }
        /// <summary>
        /// 连接服务器时的服务器类型(行情,交易,cdn等)
        /// </summary>
        [JsonPropertyName("serverType")]
        public string ServerType { get; set; }
        /// <summary>
        /// 连接的服务器名字hosts的名字
        /// </summary>
        [JsonPropertyName("serverName")]
        public string ServerName { get; set; }
        /// <summary>
        /// 使用的行情节点市场 默认为0 深市  1为沪市
        /// </summary>
        [JsonPropertyName("serverMarket")]
        public string ServerMarket { get; set; }
        /// <summary>
        /// 是否主站会话 默认值0  1为主站会话(其他会话为0)
        /// </summary>
        [JsonPropertyName("isMainHqSession")]
        public int IsMainHqSession { get; set; }
        /// <summary>
        /// 出错次数(退出会话为0) 
        /// </summary>
        [JsonPropertyName("failCount")]
        public int FailCount { get; set; }
        /// <summary>
        /// 退出会话是否设置不可用 退出会话时候-0不置为不可用 其他置为不可用
        /// </summary>
        [JsonPropertyName("canNotUse")]
        public int CanNotUse { get; set; }
        /// <summary>
        /// 某地区网络录入hostropen失败重试次数
        /// </summary>
        [JsonPropertyName("flushPassportRetryCount")]
        public int FlushPassportRetryCount { get; set; }
        /// <summary>
        /// 消息内容码
        /// </summary>
        [JsonPropertyName("connectErrCode")]
        public int ConnectErrCode { get; set; }
        /// <summary>
        /// 其他
        /// </summary>
        [JsonPropertyName("other")]
        public string Other { get; set; }
    }
}

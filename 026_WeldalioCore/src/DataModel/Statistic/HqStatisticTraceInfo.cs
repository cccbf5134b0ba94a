using System.Text.Json.Serialization;
using Weldalio.Core.DataModel.Enum;
using Weldalio.Core.Interfaces.ELK;
using Weldalio.Core.Protocols.Model;

namespace Weldalio.Core.DataModel.Statistic
{
    /// <summary>
    /// 行情统计消息
    /// </summary>
    public class HqStatisticTraceInfo : IElkTraceInfo
    {
        /// <summary>
        /// appid
        /// </summary>
        [JsonPropertyName("appid")]
        public string Appid { get; set; } = Protocols.Global.Settings.CoreAppid;

        /// <summary>
        /// pageid
        /// </summary>
        [JsonPropertyName("pageid")]
        public string Pageid { get; set; } = string.Empty;

        /// <summary>
        /// 使用的协议类型
        /// </summary>
        [JsonPropertyName("protocoltype")]
        public ProtocolType Protocoltype { get; set; }

        /// <summary>
        /// 请求类型，包括服务端请求、行情请求（单次请求，包括SnapShot行情请求，支持批量除外）、单支股票请求、批量行情请求、客户端本地行情缓存命中
        /// </summary>
        [JsonPropertyName("requesttype")]
        public string Requesttype { get; set; } = string.Empty;

        /// <summary>
        ///  请求内容字符串
        /// </summary>
        [JsonPropertyName("requeststr")]
        public string RequestStr { get; set; } = string.Empty;

        /// <summary>
        /// 是否是普通请求、推送请求或者错误码
        /// </summary>
        [JsonPropertyName("packtype")]
        public StatisticPackType PackType { get; set; }

        /// <summary>
        /// 客户端请求对应的id
        /// </summary>
        [JsonPropertyName("traceid")]
        public string Traceid { get; set; } = string.Empty;

        /// <summary>
        /// 变量未来扩展字段
        /// </summary>
        [JsonPropertyName("var")]
        public string Var { get; set; } = string.Empty;

        /// <summary>
        /// 处理该客户端行情请求服务器cip
        /// </summary>
        [JsonPropertyName("serverip")]
        public string Serverip { get; set; } = string.Empty;

        /// <summary>
        /// 统计个数：表示这条log包含请求的统计次数，一般上报为1（有聚合行为的上报时，1条log会包含多条请求，便于统计分析时，
        /// 需要作总数的统计）；无聚合上报log时全部请求会上报，也没必要请求合并，如果某次请求失败是可上报为0不统计
        /// </summary>
        [JsonPropertyName("totalCount")]
        public int TotalCount { get; set; }

        /// <summary>
        /// log的写入时间（字符串yyyyMMdd HH: mm: ss:SSS，精确到毫秒，utc+8北京时间），由于elk本身的log记录里已经有精确到毫秒的时间戳，ts_epoch 是脚本执行离开时间
        /// </summary>
        [JsonPropertyName("log_time")]
        public string LogTime { get; set; }

        /// <summary>
        /// uid 
        /// </summary>
        [JsonPropertyName("uid")]
        public string Uid { get; set; } = string.Empty;

        /// <summary>
        /// 客户端上报行情服务器cip
        /// </summary>
        [JsonPropertyName("cip")]
        public string Cip { get; set; } = string.Empty;

        /// <summary>
        /// 外部IP
        /// </summary>
        [JsonPropertyName("x-real-ip")]
        public string XRealIp { get; set; } = string.Empty;

        /// <summary>
        /// 兼用字段 表示是否线上环境上报
        /// </summary>
        [JsonPropertyName("nts")]
        public string Nts { get; set; } = string.Empty;

        /// <summary>
        /// 用户所在国家
        /// </summary>
        [JsonPropertyName("elk_country")]
        public string ElkCountry { get; set; } = string.Empty;
        /// <summary>
        ///用户所在所在省份
        /// </summary>
        [JsonPropertyName("elk_province")]
        public string ElkProvince { get; set; } = string.Empty;
        /// <summary>
        /// 用户所在城市
        /// </summary>
        [JsonPropertyName("elk_city")]
        public string ElkCity { get; set; } = string.Empty;
        /// <summary>
        /// 用户所在运营商
        /// </summary>
        [JsonPropertyName("elk_isp")]
        public string ElkIsp { get; set; } = string.Empty;

        /// <summary>
        /// 链路详情毫秒
        /// </summary>
        [JsonIgnore]
        public IELKTraceTime TraceTime { get; set; }
        /// <summary>
        /// WEB客户端传递给服务器时间 - 行情服务器到达时间
        /// </summary>
        [JsonPropertyName("t7_6")]
        public double T76 { get; set; }

        /// <summary>
        /// 行情服务器到达时间 - 行情服务器选择session时间
        /// </summary>
        [JsonPropertyName("t6_5")]
        public double T65 { get; set; }

        /// <summary>
        /// 行情服务器选择session时间 - 行情服务器获取会话时间
        /// </summary>
        [JsonPropertyName("t5_4")]
        public double T54 { get; set; }

        /// <summary>
        /// 行情服务器 获取会话时间 - 行情服务器发送请求时间
        /// </summary>
        [JsonPropertyName("t4_3")]
        public double T43 { get; set; }

        /// <summary>
        /// 行情服务器发送请求时间 - 行情服务器收到响应时间
        /// </summary>
        [JsonPropertyName("t3_2")]
        public double T32 { get; set; }

        /// <summary>
        /// WEB客户端传递给服务器时间 - 行情服务器返回行情数据出来时间(总时间)
        /// </summary>
        [JsonPropertyName("t7_1")]
        public double T71 { get; set; }

        /// <summary>
        /// 行情服务器返回行情数据出来时间 - 行情服务器到达时间
        /// </summary>
        [JsonPropertyName("t6_1")]
        public double T61 { get; set; }

        /// <summary>
        /// 行情服务器返回行情数据出来时间 - 行情服务器选择session时间
        /// </summary>
        [JsonPropertyName("t5_1")]
        public double T51 { get; set; }

        /// <summary>
        /// 行情服务器返回行情数据出来时间 - 行情服务器获取会话时间
        /// </summary>
        [JsonPropertyName("t4_1")]
        public double T41 { get; set; }

        /// <summary>
        /// 行情服务器返回行情数据出来时间 - 行情服务器发送请求时间
        /// </summary>
        [JsonPropertyName("t3_1")]
        public double T31 { get; set; }

        /// <summary>
        /// 行情服务器返回行情数据出来时间 - 行情服务器收到响应时间
        /// </summary>
        [JsonPropertyName("t2_1")]
        public double T21 { get; set; }
    }
}

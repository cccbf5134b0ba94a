using System.Text.Json;
using System.Text.Json.Serialization;

namespace Product.B2B
{
    /// <summary>
    /// 交易通消息类
    /// </summary>
    public class IntradeRequestData
    {
        /// <summary>
        /// 请求信息
        /// </summary>
        [JsonPropertyName("standard"), Newtonsoft.Json.JsonProperty("standard")]
        public object StandardData { get; set; }

        /// <summary>
        /// 扩展信息
        /// </summary>
        [JsonPropertyName("extra"), Newtonsoft.Json.JsonProperty("extra")]
        public object ExtraData { get; set; }

        /// <summary>
        /// 消息唯一标识
        /// </summary>
        [JsonPropertyName("local"), Newtonsoft.Json.JsonProperty("local")]
        public object LocalData { get; set; }
    }

    /// <summary>
    /// 消息标准请求体
    /// </summary>
    public class IntradeStandardData
    {
        /// <summary>
        /// 指令类型
        /// </summary>
        [JsonPropertyName("reqtype"), Newtonsoft.Json.JsonProperty("reqtype")]
        public string Reqtype { get; set; }

        /// <summary>
        /// 是否刷新权限
        /// </summary>
        [JsonPropertyName("refresh"), Newtonsoft.Json.JsonProperty("refresh")]
        public string Refresh { get; set; }

        /// <summary>
        /// 消息数据
        /// </summary>
        [JsonPropertyName("cachedata"), Newtonsoft.Json.JsonProperty("cachedata")]
        public string Cachedata { get; set; }
    }


    /// <summary>
    /// 消息明确标注请求体
    /// </summary>
    public class IntradeExtraData
    {
        /// <summary>
        /// 指令
        /// </summary>
        [JsonPropertyName("cmd"), Newtonsoft.Json.JsonProperty("cmd")]
        public string Command { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonPropertyName("type"), Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// 业务模式
        /// </summary>
        [JsonPropertyName("mode"), Newtonsoft.Json.JsonProperty("mode")]
        public string Mode { get; set; }
    }

    /// <summary>
    /// 消息本地标注数据体
    /// </summary>
    public class IntradeLocalData
    {
        /// <summary>
        /// 先匹配指令，再匹配对应的请求的Id 
        /// <para>指令 - key  组合唯一性  <see  langword="requestid"/> - val 消息请求Id，可以随机字符串生产</para>
        /// </summary>
        [JsonPropertyName("requestid"), Newtonsoft.Json.JsonProperty("requestid")]
        public string RequestID { get; set; }
    }

    /// <summary>
    /// B2B消息平台消息回复
    /// </summary>
    public class IntradeReply
    {
        /// <summary>
        /// B2B消息回复消息体
        /// </summary>
        [JsonPropertyName("reply"), Newtonsoft.Json.JsonProperty("reply")]
        public IntradeReplyData ReplyData { get; set; }
    }

    /// <summary>
    /// B2B消息平台消息回复消息
    /// </summary>
    public class IntradeReplyData
    {
        /// <summary>
        /// 请求Id
        /// </summary>
        [JsonPropertyName("requestid"), Newtonsoft.Json.JsonProperty("requestid")]
        public string RequestID { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        [JsonPropertyName("zjzh"), Newtonsoft.Json.JsonProperty("zjzh")]
        public string Account { get; set; }

        /// <summary>
        /// 请求指令
        /// </summary>
        [JsonPropertyName("cmd"), Newtonsoft.Json.JsonProperty("cmd")]
        public string Command { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonPropertyName("type"), Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// 业务模式
        /// </summary>
        [JsonPropertyName("mode"), Newtonsoft.Json.JsonProperty("mode")]
        public string Mode { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        [JsonPropertyName("cxtype"), Newtonsoft.Json.JsonProperty("cxtype")]
        public string CxType { get; set; }

        /// <summary>
        /// 当前面向
        /// </summary>
        [JsonPropertyName("curtab"), Newtonsoft.Json.JsonProperty("curtab")]
        public string Curtab { get; set; }
    }
}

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
        [JsonPropertyName("standard")]
        public object StandardData { get; set; }

        /// <summary>
        /// 扩展信息
        /// </summary>
        [JsonPropertyName("extra")]
        public object ExtraData { get; set; }

        /// <summary>
        /// 消息唯一标识
        /// </summary>
        [JsonPropertyName("local")]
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
        [JsonPropertyName("reqtype")]
        public string Reqtype { get; set; }

        /// <summary>
        /// 是否刷新权限
        /// </summary>
        [JsonPropertyName("refresh")]
        public string Refresh { get; set; }

        /// <summary>
        /// 消息数据
        /// </summary>
        [JsonPropertyName("cachedata")]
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
        [JsonPropertyName("cmd")]
        public string Command { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonPropertyName("type")]
        public string Type { get; set; }

        /// <summary>
        /// 业务模式
        /// </summary>
        [JsonPropertyName("mode")]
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
        [JsonPropertyName("requestid")]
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
        [JsonPropertyName("requestid")]
        public string RequestID { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        [JsonPropertyName("zjzh")]
        public string Account { get; set; }

        /// <summary>
        /// 请求指令
        /// </summary>
        [JsonPropertyName("cmd")]
        public string Command { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonPropertyName("type")]
        public string Type { get; set; }

        /// <summary>
        /// 业务模式
        /// </summary>
        [JsonPropertyName("mode")]
        public string Mode { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        [JsonPropertyName("cxtype")]
        public string CxType { get; set; }

        /// <summary>
        /// 当前面向
        /// </summary>
        [JsonPropertyName("curtab")]
        public string Curtab { get; set; }
    }
}

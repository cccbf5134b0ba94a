/*
 * Holds the configuration returned by the server for tracked-event upload: a result flag, the
 * upload switch, batch size, upload interval, pull interval, data expiry and a list of events to
 * skip. Several reserved fields are typed as object, so they accept any JSON value. The two static
 * values give callers something to compare flag and upload against.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Product.B2B.BehaviorAnalysis
{
    /// <summary>
    /// With System.Text.Json, a property that is absent from the JSON keeps its initializer. So
    /// PullMinute falls back to 1, BehaviorCacheSize to 30, UploadIntervalSecond to 30, and
    /// NoNeedEvents to an empty list. A property sent explicitly as null becomes null instead.
    /// Because flag and upload are int? with no initializer, a missing value stays null and never
    /// equals SucceedFlag or EnableUploadFlag. That keeps it apart from a real 0.
    /// </summary>
    public class BehaviorConfig
    {
        /// <summary>
        /// 配置成功标识1
        /// </summary>
        public static readonly int SucceedFlag = 1;
        /// <summary>
        /// 默认上传标识1(故意修改为可空，避免和默认值混乱)
        /// </summary>
        public static readonly int? EnableUploadFlag = 1;
        /// <summary>
        /// 配置结果标识
        /// </summary>
        [JsonPropertyName("flag")]
        public int? flag { get; set; }
        /// <summary>
        /// 配置返回的消息，可以无，无的时候返回Null值
        /// </summary>
        [JsonPropertyName("msg")]
        public string msg { get; set; }
        /// <summary>
        ///拉取的间隔时间（分钟）
        /// </summary>
        [JsonPropertyName("pullminute")]
        public int? PullMinute { get; set; } = 1;
        /// <summary>
        /// 预留字段
        /// </summary>
        [JsonPropertyName("fileurl")]
        public object fileurl { get; set; }

        /// <summary>
        /// 预留字段
        /// </summary>
        [JsonPropertyName("forceupString")]
        public object forceupString { get; set; }
        /// <summary>
        /// 预留字段
        /// </summary>
        [JsonPropertyName("description")]
        public object description { get; set; }

        /// <summary>
        /// 预留字段
        /// </summary>
        [JsonPropertyName("time")]
        public object time { get; set; }

        /// <summary>
        /// 预留字段
        /// </summary>
        [JsonPropertyName("version")]
        public object version { get; set; }
        /// <summary>
        /// 是否启用埋点上传(1:启用埋点上传、2:关闭埋点上传(关闭的话本地后续准备上传的埋点直接清理不执行上传操作))
        /// 故意修改为可空，避免后台配置为接口默认值的时候混淆
        /// </summary>
        [JsonPropertyName("upload")]
        public int? upload { get; set; }
        /// <summary>
        /// 上传埋点数---batchsize
        /// </summary>
        [JsonPropertyName("batchsize")]
        public int? BehaviorCacheSize { get; set; } = 30;

        /// <summary>
        /// 预留字段
        /// </summary>
        [JsonPropertyName("appkey")]
        public object appkey { get; set; }

        /// <summary>
        /// 上传埋点间隔时间-30s---batchinterval
        /// </summary>
        [JsonPropertyName("batchinterval")]
        public int? UploadIntervalSecond { get; set; } = 30;

        /// <summary>
        /// 系统当前时间
        /// </summary>
        [JsonPropertyName("systemtime")]
        public string systemtime { get; set; }
        /// <summary>
        /// 供应端数据过期时间,单位小时
        /// </summary>
        [JsonPropertyName("dataexpire")]
        public int? DataExpire { get; set; }

        /// <summary>
        /// 不需要的事件
        /// </summary>
        [JsonPropertyName("noNeedEvents")]
        public List<string> NoNeedEvents { get; set; } = new List<string>();

        /// <summary>
        /// Gives a one-line summary for logs. It covers nine fields and leaves out PullMinute,
        /// systemtime, NoNeedEvents, appkey, time and version.
        /// </summary>
        public override string ToString()
        {
            // string.Format writes a null argument as empty text. So a missing flag shows as
            // "flag:," and an object field shows its ToString result.
            return string.Format("flag:{0},msg:{1},fileurl:{2},forceupString:{3},description:{4},upload:{5},UploadIntervalSecond:{6},BehaviorCacheSize:{7},DataExpire:{8}"
                , this.flag, this.msg, this.fileurl, this.forceupString, this.description, this.upload, UploadIntervalSecond, BehaviorCacheSize, DataExpire);
        }
    }
}

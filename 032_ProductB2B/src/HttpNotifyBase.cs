/*
 * Shared base for the notify clients: it holds the server address and a table from route keys to
 * relative paths, and builds full request URLs from them. Subclasses and passport settings can
 * replace individual paths. A subclass sets its own route overrides first and then calls
 * InitHttpClient, so passport values, applied last, win. The rest of the file declares the JSON
 * shapes the server returns and the message payload used when building display HTML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B
{
    class HttpNotifyBase
    {
        //枢纽内部服务
        protected const string PushForumUrl = "PushForumUrl";
        protected const string PushForumUserUrl = "PushForumUserUrl";
        protected const string PushMessageUrl = "PushMessageUrl";
        protected const string PushMessageHisUrl = "PushMessageHisUrl";
        protected const string PushMessageReadedUrl = "PushMessageReadedUrl";
        protected const string PushMessageUnreadNumUrl = "PushMessageUnreadNumUrl";
        protected const string PushMessageReadSucceedUrl = "PushMessageReadSucceedUrl";
        protected const string PushMessageContentUrl = "PushMessageContentUrl";
        protected const string PushMessageClearorpromptUrl = "PushMessageClearorpromptUrl";
        protected const string PushMessageIspromptUrl = "PushMessageIspromptUrl";
        protected const string PushRegisterrTokenUrl = "PushUserTokenUrl";

        /// <summary>
        /// Login identity that subclasses place in their requests; it stays empty until SetUserId
        /// is called.
        /// </summary>
        protected string UserId { get; set; } = "";

        //外部服务的地址
        public string HTTPServerAddress { get; }
        //路由请求地址
        private Dictionary<string, string> HttpPushServerDictionary = new Dictionary<string, string>()
        {
            { PushForumUrl , "msgs/forum/infolist"},
            { PushForumUserUrl , "msgs/user/forum"},
            { PushMessageUrl , "msgs/search"},
            { PushMessageHisUrl , "msgs/search"},
            { PushMessageReadedUrl , "msgs/read"},
            { PushMessageUnreadNumUrl , "msgs/read/stats"},
            { PushMessageReadSucceedUrl , "msgs/received"},
            { PushMessageContentUrl , "msgs/content"},
            { PushMessageClearorpromptUrl , "msgs/forum/clearorprompt"},
            { PushMessageIspromptUrl , "msgs/forum/isprompt"},
            { PushRegisterrTokenUrl , "msgs/api/register"}
        };

        /// <summary>
        /// A null address becomes empty, and URLs then consist of the relative path alone.
        /// </summary>
        public HttpNotifyBase(string serverAddress)
        {
            HTTPServerAddress = serverAddress ?? "";
        }

        /// <summary>
        /// Address and path are joined with no separator, so the address must end with '/'. For
        /// example, "base/" and PushMessageUrl give "base/msgs/search". An unknown key returns an
        /// empty string, not the bare address.
        /// </summary>
        protected string GetHttpServerUrl(string serverName)
        {
            if (HttpPushServerDictionary.ContainsKey(serverName))
                return HTTPServerAddress + HttpPushServerDictionary[serverName];
            else
                return "";
        }

        /// <summary>
        /// Only replaces existing entries: unknown keys and empty paths are ignored, so the table
        /// never gains new routes.
        /// </summary>
        protected void SetHttpServerUrl(string serverName, string serverUrl)
        {
            if (!string.IsNullOrEmpty(serverUrl) && HttpPushServerDictionary.ContainsKey(serverName))
                HttpPushServerDictionary[serverName] = serverUrl;
        }

        /// <summary>
        /// Applies each key/path pair from the passport's HTTP settings on top of the current
        /// table. A null or empty set leaves the table unchanged.
        /// </summary>
        protected void InitHttpClient()
        {
            var his = PassportParser.Current.HttpClientServer;
            if (his != null && his.Any())
            {
                foreach (var it in his)
                {
                    SetHttpServerUrl(it.Key, it.Value);
                }
            }
        }
    }

    /// <summary>
    /// Top-level wrapper of a forum-list reply; Data holds the root forums.
    /// </summary>
    public class MessageTypeData
    {
        [JsonPropertyName("data")]
        public List<MessageTypeDataItem> Data { get; set; }
    }

    /// <summary>
    /// One forum node whose Cforum holds its child forums, which NpmGetForumData flattens. Counts
    /// and times arrive as strings. UnreadNum and UpdateTime default to empty rather than null.
    /// </summary>
    public class MessageTypeDataItem
    {
        [JsonPropertyName("appCode")]
        public string AppCode { get; set; }

        [JsonPropertyName("cforum")]
        public List<MessageTypeDataItem> Cforum { get; set; }

        [JsonPropertyName("fid")]
        public string FId { get; set; }

        [JsonPropertyName("fname")]
        public string FName { get; set; }

        [JsonPropertyName("id")]
        public string ID { get; set; }

        [JsonPropertyName("inputTime")]
        public string InputTime { get; set; }

        [JsonPropertyName("number")]
        public string Number { get; set; }

        [JsonPropertyName("path")]
        public string Path { get; set; }

        [JsonPropertyName("pid")]
        public string Pid { get; set; }

        [JsonPropertyName("unreadNum")]
        public string UnreadNum { get; set; } = string.Empty;

        [JsonPropertyName("updateTime")]
        public string UpdateTime { get; set; } = string.Empty;
    }

    //B2B的消息数据格式
    class ForumDataResult
    {
        /// <summary>
        /// Unlike MessageTypeDataItem, these properties carry no JSON name attributes, and cforum
        /// is a single string rather than a nested list.
        /// </summary>
        public string appcode { get; set; } = string.Empty;
        public string cforum { get; set; } = string.Empty;
        public string fid { get; set; } = string.Empty;
        public string fname { get; set; } = string.Empty;
        public string id { get; set; } = string.Empty;
        public string inputTime { get; set; } = string.Empty;
        public string path { get; set; } = string.Empty;
        public string pid { get; set; } = string.Empty;
        public string unreadNum { get; set; } = string.Empty;
        public string updateTime { get; set; } = string.Empty;
    }

    //b2b的消息数据结构
    class B2BDataResult
    {
        //完整的json数据
        public string annex { get; set; } = string.Empty;
        /// <summary>
        /// Every string field defaults to empty; createtime, read and receivertype are numeric and
        /// default to zero.
        /// </summary>
        public string appcode { get; set; } = string.Empty;
        public string author { get; set; } = string.Empty;
        //内容
        public string content { get; set; } = string.Empty;
        //文件MD5
        public string cv { get; set; } = string.Empty;
        //windows执行参数
        public string express { get; set; } = string.Empty;
        //保留字段
        public string ext { get; set; } = string.Empty;
        //论坛ID
        public string forum { get; set; } = string.Empty;
        public string guid { get; set; } = string.Empty;
        public string intro { get; set; } = string.Empty;
        public string level { get; set; } = string.Empty;
        public long createtime { get; set; }
        //消息id
        public string msgid { get; set; } = string.Empty;
        public int read { get; set; }
        public int receivertype { get; set; }
        public string rid { get; set; } = string.Empty;
        public string source { get; set; } = string.Empty;
        public string title { get; set; } = string.Empty;
    }

    /// <summary>
    /// Carries a code/msg pair next to the message fields, which PushMessageReceiveContent lacks.
    /// </summary>
    public class PushMessageReceive
    {
        public string msgId { get; set; }
        public string title { get; set; }
        public string sender { get; set; }
        public long createTime { get; set; }
        public string content { get; set; }
        public string msgType { get; set; }
        public string ext { get; set; }
        public int code { get; set; }
        public string msg { get; set; }
    }

    /// <summary>
    /// Message detail payload; ChangeHtmlContent reads its content and title to build the displayed
    /// page.
    /// </summary>
    public class PushMessageReceiveContent
    {
        public string source { get; set; }
        public string forum { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string cv { get; set; }
        public string express { get; set; }
        public long createTime { get; set; }
        public string intro { get; set; }
        public string shareurl { get; set; }
    }
}

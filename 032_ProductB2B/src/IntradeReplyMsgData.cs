using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Product.B2B
{
    /// <summary>
    /// The body of an order-client reply whose data a request reads: the reply's head
    /// (IntradeReplyData) with its return code, which is "0" when the request went through.
    /// </summary>
    public class IntradeReplyMsgData : IntradeReplyData
    {
        [JsonPropertyName("retcode")]
        public string RetCode { get; set; }
    }

    /// <summary>
    /// An order-client reply packet read as the body type T (the "reply" of IntradeReply). JsonParser
    /// reads with Newtonsoft, which matches names regardless of case but takes no JsonPropertyName,
    /// so a name that differs from its property also carries Newtonsoft's attribute.
    /// </summary>
    public class IntradeGenericReply<T> where T : IntradeReplyMsgData
    {
        [JsonPropertyName("reply"), Newtonsoft.Json.JsonProperty("reply")]
        public T ReplyData { get; set; }
    }

    /// <summary>
    /// A reply's table: one row a line, each column by its order-client id ("xd_2102").
    /// </summary>
    public class IntradeReplyTableData
    {
        [JsonPropertyName("items"), Newtonsoft.Json.JsonProperty("items")]
        public List<Dictionary<string, string>> TableItems { get; set; }
    }

    /// <summary>
    /// The reply to the new-stock query: how many new issues there are today.
    /// </summary>
    public class NewEpisodesOnlyReplyData : IntradeReplyMsgData
    {
        [JsonPropertyName("count")]
        public string Count { get; set; }
    }

    /// <summary>
    /// The reply to the account-resource query; its callers read only the head and return code.
    /// </summary>
    public class AccountResourceReplyData : IntradeReplyMsgData
    {
    }
}

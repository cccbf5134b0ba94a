/*
 * Shape of a pop-up message push. The protocol arrives as a JSON string and is kept raw in
 * StrProtocol; Protocol has no JSON name attribute and is filled afterwards by
 * PopUpMsgParserStrategy from that string.
 */
using Weldalio.PPC.PushDataModel;
using System.Text.Json.Serialization;

namespace Weldalio.PPC
{
    public class PopUpMessageInfo : IParseData
    {
        [JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonPropertyName("alert")]
        public string Alert { get; set; }

        [JsonPropertyName("notify_id")]
        public string NotifyID { get; set; }

        [JsonPropertyName("small_pic")]
        public string SmallPicture { get; set; }

        [JsonPropertyName("big_pic")]
        public string BigPicture { get; set; }

        /// <summary>
        /// Declared as object, so System.Text.Json keeps whatever custom_key holds as a
        /// JsonElement.
        /// </summary>
        [JsonPropertyName("custom_key")]
        public object CustomKey { get; set; }

        [JsonPropertyName("protocol")]
        public string StrProtocol { get; set; }

        public PopUpMsgProtocolInfo Protocol { get; set; }
    }

    public class PopUpMsgProtocolInfo
    {
        [JsonPropertyName("url")]
        public string Url { get; set; }
    }

}

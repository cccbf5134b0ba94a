/*
 * Adds widget-level fields (page, widget, business, message) on top of the user fields, plus a
 * generic wrapper for extra data. Each constructor records the current page path from BratenorData
 * at the moment of construction.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.Apm
{
    public class WidgetStatisticInfo : BaseStatisInfo
    {
        [JsonPropertyName("pageid")]
        public string PageId { get; set; } = string.Empty;
        [JsonPropertyName("widgetname")]
        public string WidgetName { get; set; } = string.Empty;
        [JsonPropertyName("business")]
        public string Business { get; set; } = string.Empty;
        [JsonPropertyName("message")]
        public string Message { get; set; } = string.Empty;

        public WidgetStatisticInfo() : base()
        {
            PageId = BratenorData.GetCurPath();
        }

        /// <summary>
        /// The parameters shadow the properties, hence the this. qualifiers. PageId is still taken
        /// from the current path, not passed in.
        /// </summary>
        public WidgetStatisticInfo(string WidgetName, string Business, string Message) : base()
        {
            PageId = BratenorData.GetCurPath();
            this.WidgetName = WidgetName;
            this.Business = Business;
            this.Message = Message;
        }

    }

    public class ExtraMessage<ExtraInfoT>
    {
        [JsonPropertyName("info")]
        public ExtraInfoT ExtraInfo { get; set; }

    }
}

using System.Text.Json.Serialization;

namespace CefApi
{
    /// <summary>
    /// The user's realtime data rights by market, as WebTradeDispatch.getPermission hands them to a
    /// trading page (JSON).
    /// </summary>
    public class PremissionData
    {
        public PremissionType CN { get; set; }

        public PremissionType HK { get; set; }

        public PremissionType US { get; set; }
    }

    /// <summary>
    /// Whether a right is held. The lower-case names are what the page reads, so they are written
    /// as text.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum PremissionType
    {
        valid,
        invalid,
    }
}

/*
 * Carries the id from an agent chat room change push, empty when the property is absent.
 */
using System.Text.Json.Serialization;

namespace Weldalio.PPC
{
    public class AgentChatRoomDataChangeData : IParseData
    {
        [JsonPropertyName("id")]
        public string ID { get; set; } = string.Empty;
    }
}

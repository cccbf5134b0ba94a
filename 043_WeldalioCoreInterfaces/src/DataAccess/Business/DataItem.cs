using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// One entry of a key-reminders reply: every property of the entry, kept by its JSON name.
    /// </summary>
    public class DataItem
    {
        [JsonExtensionData]
        public Dictionary<string, JsonElement> Values { get; set; } = new Dictionary<string, JsonElement>();
    }
}

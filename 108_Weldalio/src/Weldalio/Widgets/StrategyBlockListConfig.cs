/*
 * Deserializes the "blocks" list; the initializer leaves an empty list when the key is absent.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets
{
    public class StrategyBlockListConfig
    {
        [JsonPropertyName("blocks")]
        public List<BlockItemConfig> Blocks { get; set; } = new List<BlockItemConfig>();
    }
}

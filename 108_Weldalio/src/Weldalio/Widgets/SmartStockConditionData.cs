/*
 * Wraps the JSON "tree" array: the top-level nodes of the smart stock condition hierarchy.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets
{
    public class SmartStockConditionData
    {
        [JsonPropertyName("tree")]
        public List<SmartStockConditionTree> Tree { get; set; }
    }
}

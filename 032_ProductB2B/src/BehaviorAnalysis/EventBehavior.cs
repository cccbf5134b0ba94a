/*
 * Generic UI event tagged "pc_hq_common"; the parameterless constructor lets XmlSerializer
 * recreate cached items.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System.Text.Json.Serialization;

namespace Product.B2B.BehaviorAnalysis
{
    public class EventBehavior : BaseBehavior
    {
        [JsonPropertyName("event")]
        public override string @event { get; set; } = "pc_hq_common";
        public EventBehavior(BratenorModel originalData) : base(originalData)
        {

        }
        public EventBehavior()
        {
        }
    }
}

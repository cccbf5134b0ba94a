/*
 * Tags the app-closing event as "pc_end"; every other field comes from the base.
 */
using System.Text.Json.Serialization;

namespace Product.B2B.BehaviorAnalysis
{
    public class AppCloseBehavior : BaseBehavior
    {
        [JsonPropertyName("event")]
        public override string @event { get; set; } = "pc_end";
    }
}

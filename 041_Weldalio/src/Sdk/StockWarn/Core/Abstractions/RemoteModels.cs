/*
 * Data shapes for rules and trigger events as the cloud side holds them. A rule owns its security,
 * enabled flag, push frequency and a list of conditions, each carrying a condition id, index text
 * and value as strings. An event records one trigger with its id, time and text.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    public sealed class RemoteRule
    {
        public string Id { get; set; }
        public Security Security { get; set; }
        public string SecurityName { get; set; }
        public bool Enabled { get; set; }
        public WarnPushFrequency Frequency { get; set; }
        /// <summary>
        /// Starts as an empty list, so a rule built without conditions can be enumerated safely.
        /// </summary>
        public IReadOnlyList<RemoteRuleCondition> Conditions { get; set; } = new List<RemoteRuleCondition>();
    }

    public sealed class RemoteRuleCondition
    {
        public string CondId { get; set; }
        public string IndexText { get; set; }
        public string Value { get; set; }
    }

    public sealed class RemoteEvent
    {
        public string TouchId { get; set; }
        public Security Security { get; set; }
        public string SecurityName { get; set; }
        public string TouchTime { get; set; }
        public string TouchText { get; set; }
    }
}

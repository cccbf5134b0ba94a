/*
 * Bundles a user's local rules, trigger events, read states and default trigger mode; the list
 * properties start as empty lists, not null.
 */
using System.Collections.Generic;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    public sealed class LocalWarnData
    {
        public IReadOnlyList<WarnRule> Rules { get; set; } = new List<WarnRule>();
        public IReadOnlyList<WarnMessageItem> Events { get; set; } = new List<WarnMessageItem>();
        public IReadOnlyList<WarnMessageItem> ReadStatus { get; set; } = new List<WarnMessageItem>();
        public int DefaultTriggerMode { get; set; }
    }
}

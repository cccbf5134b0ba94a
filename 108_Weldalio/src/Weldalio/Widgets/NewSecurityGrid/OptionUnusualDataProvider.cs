/*
 * Caches watch item models and per-row cell models, each keyed by a long, together with a list of
 * long values and a five-field sort list.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Interface;

namespace Weldalio.Widgets.NewSecurityGrid
{
   public class OptionUnusualDataProvider
    {
        public ConcurrentDictionary<long, OptionWatchAssistItemModel> AllWatchDataCacheDic { get; set; } = new();

        public List<long> AllDateTimeList { get; set; } = new();

        /// <summary>
        /// Read-only access to a dictionary created once with the provider; inner maps are keyed by
        /// uint.
        /// </summary>
        public ConcurrentDictionary<long, ConcurrentDictionary<uint, IPaintGridCellModel>> UnusualAllDisplayedData =>
            _unusualAllDisplayedData;

        private readonly ConcurrentDictionary<long, ConcurrentDictionary<uint, IPaintGridCellModel>>
            _unusualAllDisplayedData = new();

        /// <summary>
        /// A public, mutable field, not a property, listing five fields with TimeStamp first.
        /// </summary>
        public List<Field> SortedFields = new()
        {
            QuoteFields.TimeStamp, QuoteFields.security_name, QuoteFields.open_vol, QuoteFields.rise_percentage,
            QuoteFields.unusual_type
        };
    }
}

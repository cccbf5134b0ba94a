using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    /// <summary>Where local rules, today's local messages and the read flags are kept.</summary>
    public interface IWarnStore
    {
        Task<LocalWarnData> LoadAsync();

        Task SaveRulesAsync(IReadOnlyList<WarnRule> localRules);

        /// <summary>Saves the local messages with the default trigger mode of new rules.</summary>
        Task SaveEventsAsync(IReadOnlyList<WarnMessageItem> localEvents, int defaultTriggerMode);

        /// <summary>Saves the read flags of local and remote messages alike.</summary>
        Task SaveReadStatusAsync(IReadOnlyList<WarnMessageItem> allMessages);
    }
}

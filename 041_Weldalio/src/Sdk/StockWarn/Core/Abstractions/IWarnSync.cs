using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    /// <summary>
    /// The cloud side of the warnings: remote rules, the events the cloud pushed, the push settings
    /// and the cloud's condition catalogue. Only used while IsAvailable.
    /// </summary>
    public interface IWarnSync
    {
        bool IsAvailable { get; }

        event Action AvailabilityChanged;

        Task<IReadOnlyList<RemoteRule>> FetchRulesAsync();

        /// <summary>Adds a rule when id is null, otherwise replaces the rule with that id.</summary>
        Task UpsertRuleAsync(string id, Security security, string securityName, IReadOnlyList<RemoteRuleCondition> conditions, int frequency);

        Task DeleteRulesAsync(IReadOnlyList<string> ids);

        Task SetRuleEnabledAsync(string id, bool enabled);

        /// <summary>The events of one calendar day.</summary>
        Task<IReadOnlyList<RemoteEvent>> FetchEventsAsync(DateTime day);

        Task<PushSettings> GetPushSettingsAsync();

        Task SetPushSettingsAsync(PushSettings settings);

        Task<IReadOnlyList<ConditionDescriptor>> GetConditionCatalogAsync();

        Task<string> GetConditionDefaultValueAsync(Security security, string condId);
    }
}

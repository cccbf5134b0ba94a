using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.App
{
    /// <summary>
    /// The warnings as the windows see them: local and remote rules grouped by security, today's
    /// messages, and the operations on both. Events are raised on the UI thread.
    /// </summary>
    public interface IWarnService
    {
        /// <summary>The trigger mode new local rules start with.</summary>
        int DefaultTriggerMode { get; set; }

        IReadOnlyList<WarnRuleGroup> Rules { get; }
        IReadOnlyList<WarnMessageGroup> Messages { get; }
        int UnreadCount { get; }

        /// <summary>The security the warn window works on.</summary>
        Security CurrentSecurity { get; set; }
        event Action<Security> CurrentSecurityChanged;

        Task StartAsync();
        Task RefreshAsync();
        Task FlushAsync();

        /// <summary>The first local rule made from the draft; null for a remote draft or no condition.</summary>
        Task<WarnRule> AddRuleAsync(WarnRuleDraft draft);
        Task UpdateRuleAsync(WarnRuleId id, WarnRuleDraft draft);
        Task SetRuleEnabledAsync(WarnRuleId id, bool enabled);
        Task RemoveRuleAsync(WarnRuleId id);
        Task ClearRulesAsync(WarnRuleFilter filter = WarnRuleFilter.All);

        Task MarkReadAsync(WarnMessageItem message);
        Task MarkSecurityReadAsync(Security security);
        Task MarkAllReadAsync();

        Task<IReadOnlyList<ConditionDescriptor>> GetConditionCatalogAsync();
        Task<string> GetConditionDefaultValueAsync(Security sec, string conditionKey);
        QuoteSnapshot GetQuoteSnapshot(Security sec);
        Task EnsureQuoteAsync(Security sec);

        Task<PushSettings> GetPushSettingsAsync();
        Task SetPushSettingsAsync(PushSettings settings);

        /// <summary>The tab the window opens on for a security (null for any).</summary>
        WarnWindowTab ResolveInitialTab(Security security = null);
        bool HasEnabledRule(Security security);

        event EventHandler<WarnRulesChangedEventArgs> RulesChanged;
        event EventHandler<WarnMessagesChangedEventArgs> MessagesChanged;
        event EventHandler<WarnTriggeredEventArgs> Triggered;
    }

    /// <summary>Which rules ClearRulesAsync removes.</summary>
    public enum WarnRuleFilter
    {
        All,
        Enabled,
        Disabled,
    }

    /// <summary>The bell: its state for a security, and the shared flash phase.</summary>
    public interface IBellService
    {
        BellState GetState(Security security);

        /// <summary>The current half of the flash cycle; all flashing bells show or hide together.</summary>
        bool FlashOn { get; }

        event EventHandler<BellStateChangedEventArgs> Changed;

        /// <summary>Raised each time the flash phase turns, while some bell flashes.</summary>
        event EventHandler FlashTick;
    }
}

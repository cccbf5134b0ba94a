/*
 * Keeps two sets of stock warning rules and triggered messages, local ones loaded from and saved
 * through IWarnStore and remote ones fetched through an optional IWarnSync, and publishes them
 * grouped by security. StartAsync has to run first: it loads local state, applies the saved read
 * flags, hands the combined rules to the monitor and then refreshes the remote side. Rule edits
 * branch on source: remote edits go to the sync service and are followed by a full refresh, while
 * local edits change the list, save it and send every rule to the monitor again. The monitor
 * reports hits through OnTriggered, which records a message, may disable a one-shot rule, raises
 * events on the UI thread and saves in the background. Read flags are matched by DedupeKey across
 * both message lists and are saved together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.App
{
    /// <summary>
    /// Public members read state under _state and return grouped snapshots built from it rather
    /// than the lists themselves, and every event goes through Marshal to the UI dispatcher.
    /// </summary>
    public sealed class WarnService : IWarnService
    {
        private readonly IWarnStore _store;
        /// <summary>
        /// May be null. Every remote path either checks it together with IsAvailable or goes
        /// through EnsureSync, so without it the service works on local data only.
        /// </summary>
        private readonly IWarnSync _sync;
        private readonly Monitor.WarnMonitor _monitor;
        private readonly IUiDispatcher _ui;
        private readonly IClock _clock;
        /// <summary>
        /// Never null after construction, because a null list becomes an empty array. OnTriggered
        /// can therefore loop over it without a check.
        /// </summary>
        private readonly IReadOnlyList<IAlertChannel> _alerts;
        private readonly IWarnText _text;
        /// <summary>
        /// Guards the five lists below. Lists are swapped whole or copied while it is held, and
        /// awaits and event invocations happen outside it.
        /// </summary>
        private readonly object _state = new object();

        private List<WarnRule> _localRules = new List<WarnRule>();
        /// <summary>
        /// Replaced as a whole on each successful rule fetch and never saved locally.
        /// </summary>
        private List<WarnRule> _remoteRules = new List<WarnRule>();
        private List<WarnMessageItem> _localMessages = new List<WarnMessageItem>();
        private List<WarnMessageItem> _remoteMessages = new List<WarnMessageItem>();
        /// <summary>
        /// Read flags loaded at start. Each refresh checks the new remote messages against this and
        /// the previous remote list, so read marks survive a refetch.
        /// </summary>
        private List<WarnMessageItem> _readSeed = new List<WarnMessageItem>();

        /// <summary>
        /// Starts as BadSecurity. The setter rejects any value Security.IsGood refuses, so it
        /// cannot return to a bad value.
        /// </summary>
        private Security _currentSecurity = Security.BadSecurity;

        /// <summary>
        /// The value 3 is kept unless the stored state carries a non-zero mode. It is saved
        /// alongside the local events in FlushAsync.
        /// </summary>
        public int DefaultTriggerMode { get; set; } = 3;

        public WarnService(IWarnStore store, IWarnSync sync, Monitor.WarnMonitor monitor, IUiDispatcher ui, IClock clock, IReadOnlyList<IAlertChannel> alerts, IWarnText text)
        {
            _store = store;
            _sync = sync;
            _monitor = monitor;
            _ui = ui;
            _clock = clock;
            _alerts = alerts ?? Array.Empty<IAlertChannel>();
            _text = text;
            // The handler discards the returned task. RefreshSafeAsync logs any failure, so an
            // availability change cannot leave an unobserved exception.
            if (_sync != null)
                _sync.AvailabilityChanged += () => _ = RefreshSafeAsync();
        }

        /// <summary>
        /// Local rules come first within each group, because Concat keeps order and GroupBy keeps
        /// first-seen order.
        /// </summary>
        public IReadOnlyList<WarnRuleGroup> Rules { get { lock (_state) return GroupRules(_localRules.Concat(_remoteRules)); } }
        /// <summary>
        /// Only today's local messages are shown, together with every remote message.
        /// </summary>
        public IReadOnlyList<WarnMessageGroup> Messages { get { lock (_state) return GroupMessages(VisibleMessages()); } }
        public int UnreadCount { get { lock (_state) return VisibleMessages().Count(m => !m.IsRead); } }

        public Security CurrentSecurity
        {
            get => _currentSecurity;
            set
            {
                if (!Security.IsGood(value)) return;
                // A duplicate assignment does not raise CurrentSecurityChanged.
                if (_currentSecurity.Equals(value)) return;
                _currentSecurity = value;
                CurrentSecurityChanged?.Invoke(value);
            }
        }

        public event Action<Security> CurrentSecurityChanged;

        /// <summary>
        /// Local lists and read flags are set before the monitor receives rules and before events
        /// fire, so listeners see the loaded state. The remote refresh comes last and triggers a
        /// second monitor update and a second pair of events.
        /// </summary>
        public async System.Threading.Tasks.Task StartAsync()
        {
            var local = await _store.LoadAsync().ConfigureAwait(false);
            lock (_state)
            {
                _localRules = local.Rules.ToList();
                _localMessages = local.Events.ToList();
                if (local.DefaultTriggerMode != 0) DefaultTriggerMode = local.DefaultTriggerMode;
                _readSeed = local.ReadStatus.ToList();
                // Only local messages are marked here; remote messages get the seed applied when
                // RefreshAsync fetches them.
                ApplyReadStatus(_localMessages, _readSeed);
            }
            await _monitor.UpdateRulesAsync(SnapshotAllRules()).ConfigureAwait(false);
            RaiseRulesChanged();
            RaiseMessagesChanged();

            await RefreshAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The two fetches fail independently: a rule fetch error keeps the old remote rules and
        /// still lets the event fetch run. The monitor update and both events run even when sync is
        /// absent or unavailable, so this also re-publishes local changes.
        /// </summary>
        public async System.Threading.Tasks.Task RefreshAsync()
        {
            if (_sync != null && _sync.IsAvailable)
            {
                try
                {
                    var remoteRules = (await _sync.FetchRulesAsync().ConfigureAwait(false)).Select(MapRemoteRule).ToList();
                    lock (_state) _remoteRules = remoteRules;
                }
                catch (Exception ex) { LogSwallow("FetchRules", ex); }

                try
                {
                    // Only events for the clock's current date are requested.
                    var remoteMsgs = (await _sync.FetchEventsAsync(_clock.Now.Date).ConfigureAwait(false)).Select(MapRemoteEvent).ToList();
                    lock (_state)
                    {
                        // Flags come from the previous remote list plus the startup seed. For
                        // example, a message marked read before a restart stays read after the new
                        // list replaces the old one.
                        ApplyReadStatus(remoteMsgs, _remoteMessages.Concat(_readSeed));
                        _remoteMessages = remoteMsgs;
                    }
                }
                catch (Exception ex) { LogSwallow("FetchEvents", ex); }
            }
            await _monitor.UpdateRulesAsync(SnapshotAllRules()).ConfigureAwait(false);
            RaiseRulesChanged();
            RaiseMessagesChanged();
        }

        private async System.Threading.Tasks.Task RefreshSafeAsync()
        {
            try { await RefreshAsync().ConfigureAwait(false); }
            catch (Exception ex) { LogSwallow("RefreshOnAvailabilityChanged", ex); }
        }

        /// <summary>
        /// The lists are copied under the lock and written outside it. Local messages are saved
        /// with the default mode, and read status is saved for local and remote messages together.
        /// </summary>
        public async System.Threading.Tasks.Task FlushAsync()
        {
            List<WarnRule> localRules;
            List<WarnMessageItem> localMsgs, allMsgs;
            int defMode;
            lock (_state)
            {
                localRules = _localRules.ToList();
                localMsgs = _localMessages.ToList();
                allMsgs = _localMessages.Concat(_remoteMessages).ToList();
                defMode = DefaultTriggerMode;
            }

            await _store.SaveRulesAsync(localRules).ConfigureAwait(false);
            await _store.SaveEventsAsync(localMsgs, defMode).ConfigureAwait(false);
            await _store.SaveReadStatusAsync(allMsgs).ConfigureAwait(false);
        }

        /// <summary>
        /// A remote draft is sent as one rule with all its conditions and returns null, because its
        /// id is only known after the refresh. A local draft becomes one rule per condition: three
        /// conditions add three rules and return the first, and an empty condition list adds
        /// nothing and returns null.
        /// </summary>
        public async System.Threading.Tasks.Task<WarnRule> AddRuleAsync(WarnRuleDraft draft)
        {
            if (draft.Source == WarnSource.Remote)
            {
                // EnsureSync throws InvalidOperationException when no sync service was supplied.
                await EnsureSync().UpsertRuleAsync(null, draft.Security, NameOf(draft.Security),
                    draft.Conditions.Select(c => new RemoteRuleCondition { CondId = c.Key, Value = c.Value }).ToList(), (int)draft.Frequency).ConfigureAwait(false);
                await RefreshAsync().ConfigureAwait(false);
                return null;
            }
            WarnRule first = null;
            lock (_state)
            {
                foreach (var c in draft.Conditions)
                {
                    var r = NewLocalRule(draft.Security, c, draft.TriggerMode);
                    _localRules.Add(r);
                    first = first ?? r;
                }
            }
            await PersistLocalAndRemonitor().ConfigureAwait(false);
            RaiseRulesChanged();
            return first;
        }

        /// <summary>
        /// For local ids the old rule is removed and replaced by new rules with fresh Guid ids, so
        /// the given id no longer exists afterwards.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateRuleAsync(WarnRuleId id, WarnRuleDraft draft)
        {
            if (id.Source == WarnSource.Remote)
            {
                await EnsureSync().UpsertRuleAsync(id.Value, draft.Security, NameOf(draft.Security),
                    draft.Conditions.Select(c => new RemoteRuleCondition { CondId = c.Key, Value = c.Value }).ToList(), (int)draft.Frequency).ConfigureAwait(false);
                await RefreshAsync().ConfigureAwait(false);
                return;
            }
            lock (_state)
            {
                _localRules.RemoveAll(r => r.Id.Equals(id));
                foreach (var c in draft.Conditions)
                    _localRules.Add(NewLocalRule(draft.Security, c, draft.TriggerMode));
            }
            await PersistLocalAndRemonitor().ConfigureAwait(false);
            RaiseRulesChanged();
        }

        public async System.Threading.Tasks.Task SetRuleEnabledAsync(WarnRuleId id, bool enabled)
        {
            if (id.Source == WarnSource.Remote)
            {
                await EnsureSync().SetRuleEnabledAsync(id.Value, enabled).ConfigureAwait(false);
                await RefreshAsync().ConfigureAwait(false);
                return;
            }
            lock (_state)
            {
                // An unknown id changes nothing, yet the rules are still saved and re-sent to the
                // monitor.
                var r = _localRules.FirstOrDefault(x => x.Id.Equals(id));
                if (r != null) r.Enabled = enabled;
            }
            await PersistLocalAndRemonitor().ConfigureAwait(false);
            RaiseRulesChanged();
        }

        public async System.Threading.Tasks.Task RemoveRuleAsync(WarnRuleId id)
        {
            if (id.Source == WarnSource.Remote)
            {
                await EnsureSync().DeleteRulesAsync(new[] { id.Value }).ConfigureAwait(false);
                await RefreshAsync().ConfigureAwait(false);
                return;
            }
            lock (_state) _localRules.RemoveAll(r => r.Id.Equals(id));
            await PersistLocalAndRemonitor().ConfigureAwait(false);
            RaiseRulesChanged();
        }

        /// <summary>
        /// The All filter matches every rule, Enabled matches enabled rules and Disabled matches
        /// disabled ones. Any other filter value matches nothing.
        /// </summary>
        public async System.Threading.Tasks.Task ClearRulesAsync(WarnRuleFilter filter = WarnRuleFilter.All)
        {
            Func<WarnRule, bool> match = r => filter == WarnRuleFilter.All ? true
                : filter == WarnRuleFilter.Enabled ? r.Enabled : filter == WarnRuleFilter.Disabled && !r.Enabled;
            List<string> remoteIds;
            lock (_state)
            {
                _localRules.RemoveAll(r => match(r));
                remoteIds = _remoteRules.Where(r => match(r)).Select(r => r.Id.Value).ToList();
            }
            // When sync is unavailable the remote delete is skipped without error. The refresh
            // then keeps or reloads the remote rules, so they stay.
            if (remoteIds.Count > 0 && _sync != null && _sync.IsAvailable)
                await _sync.DeleteRulesAsync(remoteIds).ConfigureAwait(false);
            await PersistLocalAndRemonitor().ConfigureAwait(false);
            await RefreshAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Every message with the same DedupeKey, local or remote, is marked, so duplicates of one
        /// event are cleared together. The readStatusOnly flag tells listeners that only read flags
        /// changed.
        /// </summary>
        public System.Threading.Tasks.Task MarkReadAsync(WarnMessageItem message)
        {
            if (message == null) return System.Threading.Tasks.Task.CompletedTask;
            var key = message.DedupeKey;
            lock (_state)
            {
                foreach (var m in _localMessages.Concat(_remoteMessages))
                    if (m.DedupeKey == key) m.IsRead = true;
            }
            RaiseMessagesChanged(readStatusOnly: true);
            return FlushReadAsync();
        }

        /// <summary>
        /// Messages are matched with the == operator on Security, the same way the rule lookups do.
        /// </summary>
        public System.Threading.Tasks.Task MarkSecurityReadAsync(Security security)
        {
            lock (_state)
            {
                foreach (var m in _localMessages.Concat(_remoteMessages))
                    if (m.Security == security) m.IsRead = true;
            }
            RaiseMessagesChanged();
            return FlushReadAsync();
        }

        public System.Threading.Tasks.Task MarkAllReadAsync()
        {
            lock (_state)
            {
                foreach (var m in _localMessages.Concat(_remoteMessages)) m.IsRead = true;
            }
            RaiseMessagesChanged();
            return FlushReadAsync();
        }

        /// <summary>
        /// Saves both full lists, including local messages from earlier days that VisibleMessages
        /// hides.
        /// </summary>
        private System.Threading.Tasks.Task FlushReadAsync()
        {
            List<WarnMessageItem> all;
            lock (_state) all = _localMessages.Concat(_remoteMessages).ToList();
            return _store.SaveReadStatusAsync(all);
        }

        /// <summary>
        /// The local catalog comes first and the cloud entries are appended. A failure in the cloud
        /// call propagates to the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<IReadOnlyList<ConditionDescriptor>> GetConditionCatalogAsync()
        {
            IReadOnlyList<ConditionDescriptor> local = _monitor.LocalConditionCatalog();
            if (_sync != null && _sync.IsAvailable)
            {
                var cloud = await _sync.GetConditionCatalogAsync().ConfigureAwait(false);
                return local.Concat(cloud).ToList();
            }
            return local;
        }

        public async System.Threading.Tasks.Task<string> GetConditionDefaultValueAsync(Security sec, string conditionKey)
        {
            if (_sync != null && _sync.IsAvailable)
                return await _sync.GetConditionDefaultValueAsync(sec, conditionKey).ConfigureAwait(false);
            // Without sync, the decimal count from collection_profile.GetCodeDecimal is passed to
            // the monitor's local default.
            int dec = (int)collection_profile.GetCodeDecimal(sec);
            return _monitor.LocalDefaultValue(sec, conditionKey, dec);
        }

        public QuoteSnapshot GetQuoteSnapshot(Security sec) => _monitor.Snapshots.Read(sec);

        public System.Threading.Tasks.Task EnsureQuoteAsync(Security sec) => _monitor.EnsureQuoteAsync(sec);

        public async System.Threading.Tasks.Task<PushSettings> GetPushSettingsAsync()
        {
            if (_sync != null && _sync.IsAvailable)
                return await _sync.GetPushSettingsAsync().ConfigureAwait(false);
            // Without sync, the fallback is popup delivery with frequency 0.
            return new PushSettings { Channel = WarnPushSetting.Popup, Frequency = 0 };
        }

        public System.Threading.Tasks.Task SetPushSettingsAsync(PushSettings settings)
        {
            return _sync != null && _sync.IsAvailable
                ? _sync.SetPushSettingsAsync(settings)
                : System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Returns Message when any visible unread message matches, otherwise Monitor when any
        /// enabled rule matches, otherwise Add. A null security matches every security.
        /// </summary>
        public WarnWindowTab ResolveInitialTab(Security security = null)
        {
            lock (_state)
            {
                bool hasUnread = VisibleMessages().Any(m => !m.IsRead && (security == null || m.Security == security));
                if (hasUnread) return WarnWindowTab.Message;
                bool hasEnabled = _localRules.Concat(_remoteRules).Any(r => r.Enabled && (security == null || r.Security == security));
                return hasEnabled ? WarnWindowTab.Monitor : WarnWindowTab.Add;
            }
        }

        public bool HasEnabledRule(Security security)
        {
            lock (_state)
                return _localRules.Concat(_remoteRules).Any(r => r.Enabled && r.Security == security);
        }

        public event EventHandler<WarnRulesChangedEventArgs> RulesChanged;
        public event EventHandler<WarnMessagesChangedEventArgs> MessagesChanged;
        public event EventHandler<WarnTriggeredEventArgs> Triggered;

        /// <summary>
        /// The snapshot and both counts are taken together under the lock so they agree, and the
        /// invoke runs outside it through Marshal.
        /// </summary>
        private void RaiseRulesChanged()
        {
            IReadOnlyList<WarnRuleGroup> snap;
            int enabled, disabled;
            lock (_state)
            {
                var all = _localRules.Concat(_remoteRules).ToList();
                snap = GroupRules(all);
                enabled = all.Count(r => r.Enabled);
                disabled = all.Count(r => !r.Enabled);
            }
            Marshal(() => RulesChanged?.Invoke(this, new WarnRulesChangedEventArgs { Snapshot = snap, EnabledCount = enabled, DisabledCount = disabled }));
        }

        private void RaiseMessagesChanged(bool readStatusOnly = false)
        {
            IReadOnlyList<WarnMessageGroup> snap;
            int unread;
            lock (_state)
            {
                var msgs = VisibleMessages().ToList();
                snap = GroupMessages(msgs);
                unread = msgs.Count(m => !m.IsRead);
            }
            Marshal(() => MessagesChanged?.Invoke(this, new WarnMessagesChangedEventArgs { Snapshot = snap, UnreadCount = unread, ReadStatusOnly = readStatusOnly }));
        }

        /// <summary>
        /// Builds a message whose price uses the security's decimal count; for example, 12.3 with 2
        /// decimals becomes "12.30". The message is inserted at the front of the list. A
        /// non-continuous rule at the matched index is replaced by its Clone() with Enabled set to
        /// false.
        /// </summary>
        internal void OnTriggered(WarnEvent e)
        {
            var msg = new WarnMessageItem
            {
                Security = e.Security,
                Name = e.SecurityName,
                Code = e.Security.Code.ToString(),
                MarketCode = e.Security.Market.ToString(),
                TouchTime = FormatTime(e.Time),
                TouchText = e.Text,
                ResultValue = e.TriggeredPrice.ToString($"F{collection_profile.GetCodeDecimal(e.Security)}"),
                IsRemote = false,
                IsRead = false,
                ResultType = _text != null ? _text.ResultType(e.ConditionKey) : e.ConditionKey,
            };

            bool disabledRule = false;
            lock (_state)
            {
                _localMessages.Insert(0, msg);
                int idx = _localRules.FindIndex(r => r.Id.Equals(e.RuleId));
                if (idx >= 0 && !_localRules[idx].IsContinuous)
                {
                    var copy = _localRules[idx].Clone();
                    copy.Enabled = false;
                    _localRules[idx] = copy;
                    disabledRule = true;
                }
            }
            // Alerts, the Triggered event and the change events run in one marshaled action, in
            // that order.
            Marshal(() =>
            {
                foreach (var a in _alerts) a.OnTriggered(e);
                Triggered?.Invoke(this, new WarnTriggeredEventArgs(e));
                RaiseMessagesChanged();
                if (disabledRule) RaiseRulesChanged();
            });
            // Runs without waiting. PersistAfterTrigger logs its own errors.
            _ = PersistAfterTrigger(disabledRule);
        }

        /// <summary>
        /// Flushes everything first, then re-sends the rules only when a rule was disabled, so the
        /// monitor stops watching that rule.
        /// </summary>
        private async System.Threading.Tasks.Task PersistAfterTrigger(bool ruleChanged)
        {
            try
            {
                await FlushAsync().ConfigureAwait(false);
                if (ruleChanged) await _monitor.UpdateRulesAsync(SnapshotAllRules()).ConfigureAwait(false);
            }
            catch (Exception ex) { LogSwallow(nameof(PersistAfterTrigger), ex); }
        }

        private IReadOnlyList<WarnRule> SnapshotAllRules()
        {
            lock (_state) return _localRules.Concat(_remoteRules).ToList();
        }

        /// <summary>
        /// The local rules are saved before the monitor update.
        /// </summary>
        private async System.Threading.Tasks.Task PersistLocalAndRemonitor()
        {
            List<WarnRule> lr;
            lock (_state) lr = _localRules.ToList();
            await _store.SaveRulesAsync(lr).ConfigureAwait(false);
            await _monitor.UpdateRulesAsync(SnapshotAllRules()).ConfigureAwait(false);
        }

        /// <summary>
        /// Each rule holds exactly one condition, an id from a Guid in "N" form (32 hex digits with
        /// no hyphens), Enabled true and a comment from _text when one is present.
        /// </summary>
        private WarnRule NewLocalRule(Security sec, ConditionDraft c, int triggerMode) => new WarnRule
        {
            Id = new WarnRuleId(WarnSource.Local, Guid.NewGuid().ToString("N")),
            Security = sec,
            SecurityName = NameOf(sec),
            Enabled = true,
            TriggerMode = triggerMode,
            Conditions = new List<WarnRuleCondition> { new WarnRuleCondition(c.Key, c.Value, null) },
            LocalMeta = new LocalRuleMeta { Comment = _text != null ? _text.Comment(c.Key, c.Value) : null },
        };

        /// <summary>
        /// Only ever sets IsRead to true and never clears it. Duplicate keys in the reference list
        /// are absorbed by the HashSet.
        /// </summary>
        private static void ApplyReadStatus(IList<WarnMessageItem> target, IEnumerable<WarnMessageItem> reference)
        {
            var read = new HashSet<string>(reference.Where(m => m.IsRead).Select(m => m.DedupeKey));
            foreach (var m in target) if (read.Contains(m.DedupeKey)) m.IsRead = true;
        }

        /// <summary>
        /// Lazily evaluated, so callers enumerate it while holding _state. A local TouchTime that
        /// cannot be parsed becomes MinValue and is hidden. Remote messages are not filtered, since
        /// they were fetched for today.
        /// </summary>
        private IEnumerable<WarnMessageItem> VisibleMessages()
        {
            DateTime today = _clock.Now.Date;
            return _localMessages.Where(m => ParseTouchTime(m.TouchTime).Date == today)
                .Concat(_remoteMessages);
        }

        /// <summary>
        /// Each group's name comes from the first rule in that group.
        /// </summary>
        private static IReadOnlyList<WarnRuleGroup> GroupRules(IEnumerable<WarnRule> rules)
        {
            return rules.GroupBy(r => r.Security)
                .Select(g => new WarnRuleGroup { Security = g.Key, Name = g.First().SecurityName, Rules = g.ToList() })
                .ToList();
        }

        /// <summary>
        /// Messages within a group are ordered newest first, and groups are ordered by their newest
        /// message.
        /// </summary>
        private static IReadOnlyList<WarnMessageGroup> GroupMessages(IEnumerable<WarnMessageItem> msgs)
        {
            return msgs.GroupBy(m => m.Security)
                .Select(g =>
                {
                    var ordered = g.OrderByDescending(m => ParseTouchTime(m.TouchTime)).ToList();
                    return new WarnMessageGroup { Security = g.Key, Name = ordered[0].Name, LatestTouchTime = ordered[0].TouchTime, Messages = ordered };
                })
                .OrderByDescending(g => ParseTouchTime(g.LatestTouchTime))
                .ToList();
        }

        /// <summary>
        /// Tries the exact format first, then a general invariant parse, and otherwise returns
        /// MinValue, so strings that cannot be parsed sort last.
        /// </summary>
        private static DateTime ParseTouchTime(string s)
        {
            if (DateTime.TryParseExact(s, "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d))
                return d;
            return DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d2) ? d2 : DateTime.MinValue;
        }

        /// <summary>
        /// Only strings shorter than the 19-character full format are parsed and rewritten. For
        /// instance, a time without seconds gains ":00". The escaped slash keeps a literal '/'
        /// whatever the culture's date separator.
        /// </summary>
        private static string NormalizeTouchTime(string s)
        {
            if (!string.IsNullOrEmpty(s) && s.Length < 19 && DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d))
                return d.ToString(@"yyyy\/MM\/dd HH:mm:ss");
            return s;
        }

        /// <summary>
        /// TriggerMode is left at its default and Frequency is carried over, unlike local rules.
        /// </summary>
        private static WarnRule MapRemoteRule(RemoteRule cr) => new WarnRule
        {
            Id = new WarnRuleId(WarnSource.Remote, cr.Id),
            Security = cr.Security,
            SecurityName = cr.SecurityName,
            Enabled = cr.Enabled,
            Frequency = cr.Frequency,
            Conditions = cr.Conditions.Select(c => new WarnRuleCondition(c.CondId, c.Value, c.IndexText)).ToList(),
        };

        /// <summary>
        /// IsRead keeps its default here. RefreshAsync applies earlier read flags after mapping.
        /// </summary>
        private static WarnMessageItem MapRemoteEvent(RemoteEvent ce) => new WarnMessageItem
        {
            Security = ce.Security,
            Name = ce.SecurityName,
            Code = ce.Security.Code.ToString(),
            MarketCode = ce.Security.Market.ToString(),
            TouchTime = NormalizeTouchTime(ce.TouchTime),
            TouchText = ce.TouchText,
            TouchId = ce.TouchId,
            IsRemote = true,
        };

        /// <summary>
        /// Runs the action inline when already on the UI thread and posts it otherwise, so handlers
        /// always run on the UI thread.
        /// </summary>
        private void Marshal(Action action)
        {
            if (_ui.CheckAccess()) action();
            else _ui.Post(action);
        }

        private IWarnSync EnsureSync() =>
            _sync ?? throw new System.InvalidOperationException("云同步不可用：当前为纯本地模式");

        /// <summary>
        /// Looks first at any known rule for the same security, then at the quote snapshot's name
        /// field, and returns an empty string if neither gives a name.
        /// </summary>
        private string NameOf(Security sec)
        {
            lock (_state)
            {
                var local = _localRules.Concat(_remoteRules).FirstOrDefault(r => r.Security == sec);
                if (!string.IsNullOrEmpty(local?.SecurityName)) return local.SecurityName;
            }
            var q = GetQuoteSnapshot(sec);
            if (q != null && q.TryGet(Weldalio.Core.QuoteFields.security_name, out var v) && !v.IsBad() &&
                !string.IsNullOrEmpty(v.ValueAsString())) return v.ValueAsString();
            return string.Empty;
        }

        private static string FormatTime(DateTime t) => t.ToString(@"yyyy\/MM\/dd HH:mm:ss");
        /// <summary>
        /// Logs the message and the inner message. When there is no inner exception, the text ends
        /// with a bare comma.
        /// </summary>
        private static void LogSwallow(string where, Exception ex)
        {
            Weldalio.Core.Protocols.Logger.Error("[" + where + "] " + ex.Message + "," + ex.InnerException?.Message, true);
        }
    }
}

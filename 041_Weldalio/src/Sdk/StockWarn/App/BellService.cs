/*
 * Derives a bell state from the warn service's grouped rules and messages, and keeps a flashing
 * indicator in step with it. When rules or messages change upstream, it recomputes the state,
 * raises Changed and rechecks the timer. The timer runs only while the phase is Flashing and
 * FlashTick has subscribers. Each tick is posted to the UI dispatcher, which toggles FlashOn and
 * raises FlashTick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Engine;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.App
{
    public sealed class BellService : IBellService, IDisposable
    {
        private readonly IWarnService _warn;
        private readonly IUiDispatcher _ui;
        private readonly System.Timers.Timer _flashTimer = new System.Timers.Timer(800) { AutoReset = true };
        private EventHandler _flashTick;
        private bool _flashOn = true;

        public BellService(IWarnService warn, IUiDispatcher ui)
        {
            _warn = warn;
            _ui = ui;
            _warn.RulesChanged += OnUpstreamChanged;
            _warn.MessagesChanged += OnUpstreamChanged;
            // Elapsed fires on a thread-pool thread, so posting moves the toggle and FlashTick
            // onto the dispatcher.
            _flashTimer.Elapsed += (_, __) => _ui.Post(OnFlashTick);
        }

        public event EventHandler<BellStateChangedEventArgs> Changed;
        public event EventHandler FlashTick
        {
            // Each subscribe or unsubscribe rechecks the timer, so the first handler can start it
            // and the last removal can stop it.
            add { _flashTick += value; SyncFlashTimer(); }
            remove { _flashTick -= value; SyncFlashTimer(); }
        }
        public bool FlashOn
        {
            get { return _flashOn; }
        }

        public BellState GetState(Security security)
        {
            return BellStateCalculator.Compute(FlattenRules(), FlattenMessages(), security);
        }

        private void OnUpstreamChanged(object sender, EventArgs e)
        {
            Changed?.Invoke(this, new BellStateChangedEventArgs(GetState(Security.BadSecurity)));
            SyncFlashTimer();
        }

        private void SyncFlashTimer()
        {
            var state = GetState(Security.BadSecurity);
            bool needTimer = state.Phase == BellPhase.Flashing && _flashTick != null;
            if (needTimer)
            {
                // Start and stop both reset _flashOn to true, so each flashing run begins lit and
                // FlashOn reads true whenever the timer is idle.
                if (!_flashTimer.Enabled) { _flashOn = true; _flashTimer.Start(); }
            }
            else if (_flashTimer.Enabled)
            {
                _flashTimer.Stop();
                _flashOn = true;
            }
        }

        private void OnFlashTick()
        {
            // Each 800 ms tick flips the value, so one full on-off cycle takes 1600 ms.
            _flashOn = !_flashOn;
            _flashTick?.Invoke(this, EventArgs.Empty);
        }

        private IEnumerable<WarnRule> FlattenRules()
        {
            // The groups are flattened lazily, so _warn.Rules is read only when Compute enumerates
            // the sequence.
            return _warn.Rules.SelectMany(g => g.Rules);
        }

        private IEnumerable<WarnMessageItem> FlattenMessages()
        {
            return _warn.Messages.SelectMany(g => g.Messages);
        }

        public void Dispose()
        {
            _flashTimer.Dispose();
        }
    }
}

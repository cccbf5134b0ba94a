/*
 * Exposes the StockNoteMT plugin's external stock-note operations as a service. The constructor
 * obtains the plugin through PluginInfoFactory, and every member forwards to it. InitializeAsync
 * loads the plugin's shared data. For single-note updates and removals, this class saves the
 * plugin settings and publishes a StockNoteEvent, but only when something actually changed.
 * Additions, bulk updates, and the check-number and brush maps are forwarded without saving or
 * publishing here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;

namespace Weldalio.Plugins
{
    public sealed class StockNoteMTServer : IStockNoteService, IContextService
    {
        private const string ServicePluginGuid = "SockNoteMTServer";
        private StockNoteMTPlugin _plugin;

        public StockNoteMTServer()
        {
            _plugin = PluginInfoFactory.CreatePlugin("StockNoteMT", ServicePluginGuid) as StockNoteMTPlugin;
        }

        public Task InitializeAsync() => _plugin.InitializeSharedDataAsync();

        /// <summary>
        /// Returns null when the plugin finds no note for the code. Otherwise it returns what Clone
        /// yields for the found note.
        /// </summary>
        public StockNote GetStockNote(string marketCode) => _plugin.GetExternalStockNote(marketCode)?.Clone();

        public IReadOnlyList<StockNote> GetStockNotes() => _plugin.GetExternalStockNotes();

        public int AddStockNotes(IEnumerable<StockNote> stockNotes) => _plugin.AddExternalStockNotes(stockNotes);

        /// <summary>
        /// The caller's sender is placed in the event, so subscribers can tell which component made
        /// the edit.
        /// </summary>
        public bool UpdateStockNote(string marketCode, object sender, Action<StockNote> update)
        {
            if (update == null) throw new ArgumentNullException(nameof(update));
            // The plugin reports whether a note for the code existed and was updated. A false
            // result skips both the save and the event.
            bool updated = _plugin.UpdateExternalStockNote(marketCode, update);
            if (updated)
            {
                _plugin.SaveSettings();
                IEventAggregatorExtension.Publisher(AggregatorInstance.EventAggregator, new StockNoteEvent
                {
                    Sender = sender,
                    MarketCodes = new List<string> { marketCode },
                });
            }
            return updated;
        }

        public void UpdateStockNotes(IReadOnlyList<string> marketCodes, Action<IList<StockNote>> update)
        {
            _plugin.UpdateExternalStockNotes(marketCodes, update);
        }

        /// <summary>
        /// Counts only codes the plugin actually removed. Example: three codes with two found
        /// returns 2.
        /// </summary>
        public int RemoveStockNotes(IReadOnlyList<string> marketCodes)
        {
            int removed = 0;
            foreach (string marketCode in marketCodes)
            {
                if (_plugin.RemoveExternalStockNote(marketCode)) removed++;
            }
            // The save and event happen once for the whole batch, not per code. The event lists
            // every requested code, including ones that were not found, and names this service as
            // sender.
            if (removed > 0)
            {
                _plugin.SaveSettings();
                IEventAggregatorExtension.Publisher(AggregatorInstance.EventAggregator, new StockNoteEvent
                {
                    Sender = this,
                    MarketCodes = marketCodes,
                });
            }
            return removed;
        }

        public int UpdateCheckNumbers(IReadOnlyDictionary<string, int> checkNumberMap) =>
            _plugin.UpdateExternalCheckNumbers(checkNumberMap);

        public int UpdateCodeBrushs(IReadOnlyDictionary<string, string> codeBrushMap) =>
            _plugin.UpdateExternalCodeBrushs(codeBrushMap);
    }
}

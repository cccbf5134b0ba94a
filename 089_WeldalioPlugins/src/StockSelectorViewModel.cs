using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.StockNameQuery;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The AI stock selector's state: a question in words, the securities that the iwencai query
    /// service (WenCaiHttpQuery) answers for it, and the focused one, which is handed to
    /// OnFocusSecurityChanged so the plugin can broadcast it.
    /// </summary>
    public class StockSelectorViewModel : PropertyChangedViewModel
    {
        private string _queryText = string.Empty;
        private StockSelectorResult _focusResult;
        private bool _running;
        private int _queryVersion;

        public StockSelectorViewModel(StockSelectorMTGeneralSettings generalSettings)
        {
            Settings = generalSettings;
        }

        /// <summary>The plugin's persisted broadcast settings.</summary>
        public StockSelectorMTGeneralSettings Settings { get; }

        /// <summary>Called with the security the user focuses in the result list.</summary>
        public Action<Security> OnFocusSecurityChanged { get; set; }

        public ObservableCollection<StockSelectorResult> Results { get; } = new ObservableCollection<StockSelectorResult>();

        /// <summary>The question last asked.</summary>
        public string QueryText
        {
            get => _queryText;
            private set
            {
                if (_queryText == value)
                    return;
                _queryText = value;
                RaisePropertyChanged(nameof(QueryText));
            }
        }

        public StockSelectorResult FocusResult
        {
            get => _focusResult;
            set
            {
                if (_focusResult == value)
                    return;
                _focusResult = value;
                RaisePropertyChanged(nameof(FocusResult));
                if (value != null)
                    OnFocusSecurityChanged?.Invoke(value.Security);
            }
        }

        /// <summary>
        /// Sets the question and, while the feed runs, asks the service for it; isOffice is passed
        /// on to the query. An answer that arrives after a newer question or after Stop is dropped.
        /// </summary>
        public async Task SetQueryAsync(string query, bool isOffice)
        {
            QueryText = query ?? string.Empty;
            if (!_running)
                return;
            int version = ++_queryVersion;
            List<Security> securities = await WenCaiHttpQuery.GetInstance().GetQuerySecuritiesAsync(QueryText, 3000, isOffice);
            if (version != _queryVersion || !_running)
                return;
            Results.Clear();
            foreach (var security in securities)
            {
                Results.Add(new StockSelectorResult(security, StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName)));
            }
        }

        /// <summary>Starts the feed: the current question is asked again.</summary>
        public void Start()
        {
            _running = true;
            _ = SetQueryAsync(QueryText, false);
        }

        /// <summary>Stops the feed: answers still on their way are dropped.</summary>
        public void Stop()
        {
            _running = false;
            _queryVersion++;
        }
    }

    /// <summary>One security of the selector's answer, with its name from the name cache.</summary>
    public class StockSelectorResult
    {
        public StockSelectorResult(Security security, string name)
        {
            Security = security;
            Name = name ?? string.Empty;
        }

        public Security Security { get; }

        public string Code => Security.Code.ToString();

        public string Name { get; }
    }
}

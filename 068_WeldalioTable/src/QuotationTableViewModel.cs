using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk.Plugin;

namespace Weldalio.Table
{
    /// <summary>
    /// A quote table's settings as the newer callers give them: they fill its interaction, style,
    /// configuration and data properties and set it as a <see cref="QuotationTableControl"/>'s
    /// DataContext. The control applies all of them when it takes the model; interaction and style
    /// again at each start of the data feed (so their changes take effect on a restart), and
    /// configuration changes at once. Feed calls, rows and focus changes pass between the two.
    /// </summary>
    public class QuotationTableViewModel : ICustomBusinessCast
    {
        private IQuotationTableHost _table;
        private bool _isCustomBusiness;

        public QuotationTableViewModel(HistoricalDataProvider historicalDataProvider = null)
        {
            DataProperties = new TableDataProperties(historicalDataProvider);
            ConfigurationProperties.PropertyChanged += (sender, e) => _table?.ApplyConfiguration(this, e.PropertyName);
        }

        public InteractionConfigModel InteractionProperties { get; } = new InteractionConfigModel();

        public StyleConfigModel StyleProperties { get; } = new StyleConfigModel();

        public TableConfigurationProperties ConfigurationProperties { get; } = new TableConfigurationProperties();

        public TableDataProperties DataProperties { get; }

        /// <summary>The rows the table shows now and the total of its list.</summary>
        public event Action<ICollection<Security>, int> SecuritiesChanged;

        /// <summary>The table's focused (selected) security changed.</summary>
        public event Action<object, Security> FocusSecurityChanged;

        public event Action<object, Security> CustomBusinessSecurityChanged;

        /// <summary>A table of a custom business casts its selection only to its own listeners.</summary>
        public bool IsCustomBusiness
        {
            get => _isCustomBusiness;
            set
            {
                _isCustomBusiness = value;
                _table?.ApplyInteraction(this);
            }
        }

        public void StartDataFeed()
        {
            if (_table == null) return;
            _table.ApplyAll(this);
            _table.StartDataFeed();
        }

        public void StopDataFeed()
        {
            _table?.StopDataFeed();
        }

        public void RestartDataFeed()
        {
            if (_table == null) return;
            _table.ApplyAll(this);
            _table.RestartDataFeed();
        }

        public void MarketChanged(string market)
        {
            _table?.MarketChanged(market);
        }

        /// <summary>
        /// The table that shows this model (null detaches it); it is given every setting at once.
        /// </summary>
        internal void Attach(IQuotationTableHost table)
        {
            _table = table;
            _table?.ApplyConfiguration(this, null);
            _table?.ApplyAll(this);
        }

        internal void OnSecuritiesChanged(ICollection<Security> securities, int totalCount) => SecuritiesChanged?.Invoke(securities, totalCount);

        internal void OnFocusSecurityChanged(object sender, Security security) => FocusSecurityChanged?.Invoke(sender, security);

        internal void OnCustomBusinessSecurityChanged(object sender, Security security) => CustomBusinessSecurityChanged?.Invoke(sender, security);
    }

    /// <summary>
    /// The data side of a quote table: the provider of historical snapshots it sorts by in
    /// historical mode (null: the table has no historical mode).
    /// </summary>
    public class TableDataProperties
    {
        public TableDataProperties(HistoricalDataProvider historicalDataProvider)
        {
            HistoricalDataProvider = historicalDataProvider;
        }

        public HistoricalDataProvider HistoricalDataProvider { get; }
    }

    /// <summary>
    /// What a <see cref="QuotationTableViewModel"/> asks of the table that shows it.
    /// </summary>
    internal interface IQuotationTableHost
    {
        void ApplyAll(QuotationTableViewModel viewModel);

        void ApplyInteraction(QuotationTableViewModel viewModel);

        /// <summary>The named configuration property, or all of them when the name is null.</summary>
        void ApplyConfiguration(QuotationTableViewModel viewModel, string propertyName);

        void StartDataFeed();

        void StopDataFeed();

        void RestartDataFeed();

        void MarketChanged(string market);
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// What a quote table shows: its business (or the header scheme, sort and menus a plain stock
    /// business is made from), block, local securities and linked security. A change is announced,
    /// so a table already showing the model follows it at once.
    /// </summary>
    public class TableConfigurationProperties : INotifyPropertyChanged
    {
        private TableGridIdentity _headerSchemeIdentity;
        private Field _sortField = QuoteFields.rise_percentage;
        private SortOrder _sortOrder = SortOrder.Descending;
        private bool _enableHeaderMenu;
        private bool _enableHeaderSwitch;
        private Block _block;
        private ICollection<Security> _localSecurities;
        private Security _linkSecurity;
        private TableBusinessBase _quoteService;
        private IHeadSchemeInterface _headSchemeService;
        private List<Field> _listUnSupportPushField;

        public event PropertyChangedEventHandler PropertyChanged;

        public TableGridIdentity HeaderSchemeIdentity { get => _headerSchemeIdentity; set => Set(ref _headerSchemeIdentity, value); }

        public Field SortField { get => _sortField; set => Set(ref _sortField, value); }

        public SortOrder SortOrder { get => _sortOrder; set => Set(ref _sortOrder, value); }

        /// <summary>The header's own menu (the header scheme can be set).</summary>
        public bool EnableHeaderMenu { get => _enableHeaderMenu; set => Set(ref _enableHeaderMenu, value); }

        /// <summary>The header's scheme-switch menu.</summary>
        public bool EnableHeaderSwitch { get => _enableHeaderSwitch; set => Set(ref _enableHeaderSwitch, value); }

        public bool IsEnableRestore { get; set; }

        public bool IsEnableAddStock { get; set; }

        public Block Block { get => _block; set => Set(ref _block, value); }

        public ICollection<Security> LocalSecurities { get => _localSecurities; set => Set(ref _localSecurities, value); }

        public Security LinkSecurity { get => _linkSecurity; set => Set(ref _linkSecurity, value); }

        /// <summary>The business the table runs; null makes a stock business from the settings above.</summary>
        public TableBusinessBase QuoteService { get => _quoteService; set => Set(ref _quoteService, value); }

        public IHeadSchemeInterface HeadSchemeService { get => _headSchemeService; set => Set(ref _headSchemeService, value); }

        /// <summary>Fields the table requests but does not subscribe pushes for.</summary>
        public List<Field> ListUnSupportPushField { get => _listUnSupportPushField; set => Set(ref _listUnSupportPushField, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

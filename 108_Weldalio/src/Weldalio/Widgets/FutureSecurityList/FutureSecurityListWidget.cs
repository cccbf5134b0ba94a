using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.FutureSecurityList;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The futures list (the widget under <see cref="WidgetKeys.FutureSecurityList"/>):
    /// one <see cref="FutureQuotationPageLeftItem"/>
    /// row per security set on it, in a virtualised list whose visible rows
    /// (<see cref="VisibilityReporterBehavior"/>) the view model asks quotes and pushes for. The rows'
    /// middle column shows <see cref="ItemFieldType"/>; a row of the commodity-code kind takes the list's.
    /// </summary>
    public class FutureSecurityListWidget : Widget, ISecuritiesSettable, IChangeCodeNotify, IDiyWidget, IkeyboardHandle,
        IFuturesWatchListFilterConfig, IBlockSettable, ILocalSecuritiesSettable, ISecurityListSettable
    {
        private readonly ListBox _list = new ListBox
        {
            BorderThickness = new Thickness(0),
            Background = System.Windows.Media.Brushes.Transparent,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
        };
        private readonly LayoutWindow _ownerWindow;
        private readonly ViewableModule _module;
        private ICollection<Security> _securities = new List<Security>();

        public FutureSecurityListViewModel ViewModel { get; } = new FutureSecurityListViewModel();

        public FutureSecurityListWidget()
        {
            VirtualizingPanel.SetIsVirtualizing(_list, true);
            VirtualizingPanel.SetVirtualizationMode(_list, VirtualizationMode.Recycling);
            ScrollViewer.SetHorizontalScrollBarVisibility(_list, ScrollBarVisibility.Disabled);
            _list.ItemsSource = ViewModel.SecurityCollection;
            _list.ItemTemplate = MakeRowTemplate();
            Interaction.GetBehaviors(_list).Add(new VisibilityReporterBehavior { ReportIndicesCommand = ViewModel.UpdateVisibleIndicesCommand });
            Child = _list;

            _list.SelectionChanged += OnRowSelected;
            Loaded += (s, e) => ViewModel.RefreshSubScriptioin();
            Unloaded += (s, e) => ViewModel.UnSubScriptioin();
        }

        /// <summary>The list of a layout window (FuturePro's pages are made for their window).</summary>
        public FutureSecurityListWidget(LayoutWindow ownerWindow) : this()
        {
            _ownerWindow = ownerWindow;
        }

        /// <summary>The list made by its module.</summary>
        public FutureSecurityListWidget(ViewableModule module) : this()
        {
            _module = module;
        }

        /// <summary>What the rows' middle column shows.</summary>
        public LeftItemFieldType ItemFieldType { get; set; } = LeftItemFieldType.Normal;

        /// <summary>The securities listed, in order; the view model makes their rows and asks quotes for those in view.</summary>
        public ICollection<Security> securities
        {
            get => _securities;
            set
            {
                _securities = value ?? new List<Security>();
                ViewModel.GetSecurityData(FilterByCategory(_securities));
            }
        }

        /// <summary>Raised with the security of the row the user picks (the DIY pages pass it to their linked charts).</summary>
        public event SendSecurityInfoMessage SendProcessMessage;

        /// <summary>Set by the DIY page that hosts the list: its category filter is then kept per list.</summary>
        public bool IsDiyWidget { get; set; }

        /// <summary>The block whose securities the list shows.</summary>
        public Block block { get; set; } = Block.BadBlock;

        public bool is_sort_default_header { get; set; }

        public ICollection<Security> local_securities
        {
            get => securities;
            set => securities = value;
        }

        public void OnlySetSecurities(ICollection<Security> securities) => this.securities = securities;

        /// <summary>The kind of watch list shown: the category filter is the futures favourites' (the DIY watch-list grid sets it).</summary>
        public Weldalio.Sdk.FuturePro.WatchListType CurrentWatchListType { get; set; } = Weldalio.Sdk.FuturePro.WatchListType.Futures;

        private HashSet<int> _filterTagIndexSet = new HashSet<int> { 0 };

        /// <summary>
        /// The filter menu's category indexes (0: all). The categories' markets come from the
        /// <see cref="FuturesWatchListFilterManager"/>, kept under this list's hash like a DIY grid's.
        /// </summary>
        public HashSet<int> CurrentFilterTagIndexSet
        {
            get => _filterTagIndexSet;
            set
            {
                // The filter is kept under the grid this list was paired with, if any (as the manager's own look-ups do).
                var manager = FuturesWatchListFilterManager.GetInstance();
                var own = GetHashCode().ToString();
                var key = manager.FuturesListHashCodeToSecurityGridHashCodeDic.TryGetValue(own, out var grid) ? grid : own;
                foreach (var index in _filterTagIndexSet)
                {
                    manager.RemoveFilterMarketSets(_ownerWindow, index, true, key);
                }
                _filterTagIndexSet = value ?? new HashSet<int> { 0 };
                manager.LoadFilterConfig(_ownerWindow, true, _filterTagIndexSet, own);
                ViewModel.GetSecurityData(FilterByCategory(_securities));
            }
        }

        /// <summary>
        /// The rows shown: all securities while "all" (0) or nothing is chosen or the list shows another kind than
        /// the futures favourites, else those whose market is in the chosen categories' markets.
        /// </summary>
        private List<Security> FilterByCategory(IEnumerable<Security> list)
        {
            if (_filterTagIndexSet.Count == 0 || _filterTagIndexSet.Contains(0) || CurrentWatchListType != Weldalio.Sdk.FuturePro.WatchListType.Futures)
            {
                return list.ToList();
            }
            var markets = FuturesWatchListFilterManager.GetInstance().GetFilterMarketSets(_ownerWindow, true, GetHashCode().ToString(), false);
            return list.Where(s => markets.Contains(s.Market)).ToList();
        }

        /// <summary>
        /// A security picked in the keyboard elf (handed on by the page): the list selects its row when it
        /// lists it; a cast this list sent itself is dropped.
        /// </summary>
        public void OnkeyboardHandle(object obj, KeyboardElfResultCastArgs e)
        {
            if (e == null || Equals(e.source, this))
            {
                return;
            }
            var row = ViewModel.SecurityCollection.FirstOrDefault(vm => vm.Security == e.new_security);
            if (row != null)
            {
                _list.SelectedItem = row;
                _list.ScrollIntoView(row);
            }
        }

        private void OnRowSelected(object sender, SelectionChangedEventArgs e)
        {
            if (_list.SelectedItem is ItemViewModel row)
            {
                SendProcessMessage?.Invoke(row.Security, new KeyboardElfResultCastArgs { new_security = row.Security, block = block, source = this });
            }
        }

        private DataTemplate MakeRowTemplate()
        {
            var row = new FrameworkElementFactory(typeof(FutureQuotationPageLeftItem));
            row.SetValue(FrameworkElement.HeightProperty, FutureQuotationPageLeftItem.ITEM_HEIGHT);
            row.SetBinding(FutureQuotationPageLeftItem.ItemVMProperty, new Binding());
            row.SetValue(FutureQuotationPageLeftItem.LeftItemFieldTypeProperty, ItemFieldType);
            return new DataTemplate { VisualTree = row };
        }
    }
}

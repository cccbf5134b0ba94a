/*
 * Code-column market filter panel: a master "select all" checkbox kept in step with one checkbox
 * per market, all bound to a shared MutilMarketFilter. Init fills the counts, sets the master box
 * from the items and subscribes to each item's CheckedChangedEvent. Hiding the panel unsubscribes,
 * so each open pairs with one subscription. Setting the master box from code raises
 * _allCheckedChanged first, so its Checked/Unchecked handler consumes the flag and skips pushing
 * the value back to the items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// Interaction logic for GridCodeFilterView.xaml
    /// </summary>
    public partial class GridCodeFilterView : UserControl
    {
        private MutilMarketFilter _marketFilteViewModel;
        /// <summary>
        /// Set just before code changes AllSelect.IsChecked; the next AllSelect_Checked/Unchecked
        /// clears it and returns without touching the items.
        /// </summary>
        private bool _allCheckedChanged = false;
        public GridCodeFilterView(MutilMarketFilter marketFilteViewModel)
        {
            InitializeComponent();
            _marketFilteViewModel = marketFilteViewModel;
            DataContext = _marketFilteViewModel;
            IsVisibleChanged += GridCodeFilterView_IsVisibleChanged;
        }

        private void GridCodeFilterView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Undoes the subscriptions made in Init, so a later Init does not attach the handler
            // twice.
            if (IsVisible == false && _marketFilteViewModel.MarketFilterCollection.Count > 0)
            {
                foreach (var model in _marketFilteViewModel.MarketFilterCollection)
                {
                    model.CheckedChangedEvent -= GridCodeFilterView_CheckedChangedEvent;
                }
            }
        }

        private void GridCodeFilterView_CheckedChangedEvent(bool IsChceked)
        {
            if (IsChceked)
            {
                CheckBoxChecked();
            }
            else
            {
                CheckBoxUnchecked();
            }
        }

        public void Init(Dictionary<FilterMarketType, BarChartBase> dicSecurities,int TotalCount)
        {
            TotalAmount.Text=TotalCount.ToString();
            _marketFilteViewModel.InitUIShow(dicSecurities);
            // If the master value is unchanged no event fires to clear the flag, so it is also
            // reset by hand two lines down.
            _allCheckedChanged = true;
            AllSelect.IsChecked = _marketFilteViewModel.MarketFilterCollection.All(iter => iter.IsChecked);
            _allCheckedChanged = false;
            foreach (var model in _marketFilteViewModel.MarketFilterCollection)
            {
                model.CheckedChangedEvent += GridCodeFilterView_CheckedChangedEvent;
            }
        }

        /// <summary>
        /// Returns an empty list when there is no view model, so callers can always call Contains
        /// on the result.
        /// </summary>
        public List<FilterMarketType> GetFilterMarketChecked()
        {
            if (_marketFilteViewModel == null)
            {
                return new List<FilterMarketType>();
            }

            var marketChecked  = new List<FilterMarketType>();
            foreach (var item in _marketFilteViewModel.MarketFilterCollection)
            {
                if (item.IsChecked)
                {
                    marketChecked.Add(item.Market);
                }
            }

            return marketChecked;
        }
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            if (_marketFilteViewModel == null)
            {
                return;
            }

            AllSelect.IsChecked = true;
            foreach (var item in _marketFilteViewModel.MarketFilterCollection)
            {
                item.IsChecked=true;
            }
        }

        private void AllSelect_Checked(object sender, RoutedEventArgs e)
        {
            if (_allCheckedChanged || _marketFilteViewModel == null)
            {
                _allCheckedChanged = false;
                return;
            }
            else
            {
                // Checking the master box checks every unchecked market.
                foreach (var item in _marketFilteViewModel?.MarketFilterCollection)
                {
                    if (!item.IsChecked)
                    {
                        item.IsChecked = true;
                    }
                }
            }

        }
        private void AllSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_allCheckedChanged || _marketFilteViewModel == null)
            {
                _allCheckedChanged = false;
                return;
            }
            else
            {
                foreach (var item in _marketFilteViewModel.MarketFilterCollection)
                {
                    if (item.IsChecked)
                    {
                        item.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// After one item is checked, the master box is checked only if every item now is. The flag
        /// is raised only when the value will really change, because only then does an event fire
        /// to clear it.
        /// </summary>
        private void CheckBoxChecked()
        {
            var vlueCheck = _marketFilteViewModel.MarketFilterCollection.All(iter => iter.IsChecked);
            if (AllSelect.IsChecked != vlueCheck)
            {
                _allCheckedChanged = true;
                AllSelect.IsChecked = vlueCheck;
            }
        }

        /// <summary>
        /// Example: all five markets checked and one is unchecked; the flag is set, AllSelect goes
        /// false, AllSelect_Unchecked sees the flag and returns, so the other four stay checked.
        /// </summary>
        private void CheckBoxUnchecked()
        {
            if (AllSelect.IsChecked.Value == true)
            {
                _allCheckedChanged = true;
                AllSelect.IsChecked = false;
            }
        }
    }
}

/*
 * Adds a filter icon to a security grid and lets the user choose which market groups the grid
 * shows, keeping that choice in FuturesWatchListFilterManager. When the grid gains focus,
 * LocateIcon creates the icon once, places it in the parent grid and builds its context menu: an
 * exclusive "All" item, a separator and seven category items. LoadFilterConfig restores the saved
 * check states. Each later check or uncheck writes the item's menu position to the manager,
 * updates the grid's filter index set, recolors the icon and raises ContentFilterChanged to the
 * host. Manager entries are keyed by the owner window, the grid config's IsFromDiyWidget flag and
 * the grid's hash code as a string.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    internal class WatchListFilterFunction : IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister, IDisposable
    {
        public event GridNotifyHostEventHandler NotifyHostEvent;

        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.DataGridFilterFunction; }
        }

        public IPaintGridOuterDataProvider DataProvider { get; set; }

        public IPaintGridContainer Containers { get; set; }

        public List<PaintGridEventType> NeededEvents { get; set; }

        public ISecurityGrid SecurityGrid { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        /// <summary>
        /// Only focus is handled: each time the grid gains focus, the icon is created or positioned
        /// again, and other events are ignored.
        /// </summary>
        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            switch (type)
            {
                case PaintGridEventType.PaintGridGetFocus:
                    LocateIcon();
                    break;
            }
        }

        private void LocateIcon()
        {
            // A hidden panel gets no icon, and the next focus event tries again.
            if (!Containers.GetPaintPanel().IsVisible)
            {
                return;
            }

            // The owner window is read again on each focus and then serves as a key in every
            // manager call, so the icon is built only once a window is known.
            _ownerWindow = (SecurityGrid as Widget).GetOwnerWindow();
            if (_ownerWindow == null)
            {
                return;
            }

            // The icon, its menu and its click handler are created only once; later calls only
            // reset the margin.
            if (_filterIcon == null)
            {
                _filterIcon = new WeldalioIcon("GeometryGroup.Select")
                {
                    Background = Brushes.Transparent,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                // The item count keeps the items from being added to the menu a second time.
                if (_futuresFilterContextMenu.Items.Count == 0)
                {
                    InitFilterContextMenu();
                }

                // Assigning the menu as ContextMenu opens it on right click, while the left-click
                // handler below opens the same menu under the icon.
                _filterIcon.ContextMenu = _futuresFilterContextMenu;
                _filterIcon.MouseLeftButtonUp += FilterIcon_MouseLeftButtonUp;
                Containers.GetParentGrid().Children.Add(_filterIcon);

            }
            _filterIcon.Margin = new Thickness(5, 5, 0, 0);
        }
        private void InitFilterContextMenu()
        {
            // The style is looked up in the application resources. If the key is absent, the cast
            // gives null and the menu keeps its default style.
            Style style = Application.Current.Resources["MultipleSelectContextMenu"] as Style;
            _futuresFilterContextMenu.Style = style;

            // The order of the items sets the menu positions stored in the manager: 0 is All, 1
            // the separator, and 2 to 8 the categories. Reordering them changes which item a saved
            // index selects.
            _futuresFilterContextMenu.Items.Add(_filterAllMenuItem);
            _futuresFilterContextMenu.Items.Add(new Separator());
            _futuresFilterContextMenu.Items.Add(_filterFuturesMenuItem);
            _futuresFilterContextMenu.Items.Add(_filterOptionMenuItem);
            _futuresFilterContextMenu.Items.Add(_filterArbitrageMenuItem);
            _futuresFilterContextMenu.Items.Add(_filterForeignFuturesMenuItem);
            _futuresFilterContextMenu.Items.Add(_filterForeignExchangeMenuItem);
            _futuresFilterContextMenu.Items.Add(_filterGoldFuturesMenuItem);
            _futuresFilterContextMenu.Items.Add(_filterOthersMenuItem);

            // Loading runs after the items exist, because it checks items by their position.
            LoadFilterConfig();
        }

        private void FilterIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var weldalioIcon = sender as WeldalioIcon;

            // Opens the menu below the clicked icon on a left click, as well as on the usual right
            // click.
            _futuresFilterContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            _futuresFilterContextMenu.IsOpen = true;
            _futuresFilterContextMenu.PlacementTarget = weldalioIcon;
        }

        private void LoadFilterConfig()
        {
            // Handlers are detached while saved states are applied, so setting IsChecked does not
            // write back to the manager or notify the host. SubscribeMenuEvents at the end
            // attaches them again, and detaching first keeps them from being attached twice.
            _filterAllMenuItem.Checked -= _filterAllMenuItem_Checked;
            _filterAllMenuItem.Unchecked -= _filterAllMenuItem_Checked;
            _filterFuturesMenuItem.Checked -= _filterFuturesMenuItem_Checked;
            _filterFuturesMenuItem.Unchecked -= _filterFuturesMenuItem_Checked;
            _filterOptionMenuItem.Checked -= _filterOptionMenuItem_Checked;
            _filterOptionMenuItem.Unchecked -= _filterOptionMenuItem_Checked;
            _filterArbitrageMenuItem.Checked -= _filterArbitrageMenuItem_Checked;
            _filterArbitrageMenuItem.Unchecked -= _filterArbitrageMenuItem_Checked;
            _filterForeignFuturesMenuItem.Checked -= _filterForeignFuturesMenuItem_Checked;
            _filterForeignFuturesMenuItem.Unchecked -= _filterForeignFuturesMenuItem_Checked;
            _filterForeignExchangeMenuItem.Checked -= _filterForeignExchangeMenuItem_Checked;
            _filterForeignExchangeMenuItem.Unchecked -= _filterForeignExchangeMenuItem_Checked;
            _filterGoldFuturesMenuItem.Checked -= _filterGoldFuturesMenuItem_Checked;
            _filterGoldFuturesMenuItem.Unchecked -= _filterGoldFuturesMenuItem_Checked;
            _filterOthersMenuItem.Checked -= _filterOthersMenuItem_Checked;
            _filterOthersMenuItem.Unchecked -= _filterOthersMenuItem_Checked;

            var menuItemCount = _futuresFilterContextMenu.Items.Count;
            // The grid's hash code, as a string, keeps this grid's settings apart from other grids
            // in the same window.
            var guid = SecurityGrid.GetHashCode().ToString();
            _currentFilterTagIndexSet = SecurityGrid.CurrentFilterTagIndexSet;
            FuturesWatchListFilterManager.GetInstance().LoadFilterConfig(_ownerWindow, 
                GetPaintGridConfig().IsFromDiyWidget, _currentFilterTagIndexSet, guid);
            var selectedSet = FuturesWatchListFilterManager.GetInstance().GetFilterTagSet(_ownerWindow, 
                GetPaintGridConfig().IsFromDiyWidget, guid);
            foreach (var index in selectedSet)
            {
                // Saved indexes beyond the menu are skipped. The separator at index 1 is also
                // skipped, because it is not a MenuItem and the cast below gives null.
                if (index >= menuItemCount)
                {
                    continue;
                }
                var menuItem = _futuresFilterContextMenu.Items[index] as MenuItem;
                if (menuItem != null)
                {
                    menuItem.IsChecked = true;
                }
            }
            SetFilterIconForegroundColor();

            SubscribeMenuEvents();
        }

        private PaintGridConfig GetPaintGridConfig()
        {
            // The IsFromDiyWidget flag from this config goes with every manager call, so settings
            // are stored apart for each value of that flag.
            return (SecurityGrid as IPaintGridBusinessConfig).CurrentSecurityGridConfig;
        }

        private void SetFilterIconForegroundColor()
        {
            if (_filterIcon != null)
            {
                // Queued on the dispatcher, so the color reflects the All item's check state when
                // the action runs, after the current handler and any check changes it started have
                // finished.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // C4 is used whenever All is unchecked, whether or not a category is checked;
                    // C2 is used when All is checked.
                    if (!_filterAllMenuItem.IsChecked)
                    {
                        _filterIcon.SetResourceReference(
                            WeldalioIcon.IconFillProperty, BrushKeys.C4);
                    }
                    else
                    {
                        _filterIcon.SetResourceReference(
                            WeldalioIcon.IconFillProperty, BrushKeys.C2);
                    }                    
                }));                
            }            
        }

        /// <summary>
        /// Handles both Checked and Unchecked of the All item and reads IsChecked to tell them
        /// apart.
        /// </summary>
        private void _filterAllMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            var menuItemCount = _futuresFilterContextMenu.Items.Count;
            var index = _futuresFilterContextMenu.Items.IndexOf(_filterAllMenuItem);
            var guid = SecurityGrid.GetHashCode().ToString();
            if (_filterAllMenuItem.IsChecked)
            {
                // Starts at 2 to skip All and the separator. Each category that was checked raises
                // its Unchecked handler, which runs UpdateFilterSecurities and unchecks All as
                // well.
                for (int i = 2; i < menuItemCount; i++)
                {
                    var menuItem = _futuresFilterContextMenu.Items[i] as MenuItem;
                    if (menuItem != null)
                    {
                        menuItem.IsChecked = false;
                    }
                }
                // Records All's menu index, 0, in the manager for this grid.
                FuturesWatchListFilterManager.GetInstance().AddFilterMarketList(_ownerWindow, index, GetPaintGridConfig().IsFromDiyWidget, true, guid);
                // The set is cleared in place and left with only the "All" index.
                _currentFilterTagIndexSet.Clear();
                _currentFilterTagIndexSet.Add(index);
                // The loop above can leave All unchecked through UpdateFilterSecurities, so it is
                // checked again here. That raises this handler once more; the second run finds no
                // checked categories and ends in the same state.
                _filterAllMenuItem.IsChecked = true;
                SetFilterIconForegroundColor();
            }
            else
            {
                // Unchecking All, whether by the user or through UpdateFilterSecurities, removes
                // only its own index and checks no category, so the menu can end with nothing
                // checked.
                FuturesWatchListFilterManager.GetInstance().RemoveFilterMarketSets(_ownerWindow, index, GetPaintGridConfig().IsFromDiyWidget, guid);
                _currentFilterTagIndexSet.Remove(index);
            }
            NotifyHostEvent?.Invoke(PaintGridEventType.ContentFilterChanged, null, null);
        }

        /// <summary>
        /// Shared body for the seven category items. isGoldFilter adds handling of the gold
        /// security code on top of the usual market index.
        /// </summary>
        private void UpdateFilterSecurities(MenuItem currentMenuItem, bool isGoldFilter)
        {
            if (currentMenuItem == null)
            {
                return;
            }
            // Any category change drops All. If All was checked, this raises its Unchecked
            // handler, which removes All's index and notifies the host before this item's change
            // is stored.
            _filterAllMenuItem.IsChecked = false;
            var isChecked = currentMenuItem.IsChecked;
            // The menu position is the stored index; for example, the gold futures item sits at
            // position 7.
            var index = _futuresFilterContextMenu.Items.IndexOf(currentMenuItem);
            var guid = SecurityGrid.GetHashCode().ToString();
            // The gold item also adds or removes LondonGoldSecurityCode as a special code,
            // alongside its market index below.
            if (isGoldFilter)
            {
                if (isChecked)
                {
                    FuturesWatchListFilterManager.GetInstance().AddFilterSpecialCode(_ownerWindow, LondonGoldSecurityCode, GetPaintGridConfig().IsFromDiyWidget, guid);
                }
                else
                {
                    FuturesWatchListFilterManager.GetInstance().RemoveFilterSpecialCode(_ownerWindow, LondonGoldSecurityCode, GetPaintGridConfig().IsFromDiyWidget, guid);
                }
            }

            if (isChecked)
            {
                FuturesWatchListFilterManager.GetInstance().AddFilterMarketList(_ownerWindow, index, GetPaintGridConfig().IsFromDiyWidget, true, guid);
                _currentFilterTagIndexSet.Add(index);
            }
            else
            {
                FuturesWatchListFilterManager.GetInstance().RemoveFilterMarketSets(_ownerWindow, index, GetPaintGridConfig().IsFromDiyWidget, guid);
                _currentFilterTagIndexSet.Remove(index);
            }
            SetFilterIconForegroundColor();
            // The host is notified only after the manager and the index set are updated, so it
            // reads the new filter.
            NotifyHostEvent?.Invoke(PaintGridEventType.ContentFilterChanged, null, null);
        }

        private void _filterOthersMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            UpdateFilterSecurities(_filterOthersMenuItem, false);
        }

        private void _filterGoldFuturesMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            UpdateFilterSecurities(_filterGoldFuturesMenuItem, true);
        }

        private void _filterForeignExchangeMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            UpdateFilterSecurities(_filterForeignExchangeMenuItem, false);
        }

        private void _filterForeignFuturesMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            UpdateFilterSecurities(_filterForeignFuturesMenuItem, false);
        }

        private void _filterArbitrageMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            UpdateFilterSecurities(_filterArbitrageMenuItem, false);
        }

        private void _filterOptionMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            UpdateFilterSecurities(_filterOptionMenuItem, false);
        }

        private void _filterFuturesMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            UpdateFilterSecurities(_filterFuturesMenuItem, false);
        }

        public void RemoveComponent()
        {
        }

        #region Dispose
        /// <summary>
        /// Detaches the click handler and every menu handler, then empties the menu.
        /// </summary>
        public void Dispose()
        {
            if (_filterIcon != null)
            {
                _filterIcon.MouseLeftButtonUp -= FilterIcon_MouseLeftButtonUp;
            }
            UnsubscribeMenuEvents();
            _futuresFilterContextMenu?.Items.Clear();
        }

        private void UnsubscribeMenuEvents()
        {
            _filterAllMenuItem.Checked -= _filterAllMenuItem_Checked;
            _filterAllMenuItem.Unchecked -= _filterAllMenuItem_Checked;
            _filterFuturesMenuItem.Checked -= _filterFuturesMenuItem_Checked;
            _filterFuturesMenuItem.Unchecked -= _filterFuturesMenuItem_Checked;
            _filterOptionMenuItem.Checked -= _filterOptionMenuItem_Checked;
            _filterOptionMenuItem.Unchecked -= _filterOptionMenuItem_Checked;
            _filterArbitrageMenuItem.Checked -= _filterArbitrageMenuItem_Checked;
            _filterArbitrageMenuItem.Unchecked -= _filterArbitrageMenuItem_Checked;
            _filterForeignFuturesMenuItem.Checked -= _filterForeignFuturesMenuItem_Checked;
            _filterForeignFuturesMenuItem.Unchecked -= _filterForeignFuturesMenuItem_Checked;
            _filterForeignExchangeMenuItem.Checked -= _filterForeignExchangeMenuItem_Checked;
            _filterForeignExchangeMenuItem.Unchecked -= _filterForeignExchangeMenuItem_Checked;
            _filterGoldFuturesMenuItem.Checked -= _filterGoldFuturesMenuItem_Checked;
            _filterGoldFuturesMenuItem.Unchecked -= _filterGoldFuturesMenuItem_Checked;
            _filterOthersMenuItem.Checked -= _filterOthersMenuItem_Checked;
            _filterOthersMenuItem.Unchecked -= _filterOthersMenuItem_Checked;
        }

        private void SubscribeMenuEvents()
        {
            _filterAllMenuItem.Checked += _filterAllMenuItem_Checked;
            _filterAllMenuItem.Unchecked += _filterAllMenuItem_Checked;
            _filterFuturesMenuItem.Checked += _filterFuturesMenuItem_Checked;
            _filterFuturesMenuItem.Unchecked += _filterFuturesMenuItem_Checked;
            _filterOptionMenuItem.Checked += _filterOptionMenuItem_Checked;
            _filterOptionMenuItem.Unchecked += _filterOptionMenuItem_Checked;
            _filterArbitrageMenuItem.Checked += _filterArbitrageMenuItem_Checked;
            _filterArbitrageMenuItem.Unchecked += _filterArbitrageMenuItem_Checked;
            _filterForeignFuturesMenuItem.Checked += _filterForeignFuturesMenuItem_Checked;
            _filterForeignFuturesMenuItem.Unchecked += _filterForeignFuturesMenuItem_Checked;
            _filterForeignExchangeMenuItem.Checked += _filterForeignExchangeMenuItem_Checked;
            _filterForeignExchangeMenuItem.Unchecked += _filterForeignExchangeMenuItem_Checked;
            _filterGoldFuturesMenuItem.Checked += _filterGoldFuturesMenuItem_Checked;
            _filterGoldFuturesMenuItem.Unchecked += _filterGoldFuturesMenuItem_Checked;
            _filterOthersMenuItem.Checked += _filterOthersMenuItem_Checked;
            _filterOthersMenuItem.Unchecked += _filterOthersMenuItem_Checked;
        }
        #endregion

        /// <summary>
        /// Created by LocateIcon on the first usable focus and null until then, which
        /// SetFilterIconForegroundColor checks before recoloring.
        /// </summary>
        private WeldalioIcon _filterIcon;
        /// <summary>
        /// The icon's menu. Its item positions are the indexes exchanged with the manager and kept
        /// in _currentFilterTagIndexSet.
        /// </summary>
        private readonly ContextMenu _futuresFilterContextMenu;
        private readonly MultipleSelectMenuItem _filterAllMenuItem;
        private readonly MultipleSelectMenuItem _filterFuturesMenuItem;
        private readonly MultipleSelectMenuItem _filterOptionMenuItem;
        private readonly MultipleSelectMenuItem _filterArbitrageMenuItem;
        private readonly MultipleSelectMenuItem _filterForeignFuturesMenuItem;
        private readonly MultipleSelectMenuItem _filterForeignExchangeMenuItem;
        private readonly MultipleSelectMenuItem _filterGoldFuturesMenuItem;
        private readonly MultipleSelectMenuItem _filterOthersMenuItem;
        /// <summary>
        /// Set on each LocateIcon call and passed as the first argument of every manager call.
        /// </summary>
        private LayoutWindow _ownerWindow;

        /// <summary>
        /// Special code sent to the manager when the gold futures item is checked or unchecked.
        /// </summary>
        private static readonly string LondonGoldSecurityCode = "XAUUSD";
        /// <summary>
        /// Menu positions currently checked, taken from the grid's CurrentFilterTagIndexSet in
        /// LoadFilterConfig. The handlers add and remove indexes here in step with the manager.
        /// </summary>
        private HashSet<int> _currentFilterTagIndexSet;
    }
}

/*
 * Offers three trend axis choices that act like radio buttons over ChartShowConfig.TrendAxisType.
 * Each click handler writes its value (0, 1 or 2) to config unless its item is already checked,
 * then checks only that item. When the menu becomes visible, the check is resynced from the stored
 * value, so changes made elsewhere show up. Setting HeaderTextKey updates the displayed header
 * through SetHeaderText.
 */
using Flight.Base;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component
{
    public class TrendAxisTypeMenuItem : MenuItem, IMenuItem
    {
        private MenuItem _normalType;
        private MenuItem _limitType;
        private MenuItem _holdAllType;


        private string _HeaderTextKey;
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                // The key is stored and the header text is refreshed on every set, even when the
                // value is unchanged.
                this.SetHeaderText(value);
            }
        }

        private void TrendAxisTypeMenuItem_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Only 0, 1 and 2 are recognised; any other stored value leaves the current checks
                // as they are.
                int trendAxisType = AppService.ConfigAccessor.Get<ChartShowConfig>().TrendAxisType;
                if (trendAxisType == 0)
                {
                    this.UpdateMenuItemChecked(_normalType);
                }
                else if (trendAxisType == 1)
                {
                    this.UpdateMenuItemChecked(_limitType);
                }
                else if (trendAxisType == 2)
                {
                    this.UpdateMenuItemChecked(_holdAllType);
                }
            }
        }

        private void HoldAllType_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the item that is already checked does nothing, so config is not rewritten.
            if (_holdAllType.IsChecked)
            {
                return;
            }
            AppService.ConfigAccessor.SetProperty<ChartShowConfig, int>((ChartShowConfig s) => s.TrendAxisType, 2);
            this.UpdateMenuItemChecked(_holdAllType);
        }

        private void LimitType_Click(object sender, RoutedEventArgs e)
        {
            if (_limitType.IsChecked)
            {
                return;
            }
            AppService.ConfigAccessor.SetProperty<ChartShowConfig, int>((ChartShowConfig s) => s.TrendAxisType, 1);
            this.UpdateMenuItemChecked(_limitType);
        }

        private void NormalType_Click(object sender, RoutedEventArgs e)
        {
            if (_normalType.IsChecked)
            {
                return;
            }
            AppService.ConfigAccessor.SetProperty<ChartShowConfig, int>((ChartShowConfig s) => s.TrendAxisType, 0);
            this.UpdateMenuItemChecked(_normalType);
        }

        public Security CurSecurity { get; set; }

        /// <summary>
        /// Only records the security; nothing in the axis type choice depends on it.
        /// </summary>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.CurSecurity = security;
        }

        /// <summary>
        /// Clears all three items before checking the one passed, so exactly one shows as checked.
        /// All three fields must be assigned before any call.
        /// </summary>
        private void UpdateMenuItemChecked(MenuItem menuItem)
        {
            _normalType.IsChecked = false;
            _limitType.IsChecked = false;
            _holdAllType.IsChecked = false;
            menuItem.IsChecked = true;
        }
    }
}

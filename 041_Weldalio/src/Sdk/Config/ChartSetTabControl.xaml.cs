/*
 * Sets up the chart settings tabs: after the XAML is loaded, both headers are bound to localized
 * resource keys, and the trade tab is collapsed when GetSpecialConfig returns false for
 * EnableTradeFunction.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// ChartSetTabControl
    /// </summary>
    public partial class ChartSetTabControl : UserControl
    {
        public ChartSetTabControl()
        {
            InitializeComponent();
            Init();
        }

        void Init()
        {
            // SetResourceReference keeps the header tied to the resource key, so it updates when
            // that resource is replaced.
            _chartSettingTabItem.SetResourceReference(LeftTabItem.HeaderProperty, "ChartSetting.ChartSetting");
            _tradeSettingTabItem.SetResourceReference(LeftTabItem.HeaderProperty, "ChartSetting.TradeSetting");
            if (!Helpers.GetSpecialConfig(Functions.EnableTradeFunction, true))
            {
                _tradeSettingTabItem.Visibility = Visibility.Collapsed;
            }
        }
    }
}

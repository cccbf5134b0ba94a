/*
 * Drives a chart settings panel: a left-hand list switches between six setting pages, and the
 * controls on those pages are bound to the shared chart configuration held by ChartConfigManager.
 * On construction it fills the controls from that configuration, sets it as DataContext and
 * subscribes to configuration events. Login-status changes rerun SetTradeSettingEnable, and a
 * replaced configuration becomes the new DataContext. The trade page enables its controls from the
 * login state, the broker account's condition-order support and each line's own on/off flag.
 * Handlers named after single settings copy a changed flag onto its checkbox and toggle the
 * matching controls, and a reset button restores defaults and broadcasts the reset.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Newtonsoft.Json;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Resources;
using Weldalio.Sdk;
using Flight.API;
using Weldalio.Sdk.FuturePro;
using Jalsavan.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ChartSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChartSettingControl : UserControl, IDisposable, Weldalio.UI.INewThemeColorChangedInterface
    {
        /// <summary>
        /// Control collections kept per kind; the palette, color-only and color-and-thickness lists
        /// are the ones HandleThemeColorChanged walks to repaint after a theme change.
        /// </summary>
        private List<CheckBox> _listChk;
        private List<ComboBox> _listCbk;
        private List<ColorOpacityThicknessButton> _paletteControls;
        private List<ColorOnlyButton> _colorSelectControls;
        private List<ColorAndThicknessButton> _colorAndThicknessControls;
        private List<LineTypeSelectButton> _lineSelectControls;
        /// <summary>
        /// Page keys compared against each left-list item's Tag string in ListBox_SelectionChanged;
        /// an item whose Tag matches none of the six leaves every page collapsed.
        /// </summary>
        private const string currenySettingType = "1";
        private const string tradeSettingType = "2";
        private const string quotationSettingType = "3";
        private const string sharesSettingType = "4";
        private const string coordinateSettingType = "5";
        private const string drawlineSettingType = "6";
        CheckBox cbLTimeAverage;
        private TopMostPopup _tipSettingPop;

        public ChartSettingControl()
        {
            // InitializeComponent has to run first, since InitControlStatus and the handlers below
            // reach the named XAML elements it creates.
            InitializeComponent();
            InitControlStatus();
            this.Loaded += ChartSettingControl_Loaded;
            // Reruns SetTradeSettingEnable whenever a TradeLoginStatus event is raised, so the
            // trade page follows login and logout.
            ChartConfigManager.SubscribeChartConfigEvent(SetTradeSettingEnable, new ChartConfigEunm[] { ChartConfigEunm.TradeLoginStatus });
            new RiseAndFallModeConfig();
            // Bindings start on the shared configuration object, and the handler on the next line
            // moves DataContext to any replacement the manager publishes, so bindings follow the
            // new instance.
            this.DataContext = Weldalio.Sdk.ChartConfigManager.ChartShowConfig;
            ChartConfigManager.UpdateDataContext += x => { this.DataContext = x; };
            ChartConfigManager.ShowChartConfigWindowToAxisSetting += ConsoleEvents_ShowChartConfigWindowToAxisSetting;
        }


        private void ChartSettingControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A guide key with no stored value means the page has not been visited yet, so its tip
            // dot is shown; ListBox_SelectionChanged stores a non-empty value on the first visit,
            // which keeps the dot hidden on later loads.
            if (String.IsNullOrEmpty(FuncGuideConfigManager.instance.GetValue("IsShowAxisSetingTips")))
            {
                this.axisSettingTipsPoint.Visibility = Visibility.Visible;
            }
            if (String.IsNullOrEmpty(FuncGuideConfigManager.instance.GetValue("IsHQSetingTips")))
            {
                this.hqSettingTipsPoint.Visibility = Visibility.Visible;
            }
            ShowSettingsTipMessage();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string strAccount = NewProtocol.CurrentToken.Info.Account;
            string personalConfigPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + strAccount + "\\personal_center\\personal_config.json");
            // Defaults are restored in the manager before the controls are re-read, so
            // InitControlStatus picks up default values; the trade-enable pass and the
            // ResetDefaultConfig broadcast follow so the trade page and other subscribers reflect
            // the reset.
            Weldalio.Sdk.ChartConfigManager.ResetDefaultConfig();
            this.InitControlStatus(false);
            // A null argument is enough here because SetTradeSettingEnable does not read it.
            SetTradeSettingEnable(null);
            ChartConfigManager.ExecuteEvent(ChartConfigEunm.ResetDefaultConfig);
        }


        /// <summary>
        /// 左侧settingList一级菜单事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Assumes the selected item is a ListBoxItem with a non-null Tag; otherwise the Tag
            // lookups below throw.
            ListBoxItem listBox = (sender as ListBox).SelectedItem as ListBoxItem;
            // All six pages are collapsed first so at most one is visible afterwards, the one
            // whose key matches the Tag.
            currenySetting.Visibility = Visibility.Collapsed;
            tradeSetting.Visibility = Visibility.Collapsed;
            quotationSetting.Visibility = Visibility.Collapsed;
            sharesSetting.Visibility = Visibility.Collapsed;
            coordinateSetting.Visibility = Visibility.Collapsed;
            drawlineSetting.Visibility = Visibility.Collapsed;
            if (listBox.Tag.ToString() == currenySettingType)
            {
                currenySetting.Visibility = Visibility.Visible;
            }
            else if (listBox.Tag.ToString() == tradeSettingType)
            {
                tradeSetting.Visibility = Visibility.Visible;

            }
            else if (listBox.Tag.ToString() == quotationSettingType)
            {
                // Visiting the quotation page clears its tip dot and stores a non-empty guide
                // value, which makes ChartSettingControl_Loaded skip the dot from then on.
                this.hqSettingTipsPoint.Visibility = Visibility.Hidden;
                FuncGuideConfigManager.instance.SetValue("IsHQSetingTips", "Ture");
                quotationSetting.Visibility = Visibility.Visible;
            }
            else if (listBox.Tag.ToString() == sharesSettingType)
            {

                sharesSetting.Visibility = Visibility.Visible;
            }
            else if (listBox.Tag.ToString() == coordinateSettingType)
            {
                // Same tip handling as the quotation page, for the axis-setting key.
                this.axisSettingTipsPoint.Visibility = Visibility.Hidden;
                FuncGuideConfigManager.instance.SetValue("IsShowAxisSetingTips", "Ture");
                coordinateSetting.Visibility = Visibility.Visible;
            }
            else if (listBox.Tag.ToString() == drawlineSettingType)
            {
                drawlineSetting.Visibility = Visibility.Visible;
            }
        }

        private void OnBSMarkIconPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Owner is set to the hosting window so the introduction window stays above it and
            // closes with it; Show keeps it non-modal.
            Window window = new BSMarkIntroduceWindow();
            window.Owner = Window.GetWindow(this);
            window.Show();
        }

        public void HandleThemeColorChanged()
        {
            // Null-conditional calls let a theme change arrive before the lists are filled without
            // throwing.
            _paletteControls?.ForEach(x => x.RefreshUI());
            _colorSelectControls?.ForEach(x => x.RefreshUI());
            _colorAndThicknessControls?.ForEach(x => x.RefreshUI());
        }

        private void TimeAverageStatusChanged(ChartShowConfig chartShowConfig)
        {
            // Keeps the time-average checkbox in step with the configuration flag.
            this.cbLTimeAverage.IsChecked = chartShowConfig.TimeAverageStatus;
        }

        private void KLineTypeChanged(ChartShowConfig chartShowConfig)
        {
            // Re-reads the K-line type name from the changed configuration, passing false as the
            // reset flag.
            this.InitKLineTypeTextblock(chartShowConfig.KLineTypeName, false);
        }



        private void WarningLineCheckedChanged(ChartShowConfig chartShowConfig)
        {
            this.WarningLineCb.IsChecked = chartShowConfig.ShowWarningLine;
        }

        private void ConditionLineCheckedChanged(ChartShowConfig chartShowConfig)
        {
            // Each of the four condition-sheet checkboxes is synced from its status, and the
            // non-checkbox controls tagged with the same line kind are enabled only while that
            // status is on; the checkboxes themselves keep their enabled state.
            this.mdtjdcb.IsChecked = chartShowConfig.ConditionSheet.ConditionSheetStatus;
            this.SetsingleTradeSettingEnable(ChartConfigEunm.ConditionSheetLine, chartShowConfig.ConditionSheet.ConditionSheetStatus);
            this.mktjdcb.IsChecked = chartShowConfig.ConditionSheetSellShort.ConditionSheetStatus;
            this.SetsingleTradeSettingEnable(ChartConfigEunm.ConditionSheetSellShortLine, chartShowConfig.ConditionSheetSellShort.ConditionSheetStatus);
            this.pctjdcb.IsChecked = chartShowConfig.ConditionSheetCloseOut.ConditionSheetStatus;
            this.SetsingleTradeSettingEnable(ChartConfigEunm.ConditionSheetCloseOutLine, chartShowConfig.ConditionSheetCloseOut.ConditionSheetStatus);
            this.fstjdcb.IsChecked = chartShowConfig.ConditionSheetReverse.ConditionSheetStatus;
            this.SetsingleTradeSettingEnable(ChartConfigEunm.ConditionSheetReverseLine, chartShowConfig.ConditionSheetReverse.ConditionSheetStatus);
        }

        private void StopProfitLineCheckedChanged(ChartShowConfig chartShowConfig)
        {
            // Same pattern for the stop-profit line: the checkbox mirrors the status and its
            // companion controls follow it.
            this.cbxProfit.IsChecked = chartShowConfig.StopProfit.StopProfitStatus;
            this.SetsingleTradeSettingEnable(ChartConfigEunm.StopProfitLine, chartShowConfig.StopProfit.StopProfitStatus);
        }

        private void StopLossLineCheckedChanged(ChartShowConfig chartShowConfig)
        {
            this.cbxLoss.IsChecked = chartShowConfig.StopLoss.StopLossStatus;
            this.SetsingleTradeSettingEnable(ChartConfigEunm.StopLossLine, chartShowConfig.StopLoss.StopLossStatus);
        }


        /// <summary>
        /// Public because it is subscribed as the TradeLoginStatus handler in the constructor; the
        /// chartShowConfig argument is ignored and the manager's current configuration is read
        /// instead.
        /// </summary>
        public void SetTradeSettingEnable(ChartShowConfig chartShowConfig)
        {
            // Everything on the trade page hinges on being logged in; when logged out both
            // condition flags stay false and every element outside column 1 is disabled.
            bool isConnected = FlightCache.flightState == FlightState.Logined;
            bool hasCondi = isConnected;
            bool hasReverseCondi = isConnected;
            if (isConnected)
            {
                // Condition-order support is queried only while logged in; if Main is null, a null
                // account is passed to ConditionHelper.
                hasCondi = ConditionHelper.SupportCondiOrder(TradeCallerManager.Main?.BrokerAccount);
                hasReverseCondi = ConditionHelper.SupportReverseCondiOrder(TradeCallerManager.Main?.BrokerAccount);
            }

            // Elements in grid column 1 are skipped and keep whatever enabled state they already
            // have.
            foreach (UIElement element in this.tradeSettingGird.Children)
            {
                if (Grid.GetColumn(element) != 1)
                {
                    element.IsEnabled = isConnected;
                    if (isConnected && element is FrameworkElement frameworkElement)
                    {
                        // The line kind is the first comma-separated part of the element's Tag,
                        // e.g. a Tag of "CostLine,1" parses to ChartConfigEunm.CostLine; a null
                        // Tag or one not starting with an enum member name makes this line throw.
                        var tag = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), frameworkElement.Tag.ToString().Split(',')[0]);
                        switch (tag)
                        {
                            // For each line kind the checkbox stays enabled once logged in, while
                            // the other controls on that row are disabled unless the line's status
                            // flag is on.
                            case ChartConfigEunm.HanfingLine:
                                if (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.HanfingSingleLine.HanfingSingleLineStatus)
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.HanfingSellShortLine:
                                if (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.HanfingSingleLineStatus)
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.HanfingCloseOutLine:
                                if (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.HanfingSingleLineStatus)
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.OrderPriceLine:
                                if (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.OrderPriceLine.OrderLineStatus)
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.CostLine:
                                if (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.CostLine.CostLineStatus)
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.StopProfitLine:
                                // Condition-order lines also need broker support: without it every
                                // element of the row, checkbox included, is disabled. Example:
                                // logged in, support true, StopProfitStatus false leaves the
                                // checkbox enabled and its companions disabled.
                                if (!hasCondi || (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.StopProfit.StopProfitStatus))
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.StopLossLine:
                                if (!hasCondi || (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.StopLoss.StopLossStatus))
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.ConditionSheetLine:
                                if (!hasCondi || (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.ConditionSheet.ConditionSheetStatus))
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.ConditionSheetSellShortLine:
                                if (!hasCondi || (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.ConditionSheetStatus))
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.ConditionSheetCloseOutLine:
                                if (!hasCondi || (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.ConditionSheetStatus))
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            case ChartConfigEunm.ConditionSheetReverseLine:
                                // The reverse line also needs reverse condition support, so an
                                // account with ordinary but no reverse support gets this whole row
                                // disabled.
                                if (!hasCondi || !hasReverseCondi || (!(element is CheckBox) && !ChartConfigManager.ChartShowConfig.ConditionSheetReverse.ConditionSheetStatus))
                                {
                                    element.IsEnabled = false;
                                }
                                break;
                            default:
                                // Any other tagged kind is simply enabled while logged in.
                                element.IsEnabled = true;
                                break;
                        }
                    }
                }
            }
            // The candle BS mark checkbox is refreshed at the end of every pass, since its state
            // depends on the current account.
            this.UpdateCandleBSMarkCheckboxStatus();
        }
        private void SetsingleTradeSettingEnable(ChartConfigEunm configEunm, bool enable)
        {
            // Narrower form of SetTradeSettingEnable: it touches only non-checkbox elements
            // outside column 1 whose Tag parses to the given kind, so checkboxes are left as they
            // are.
            foreach (UIElement element in this.tradeSettingGird.Children)
            {
                if (Grid.GetColumn(element) != 1)
                {
                    if (!(element is CheckBox))
                    {
                        if (element is FrameworkElement frameworkElement)
                        {
                            var elementTag = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), frameworkElement.Tag.ToString().Split(',')[0]);
                            if (configEunm == elementTag)
                            {
                                element.IsEnabled = enable;
                            }
                        }
                    }
                }
            }
        }

        private void UpdateCandleBSMarkCheckboxStatus()
        {
            if (FlightCache.flightState == FlightState.Logined)
            {
                // The per-account switch is read only when logged in and an entry exists for the
                // current account ID; in every other case the checkbox is cleared below.
                if (ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs.TryGetValue(TradeCallerManager.Main?.BrokerAccount?.AccountID, out var isCandleBSMarkEnable))
                {
                    this.cbCandleBSMark.IsChecked = isCandleBSMarkEnable;
                    return;
                }
            }
            this.cbCandleBSMark.IsChecked = false;
        }

        private void InitControlStatus(bool isReset = false)
        {
            // Every Init step gets the same isReset flag; the K-line type text is filled from the
            // current configuration's KLineTypeName.
            InitCrossPeriodCheckItems();
            this.InitCheckControl(isReset);
            this.InitPaletteControl(isReset);
            this.InitLineSelectControl(isReset);
            this.InitComboxControl(isReset);
            this.InitColorSelectColorControl(isReset);
            this.InitColorAndThicknessControl(isReset);
            this.InitKLineTypeTextblock(ChartConfigManager.ChartShowConfig.KLineTypeName,isReset);
            this.InitAllNumberTextBoxSpin(isReset);
        }
    }
}

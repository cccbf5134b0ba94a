/*
 * Hosts the plugin: its fields, its settings-backed properties, the data-feed lifecycle and the
 * value filters and marks. The constructor builds the shared objects, the widget and the root
 * grid. WeituoDetailMTPlugin_Loaded pushes the saved settings into the title-bar controls once,
 * with SaveSettings muted. Setting Security stops the feed, picks the header unit labels by market
 * and starts the feed again when visible; StartDataFeed and StopDataFeed pair DoRequestAsync with
 * Clear and the subscriptions. FirstOrderIndex and FirstCheDanIndex clamp and redraw, ValueFilter*
 * send bounds to the cache, and ValueMark* recolour the panels through MarkOrderPanel.
 */
using Weldalio.Api.Quotes;
using Weldalio.CompositeControl;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Sdk;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Weldalio.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace Weldalio.Plugins
{
    public partial class WeiTuoDetailMTPlugin : MTPluginBase<WeituoDetailMTPluginMTOptions, WeituoDetailMTPluginMTGeneralSettings, WeituoDetailMTPluginMTSecureSettings>, ISecuritySettable
    {
        private TextBlock _tbIntroduce;
        private readonly string _functionIntroduceUrl;
        /// <summary>
        /// Pending dispatcher operations that the push handlers use to merge bursts of pushes into
        /// one redraw per list.
        /// </summary>
        private DispatcherOperation _updateWeiTuoUIPushChangedDisOp;
        private DispatcherOperation _updateCheDanUIPushChangedDisOp;
        /// <summary>
        /// Drives HandlerRequestTick every 2 seconds; it is not started for Shanghai stocks.
        /// </summary>
        private DispatcherTimer RequestTimer;
        /// <summary>
        /// The data panels of the order grid in child order, header excluded.
        /// </summary>
        private List<OrderPanel> WTPanelsList;
        /// <summary>
        /// The panels of the CheDan grid; their position in the list is their Index.
        /// </summary>
        private List<OrderPanel> CDPanelsList;
        /// <summary>
        /// Scroll state for the order list; WTScrollBar is bound to its value, viewport_size and
        /// maximum.
        /// </summary>
        private readonly WeldalioScrollBarManger WTManger;
        private NewScrollBar WTScrollBar;
        /// <summary>
        /// Scroll state for the CheDan list; CDScrollBar is bound to it, its visibility included.
        /// </summary>
        private readonly WeldalioScrollBarManger CDManger;
        private NewScrollBar CDScrollBar;
        private BidCaches _caches;
        private DockPanel _mainDoc;
        private DockPanel _titleBarDoc;
        /// <summary>
        /// Snapshot values from DoRequestAsync used when drawing rows. Bid and ask are NaN when
        /// unknown.
        /// </summary>
        private double _preClose;
        private double _upperLimit;
        private double _lowerLimit;
        private double _bidPrice;
        private double _askPrice;
        private string _codeName;
        /// <summary>
        /// True while saved settings are pushed into the controls; SaveSettings does nothing then.
        /// </summary>
        private bool _isLoading;
        private Popup _displayStyleSelectorPopup;
        private Border _displayStylePopupBorder;
        public bool _showCancelOrderPanel;
        private double _fontSize;
        private Security _security;
        private string _stopBrand;
        /// <summary>
        /// The first list row shown in each grid, set through FirstOrderIndex and FirstCheDanIndex,
        /// which clamp and redraw.
        /// </summary>
        private int _FirstOrderIndex;
        private int _FirstCheDanIndex;
        /// <summary>
        /// Working bounds, where -1 means no bound. The filter bounds go to the cache, and the mark
        /// bounds to MarkMoney and MarkVolume.
        /// </summary>
        private int _valueFilterMin;
        private int _valueFilterMax;
        private int _valueMarkMin;
        private int _valueMarkMax;
        private double _rowHeight;
        /// <summary>
        /// The CheDan panel count, RowCount − 1, which is also the PageUp and PageDown step.
        /// </summary>
        private int _viewCount;
        private int _orderViewCount;
        /// <summary>
        /// The minimum width of one order column; the window width divided by it gives the column
        /// count.
        /// </summary>
        private const double DefaultPanelWidth = 340d;
        private double CDPanelWidth;
        /// <summary>
        /// Relative widths of an order column and the CheDan panel, which UpdatePanels uses to
        /// split the width.
        /// </summary>
        private const double PanelRatioTotal = 8.525;
        private const double CDPanelRatio = 8.275;
        private const int RightMargin = 6;
        private UniformGrid _orderUniformGrid;
        private UniformGrid _cheDanUniformGrid;
        private Border _cdPanel;
        private DockPanel _orderGridPanel;
        private OrderPanel _weituoHeaderPanel;
        private DynamicProgressBar _orderProgressBar;
        private DynamicProgressBar _cdProgressBar;
        /// <summary>
        /// Maps each progress bar to its Load More button, so UpdateProgress can disable the
        /// button.
        /// </summary>
        private Dictionary<DynamicProgressBar, Button> _dicProgressBarToButton;
        /// <summary>
        /// The grid size from UpdatePanels; ColumnsCount × RowCount cells, header included.
        /// </summary>
        private int ColumnsCount;
        private int RowCount;
        private const int offsetY = 4;
        private OrderPanel _lastSelectOrderPanel;
        private OrderPanel _lastSelectCheDanPanel;
        private CheckBox _filterCheckedBox;
        private CheckBox _markCheckedBox;
        private WeldalioNumberTextBox _filterBoxMin;
        private WeldalioNumberTextBox _filterBoxMax;
        private WeldalioNumberTextBox _markBoxMin;
        private WeldalioNumberTextBox _markBoxMax;
        /// <summary>
        /// NoFilter, Volume or Money; the two modes choose which cached list is shown and which
        /// column is marked.
        /// </summary>
        private BidMode CurrentFilterMode;
        private BidMode CurrentMarkMode;
        private WeldalioTextButton _btnMore;
        private WeldalioTextButton _btnMoreCheDan;
        /// <summary>
        /// Whether the last page request reached the start of each list; set from OnRequestReturn
        /// and reset in DoRequestAsync and Clear.
        /// </summary>
        private bool _isTopToEnd;
        private bool _isTopToEndCheDan;
        /// <summary>
        /// List sizes recorded when a Load More request starts, used to work out how many rows it
        /// added.
        /// </summary>
        private int _lastTotalCount;
        private int _lastTotalCountCheDan;
        /// <summary>
        /// Flags that block a second Load More request while one is running.
        /// </summary>
        private bool _isRequestingMore;
        private bool _isRequestingCDMore;
        /// <summary>
        /// Raised by Clear while the maximums are reset, so the scroll handlers do not request more
        /// rows.
        /// </summary>
        private bool _isSettingValue;
        private OrderPanel _cheDanHeaderPanel;
        /// <summary>
        /// Push jobs for the best bid and ask and for stop_brand; each list is stopped and cleared
        /// before a new job is added.
        /// </summary>
        private List<DataPushJob> _pricePushJob;
        private List<DataPushJob> _stopBrandPushJob;

        public override int PluginCost { get; }

        public override bool isLogicSealMember { get; set; } = true;

        /// <summary>
        /// Set from PluginMask.ShowMask in the constructor. When true, the panels show sample rows
        /// and no data is requested.
        /// </summary>
        public bool IsL1DemoMode { get; set; }

        /// <summary>
        /// One parsed sample row for UpdateDemoDatas.
        /// </summary>
        class BidShowData
        {
            public string DateTimeText;
            public string OrLabText;
            public double Price;
            public double Volume;
            public double Amount;
            public string CheDanDateTimeText;
            public double PreClose;
        }

        private void WeituoDetailMTPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            _isLoading = true;
            // The handler unhooks itself, so the restore runs only on the first load.
            Loaded -= WeituoDetailMTPlugin_Loaded;

            // The checkboxes are restored first, so their Checked handlers set the modes before
            // the combo indexes are applied.
            _filterCheckedBox.IsChecked = IsCheckFilter;
            _markCheckedBox.IsChecked = IsCheckMark;
            // Assigning each setting to itself runs its setter, which writes the value into the
            // box and the working bound. A negative value leaves the box empty.
            FilterMin = FilterMin;
            FilterMax = FilterMax;
            MarkMin = MarkMin;
            MarkMax = MarkMax;
            // The combo indexes come last; with the restored checked state, their selection
            // handlers apply the saved modes.
            _filterComboBox.SelectedIndex = FilterTypeIndex;
            _markComboBox.SelectedIndex = MarkTypeIndex;
            _orderUniformGrid.Focus();

            _isLoading = false;
        }

        /// <summary>
        /// Gives a plugin with no GUID a new one before the base class handles the drop.
        /// </summary>
        public override void Dropped()
        {
            if (string.IsNullOrEmpty(((IPluginBusiness)this).PluginGuid))
            {
                ((IPluginBusiness)this).SetPluginGuid(PluginHelps.CreateUniquelyIdentifies());
            }
            base.Dropped();
        }

        public override void SaveSettings()
        {
            if (_isLoading) return;
            base.SaveSettings();
        }

        /// <summary>
        /// A plugin without a GUID is placed in group One once the base settings are loaded.
        /// </summary>
        public override PluginSettings TryLoadSettings()
        {
            String pluginGuid = ((IPluginBusiness)this).PluginGuid;
            PluginSettings baseResult = base.TryLoadSettings();
            if (string.IsNullOrEmpty(pluginGuid))
            {
                MTOptions.GeneralSettings.PluginGroupID = PluginGroupIDs.One;
            }
            return baseResult;
        }

        #region 右键菜单

        private void MTPluginContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The menu is built on its first opening only.
            if (MTPluginContextMenu.Items.Count == 0)
                InitMTPluginContextMenu(sender as ContextMenu);
        }

        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            var showCancelItem = new MenuItem();
            MTPluginContextMenu.Items.Add(showCancelItem);
            showCancelItem.IsChecked = ShowCancelOrderPanel;
            showCancelItem.SetResourceReference(HeaderedItemsControl.HeaderProperty, "WeiTuoDetail.ShowCancelOrder");
            // The check mark flips together with the setting. ShowCancelOrderPanel saves and lays
            // the panels out again.
            showCancelItem.Click += (sender, e) =>
            {
                showCancelItem.IsChecked = !showCancelItem.IsChecked;
                ShowCancelOrderPanel = !ShowCancelOrderPanel;
            };

            var functionTip = new MenuItem();
            MTPluginContextMenu.Items.Add(functionTip);
            functionTip.SetResourceReference(HeaderedItemsControl.HeaderProperty, "WeiTuoDetail.FunctionTip");
            functionTip.Click += (sender, e) =>
            {
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(29898, Weldalio.Sdk.WeldalioBratenor.NoneKey, Weldalio.Sdk.WeldalioBratenor.NoneMouse, "组件库", "委托明细", "功能介绍");
                WebWindowControl.OpenWebWindow(WebKeys.WeituoDetails, _functionIntroduceUrl, string.Empty, 950, 700)?.Show();
            };
            MTPluginContextMenu.Items.Add(new Separator());

            var DisplayStyle = new MenuItem();
            MTPluginContextMenu.Items.Add(DisplayStyle);
            DisplayStyle.SetResourceReference(HeaderedItemsControl.HeaderProperty, "WeiTuoDetail.FontStyle");
            // The display style item opens its size list on hover rather than on click.
            DisplayStyle.MouseEnter += DisplayStyleItemMouseEnter;
            DisplayStyle.MouseLeave += DisplayStyleItemMouseLeave;
        }

        private void DisplayStyleItemMouseLeave(object sender, MouseEventArgs e)
        {
            if (_displayStyleSelectorPopup != null)
            {
                // The size list closes when the pointer leaves the menu item, unless it has moved
                // into the list's border.
                if (_displayStylePopupBorder?.IsMouseOver == false)
                {
                    _displayStyleSelectorPopup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Closes the size list when the pointer leaves its border and is not back over it.
        /// </summary>
        private void DisplayStylePopupBorderMouseLeave(object sender, MouseEventArgs e)
        {
            if (_displayStylePopupBorder?.IsMouseOver != true)
            {
                _displayStyleSelectorPopup.IsOpen = false;
            }
        }
        #endregion

        #region 字段

        /// <summary>
        /// Each setter below writes GeneralSettings and saves (skipped while _isLoading), then
        /// updates the UI. The getters read the settings directly.
        /// </summary>
        public bool ShowCancelOrderPanel
        {
            get { return MTOptions.GeneralSettings.ShowCancelOrderPanel; }
            set
            {
                MTOptions.GeneralSettings.ShowCancelOrderPanel = value;
                SaveSettings();

                _showCancelOrderPanel = value;
                UpdatePanels();
            }
        }

        public double FontSize
        {
            get { return MTOptions.GeneralSettings.FontSize; }
            set
            {
                MTOptions.GeneralSettings.FontSize = value;
                SaveSettings();

                _fontSize = value;
                UpdatePanels();
            }
        }

        /// <summary>
        /// Setting IsChecked raises Checked or Unchecked, whose handler sets IsCheckFilter again
        /// with the same value. That second IsChecked write changes nothing and raises no event, so
        /// the loop ends.
        /// </summary>
        public bool IsCheckFilter
        {
            get { return MTOptions.GeneralSettings.IsCheckFilter; }
            set
            {
                MTOptions.GeneralSettings.IsCheckFilter = value;
                SaveSettings();
                _filterCheckedBox.IsChecked = value;
            }
        }

        /// <summary>
        /// A negative value is saved but not written to the box or ValueFilterMin, so a stored -1
        /// leaves the box empty. ValueFilterMin calls back here only when the values differ, so the
        /// two setters stop after one round.
        /// </summary>
        public int FilterMin
        {
            get { return MTOptions.GeneralSettings.FilterMin; }
            set
            {
                MTOptions.GeneralSettings.FilterMin = value;
                SaveSettings();
                if (value >= 0)
                {
                    _filterBoxMin.Text = value.ToString();
                    ValueFilterMin = value;
                }
            }
        }

        public int FilterMax
        {
            get { return MTOptions.GeneralSettings.FilterMax; }
            set
            {
                MTOptions.GeneralSettings.FilterMax = value;
                SaveSettings();
                if (value >= 0)
                {
                    _filterBoxMax.Text = value.ToString();
                    ValueFilterMax = value;
                }

            }
        }

        public bool IsCheckMark
        {
            get { return MTOptions.GeneralSettings.IsCheckMark; }
            set
            {
                MTOptions.GeneralSettings.IsCheckMark = value;
                SaveSettings();
                _markCheckedBox.IsChecked = value;
            }
        }

        public int MarkMin
        {
            get { return MTOptions.GeneralSettings.MarkMin; }
            set
            {
                MTOptions.GeneralSettings.MarkMin = value;
                SaveSettings();
                if (value >= 0)
                {
                    _markBoxMin.Text = value.ToString();
                    ValueMarkMin = value;
                }
            }
        }

        public int MarkMax
        {
            get { return MTOptions.GeneralSettings.MarkMax; }
            set
            {
                MTOptions.GeneralSettings.MarkMax = value;
                SaveSettings();
                if (value >= 0)
                {
                    _markBoxMax.Text = value.ToString();
                    ValueMarkMax = value;
                }

            }
        }

        /// <summary>
        /// Writing an already selected index raises no SelectionChanged, which ends the loop with
        /// the combo handler.
        /// </summary>
        public int FilterTypeIndex
        {
            get { return MTOptions.GeneralSettings.FilterTypeIndex; }
            set
            {
                MTOptions.GeneralSettings.FilterTypeIndex = value;
                SaveSettings();
                _filterComboBox.SelectedIndex = value;
            }
        }

        public int MarkTypeIndex
        {
            get { return MTOptions.GeneralSettings.MarkTypeIndex; }
            set
            {
                MTOptions.GeneralSettings.MarkTypeIndex = value;
                SaveSettings();
                _markComboBox.SelectedIndex = value;
            }
        }
        #endregion

        public override void CastMessage(PluginMessageArgs args)
        {

        }

        /// <summary>
        /// Reacts only to a two-character market name that matches the current security's main
        /// market, and only while visible. The feed restarts, and the timer runs again except for
        /// Shanghai stocks.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && IsVisible && !Security.IsNullOrBad(Security) && Security.Market.IsMatchMainMarketName(market))
            {
                RequestTimer.Stop();
                RestartDataFeed();
                if (!Security.Market.IsOneOfShanghaiStock())
                {
                    RequestTimer.Start();
                }
            }
        }

        /// <summary>
        /// Only security messages are handled; the Security setter ignores bad or unchanged values.
        /// </summary>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs securityMessage)
            {
                Security = securityMessage.CastSecurity;
            }
        }

        public override void StartDataFeed()
        {
            Logger.Warning("*****开始请求********", true);

            // Demo mode only lays out the panels with sample rows. Otherwise DoRequestAsync is
            // started without being awaited.
            if (IsL1DemoMode)
            {
                UpdatePanels();
            }
            else
            {
                DoRequestAsync();
            }
        }

        /// <summary>
        /// The timer and both subscriptions are stopped before Clear empties the lists.
        /// </summary>
        public override void StopDataFeed()
        {
            RequestTimer.Stop();
            StopSubscribePrice();
            StopSubscribeStopBrand();
            Clear();
        }

        public Security Security
        {
            get { return _security; }
            set
            {
                // Bad or unchanged values are ignored, so sending the same security again does not
                // reload.
                if (Security.IsNullOrBad(value) || _security == value) return;

                StopDataFeed();
                _security = value;
                _caches.security = value;
                _mainDoc.Visibility = Visibility.Visible;
                // DefaultGetNameAsync is started and not awaited.
                this.DefaultGetNameAsync();

                _tbIntroduce.Text = "";
                ClosePauseTip(WrapModes.None);
                // Bond markets use the Denomination header for the count column, and Shanghai and
                // Shenzhen stocks use Hand. Any other market hides the widget, shows the no-data
                // tip and returns before the feed starts.
                if (Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
                {
                    _weituoHeaderPanel.CountLab.text.set_ui_text("WeiTuoDetailWidget.Denomination");
                    _cheDanHeaderPanel.CountLab.text.set_ui_text("WeiTuoDetailWidget.Denomination");
                }
                else if (Security.Market.IsOneOfShanghaiStock() || Security.Market.IsOneOfShenzhenStock())
                {
                    _weituoHeaderPanel.CountLab.text.set_ui_text("WeiTuoDetailWidget.Hand");
                    _cheDanHeaderPanel.CountLab.text.set_ui_text("WeiTuoDetailWidget.Hand");

                }
                else
                {
                    _mainDoc.Visibility = Visibility.Hidden;
                    _tbIntroduce.set_ui_text("WeiTuoDetail.NoDataTip");
                    return;
                }

                UpdateUintLabelText();
                // The feed starts only when visible.
                if (IsVisible)
                {
                    StartDataFeed();
                }
            }
        }

        public string StopBrand
        {
            get { return _stopBrand; }
            set
            {
                if (_stopBrand == value) return;

                _stopBrand = value;

                // The title work is posted to the dispatcher and runs only once a name is known.
                // The tip text is DoubleClick for Shenzhen stocks and ShTip otherwise, in line
                // with OrderPanel_MouseDown, which opens no track window for Shanghai stocks.
                if (_codeName.Length > 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string title = " " + _codeName + " " + _security.Code + " 委托明细 " + GetJiHeShowStr(value);

                        if (Security.Market.IsOneOfShenzhenStock())
                        {
                            clickTipLab.set_ui_text("WeiTuoDetail.DoubleClick");
                        }
                        else
                        {
                            clickTipLab.set_ui_text("WeiTuoDetail.ShTip");

                            title = " " + _codeName + " " + _security.Code + " 委托明细 " + GetJiHeShowStr(value); ;

                            var dockpanel = new DockPanel();
                            var tbExplain = new Label { Content = title };
                            dockpanel.AddChild(tbExplain);
                        }
                    }));
                }
            }
        }

        private void OnStopBrandChange()
        {
            // O0, which StopBrandDescriptions labels as the pre-open call auction, starts best bid
            // and ask tracking and adds a tip icon to the direction header.
            if (_stopBrand == "O0")
            {
                // DoPrice1RequestAsync is not awaited; while the widget is visible, the push
                // subscription below is made at once.
                DoPrice1RequestAsync();
                Dispatcher.Invoke(() =>
                {
                    ShowDataToView(FirstOrderIndex, CurrentFilterMode, true);
                    if (IsVisible)
                    {
                        _pricePushJob?.Stop();
                        _pricePushJob.Clear();
                        var fields = new List<QuoteField>() { QuoteFields.bid_price_1, QuoteFields.ask_price_1 };
                        var job = NewProtocol.DataCenter.SubscribeRealtimeV2(Security, fields);
                        job.Pushed += Price1PushJob_Pushed;
                        _pricePushJob.Add(job);
                    }

                    AddTipIconToTextBlock(_weituoHeaderPanel.OrLab, "DrawingGroup.EmptyAsk", "TradeDetail.Header.Direction", "WeiTuoDetail.Order.Tip");
                });
            }
            else
            {
                // Any other code stops price tracking, resets the header text and redraws with NaN
                // prices.
                StopSubscribePrice();
                Dispatcher.Invoke(() =>
                {
                    _weituoHeaderPanel.OrLab.text.set_ui_text("TradeDetail.Header.Direction");
                    _bidPrice = Double.NaN;
                    _askPrice = Double.NaN;
                    ShowDataToView(FirstOrderIndex, CurrentFilterMode, true);
                });
            }
        }

        /// <summary>
        /// Rebuilds the label's text as a text run followed by the icon, and sets its tooltip from
        /// tipKey.
        /// </summary>
        private void AddTipIconToTextBlock(TextLabel textLabel, string iconKey, string text, string tipKey)
        {
            WeldalioIcon waringIcon = new WeldalioIcon(iconKey)
            {
                SizePattern = IconSizePattern.Medium,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                Padding = new Thickness(0, 3, 0, 0)
            };

            InlineUIContainer inlineUIContainer = new InlineUIContainer();
            inlineUIContainer.Child = waringIcon;

            textLabel.text.Inlines.Clear();
            Run run = new Run();
            run.SetTextKey(text);
            textLabel.text.Inlines.Add(run);
            textLabel.text.Inlines.Add(inlineUIContainer);
            textLabel.set_text_tooltip(tipKey);
        }

        public int FirstOrderIndex
        {
            get { return _FirstOrderIndex; }
            set
            {
                // The value is clamped to 0..WTManger.maximum before drawing: with a maximum of
                // 120, 130 becomes 120 and -3 becomes 0. Every set redraws, even when the value is
                // unchanged.
                _FirstOrderIndex = Math.Max(0, Math.Min(value, (int)WTManger.maximum));
                ShowDataToView(_FirstOrderIndex, CurrentFilterMode, true);
            }
        }

        public int FirstCheDanIndex
        {
            get { return _FirstCheDanIndex; }
            set
            {
                // Ignored in demo mode, so the sample rows stay in place.
                if (IsL1DemoMode) return;

                _FirstCheDanIndex = Math.Max(0, Math.Min(value, (int)CDManger.maximum));
                ShowDataToView(_FirstCheDanIndex, CurrentFilterMode, false);
            }
        }

        private int ValueFilterMin
        {
            get { return _valueFilterMin; }
            set
            {
                _valueFilterMin = value;
                // FilterMin is only written when it differs, which ends the loop between the two
                // setters.
                if (FilterMin != value)
                {
                    FilterMin = value;
                }
                _caches.UpdateConditionCache(_valueFilterMin, _valueFilterMax, CurrentFilterMode);
            }
        }

        private int ValueFilterMax
        {
            get { return _valueFilterMax; }
            set
            {
                _valueFilterMax = value;
                if (FilterMax != value)
                {
                    FilterMax = value;
                }
                // Any negative maximum is stored as -1 before the cache is updated.
                if (value < 0)
                {
                    _valueFilterMax = -1;
                }
                _caches.UpdateConditionCache(_valueFilterMin, _valueFilterMax, CurrentFilterMode);
            }
        }

        private int ValueMarkMin
        {
            get { return _valueMarkMin; }
            set
            {
                _valueMarkMin = value;
                if (MarkMin != value)
                {
                    MarkMin = value;
                }
                UpdateConditionMarkCache(_valueMarkMin, _valueMarkMax, CurrentMarkMode);
            }
        }

        private int ValueMarkMax
        {
            get { return _valueMarkMax; }
            set
            {
                _valueMarkMax = value;
                // Any negative maximum is stored as -1, while MarkMax gets the value as given.
                if (value < 0)
                {
                    _valueMarkMax = -1;
                }
                if (MarkMax != value)
                {
                    MarkMax = value;
                }
                UpdateConditionMarkCache(_valueMarkMin, _valueMarkMax, CurrentMarkMode);
            }
        }

        /// <summary>
        /// Recolours every panel in both grids for the given mode. The bounds used are
        /// _valueMarkMin and _valueMarkMax, which MarkMoney and MarkVolume read.
        /// </summary>
        public void UpdateConditionMarkCache(int min, int max, BidMode mode)
        {
            foreach (var child in _orderUniformGrid.Children)
            {
                MarkOrderPanel(child, mode);
            }

            foreach (var child in _cheDanUniformGrid.Children)
            {
                MarkOrderPanel(child, mode);
            }
        }


        /// <summary>
        /// A negative bound leaves that side open, and both negative means nothing is marked. For
        /// example, min 100 with max -1 marks 150 but not 50.
        /// </summary>
        private bool IsValueValid(double min, double max, double value)
        {
            if (min < 0 && max < 0) return false;

            if (min < 0 && max >= 0)
                return value <= max;
            else if (min >= 0 && max < 0)
                return value >= min;
            else
                return value >= min && value <= max;

        }

        /// <summary>
        /// Volume marks the count column, Money the money column, and any other mode clears both.
        /// </summary>
        private void MarkOrderPanel(object item, BidMode mode)
        {
            if (item is OrderPanel order)
            {
                switch (mode)
                {
                    case BidMode.Volume:
                        MarkVolume(order);
                        break;
                    case BidMode.Money:
                        MarkMoney(order);
                        break;
                    default:
                        ClearMarks(order);
                        break;
                }
            }
        }

        private void MarkMoney(OrderPanel order)
        {
            // Money bounds are entered in units of 10000, so a mark minimum of 500 matches amounts
            // of 5,000,000 and up.
            if (order.MoneyLab.Tag is OrderPanelTagInfo tag)
            {
                double moneyValue = tag.Value;
                // The multiply is done in double, so large inputs keep their value. Negative bounds
                // stay negative, so they still mean unset.
                if (IsValueValid(_valueMarkMin * 10000d, _valueMarkMax * 10000d, moneyValue))
                {
                    order.MoneyLab.SetForegroundKey(BrushKeys.Pink8);
                }
                else
                {
                    if (!string.IsNullOrEmpty(tag.BrushKey))
                    {
                        order.MoneyLab.SetForegroundKey(tag.BrushKey);
                    }
                }

                // CountLab goes back to its own colour, so a mark left over from Volume mode is
                // cleared.
                if (!string.IsNullOrEmpty(tag.BrushKey))
                {
                    order.CountLab.SetForegroundKey(tag.BrushKey);
                }
            }
        }

        private void MarkVolume(OrderPanel order)
        {
            if (order.CountLab.Tag is OrderPanelTagInfo tag)
            {
                // Volume bounds compare directly with the count, with no scaling.
                double count = tag.Value;
                if (IsValueValid(_valueMarkMin, _valueMarkMax, count))
                {
                    order.CountLab.SetForegroundKey(BrushKeys.Pink8);
                }
                else
                {
                    if (!string.IsNullOrEmpty(tag.BrushKey))
                    {
                        order.CountLab.SetForegroundKey(tag.BrushKey);
                    }
                }

                // MoneyLab goes back to its own colour, so a mark left over from Money mode is
                // cleared.
                if (!string.IsNullOrEmpty(tag.BrushKey))
                {
                    order.MoneyLab.SetForegroundKey(tag.BrushKey);
                }
            }
        }

        /// <summary>
        /// Restores both labels to the brush kept in their tags; a label without a tag or brush key
        /// keeps its colour.
        /// </summary>
        private void ClearMarks(OrderPanel order)
        {
            if (order.MoneyLab.Tag is OrderPanelTagInfo tag1)
            {
                if (!string.IsNullOrEmpty(tag1.BrushKey))
                {
                    order.MoneyLab.SetForegroundKey(tag1.BrushKey);
                }
            }

            if (order.CountLab.Tag is OrderPanelTagInfo tag2)
            {
                if (!string.IsNullOrEmpty(tag2.BrushKey))
                {
                    order.CountLab.SetForegroundKey(tag2.BrushKey);
                }
            }
        }

    }

    public partial class WeiTuoDetailMTPlugin
    {
        /// <summary>
        /// Makes the parts that CreateWeiTuoDetailWidget lays out and wires (the lists, their scroll
        /// bars and managers, the order cache, the 2-second request timer), then shows the widget
        /// with the no-data tip over it; a user without level-2 rights sees it under the level-1
        /// mask, fed with the sample rows (IsL1DemoMode).
        /// </summary>
        public WeiTuoDetailMTPlugin(IPluginDirectorCommon director, string pluginGuid = "")
            : base(director, pluginGuid)
        {
            // The combo boxes, grids, managers, lists and collections must exist before
            // CreateWeiTuoDetailWidget, which wires into them.
            _filterComboBox = new WeldalioBorderComboBox { Width = 50, Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            _markComboBox = new WeldalioBorderComboBox { Width = 50, Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            _mainDoc = new DockPanel { LastChildFill = true };
            _titleBarDoc = new DockPanel { LastChildFill = false, Height = 30 };
            _orderGridPanel = new DockPanel { LastChildFill = true };
            _orderUniformGrid = new UniformGrid { Focusable = true, VerticalAlignment = VerticalAlignment.Top };
            _cheDanUniformGrid = new UniformGrid { Focusable = true, Columns = 1, VerticalAlignment = VerticalAlignment.Top };
            WTManger = new WeldalioScrollBarManger();
            CDManger = new WeldalioScrollBarManger();
            WTScrollBar = new NewScrollBar();
            CDScrollBar = new NewScrollBar();
            _caches = new BidCaches();
            RequestTimer = new DispatcherTimer();
            WTPanelsList = new List<OrderPanel>();
            CDPanelsList = new List<OrderPanel>();
            _dicProgressBarToButton = new Dictionary<DynamicProgressBar, Button>();
            _pricePushJob = new List<DataPushJob>();
            _stopBrandPushJob = new List<DataPushJob>();
            _tbIntroduce = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            _showCancelOrderPanel = ShowCancelOrderPanel;
            _fontSize = FontSize;
            // The mask setting is read before the widget is built, and it decides the root layout
            // below.
            IsL1DemoMode = PluginMask.ShowMask;

            UserControl widget = CreateWeiTuoDetailWidget();
            var root = new Grid();
            // _tbIntroduce is added after the content so it draws on top; the Security setter
            // fills it for unsupported markets.
            root.Children.Add(IsL1DemoMode ? (UIElement)CreateL1Layout(widget) : widget);
            root.Children.Add(_tbIntroduce);
            MTPluginContent = root;
            // The saved settings are pushed into the controls on the first Loaded.
            Loaded += WeituoDetailMTPlugin_Loaded;
        }
        /// <summary>
        /// Moves the first shown row of the order (WeiTuo) or cancel list by count; the scroll bar
        /// manager keeps it within the list, and its bound bar's ValueChanged redraws the rows.
        /// </summary>
        private void SetFirstIndex(WrapModes mode, int count)
        {
            if (mode == WrapModes.CheDan)
                CDManger.value += count;
            else
                WTManger.value += count;
        }

        /// <summary>
        /// The row font sizes offered under the menu's display style (字体样式): the theme's
        /// smaller, small, normal and bigger text.
        /// </summary>
        private static readonly double[] DisplayFontSizes = { Weldalio.UI.Theme.Fonts.Smaller, Weldalio.UI.Theme.Fonts.Small, Weldalio.UI.Theme.Fonts.Normal, Weldalio.UI.Theme.Fonts.Bigger };

        /// <summary>
        /// Opens, beside the menu item, the list of row font sizes with the current one checked; a
        /// pick sets FontSize (saved, and the rows laid out again) and closes the list.
        /// </summary>
        private void DisplayStyleItemMouseEnter(object sender, MouseEventArgs e)
        {
            // The popup and its border are made once and reused; only the list inside is rebuilt
            // on each hover.
            if (_displayStyleSelectorPopup == null)
            {
                _displayStylePopupBorder = new Border { BorderThickness = new Thickness(1), Padding = new Thickness(4) };
                _displayStylePopupBorder.SetBackgroundKey(BrushKeys.F4);
                _displayStylePopupBorder.SetBorderBrushKey(BrushKeys.L1);
                _displayStylePopupBorder.MouseLeave += DisplayStylePopupBorderMouseLeave;
                _displayStyleSelectorPopup = new Popup
                {
                    Child = _displayStylePopupBorder,
                    Placement = PlacementMode.Right,
                    StaysOpen = true,
                    AllowsTransparency = true
                };
            }
            var list = new StackPanel();
            // Distinct drops repeated sizes when two theme sizes are equal, so each size appears
            // once.
            foreach (double size in DisplayFontSizes.Distinct())
            {
                // IsChecked is set in the initializer, before Checked is hooked, so building the
                // list does not change FontSize.
                var item = new RadioButton
                {
                    Content = size.ToString("0.#"),
                    FontSize = size,
                    IsChecked = size == FontSize,
                    Margin = new Thickness(4, 2, 4, 2)
                };
                item.Checked += (s, args) =>
                {
                    FontSize = size;
                    _displayStyleSelectorPopup.IsOpen = false;
                };
                list.Children.Add(item);
            }
            _displayStylePopupBorder.Child = list;
            // The list opens to the right of the hovered menu item.
            _displayStyleSelectorPopup.PlacementTarget = sender as UIElement;
            _displayStyleSelectorPopup.IsOpen = true;
        }
    }
}

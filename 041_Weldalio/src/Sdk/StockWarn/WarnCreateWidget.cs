/*
 * Builds and runs the dialog content for creating or editing a stock alert in two modes. Local
 * mode offers six price and change thresholds saved through WarnController, while cloud mode shows
 * condition classes from CloudWarnController as tabs, with extra classes placed behind a combo
 * box. A security chosen from the search box, from the controller's CurSecurityChanged event or
 * from ChangeIntoModifyMode reaches the Security setter, which requests realtime data into
 * WarnController.Instance.SecurityDataPool and then resets both condition sets. The confirm button
 * turns checked cloud conditions into StockWarnIndexDto lists for CloudWarnController.AddOrUpdate,
 * or turns checked local conditions into WarnData entries, and then refreshes the controller and
 * raises WarnTriggered. Id holds the edit state: empty means create, a cloud setting id means
 * cloud edit, and "-1" means local edit.
 */
using CefSharp;
using CefSharp.DevTools.Console;
using CefSharp.DevTools.Page;
using CefSharp.Wpf;
using CefSharp.Wpf.Experimental;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.Warn;
using ImageType = Weldalio.Context.Misc.ImageType;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;
using StockWarnConditionMultiSelectPopupLabel = Weldalio.Sdk.StockWarn.UI.StockWarnConditionMultiSelectPopupLabel;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.Sdk.StockWarn
{
    /// <summary>
    /// UserControl holding the top security bar, a stock strip, the condition tab control and the
    /// confirm/cancel bar. MakeAddWarnContentPanel creates these panels. The dictionaries below let
    /// the confirm and reset logic reach each condition control by key.
    /// </summary>
    class WarnCreateWidget : UserControl
    {
        /// <summary>
        /// After LoadCreateWarnConditionTab it holds the local tab at index 0 and one tab per shown
        /// cloud class. When classes overflow it also holds a combo header tab and hidden sub-tabs,
        /// so index 1 is the first cloud tab.
        /// </summary>
        private readonly WeldalioTabControl warnConditionTabControl;
        private DockPanel warnSetTopDock;
        /// <summary>
        /// Continuous-monitoring option for local alerts. Saving a local alert copies its state
        /// into bit 8 of WarnController.Instance.LastWarnMode.
        /// </summary>
        private CheckBox checkIsAlways;
        /// <summary>
        /// Content of the local tab. InitWarnContiditionTabControl creates it and
        /// InitStockWarnRemindTabPanel fills it, so they must run in that order.
        /// </summary>
        private DockPanel stockWarnRemindTabPanel;
        private readonly DockPanel stockWarnBottomDock;
        private WrapPanel StocksPanel { get; set; }
        /// <summary>
        /// Wraps StocksPanel in a fixed-height scroller. It starts collapsed and sits in grid row
        /// 1.
        /// </summary>
        private Border stocksPanelBorder;
        private StockWarnSecurityTag topSecurityTag;
        private bool isCloudWarn;
        /// <summary>
        /// Setting this runs CloudSwitch and then selects tab 1 (first cloud tab) in cloud mode or
        /// tab 0 (local tab) otherwise. cloudButton's Checked and Unchecked handlers set it.
        /// </summary>
        public bool IsCloudWarn
        {
            get => isCloudWarn;
            set
            {
                isCloudWarn = value;
                CloudSwitch(value);
                warnConditionTabControl.SelectedIndex = value ? 1 : 0;
            }
        }

        /// <summary>
        /// Shows the local tab only in local mode and every other StockWarnTabItem only in cloud
        /// mode. It also adjusts the parts of the push-setting popup that apply only to cloud
        /// alerts.
        /// </summary>
        private void CloudSwitch(bool isCloud)
        {
            foreach (var item in warnConditionTabControl.Items)
            {
                var tabItem = item as StockWarnTabItem;
                if (tabItem != null)
                {
                    bool isLocal = tabItem.TabType == StockWarnTabItemType.localTab;
                    if (isCloud)
                        tabItem.Visibility = isLocal ? Visibility.Collapsed : Visibility.Visible;
                    else
                        tabItem.Visibility = isLocal ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            // PushSetPopup is created in InitWarnContiditionTabControl, and this guard covers mode
            // switches before then. The frequency panel is shown only for cloud alerts.
            if (this.PushSetPopup != null)
            {
                this.PushSetPopup.PushSettingFrequencyPanel.Visibility = isCloud ? Visibility.Visible : Visibility.Collapsed;
                foreach (var item in this.PushSetPopup.PushSettingPanel.Children)
                {
                    var radio = item as RadioButton;
                    // The radio picked out by its literal Content is shown only in cloud mode.
                    if (radio != null && radio.Content == "不推送远航版")
                        radio.Visibility = isCloud ? Visibility.Visible : Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// The cloud maps below are keyed by condition id (WarnCondDto.Id) and filled in
        /// MakeTabItemContent. They are written with the indexer, so rebuilding the tabs replaces
        /// the entries for the same id.
        /// </summary>
        private readonly Dictionary<int, WarnConditionItem> cloudConditionItemMap = new Dictionary<int, WarnConditionItem>();
        private readonly Dictionary<int, CheckBox> cloudConditionCheckMap = new Dictionary<int, CheckBox>();
        /// <summary>
        /// Holds only conditions whose WarnConditionItem hands a StockWarnConditionTextBox to
        /// DicAdd. Conditions that are only a check box never appear here.
        /// </summary>
        private readonly Dictionary<int, StockWarnConditionTextBox> cloudConditionTextBlockMap = new Dictionary<int, StockWarnConditionTextBox>();
        /// <summary>
        /// Holds multi-select conditions registered through DicAdd. Each one can yield several
        /// index values on confirm.
        /// </summary>
        private readonly Dictionary<int, StockWarnConditionMultiSelectPopupLabel> cloudConditionMultiSelectPopupLabelMap = new Dictionary<int, StockWarnConditionMultiSelectPopupLabel>();
        /// <summary>
        /// Maps a condition id to its class id. Resets fill class 1 inputs with controller defaults
        /// and clear other classes, and ChangeIntoModifyMode uses the class id to pick the tab.
        /// </summary>
        private readonly Dictionary<int, int> cloudConditionIdToClass = new Dictionary<int, int>();

        private WeldalioSearchTextBox topPanelSearchTextBox;
        private string id;
        /// <summary>
        /// These fields are readonly without initializers, so the constructor assigns them before
        /// InitInputSearchTextBox wires them up.
        /// </summary>
        private readonly Label noResultLabel;
        private readonly TopMostPopup topSearchPopup;
        private readonly ListBox optionListBox;
        private Weldalio.Core.Security security;
        /// <summary>
        /// Name stored in new WarnData. It is refreshed from
        /// CloudWarnController.Instance.CodeNameMap when that map has the security.
        /// </summary>
        private string codeName;

        /// <summary>
        /// Local condition maps keyed by WarnType. Check boxes are added in
        /// MakeLocalStockWarnConditionItem, while text boxes and limit labels arrive through the
        /// LocalWarnConditionDicAdd callback.
        /// </summary>
        private readonly Dictionary<WarnType, CheckBox> addWarnCheckBox = new Dictionary<WarnType, CheckBox>();
        private readonly Dictionary<WarnType, StockWarnConditionTextBox> localWarnCondTextBox = new Dictionary<WarnType, StockWarnConditionTextBox>();
        private readonly Dictionary<WarnType, WarnConditionItem> localWarnCondItem = new Dictionary<WarnType, WarnConditionItem>();
        private readonly Dictionary<WarnType, Label> LocalWarnCondLabelDic = new Dictionary<WarnType, Label>();

        /// <summary>
        /// The cloud switch, its label and its tip icon are always given one shared visibility.
        /// They show only in create mode and only for the three supported markets.
        /// </summary>
        private Weldalio.UI.Controls.CapsuleSwitch cloudButton;
        private Label cloudLab;
        private StockWarnIconLabel cloudTip;
        /// <summary>
        /// Cloud condition classes, each with its Conds list. When this is null or empty, only the
        /// local tab is built.
        /// </summary>
        private IEnumerable<WarnTypeDto> allConditionUIMakeData;
        public IEnumerable<WarnTypeDto> AllConditionUIMakeData
        {
            get => allConditionUIMakeData;
            set
            {
                allConditionUIMakeData = value;
                // Tab building is queued on the application dispatcher at ApplicationIdle
                // priority. The setter therefore returns before the tabs change, and the rebuild
                // runs once pending work is done.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                  {
                      TabItemDataSet();
                  }));
            }
        }
        /// <summary>
        /// Class ids placed first, in this order, when tabs are built. Ids missing from the data
        /// are skipped, and all other classes follow in their source order.
        /// </summary>
        private readonly List<int> fixedWarnClassIds = new List<int>
        { {int.MaxValue}, {1}, {4}, {5}, {6}
        };

        private WarnComboBox comboBox;
        int MaxItemCount = 5;
        /// <summary>
        /// With more than this many classes, every class reached once the tab control already holds
        /// 5 items goes into the combo box.
        /// </summary>
        const int MAXWARNTAGCOUNT = 5;

        /// <summary>
        /// Combo selection applied after the tabs are built. It is replaced by the persisted
        /// ComboTabItemDefaultIndex value when that value parses as an integer.
        /// </summary>
        int DefaultIndex = 5;


        private MildTip _mildTip;
        /// <summary>
        /// When true, the next focus on the search box clears its text and resets this flag.
        /// </summary>
        private bool isShowTipText;
        /// <summary>
        /// Decimal places last applied to the local price inputs. It starts at 0, so a first
        /// security with 0 decimals leaves the inputs' DecimalPlaces as they are.
        /// </summary>
        private int oldMarketPriceDecimal;

        /// <summary>
        /// The local alert being edited. It is removed from WarnController after its replacement is
        /// saved while Id is "-1".
        /// </summary>
        private WarnData LocalEditingWarnData { get; set; }

        /// <summary>
        /// Leaves edit mode both here and in WarnController, and sets IsNeedRefresh so the next
        /// time the widget becomes visible it reloads.
        /// </summary>
        private void RemoveModifyMode()
        {
            Id = string.Empty;
            WarnController.Instance.Id = string.Empty;
            WarnController.Instance.IsNeedRefresh = true;
        }
        /// <summary>
        /// Empty means create mode. A cloud setting id or "-1" means edit mode, where the search
        /// box and cloud switch are hidden so neither the security nor the mode can change during
        /// the edit.
        /// </summary>
        public string Id
        {
            get => id;
            set
            {
                // Assigning the same value returns early, so visibility is not re-applied.
                if (id == value)
                    return;
                id = value;

                if (string.IsNullOrEmpty(value))
                {
                    topPanelSearchTextBox.Visibility = Visibility.Visible;
                    this.cloudButton.Visibility = cloudLab.Visibility = cloudTip.Visibility = Visibility.Visible;
                    // Outside Shanghai A, Shenzhen A and ShanghaiRisk, the cloud switch is forced
                    // off and hidden even in create mode.
                    if (!Security.Market.IsOneOf(Weldalio.DataModel.Business.Markets.ShanghaiStockA, Weldalio.DataModel.Business.Markets.ShenzhenStockA, Weldalio.DataModel.Business.Markets.ShanghaiRisk))
                    {
                        this.cloudButton.IsChecked = false;
                        this.cloudButton.Visibility = cloudLab.Visibility = cloudTip.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    topPanelSearchTextBox.Visibility = Visibility.Collapsed;
                    this.cloudButton.Visibility = cloudLab.Visibility = cloudTip.Visibility = Visibility.Collapsed;
                }
            }
        }
        private List<Weldalio.Core.Security> Securities { get; set; }
        /// <summary>
        /// Null, bad or unchanged values are ignored. Any other value is pushed to WarnController
        /// and the security tag, the cloud switch is re-evaluated, and a full data request and
        /// reset follows.
        /// </summary>
        public Weldalio.Core.Security Security
        {
            get => security;
            set
            {
                if (Weldalio.Core.Security.IsNullOrBad(value))
                    return;
                if (security.Equals(value))
                    return;
                security = value;
                WarnController.Instance.Security = value;
                this.topSecurityTag.Security = value;
                // Runs before the refresh so that cloud mode is already settled for the new market
                // when the conditions are reset.
                ChangeCloudButtonStatus(value);
                RefreshStockWarnWidget();
            }
        }
        /// <summary>
        /// For unsupported markets, the switch is turned off and left visible but blocked: a
        /// preview mouse handler shows a message and swallows the press. For supported markets, the
        /// last saved choice is restored and the block is removed.
        /// </summary>
        private void ChangeCloudButtonStatus(Weldalio.Core.Security security)
        {
            if (!security.Market.IsOneOf(Weldalio.DataModel.Business.Markets.ShanghaiStockA, Weldalio.DataModel.Business.Markets.ShenzhenStockA, Weldalio.DataModel.Business.Markets.ShanghaiRisk))
            {
                this.cloudButton.IsChecked = false;
                // Removing the handler before adding it keeps exactly one subscription across
                // repeated security changes.
                this.cloudButton.PreviewMouseDown -= CloudButton_PreviewMouseDown;
                this.cloudButton.PreviewMouseDown += CloudButton_PreviewMouseDown;
                return;
            }
            // The persisted "isCheckCloud" value is written by cloudButton's Click handler. Any
            // value other than "true" means off.
            this.cloudButton.IsChecked = ExtraWarnManger.instance.get_key_value("isCheckCloud") == "true";
            this.cloudButton.PreviewMouseDown -= CloudButton_PreviewMouseDown;

            // Shown only in create mode. Edit mode keeps the switch hidden.
            this.cloudButton.Visibility = cloudLab.Visibility = cloudTip.Visibility = string.IsNullOrEmpty(Id) == true ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Marking the press handled stops the switch from toggling for securities that do not
        /// support cloud sync.
        /// </summary>
        private void CloudButton_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WarnConstants.ShowWarnPopWindow("预警云同步暂仅支持沪深A股个股");
            e.Handled = true;
        }

        public void WarnController_IdChanged(string id)
        {
            Id = id;
        }

        /// <summary>
        /// The security is set first, and edit mode is dropped afterwards, so a security pushed
        /// from outside always starts a new alert.
        /// </summary>
        private void WarnController_CurSecurityChanged(Weldalio.Core.Security security)
        {
            Security = security;
            Id = string.Empty;
        }

        /// <summary>
        /// The widget listens to CurSecurityChanged only while visible. When shown and the
        /// controller asks for a refresh, it takes over a differing good CurSecurity and reloads.
        /// When hidden, it leaves edit mode.
        /// </summary>
        private void WarnCreateWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                WarnController.Instance.CurSecurityChanged += WarnController_CurSecurityChanged;
                if (WarnController.Instance.IsNeedRefresh)
                {
                    // If the security is unchanged, the setter would do nothing, so the explicit
                    // RefreshStockWarnWidget below still reloads data.
                    if (!Security.Equals(WarnController.Instance.CurSecurity)
                        && !Weldalio.Core.Security.IsNullOrBad(WarnController.Instance.CurSecurity))
                    {
                        Security = WarnController.Instance.CurSecurity;
                    }
                    RefreshStockWarnWidget();
                }
            }
            else
            {
                RemoveModifyMode();
                WarnController.Instance.CurSecurityChanged -= WarnController_CurSecurityChanged;
            }
        }
        /// <summary>
        /// Builds the six local conditions followed by the continuous-monitoring box. The maps are
        /// cleared first because MakeLocalStockWarnConditionItem uses Dictionary.Add for
        /// addWarnCheckBox, which throws on a repeated WarnType.
        /// </summary>
        private void InitStockWarnRemindTabPanel()
        {
            addWarnCheckBox.Clear();
            localWarnCondTextBox.Clear();
            LocalWarnCondLabelDic.Clear();
            this.stockWarnRemindTabPanel.AddChild(MakeLocalStockWarnConditionItem(WarnType.GJSZ, WarnConstants.GetWarnTypeResourceKey(WarnType.GJSZ), WarnConstants.StrYuan), Dock.Top);
            this.stockWarnRemindTabPanel.AddChild(MakeLocalStockWarnConditionItem(WarnType.GJXD, WarnConstants.GetWarnTypeResourceKey(WarnType.GJXD), WarnConstants.StrYuan), Dock.Top);
            this.stockWarnRemindTabPanel.AddChild(MakeLocalStockWarnConditionItem(WarnType.RZF, WarnConstants.GetWarnTypeResourceKey(WarnType.RZF), WarnConstants.StrPresent), Dock.Top);
            this.stockWarnRemindTabPanel.AddChild(MakeLocalStockWarnConditionItem(WarnType.RDF, WarnConstants.GetWarnTypeResourceKey(WarnType.RDF), WarnConstants.StrPresent), Dock.Top);
            this.stockWarnRemindTabPanel.AddChild(MakeLocalStockWarnConditionItem(WarnType.KSZF, WarnConstants.GetWarnTypeResourceKey(WarnType.KSZF), WarnConstants.StrPresent), Dock.Top);
            this.stockWarnRemindTabPanel.AddChild(MakeLocalStockWarnConditionItem(WarnType.KSDF, WarnConstants.GetWarnTypeResourceKey(WarnType.KSDF), WarnConstants.StrPresent), Dock.Top);
            this.checkIsAlways = new CheckBox()
            {
                Height = 25,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 4, 0, 0),
            };
            this.checkIsAlways.SetFontSizeKey(FontKeys.Normal);
            this.checkIsAlways.SetContentKey("Warn.WarnMode.ContinuousMonit");
            this.stockWarnRemindTabPanel.AddChild(checkIsAlways, Dock.Top);
        }


        /// <summary>
        /// Wraps one local threshold in a WarnConditionItem built from a synthetic WarnCondDto. The
        /// item is registered by WarnType and LocalWarnConditionDicAdd is passed in so its text box
        /// and label can be recorded.
        /// </summary>
        private DockPanel MakeLocalStockWarnConditionItem(WarnType type, string headerKey, string condUnit = null)
        {
            var item = new WarnConditionItem(WarnCondDtoConvert(headerKey, condUnit), LocalWarnConditionDicAdd, type)
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            this.localWarnCondItem[type] = item;
            this.addWarnCheckBox.Add(type, item.CheckBox);
            item.CheckBox.Checked += (sender, e) =>
              {
                  // The action is sent only when the pointer is over the box, so programmatic
                  // checks such as those in ChangeIntoModifyMode send nothing.
                  if (item.CheckBox.IsMouseOver)
                  {
                      switch (type)
                      {
                          case WarnType.GJSZ:
                              WeldalioBratenor.Current.SendActionNew(25195, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警", "本地股价提醒.股价上涨到");
                              break;
                          case WarnType.GJXD:
                              WeldalioBratenor.Current.SendActionNew(25196, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警", "本地股价提醒.股价下跌到");
                              break;
                          case WarnType.RZF:
                              WeldalioBratenor.Current.SendActionNew(25197, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警", "本地股价提醒.日涨幅超");
                              break;
                          case WarnType.RDF:
                              WeldalioBratenor.Current.SendActionNew(25198, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警", "本地股价提醒.日跌幅超");
                              break;
                          case WarnType.KSZF:
                              WeldalioBratenor.Current.SendActionNew(25199, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警", "本地股价提醒.5分钟涨幅超");
                              break;
                          case WarnType.KSDF:
                              WeldalioBratenor.Current.SendActionNew(25200, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警", "本地股价提醒.5分钟跌幅超");
                              break;
                      }
                  }
              };
            return item;
        }

        /// <summary>
        /// Id -1 and ClassId 0 keep these local conditions apart from the cloud condition ids used
        /// as map keys. The header text comes from Theme.Strings.
        /// </summary>
        private WarnCondDto WarnCondDtoConvert(string headerKey, string condUnit = null)
        {
            return new WarnCondDto()
            {
                Id = -1,
                ClassId = 0,
                CondText = Theme.Strings[headerKey],
                CondUnit = condUnit,
                CondType = 1
            };
        }
        /// <summary>
        /// Builds the top bar. It needs topPanelSearchTextBox, created by InitInputSearchTextBox,
        /// and stringAnimationTextBlock, a field initializer, to exist already.
        /// </summary>
        private void InitWarnSetTopPanel()
        {
            this.warnSetTopDock = new DockPanel()
            {
                Margin = new Thickness(10, 10, 0, 6),
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = false,
                MinHeight = 24
            };
            this.cloudLab = new Label()
            {
                Margin = new Thickness(4, 0, 1, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            this.cloudLab.SetFontSizeKey(FontKeys.Smaller);
            this.cloudLab.set_ui_text("StockWarn.Cloud");


            // Each config names one quote field shown by topSecurityTag, together with its color
            // rule, number format and left margin.
            List<StockWarnTagLabelConfig> tagLabelConfigs = new List<StockWarnTagLabelConfig> {
                new StockWarnTagLabelConfig(QuoteFields.security_name, FieldValueColor.Default, FieldValueFormat.Default)
                {
                    Margin = new Thickness(12, 0, 0, 0),
                },
                new StockWarnTagLabelConfig(QuoteFields.full_code, FieldValueColor.Default, FieldValueFormat.Default)
                {
                    Margin = new Thickness(12, 0, 0, 0),
                },
               new StockWarnTagLabelConfig(QuoteFields.latest, FieldValueColor.Price, FieldValueFormat.OptionalStock)
               {
                   Margin = new Thickness(40, 0, 0, 0),
               },
               new StockWarnTagLabelConfig(QuoteFields.rise_percentage, FieldValueColor.Change, FieldValueFormat.Percentage)
               {
                    Margin = new Thickness(8, 0, 0, 0),
               }
             };

            // IsAutoRequest is enabled, and the Security setter later updates the tag's Security
            // so it shows the new quote.
            this.topSecurityTag = new StockWarnSecurityTag(this.Security, tagLabelConfigs, false, true, false)
            {
                IsAutoRequest = true
            };

            cloudTip = new StockWarnIconLabel("DrawingGroup.About", false)
            {
                Margin = new Thickness(0, 0, 4, 0),
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = Languages.GetCurrentLanguageText("开启后其他客户端也可收到提醒，暂仅支持沪深A股个股\r\n当前正在测试中，欢迎体验哦~"),
            };

            this.cloudButton = new Weldalio.UI.Controls.CapsuleSwitch()
            {
                Margin = new Thickness(4, 0, 14, 0),
                VerticalAlignment = VerticalAlignment.Center,
                CapsuleSwitchText = ""
            };
            // Only user clicks persist the choice, so the programmatic toggles in
            // LoadCreateWarnConditionTab do not overwrite the saved preference.
            cloudButton.Click += (ss, ee) =>
            {
                ExtraWarnManger.instance.write_key_value("isCheckCloud", this.cloudButton.IsChecked == true ? "true" : "false");
                WeldalioBratenor.Current.SendActionNew(25175, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警.预警云同步");
            };
            // All mode changes go through IsCloudWarn, whether the switch is flipped by the user
            // or by code.
            cloudButton.Checked += (sender, e) =>
            {
                this.IsCloudWarn = true;
            };
            cloudButton.Unchecked += (sender, e) =>
            {
                this.IsCloudWarn = false;
            };
            this.stringAnimationTextBlock.SetForegroundKey(BrushKeys.C2);
            this.warnSetTopDock.AddChild(this.topPanelSearchTextBox, Dock.Left);

            // With LastChildFill off, Dock.Right children stack from the right edge in the order
            // added. The animation text ends up outermost, followed by the switch, the tip and the
            // label.
            this.warnSetTopDock.AddChild(this.stringAnimationTextBlock, Dock.Right);
            this.warnSetTopDock.AddChild(this.topSecurityTag, Dock.Left);
            // The cloud controls are docked only when the Enable_Cloud_Warn special config is on,
            // which is the default.
            if (Helpers.GetSpecialConfig(Functions.Enable_Cloud_Warn, true))
            {
                this.warnSetTopDock.AddChild(this.cloudButton, Dock.Right);
                this.warnSetTopDock.AddChild(this.cloudTip, Dock.Right);
                this.warnSetTopDock.AddChild(this.cloudLab, Dock.Right);
            }
        }

        private void InitStocksPanel()
        {
            this.StocksPanel = new WrapPanel()
            {
                Margin = new Thickness(8, 0, 8, 0),
                Width = 600
            };
            this.stocksPanelBorder = new Border()
            {
                BorderThickness = new Thickness(0, 1, 0, 1),
                Visibility = Visibility.Collapsed
            };
            this.stocksPanelBorder.SetBorderBrushKey(BrushKeys.L2);

            // The 75-unit height with vertical auto scrolling limits the stock strip to a few
            // rows. Horizontal scrolling is disabled so the 600-wide WrapPanel wraps.
            var testScrolledPanel = new ScrollViewerNonSpace() { Height = 75, HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = this.StocksPanel };
            this.stocksPanelBorder.Child = testScrolledPanel;
        }

        /// <summary>
        /// Adds a plain tab whose ClassID lets ConditionTabControlChangeTab and the combo logic
        /// find it later.
        /// </summary>
        private void MakeWarnContiditionTabItem(string headerName, int classID, StockWarnTabItemType type, DockPanel dockPanel)
        {
            var item = new StockWarnTabItem()
            {
                Header = headerName,
                TabType = type,
                MinWidth = 80,
                Content = dockPanel,
                ClassID = classID
            };
            this.warnConditionTabControl.Items.Add(item);
        }

        /// <summary>
        /// The first call creates the combo header tab and attaches the selection handler. Every
        /// call then adds one combo entry and one collapsed sub-tab holding that class's panel,
        /// linked through the class id.
        /// </summary>
        private void MakeWarnContiditionTabItemAndAddToComboBox(WarnTypeDto classData, DockPanel dockPanel)
        {
            if (comboBox == null)
            {
                // A missing or unparsable saved index keeps the current DefaultIndex.
                if (Int32.TryParse(ExtraWarnManger.instance.get_key_value("ComboTabItemDefaultIndex"), out int comboTabItemDefaultIndex))
                {
                    DefaultIndex = comboTabItemDefaultIndex;
                }
                comboBox = new WarnComboBox();
                comboBox.ComboBoxButton.TitleBlock.SetFontSizeKey(FontKeys.Normal);
                // The header tab carries the combo itself as its Header. Its ClassID is
                // int.MaxValue, the same value given to the local tab.
                StockWarnTabItem iitem = new StockWarnTabItem
                {
                    Header = comboBox,
                    ClassID = int.MaxValue,
                    TabType = StockWarnTabItemType.multTabTab,
                    MinWidth = 80,
                    Padding = new Thickness(0),
                    Margin = new Thickness(8, 0, -5, 0)
                };
                this.warnConditionTabControl.Items.Add(iitem);
                // This handler is attached when the combo is built and detached when the tabs are
                // cleared, so it fires once per selection change even after the tabs are rebuilt.
                warnConditionTabControl.SelectionChanged += OnWarnConditionTabControlSelectionChanged;

            }

            ComboBoxItem item = new ComboBoxItem { Content = classData.ClassName };
            item.Tag = classData;
            item.SetFontSizeKey(FontKeys.Normal);
            // The WarnTypeDto is stored in Tag so that both selection handlers can find the
            // matching sub-tab by Id.
            comboBox?.AddItem(item);
            item.Selected += OnComboxItemSelectedChanged;

            StockWarnTabItem subItem = new StockWarnTabItem
            {
                Header = classData.ClassName,
                TabType = StockWarnTabItemType.multComboTabItemTab,
                Visibility = Visibility.Collapsed,
                Content = dockPanel,
                ClassID = classData.Id
            };
            this.warnConditionTabControl.Items.Add(subItem);
        }

        /// <summary>
        /// Acts only while the combo item is visible. It then selects the tab whose ClassID equals
        /// the item's WarnTypeDto.Id.
        /// </summary>
        private void OnComboxItemSelectedChanged(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBoxItem item && item.IsVisible)
            {
                if (item.Tag is WarnTypeDto dto)
                    warnConditionTabControl.SelectedItem = warnConditionTabControl.Items.OfType<StockWarnTabItem>().FirstOrDefault(item => item.ClassID == dto.Id);
            }
        }

        /// <summary>
        /// Keeps the combo in step with the tabs. Selecting a sub-tab marks the combo checked and
        /// checks its entry, while selecting any ordinary tab unchecks it.
        /// </summary>
        private void OnWarnConditionTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is WeldalioTabControl tabControl)
            {
                if (tabControl.SelectedItem is StockWarnTabItem item)
                {
                    if (item.TabType == StockWarnTabItemType.multComboTabItemTab)
                    {
                        comboBox.IsCheck = true;
                        comboBox.CheckItem(item.ClassID);
                    }
                    else if (item.TabType == StockWarnTabItemType.multTabTab)
                    {
                        // Landing on the combo header tab redirects to the sub-tab of the combo's
                        // current entry, so the header itself is never left as the shown content.
                        if (comboBox.SelectItem is ComboBoxItem comboBoxItem)
                        {
                            if (comboBoxItem.Tag is WarnTypeDto dto)
                            {
                                tabControl.SelectedItem = tabControl.Items.OfType<StockWarnTabItem>().FirstOrDefault(item => item.ClassID == dto.Id);
                            }
                        }

                    }
                    else
                    {
                        comboBox.IsCheck = false;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the local tab's panel and the push-setting popup anchored to a settings icon in
        /// the tab strip. It also adds a SelectionChanged handler that sends an action record when
        /// the user switches tabs.
        /// </summary>
        private void InitWarnContiditionTabControl()
        {
            this.stockWarnRemindTabPanel = new DockPanel()
            {
                Margin = new Thickness(0, 7, 1, 0),
            };
            var settingIcon = new StockWarnIconLabel("DrawingGroup.StockWarn.Setting", false);
            // Must run before any CloudSwitch call that needs to adjust the popup.
            this.PushSetPopup = new StockWarnConditionPushSetPop();
            PushSetPopup.PlacementTarget = settingIcon;
            PushSetPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            PushSetPopup.VerticalOffset = 28;
            PushSetPopup.HorizontalOffset = 18;

            settingIcon.MouseLeftButtonDown += (sender, e) =>
            {
                //弹窗打点
                WeldalioBratenor.Current.SendActionNew(25181, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警.推送设置");
                this.PushSetPopup.IsOpen = !this.PushSetPopup.IsOpen;
            };
            // Hiding the icon, for example when the widget is hidden, also closes the popup.
            settingIcon.IsVisibleChanged += (sender, e) =>
            {
                this.PushSetPopup.IsOpen = false;
            };
            // StaysOpen is true while the pointer is on the icon, so clicking the icon toggles the
            // popup instead of closing it as an outside click. Once the pointer leaves, an outside
            // click closes it.
            settingIcon.MouseLeave += (sender, e) => { this.PushSetPopup.StaysOpen = false; };
            settingIcon.MouseEnter += (sender, e) => { this.PushSetPopup.StaysOpen = true; };
            this.warnConditionTabControl.RightSettingContent = settingIcon;
            warnConditionTabControl.SelectionChanged += (sender, e) =>
              {
                  //tab切换时打点
                  if (warnConditionTabControl.SelectedItem is StockWarnTabItem item && item.IsMouseOver)
                  {


                      if (item.Header is TextBlock tabName)
                      {
                          // Class 1 is reported with a fixed label, and every other class with its
                          // tab text.
                          if (item.ClassID == 1)
                          {
                              WeldalioBratenor.Current.SendActionNew(25177, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警.云股价提醒");
                          }
                          else
                          {
                              WeldalioBratenor.Current.SendActionNew(25177, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警." + tabName.Text);
                          }
                      }
                  }
              };
        }

        /// <summary>
        /// Moves keyboard focus to cloudButton and stops the edit animation. It then resets the
        /// cloud inputs from cached classes, or fetches the classes again when none are cached or
        /// CloudWarnController asks for a re-feed.
        /// </summary>
        private void DoRequestAndRefreshCloudWarn()
        {
            this.cloudButton.Focus();
            StopModifingAnimation();
            if (this.AllConditionUIMakeData != null && this.AllConditionUIMakeData.Any() && !CloudWarnController.Instance.IsNeedReFeedCondition)
            {
                this.TabItemDataSet();
            }
            else
            {
                // The fetch goes through the AllConditionUIMakeData setter, so TabItemDataSet runs
                // later at idle priority rather than now.
                this.StartDataFeed();
            }
        }

        /// <summary>
        /// Clears IsNeedRefresh, waits for realtime data for the current security, and then resets
        /// the cloud and local conditions. The local reset uses the controller's default values, so
        /// it comes after DoRequest.
        /// </summary>
        private async void RefreshStockWarnWidget()
        {
            WarnController.Instance.IsNeedRefresh = false;
            await DoRequest(this.Security);
            DoRequestAndRefreshCloudWarn();
            RefreshLocalWarnCondition(Security);
        }

        /// <summary>
        /// Same steps as RefreshStockWarnWidget, returned as a Task so ChangeIntoModifyMode can
        /// wait for them to finish before filling in the edited values.
        /// </summary>
        private async Task RefreshStockWarnWidgetAsync()
        {
            WarnController.Instance.IsNeedRefresh = false;
            await DoRequest(this.Security);
            DoRequestAndRefreshCloudWarn();
            RefreshLocalWarnCondition(Security);
        }

        /// <summary>
        /// Matches the price inputs of conditions 1 and 2 to the security's decimals. It then
        /// resets every cloud input if the built controls match the current class data, or rebuilds
        /// all tabs if they do not.
        /// </summary>
        private void TabItemDataSet()
        {
            uint decimalPlace = Weldalio.Core.collection_profile.GetCodeDecimal(this.Security);
            foreach (var key in cloudConditionTextBlockMap.Keys)
            {
                // For example, 2 decimal places gives DecimalPlaces 2 and Increment 10^-2 = 0.01,
                // and 3 places gives 0.001.
                if (key == 1 || key == 2)
                {
                    cloudConditionTextBlockMap[key].InputBox.DecimalPlaces = (int)decimalPlace;
                    cloudConditionTextBlockMap[key].InputBox.Increment = (decimal)Math.Pow(10, -(int)decimalPlace);
                }
            }

            // Without class data, tabs are built only when none exist yet, which yields just the
            // local tab. Existing tabs are left alone.
            if (this.AllConditionUIMakeData == null || !this.AllConditionUIMakeData.Any())
            {
                if (warnConditionTabControl.Items.Count == 0)
                {
                    LoadCreateWarnConditionTab();
                }
                return;
            }
            // Counts all Conds across classes and compares the total with the number of built
            // condition items. Any difference, or cloud support being off, leads to a rebuild.
            if (Helpers.GetSpecialConfig(Functions.Enable_Cloud_Warn, true)
                && cloudConditionItemMap.Keys.Count == this.AllConditionUIMakeData?.SelectMany(i => i.Conds)?.Count())
            {

                foreach (var key in cloudConditionItemMap.Keys)
                {
                    if (cloudConditionTextBlockMap.ContainsKey(key))
                    {
                        // Class 1 inputs go back to the controller default for that condition id
                        // and restore their item state. Inputs of other classes are blanked.
                        if (cloudConditionIdToClass[key] == 1)
                        {
                            cloudConditionTextBlockMap[key].InputBox.Value = decimal.Parse(WarnController.Instance.GetDefaultValue(key));
                            cloudConditionItemMap[key].RecoverData();
                        }
                        else
                        {
                            cloudConditionTextBlockMap[key].InputBox.Text = "";
                        };
                    }
                    if (cloudConditionMultiSelectPopupLabelMap.ContainsKey(key))
                    {
                        cloudConditionMultiSelectPopupLabelMap[key].CheckBoxList.ForEach(i => { i.IsChecked = false; });
                        cloudConditionMultiSelectPopupLabelMap[key].UpdateIndexValueLabelText();
                    }
                    if (cloudConditionCheckMap.ContainsKey(key))
                    {
                        cloudConditionCheckMap[key].IsChecked = false;
                    }
                }
            }
            else
            {
                LoadCreateWarnConditionTab();
            }
        }

        /// <summary>
        /// Clears the tab control and its combo, then rebuilds the local tab, the fixed classes and
        /// the remaining classes in order. Finally it re-applies the combo default and the cloud
        /// mode.
        /// </summary>
        private void LoadCreateWarnConditionTab()
        {
            this.warnConditionTabControl.Items.Clear();
            // The handler is removed and comboBox set to null so the next overflow class creates a
            // fresh combo and attaches the handler exactly once.
            if (comboBox != null)
            {
                warnConditionTabControl.SelectionChanged -= OnWarnConditionTabControlSelectionChanged;
                comboBox = null;
            }

            if (this.AllConditionUIMakeData.SelectMany(i => i.Conds).Count() > MaxItemCount)
            {
                --MaxItemCount;
            }

            // The local tab is always added first, at index 0, which is what IsCloudWarn and
            // ChangeIntoModifyMode rely on.
            MakeWarnContiditionTabItem("股价提醒", int.MaxValue, StockWarnTabItemType.localTab, this.stockWarnRemindTabPanel);
            var remainWarnType = new List<WarnTypeDto>(this.AllConditionUIMakeData);
            foreach (var id in fixedWarnClassIds)
            {
                // A class is taken out of remainWarnType once built, so the second loop cannot add
                // it again.
                var tab = remainWarnType.FirstOrDefault(con => con.Id == id);

                if (tab != null)
                {
                    this.InitialWarnTabs(tab);
                    remainWarnType.Remove(tab);
                }
            }

            foreach (var restTab in remainWarnType)
            {
                this.InitialWarnTabs(restTab);
            }
            if (comboBox != null)
            {
                // Applied only if overflow created a combo. DefaultIndex is either 5 or the saved
                // index.
                comboBox.SelectedIndex = DefaultIndex;
            }

            // Flipping the switch away and back raises Unchecked and Checked, so IsCloudWarn
            // re-runs CloudSwitch and re-selects tab 0 or 1 for the new tabs, while the final
            // state matches the old one.
            if (cloudButton.IsChecked == true)
            {
                cloudButton.IsChecked = false;
                cloudButton.IsChecked = true;
            }
            else
            {
                cloudButton.IsChecked = true;
                cloudButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Creates a tab, or a combo entry with a hidden sub-tab, for one class and fills it with
        /// that class's condition items.
        /// </summary>
        private void InitialWarnTabs(WarnTypeDto classData)
        {
            DockPanel mainPanel = new DockPanel();

            // Example with 7 classes: the local tab plus 4 classes make 5 items, so classes 5 to 7
            // go into the combo. With exactly 5 classes, each gets its own tab because 5 is not
            // more than MAXWARNTAGCOUNT.
            if (this.warnConditionTabControl.Items.Count >= 5 && this.AllConditionUIMakeData.Count() > MAXWARNTAGCOUNT)
            {

                MakeWarnContiditionTabItemAndAddToComboBox(classData, mainPanel);
            }
            else
            {
                this.MakeWarnContiditionTabItem(classData.ClassName, classData.Id, StockWarnTabItemType.cloudTab, mainPanel);
            }


            switch (classData.Id)
            {
                // Classes 4, 5 and 6 use the wrapping layout, where MakeTabItemContent registers
                // no DicAdd callback.
                case 4:
                case 5:
                case 6:
                    mainPanel.AddChild(this.MakeTabItemContent(classData, true), Dock.Top);
                    break;
                default:
                    mainPanel.AddChild(this.MakeTabItemContent(classData, false), Dock.Top);
                    break;
            }

        }

        #region Panel

        /// <summary>
        /// Places the top bar, stock strip and tab control in rows 0 to 2. Each row is Auto, so it
        /// sizes to its content and the numbers passed to GridLength are not used.
        /// </summary>
        private Grid InitGrid()
        {
            Grid grid = new Grid { Focusable = true };
            grid.Children.Add(this.warnConditionTabControl);
            grid.Children.Add(this.warnSetTopDock);
            grid.Children.Add(this.stocksPanelBorder);

            for (int i = 0; i < 4; i++)
            {
                RowDefinition temp = new RowDefinition();
                if (i == 0)
                {
                    temp.Height = new GridLength(38, GridUnitType.Auto);
                }
                else if (i == 1)
                {
                    temp.Height = new GridLength(50, GridUnitType.Auto);
                }
                else if (i == 2)
                {
                    temp.Height = new GridLength(290, GridUnitType.Auto);
                }
                else
                {
                    temp.Height = new GridLength(15, GridUnitType.Auto);
                }
                grid.RowDefinitions.Add(temp);
            }
            Grid.SetRow(this.warnSetTopDock, 0);
            Grid.SetRow(this.stocksPanelBorder, 1);
            Grid.SetRow(this.warnConditionTabControl, 2);
            return grid;
        }
        #endregion

        /// <summary>
        /// Turns the checked cloud conditions into StockWarnIndexDto entries and submits them. It
        /// also collects the conditions whose inputs are reset after a successful save and counts
        /// those that were left incomplete.
        /// </summary>
        private async Task MakeIndexList()
        {
            int noChangeCount = 0;
            List<StockWarnIndexDto> indexList = new List<StockWarnIndexDto>();
            List<int> noChangePannelList = new List<int>();
            // Check-box-only conditions that are checked yield an index with just CondId.
            // Conditions with a text box or multi-select are only marked for reset and counted
            // here, because the next two loops handle them.
            foreach (var key in cloudConditionCheckMap.Keys)
            {
                if (this.cloudConditionCheckMap[key].IsChecked.Value && !cloudConditionMultiSelectPopupLabelMap.ContainsKey(key) && !cloudConditionTextBlockMap.ContainsKey(key))
                {
                    var index = new StockWarnIndexDto { CondId = key };
                    indexList.Add(index);
                    noChangePannelList.Add(key);
                }
                else if (this.cloudConditionCheckMap[key].IsChecked.Value
                    && (cloudConditionMultiSelectPopupLabelMap.ContainsKey(key) || cloudConditionTextBlockMap.ContainsKey(key)))
                {
                    noChangePannelList.Add(key);
                    noChangeCount += 1;
                    continue;
                }
                else if (!this.cloudConditionCheckMap[key].IsChecked.Value
                    && (cloudConditionMultiSelectPopupLabelMap.ContainsKey(key) || cloudConditionTextBlockMap.ContainsKey(key)))
                {
                    noChangeCount += 1;
                    noChangePannelList.Add(key);
                    continue;
                }
            }
            foreach (var key in cloudConditionMultiSelectPopupLabelMap.Keys)
            {
                // Assumes every multi-select key also has a check box entry. Each selected value
                // becomes its own index, so choosing two values yields two entries.
                if (this.cloudConditionCheckMap[key].IsChecked.Value
                    && cloudConditionMultiSelectPopupLabelMap[key].AlreadySetIndexValueList.Count > 0)
                {
                    foreach (var indexValue in cloudConditionMultiSelectPopupLabelMap[key].AlreadySetIndexValueList)
                    {
                        var index = new StockWarnIndexDto { CondId = key, IndexValue = indexValue };
                        indexList.Add(index);
                    }
                    noChangePannelList.Add(key);
                }
                else
                {
                    noChangeCount += 1;
                    continue;
                }
            }
            // A checked condition with text yields one index. An unchecked condition with text
            // only adds to noChangeCount.
            foreach (var key in cloudConditionTextBlockMap.Keys)
            {
                if (this.cloudConditionCheckMap[key].IsChecked.Value && !string.IsNullOrEmpty(cloudConditionTextBlockMap[key].Indexvalue))
                {
                    string value = cloudConditionTextBlockMap[key].Indexvalue;
                    // LONG conditions are sent without decimals. For example, "12.6" becomes "13".
                    if (cloudConditionTextBlockMap[key].CondValueType == "LONG" && double.TryParse(value, out double tempValue))
                    {
                        value = tempValue.ToString("F0");
                    }

                    var index = new StockWarnIndexDto { CondId = key, IndexValue = value };
                    indexList.Add(index);
                    noChangePannelList.Add(key);
                }
                else if (!this.cloudConditionCheckMap[key].IsChecked.Value && !string.IsNullOrEmpty(cloudConditionTextBlockMap[key].Indexvalue))
                {
                    noChangeCount += 1;
                    continue;
                }
            }
            // When editing, the result must be a single condition. Two or more indexes stop here
            // with a message and nothing is saved.
            if (!string.IsNullOrEmpty(this.Id) && indexList.Count > 1)
            {
                WarnConstants.ShowWarnPopWindow("暂不支持修改为多个条件,请检查后重试");
                return;
            }
            if (indexList.Count > 0 && Weldalio.Core.Security.IsGood(this.Security))
            {
                // Inputs are reset before the save call. A key can appear in noChangePannelList
                // more than once, in which case its reset simply runs again.
                foreach (var key in noChangePannelList)
                {
                    if (cloudConditionTextBlockMap.ContainsKey(key))
                    {
                        if (cloudConditionIdToClass[key] == 1)
                        {
                            cloudConditionTextBlockMap[key].InputBox.Value = decimal.Parse(WarnController.Instance.GetDefaultValue(key));
                        }
                        else
                        {
                            cloudConditionTextBlockMap[key].InputBox.Text = "";
                        };
                        if (cloudConditionTextBlockMap[key].InputBox.IsFocused)
                        {
                            cloudButton.Focus();
                        }
                    }
                    if (cloudConditionMultiSelectPopupLabelMap.ContainsKey(key))
                    {
                        cloudConditionMultiSelectPopupLabelMap[key].CheckBoxList.ForEach(i => { i.IsChecked = false; });
                        cloudConditionMultiSelectPopupLabelMap[key].UpdateIndexValueLabelText();
                    }
                    if (cloudConditionCheckMap.ContainsKey(key))
                    {
                        cloudConditionCheckMap[key].IsChecked = false;
                    }
                }
                await CloudWarnController.Instance.AddOrUpdate(this.Security, indexList, this.Id, this.editingCloudStockWarnSettingDto);
                // Cleared after the call, so the next save does not reuse the edited alert.
                this.editingCloudStockWarnSettingDto = null;
                // The tip is chosen while Id still tells create from edit. Id is cleared a few
                // lines later.
                if (string.IsNullOrEmpty(this.Id))
                    _mildTip = this.ShowDefaultTipByText(DirectionType.TopCenter, TipIconType.Info, "新建成功");
                else
                    _mildTip = this.ShowDefaultTipByText(DirectionType.TopCenter, TipIconType.Info, "修改成功");

                // Records which security was just saved, and then reloads the controller data and
                // raises WarnTriggered for it.
                WarnController.Instance.UpdatingSecurity = Security;
                this.Id = string.Empty;
                await WarnController.Instance.DataRefresh();
                if (WarnController.Instance.WarnTriggered != null)
                {
                    WarnController.Instance.WarnTriggered(new AlertEventArgs(Security, ImageType.sf));
                }
            }
            else if (noChangeCount > 0 || Weldalio.Core.Security.IsNullOrBad(this.Security))
            {
                // Reached when nothing could be submitted and an input-backed condition was
                // present, or when the security is not usable. Otherwise the method ends without a
                // message.
                WarnConstants.ShowWarnPopWindow("请检查预警设置后重试");
            }
        }

        /// <summary>
        /// Adds confirm and cancel buttons docked to the right. Confirm saves in cloud or local
        /// mode depending on IsCloudWarn.
        /// </summary>
        private void InitStockWarnBottomPanel()
        {
            this.stockWarnBottomDock.HorizontalAlignment = HorizontalAlignment.Right;

            WeldalioPrimaryButton yesButton = new WeldalioPrimaryButton();
            yesButton.Click += async (sender, e) =>
            {
                StopModifingAnimation();
                if (IsCloudWarn)
                {
                    // The button stays disabled while the cloud save is awaited, which blocks a
                    // second submit during the request.
                    yesButton.IsEnabled = false;
                    await MakeIndexList();

                    yesButton.IsEnabled = true;
                    //弹窗打点
                    WeldalioBratenor.Current.SendActionNew(25182, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警.云确定");
                }
                else if (Weldalio.Core.Security.IsNullOrBad(Security) || this.addWarnCheckBox.Values.All(p => p.IsChecked == false))
                {
                    // A local save needs a good security and at least one checked condition.
                    WarnConstants.ShowWarnPopWindow("请检查预警设置后重试");
                }
                else
                {
                    // Bit 8 follows the continuous-monitoring box. For example, mode 3 with the
                    // box checked becomes 11, and 11 with it unchecked becomes 3.
                    WarnController.Instance.LastWarnMode = this.checkIsAlways.IsChecked.Value ? (WarnController.Instance.LastWarnMode | 8) : (WarnController.Instance.LastWarnMode & ~8);

                    foreach (WarnType key in this.localWarnCondTextBox.Keys)
                    {
                        if (this.addWarnCheckBox[key].IsChecked.Value)
                        {
                            // A checked condition with an empty value stops the loop with a
                            // message. Conditions handled earlier in this loop have already been
                            // added.
                            if (string.IsNullOrEmpty(this.localWarnCondTextBox[key].Indexvalue))
                            {
                                WarnConstants.ShowWarnPopWindow("请检查预警设置后重试");
                                return;
                            }

                            string value = this.localWarnCondTextBox[key].Indexvalue;

                            if (CloudWarnController.Instance.CodeNameMap.ContainsKey(Security))
                            {
                                codeName = CloudWarnController.Instance.CodeNameMap[Security];
                            }
                            WarnData data = new WarnData(Security, codeName, key, value, WarnController.Instance.LastWarnMode);
                            // New alerts are inserted at the front of AddWarnDataList and also
                            // added to the security's list in
                            // WarnSecurityListToWarnResultDataList, which is created on first use.
                            WarnController.Instance.AddWarnDataList.Insert(0, data);


                            if (WarnController.Instance.WarnSecurityListToWarnResultDataList.ContainsKey(security))
                            {
                                WarnController.Instance.WarnSecurityListToWarnResultDataList[security].Add(data);
                            }
                            else
                            {
                                WarnController.Instance.WarnSecurityListToWarnResultDataList.Add(security, new List<WarnData> { data });
                            }

                            WarnController.Instance.AddSeccurityListItem(Security);

                            // After saving, the input returns to the controller default and the
                            // box is unchecked, so the form is ready for a new alert.
                            this.localWarnCondTextBox[key].InputBox.Value = decimal.Parse(WarnController.Instance.GetDefaultValue(key));
                            this.addWarnCheckBox[key].IsChecked = false;
                            if (this.localWarnCondTextBox[key].InputBox.IsFocused)
                            {
                                cloudButton.Focus();
                            }
                        }
                        else
                        {
                            // An unchecked condition removes the first entry in AddWarnDataList
                            // whose pcid equals the current Id, if there is one, from both lists.
                            WarnData data = WarnController.Instance.AddWarnDataList.FirstOrDefault(w => w.pcid == this.Id);
                            if (data != null)
                            {
                                WarnController.Instance.AddWarnDataList.Remove(data);
                                if (WarnController.Instance.WarnSecurityListToWarnResultDataList.ContainsKey(security))
                                {
                                    WarnController.Instance.WarnSecurityListToWarnResultDataList[security].Remove(data);
                                }
                            }
                        }
                    }

                    checkIsAlways.IsChecked = false;
                    await WarnController.Instance.DataRefresh();
                    if (WarnController.Instance.WarnTriggered != null)
                    {
                        WarnController.Instance.WarnTriggered(new AlertEventArgs(Security, ImageType.sf));
                    }
                    WeldalioBratenor.Current.SendActionNew(25176, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警.本地确定");
                    // In local edit mode, the alert being edited is removed once its replacement
                    // has been added.
                    if (this.Id == "-1")
                    {
                        WarnController.Instance.RemoveLocalWarn(this.LocalEditingWarnData);
                    }
                    if (string.IsNullOrEmpty(this.Id))
                        _mildTip = this.ShowDefaultTipByText(DirectionType.TopCenter, TipIconType.Info, "新建成功");
                    else
                        _mildTip = this.ShowDefaultTipByText(DirectionType.TopCenter, TipIconType.Info, "修改成功");

                    this.Id = string.Empty;
                    // The cloud switch is turned off again for markets that do not support cloud
                    // sync.
                    if (!this.Security.Market.IsOneOf(Weldalio.DataModel.Business.Markets.ShanghaiStockA, Weldalio.DataModel.Business.Markets.ShenzhenStockA, Weldalio.DataModel.Business.Markets.ShanghaiRisk))
                    {
                        this.cloudButton.IsChecked = false;
                    }
                }
            };

            WeldalioSecondaryButton btnNo = new WeldalioSecondaryButton()
            { ContentKey = "Common.DialogCancel" };
            // Leaves edit mode and closes the hosting window. This expects Tag to hold a
            // StockWarnWindow.
            btnNo.Click += (sender, e) =>
            {
                this.Id = string.Empty;
                (this.Tag as StockWarnWindow).Close();
            };

            btnNo.Margin = new Thickness(8, 0, 16, 12);
            yesButton.Margin = new Thickness(0, 0, 8, 12);
            this.stockWarnBottomDock.AddChild(btnNo, Dock.Right);
            this.stockWarnBottomDock.AddChild(yesButton, Dock.Right);
        }
        /// <summary>
        /// Builds every section in dependency order. The tab control's init creates the panel that
        /// the local remind init fills, and the bottom dock is docked first so the grid fills the
        /// remaining space.
        /// </summary>
        private DockPanel MakeAddWarnContentPanel()
        {
            this.InitWarnSetTopPanel();
            this.InitStocksPanel();
            this.InitWarnContiditionTabControl();
            this.InitStockWarnRemindTabPanel();
            this.InitStockWarnBottomPanel();
            var styledPanel = new DockPanel()
            {
                LastChildFill = true,
                Margin = new Thickness(0, 0, 0, 0),
                Focusable = true
            };
            styledPanel.AddChild(this.stockWarnBottomDock, Dock.Bottom);
            styledPanel.AddChild(this.InitGrid(), Dock.Top);
            return styledPanel;
        }

        /// <summary>
        /// Sets up the search box and its result popup. Typed text starts a query, Down moves into
        /// the list, Enter picks the highlighted or first result, and the chosen code becomes the
        /// current Security.
        /// </summary>
        private void InitInputSearchTextBox()
        {
            topPanelSearchTextBox = new WeldalioSearchTextBox() { Width = 150, PreviewText = "代码/名称", Height = 24 };
            noResultLabel.SetBackgroundKey(BrushKeys.F2);
            // Text is uppercased as it is typed, so queries are sent in capitals.
            topPanelSearchTextBox.CharacterCasing = CharacterCasing.Upper;
            topPanelSearchTextBox.TextWrapping = TextWrapping.Wrap;
            topPanelSearchTextBox.PreviewKeyDown += OnSearchTextBoxKeyDown;
            topPanelSearchTextBox.TextChanged += OnSearchTextBoxTextChange;
            topPanelSearchTextBox.LostFocus += OnSearchTextBoxLoseFocus;
            topPanelSearchTextBox.GotFocus += OnSearchTextBoxGotFocus;

            topSearchPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            topSearchPopup.StaysOpen = false;
            topSearchPopup.Child = optionListBox;
            topSearchPopup.PlacementTarget = topPanelSearchTextBox;
            // The first result is tinted whenever the popup opens, marking what Enter in the
            // search box will pick.
            topSearchPopup.Opened += (sender, e) =>
              {
                  if (optionListBox.Items.Count > 0)
                      (this.optionListBox.Items[0] as ListBoxItem).SetBackgroundKey(BrushKeys.Red6);
              };
            optionListBox.SetBorderBrushKey(BrushKeys.L3);
            optionListBox.Loaded += (sender, e) =>
            {
                if (optionListBox.Items.Count > 0)
                    optionListBox.SelectedIndex = 0;
            };
            // Enter inside the list applies the selected item. With nothing selected, it does
            // nothing.
            optionListBox.KeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    object selection = optionListBox.SelectedItem;

                    if (selection == null)
                        return;

                    ListBoxItem optionItem = selection as ListBoxItem;
                    OnResultItemClick(optionItem.Content as WarnKeyboardElfItem);
                }
            };

            topPanelSearchTextBox.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    // Enter in the search box always takes the first result, not the one
                    // highlighted in the list. Errors are logged and reported instead of being
                    // thrown.
                    if (this.optionListBox.IsVisible && this.optionListBox.Items.Count > 0)
                    {
                        try
                        {
                            var item = optionListBox.Items[0] as ListBoxItem;
                            if (item != null && item.Content is WarnKeyboardElfItem)
                            {
                                this.OnResultItemClick(item.Content as WarnKeyboardElfItem);
                                item.Focus();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Prompt(ex.Message);

                            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                            {
                                WidgetName = $"{nameof(WarnCreateWidget)}",
                                Business = $"{nameof(topPanelSearchTextBox)}.{nameof(PreviewKeyDown)}",
                            }, ex);
                        }
                    }
                }
                else if (e.Key == System.Windows.Input.Key.ImeProcessed)
                {
                    // While an IME handles input, letters, digits, numeric-keypad keys (as judged
                    // by IsNumPad), Back, Enter and Delete send focus back to the search box.
                    if ((e.ImeProcessedKey >= System.Windows.Input.Key.A && e.ImeProcessedKey <= System.Windows.Input.Key.Z)
                        || (e.ImeProcessedKey >= System.Windows.Input.Key.D0 && e.ImeProcessedKey <= System.Windows.Input.Key.D9)
                        || e.ImeProcessedKey.IsNumPad() || e.ImeProcessedKey == System.Windows.Input.Key.Back
                        || e.ImeProcessedKey == System.Windows.Input.Key.Enter || e.ImeProcessedKey == System.Windows.Input.Key.Delete)
                    {
                        this.topPanelSearchTextBox.Focus();
                    }
                }
                else if ((e.Key >= System.Windows.Input.Key.A && e.Key <= System.Windows.Input.Key.Z)
                    || (e.Key >= System.Windows.Input.Key.D0 && e.Key <= System.Windows.Input.Key.D9)
                    || (e.Key >= System.Windows.Input.Key.NumPad0 && e.Key <= System.Windows.Input.Key.NumPad9)
                    || e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Delete)
                {
                    // The same keys typed without an IME also keep focus in the search box.
                    this.topPanelSearchTextBox.Focus();
                }
            };
        }

        /// <summary>
        /// Down in the search box removes the first result's tint, focuses the list, and raises a
        /// synthetic KeyDown for Down so the list handles one Down press after getting focus.
        /// </summary>
        private void OnSearchTextBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this.topPanelSearchTextBox.IsFocused && e.Key == System.Windows.Input.Key.Down && this.optionListBox.Items.Count > 0)
            {
                (this.optionListBox.Items[0] as ListBoxItem).Background = null;
                this.optionListBox.Focus();
                var sure = new System.Windows.Input.KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice, System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource, 0, System.Windows.Input.Key.Down)
                {
                    RoutedEvent = System.Windows.Input.Keyboard.KeyDownEvent
                };
                this.optionListBox.RaiseEvent(sure);
            }
        }
        /// <summary>
        /// The text stays while the popup is open so that moving into the result list keeps the
        /// query. In every other case, leaving the box clears it.
        /// </summary>
        private void OnSearchTextBoxLoseFocus(object obj, RoutedEventArgs e)
        {
            if (this.topSearchPopup.IsOpen)
                return;
            this.topPanelSearchTextBox.Text = "";
        }

        private StockWarnConditionPushSetPop PushSetPopup { get; set; }

        private void OnSearchTextBoxGotFocus(object obj, RoutedEventArgs e)
        {
            if (this.isShowTipText)
            {
                this.topPanelSearchTextBox.Text = "";
                this.isShowTipText = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Non-blank text starts a query. Blank text closes an open popup.
        /// </summary>
        private async void OnSearchTextBoxTextChange(object obj, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.topPanelSearchTextBox.Text))
            {
                var key = this.topPanelSearchTextBox.Text;
                await this.QueryAndFillOptions(key);
            }
            else if (this.topSearchPopup.IsOpen)
            {
                this.topSearchPopup.IsOpen = false;
            }
        }

        private async Task QueryAndFillOptions(string query_key)
        {

            Weldalio.Core.CodeListReplyData response = new Weldalio.Core.CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(Languages.GetSimplifiedStr(query_key), ""));
            // Replies that arrive after the text has changed are dropped. For example, if the
            // reply for "60" comes back once the box reads "600", it is ignored.
            if (this.topPanelSearchTextBox.Text != query_key) return;
            this.FillOptionsFromCodeListItems(response);
        }

        private void FillOptionsFromCodeListItems(Weldalio.Core.CodeListReplyData reply)
        {
            this.optionListBox.Items.Clear();
            // With no results, the popup shows noResultLabel in place of the list. It is opened
            // either way.
            this.topSearchPopup.Child = reply.data.Count == 0 ? noResultLabel : this.optionListBox;

            int i = 0;
            foreach (Weldalio.Core.CodeListItem item in reply.data)
            {
                var listItem = new WarnKeyboardElfItem(this) { CodeItem = item };
                var optionListItem = new ListBoxItem() { Content = listItem };
                this.optionListBox.Items.Add(optionListItem);
                if (i == 0) { optionListItem.SetBackgroundKey(BrushKeys.T2); }
                i++;
                optionListItem.KeyDown += OnSearchListBoxKeyDown;
            }
            if (!this.topSearchPopup.IsOpen)
                this.topSearchPopup.IsOpen = true;
        }
        /// <summary>
        /// Enter on a result clears the search text after the pick.
        /// </summary>
        private void OnSearchListBoxKeyDown(object obj, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
                this.topPanelSearchTextBox.Text = "";
        }

        /// <summary>
        /// Closes the popup and builds a Security from the result's market string and code. The
        /// Security setter then runs the full refresh.
        /// </summary>
        internal void OnResultItemClick(WarnKeyboardElfItem optionItem)
        {
            this.topSearchPopup.IsOpen = false;
            var selectedSecurity = new Weldalio.Core.Security(optionItem.CodeItem.market_str, optionItem.CodeItem.code);
            this.Security = selectedSecurity;
        }


        #region DataRequest
        /// <summary>
        /// Empties SecurityDataPool first, so a reply missing the security leaves the pool empty
        /// rather than holding old data.
        /// </summary>
        private async Task DoRequest(Weldalio.Core.Security sec)
        {
            WarnController.Instance.SecurityDataPool.Clear();

            var contentResp = new Weldalio.Core.RealtimeReplyDataWithCache(await NewProtocol.DataCenter
                .RequestRealTimeV2WithCache(new List<Weldalio.Core.Security> { sec }, WarnConstants.WarnRequestFields, ""),
                WarnConstants.WarnRequestFields);

            if (contentResp.Data.Count == 0 || !contentResp.Data.ContainsKey(sec))
                return;

            WarnController.Instance.SecurityDataPool[sec] = contentResp.Data[sec];
        }

        #endregion

        /// <summary>
        /// Sets the local inputs for a security. Price inputs get its decimals and limit labels,
        /// every input gets the controller default, all boxes are unchecked, and each item restores
        /// its state.
        /// </summary>
        private void RefreshLocalWarnCondition(Weldalio.Core.Security sec)
        {
            uint decimalPlace = Weldalio.Core.collection_profile.GetCodeDecimal(sec);
            foreach (var key in this.localWarnCondTextBox.Keys)
            {
                if (key == WarnType.GJSZ || key == WarnType.GJXD)
                {
                    // Decimals are re-applied only when they differ from the last security's. For
                    // example, switching from 2 to 3 places sets DecimalPlaces 3 and Increment
                    // 0.001.
                    if (oldMarketPriceDecimal != (int)decimalPlace)
                    {
                        this.localWarnCondTextBox[key].InputBox.DecimalPlaces = (int)decimalPlace;
                        this.localWarnCondTextBox[key].InputBox.Increment = (decimal)Math.Pow(10, -(int)decimalPlace);
                    }
                    // Only the two price conditions have limit labels, so LocalWarnCondLabelDic
                    // must hold GJSZ and GJXD.
                    LocalWarnCondLabelDic[key].Content = WarnController.Instance.GetLimitLabelValue(key);
                }
                this.localWarnCondTextBox[key].InputBox.Value = decimal.Parse(WarnController.Instance.GetDefaultValue(key));
            }
            oldMarketPriceDecimal = (int)decimalPlace;
            foreach (var key in this.addWarnCheckBox.Keys)
            {
                this.addWarnCheckBox[key].IsChecked = false;
            }

            this.checkIsAlways.IsChecked = false;
            foreach (var item in this.localWarnCondItem.Values)
            {
                item.RecoverData();
            }
        }

        /// <summary>
        /// Cloud setting under edit. It is passed to AddOrUpdate together with Id and cleared after
        /// that call.
        /// </summary>
        private StockWarnSettingDto editingCloudStockWarnSettingDto;
        private readonly Weldalio.UI.Controls.StringAnimationTextBlock stringAnimationTextBlock = new StringAnimationTextBlock();

        /// <summary>
        /// Loads an existing alert into the form. Cloud alerts select their condition's tab and
        /// restore the value and push settings, while local alerts fill the local tab and set Id to
        /// "-1". Both then start the edit animation.
        /// </summary>
        public async Task ChangeIntoModifyMode(StockWarnListData stockWarnListData)
        {
            this.Id = string.Empty;
            if (stockWarnListData.IsCloudWarn)
            {
                // Only the first index of the setting is loaded. Conditions that are unknown here,
                // or alerts with Always frequency, are rejected with a message.
                int condId = stockWarnListData.DataItemDto.WarnIndexs.FirstOrDefault().CondId;
                if (!this.cloudConditionCheckMap.ContainsKey(condId) || stockWarnListData.Frequency == WarnPushFrequency.Always)
                {
                    WarnConstants.ShowWarnPopWindow("当前版本暂不支持");
                    return;
                }
                this.editingCloudStockWarnSettingDto = stockWarnListData.DataItemDto;
                // The backing field is set directly so the Security setter's own refresh is
                // skipped, and the refresh is instead awaited below before any values are filled.
                this.security = stockWarnListData.Security;
                WarnController.Instance.Security = stockWarnListData.Security;
                this.topSecurityTag.Security = stockWarnListData.Security;
                this.cloudButton.PreviewMouseDown -= CloudButton_PreviewMouseDown;
                await RefreshStockWarnWidgetAsync();
                cloudButton.IsChecked = true;

                // Id is set after the refresh, so the Id setter hides the search box and cloud
                // switch for the edit.
                this.Id = stockWarnListData.DataItemDto.Id;
                WarnController.Instance.Id = stockWarnListData.DataItemDto.Id;
                var indexValue = stockWarnListData.DataItemDto.WarnIndexs.FirstOrDefault().IndexValue;
                var dto = new WeldalioWarnPushSettingDto()
                {
                    Status = stockWarnListData.DataItemDto.PushSetting.Weldalio?.Status,
                    Type = stockWarnListData.DataItemDto.PushSetting.Weldalio?.Type
                };
                this.PushSetPopup.SetLocalPushSetting(dto);
                // Frequency None keeps the popup's current frequency.
                if (stockWarnListData.Frequency != WarnPushFrequency.None)
                {
                    this.PushSetPopup.SetLocalPushFrequency(stockWarnListData.Frequency);
                }
                // Text conditions get the stored value as text. Multi-select conditions check the
                // box whose Tag string equals the stored value, and nothing is checked when no box
                // matches.
                cloudConditionCheckMap[condId].IsChecked = true;
                if (cloudConditionTextBlockMap.ContainsKey(condId))
                {
                    cloudConditionTextBlockMap[condId].InputBox.Text = indexValue;
                }
                else if (this.cloudConditionMultiSelectPopupLabelMap.ContainsKey(condId))
                {
                    try
                    {
                        var checkBox = cloudConditionMultiSelectPopupLabelMap[condId].CheckBoxList.FirstOrDefault(i => i.Tag.ToString() == indexValue);
                        if (checkBox != null)
                        {
                            checkBox.IsChecked = true;
                            cloudConditionMultiSelectPopupLabelMap[condId].UpdateIndexValueLabelText();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Info($"多选下拉框处理失败：{ex.Message}",true);

                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                        {
                            WidgetName = $"{nameof(WarnCreateWidget)}",
                            Business = $"{nameof(ChangeIntoModifyMode)}",
                            Message = $"根据预警数据找到对应条件并进行设置修改"
                        }, ex);
                    }

                }
                // Selects the tab whose ClassID is the condition's class. For overflow classes
                // this is the hidden sub-tab, which the selection handler then shows through the
                // combo.
                ConditionTabControlChangeTab(cloudConditionIdToClass[condId]);
            }
            else
            {
                // Data is requested and the local inputs are reset before the edited values are
                // applied, so the reset does not wipe them out.
                await DoRequest(stockWarnListData.Security);
                RefreshLocalWarnCondition(stockWarnListData.Security);
                WarnController.Instance.IsNeedRefresh = false;
                this.security = stockWarnListData.Security;
                WarnController.Instance.Security = stockWarnListData.Security;
                this.topSecurityTag.Security = stockWarnListData.Security;

                ChangeCloudButtonStatus(stockWarnListData.Security);
                cloudButton.IsChecked = false;


                // "-1" marks local edit mode, which tells the confirm button to remove
                // LocalEditingWarnData after saving.
                this.Id = "-1";
                WarnController.Instance.Id = "-1";


                var dto = new WeldalioWarnPushSettingDto()
                {
                    Status = "1",
                    Type = new List<Domain.Shared.Enum.WeldalioWarnPushType>()
                };
                // The mode bits map to push types: 1 is Message, 2 is Notification, and 8 is
                // continuous monitoring. For example, mode 11 checks both push types and the
                // monitoring box.
                var mode = stockWarnListData.WarnData.WarnMode;
                if ((mode & 1) == 1)
                    dto.Type.Add(Domain.Shared.Enum.WeldalioWarnPushType.Message);
                if ((mode & 2) == 2)
                    dto.Type.Add(Domain.Shared.Enum.WeldalioWarnPushType.Notification);
                checkIsAlways.IsChecked = (mode & 8) == 8;
                this.PushSetPopup.SetLocalPushSetting(dto);

                var warnType = stockWarnListData.WarnType;
                LocalEditingWarnData = stockWarnListData.WarnData;
                addWarnCheckBox[warnType].IsChecked = true;
                // The stored value must parse as a decimal. decimal.Parse throws otherwise.
                localWarnCondTextBox[warnType].InputBox.Value = decimal.Parse(stockWarnListData.WarnData.value);

                // Index 0 is the local tab added first by LoadCreateWarnConditionTab.
                warnConditionTabControl.SelectedIndex = 0;
            }
            this.StartModifingAnimation();
            WarnController.Instance.ChangeTab(0);
        }

        /// <summary>
        /// Shows the animated text in the top bar while editing. Confirm and
        /// DoRequestAndRefreshCloudWarn hide it again.
        /// </summary>
        private void StartModifingAnimation()
        {
            stringAnimationTextBlock.Visibility = Visibility.Visible;
            stringAnimationTextBlock.TextBlockStoryboard.Begin();
        }

        private void StopModifingAnimation()
        {
            stringAnimationTextBlock.Visibility = Visibility.Collapsed;
            stringAnimationTextBlock.TextBlockStoryboard.Stop();
        }

        /// <summary>
        /// Picks the first tab with this ClassID, or clears the selection when no tab matches.
        /// </summary>
        private void ConditionTabControlChangeTab(int classID)
        {
            this.warnConditionTabControl.SelectedItem = this.warnConditionTabControl.Items.OfType<StockWarnTabItem>().FirstOrDefault(item => item.ClassID == classID);
        }

        /// <summary>
        /// Callback for local items. It records the text box or label under its WarnType and
        /// ignores calls with WarnType.None. Matching uses the exact runtime type name.
        /// </summary>
        private void LocalWarnConditionDicAdd(int id, object addingObject, WarnType localWarnType = WarnType.None)
        {
            if (localWarnType == WarnType.None) return;
            switch (addingObject.GetType().Name)
            {
                case (nameof(StockWarnConditionTextBox)):
                    this.localWarnCondTextBox[localWarnType] = addingObject as StockWarnConditionTextBox;
                    break;
                case (nameof(Label)):
                    this.LocalWarnCondLabelDic[localWarnType] = addingObject as Label;
                    break;
            }
        }
        /// <summary>
        /// Callback for cloud items, keyed by condition id. Only text boxes and multi-select labels
        /// are recorded, and other types are ignored.
        /// </summary>
        private void DicAdd(int id, object AddingObject, WarnType localWarnType = WarnType.None)
        {
            switch (AddingObject.GetType().Name)
            {
                case nameof(StockWarnConditionTextBox):
                    this.cloudConditionTextBlockMap[id] = AddingObject as StockWarnConditionTextBox;
                    break;
                case nameof(StockWarnConditionMultiSelectPopupLabel):
                    this.cloudConditionMultiSelectPopupLabelMap[id] = AddingObject as StockWarnConditionMultiSelectPopupLabel;
                    break;
            }
        }
        /// <summary>
        /// Builds one class's scrollable content and registers each condition's item, check box and
        /// class id by condition id. The wrapping layout passes no callback, so its conditions stay
        /// check-box only.
        /// </summary>
        private ScrollViewerNonSpace MakeTabItemContent(WarnTypeDto classData, bool isWrap = false)
        {
            ScrollViewerNonSpace scrollViewer = new ScrollViewerNonSpace()
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Padding = new Thickness(0, 3, 0, 3),
                Margin = new Thickness(0, 4, 0, 0),
                MaxHeight = 330,
                MaxWidth = 580
            };
            // Each time the tab content is shown again, it scrolls back to the top.
            scrollViewer.IsVisibleChanged += (ss, ee) =>
            {
                if ((bool)ee.NewValue)
                    scrollViewer.ScrollToTop();
            };

            if (isWrap)
            {
                WrapPanel wrapPanel = new WrapPanel();
                foreach (var cond in classData.Conds)
                {
                    var conditionItem = new WarnConditionItem(cond, null)
                    {
                        Width = 250
                    };
                    // The class id is recorded here as the condition is built, so later lookups do
                    // not depend on the class data still being at hand.
                    this.cloudConditionItemMap[cond.Id] = conditionItem;
                    this.cloudConditionCheckMap[cond.Id] = conditionItem.CheckBox;
                    //修复异步无法找到问题
                    this.cloudConditionIdToClass[cond.Id] = cond.ClassId;
                    wrapPanel.Children.Add(conditionItem);
                }
                scrollViewer.Content = wrapPanel;
            }
            else
            {
                StackPanel stackPanel = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                };

                foreach (var cond in classData.Conds)
                {
                    var conditonItem = new WarnConditionItem(cond, this.DicAdd)
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                    };
                    this.cloudConditionItemMap[cond.Id] = conditonItem;
                    this.cloudConditionCheckMap[cond.Id] = conditonItem.CheckBox;
                    //修复异步无法找到问题
                    this.cloudConditionIdToClass[cond.Id] = cond.ClassId;
                    stackPanel.Children.Add(conditonItem);
                }

                scrollViewer.Content = stackPanel;
            }

            return scrollViewer;
        }
        /// <summary>
        /// Starts the fetch without waiting for it. Results arrive through the
        /// AllConditionUIMakeData setter.
        /// </summary>
        private void StartDataFeed()
        {
            this.DoDataRequestAsync();
        }

        /// <summary>
        /// Reads all condition classes through CloudWarnController and assigns them, which queues
        /// tab building. On failure the error is logged and reported, and the old data is kept.
        /// </summary>
        private async Task DoDataRequestAsync()
        {
            try
            {
                AllConditionUIMakeData = await CloudWarnController.Instance.GetAllWarnConditionsFromLocal();
            }
            catch (Exception ex)
            {
                Logger.Error($"初始化云预警条件失败", toPrompt: true);

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = $"{nameof(WarnCreateWidget)}",
                    Business = $"{nameof(DoDataRequestAsync)}",
                    Message = $"请求云预警条件数据"
                }, ex);
            }

        }
    }
}

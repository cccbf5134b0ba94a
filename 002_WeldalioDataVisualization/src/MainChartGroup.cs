/*
 * Hosts the chart area of a security page: trend, candle and optional tick chart groups, a
 * multi-period page and lazily created F10 and diagnostic web pages share one cell of ControlGrid,
 * and UpdateChartGroupVisiable shows one of them at a time. Tab-bar tags carry a
 * QuotationBarCommandInfo; checking one runs HandleTabBarCommand and then
 * ChartTabBarSelectionChanged, which shows the matching child, records the choice in
 * QuotationInstance.instance.SelectCommand and restyles the right-hand buttons. Stored periods
 * become buttons, and those that do not fit the bar's width are folded into a combo box. InitView
 * builds the groups and the tab bar first; Security, ChangePage and HandlePreviewKeyDown then
 * drive the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.FuturePro;
using Weldalio.Util;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataVisualization.DataHandler;
using Weldalio.Context;
using Weldalio.DataVisualization.Component.UniversalComponent;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.DataVisualization.Component;
using Weldalio.UI.Attach;
using Weldalio.DataVisualization.ExpandChartGroup;
using Weldalio.Context.Interface.MCP;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Common;
using Newtonsoft.Json.Linq;
using static Weldalio.DataVisualization.ExpandChartGroup.MainChartGroupModel;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using DrawlineStateManager = Weldalio.DrawLineLib.DrawlineStateManager;
using Logger = Weldalio.Core.Protocols.Logger;
using MultiPageSettingInstance = Weldalio.Widgets.MultiPageSettingInstance;
using CustomPeriodSetCtrol = Weldalio.CompositeControl.CustomPeriodSetCtrol;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// A Widget that owns the chart groups it creates in MakeChartGroup and exposes their state
    /// through the listed interfaces. Dispose disposes those groups and removes the two console
    /// command handlers that InitView attaches.
    /// </summary>
    public class MainChartGroup : Widget, IChartGroupIndicator, ISecuritySettable, IMainChartGroupParamter, IMainChartGroupPageInteractive, IChipButtonVisble, IDisposable, ITimerCallBackSettable, IMcpGetDataInterface, IClawContext, IMcpCapabilityProvider
    {
        /// <summary>
        /// Read only once, when MakeChartGroup passes it to the candle group through SetKlineType.
        /// Setting KLineType after the chart groups exist does not reach the candle chart.
        /// </summary>
        private KLineType _klinetype = KLineType.NormalKLine;

        public KLineType KLineType
        {
            get { return _klinetype; }
            set { _klinetype = value; }
        }

        #region 参数

        /// <summary>
        /// Assigned as GroupName to the tab tags so that they behave as one radio group.
        /// MorePeriodTag has its GroupName cleared right after creation, so checking it does not
        /// uncheck the current tab.
        /// </summary>
        private string _radioBtnGroupName;
        /// <summary>
        /// Rebuilt by SetCurrentBtnList from the tab-bar tags, and from tags one level down inside
        /// DockPanels, whose Tag is a QuotationBarCommandInfo. Lookups by command or period in
        /// ResetPeriodChecked, SetSelItemByCommand and ChangePeriodTagByName scan this list, so it
        /// must be refreshed after period buttons are re-added.
        /// </summary>
        private List<WeldalioTag> _btnList = new List<WeldalioTag>();
        /// <summary>
        /// The tag whose selection is currently in force. Comparing it with cmbPeriodTag tells the
        /// combo handlers whether the overflow combo is the active selector. AddPeriodButton uses
        /// it to re-check a rebuilt button that has the same command and period.
        /// </summary>
        private WeldalioTag _lastSelectTabItem;
        /// <summary>
        /// Every child passed to AddControlToGrid, in insertion order. UpdateChartGroupVisiable
        /// walks this list, makes its argument Visible and collapses all the others.
        /// </summary>
        private List<UIElement> _groupControlList = new List<UIElement>();
        protected bool _isFullScreen;
        private string _pageName;
        /// <summary>
        /// Re-entrancy guard for ChangePeriodAndButton. While one call is running, a nested call
        /// returns at once instead of switching the page a second time.
        /// </summary>
        private bool _isChangingPeriod = false;
        /// <summary>
        /// Holds the combo choice when ChartGroupType is Common. ResetPeriodChecked reads it for
        /// that type in place of the global QuotationInstance selection, so this page's overflow
        /// pick stays apart from the shared one.
        /// </summary>
        private QuotationBarCommandInfo _diySelectCommand;
        /// <summary>
        /// 记录金相快捷键参数
        /// </summary>
        public List<PeriodItemParameter> periodItemParameters = new List<PeriodItemParameter>();
        /// <summary>
        /// Raised around the programmatic SelectedIndex = 0 in OnPeriodSizeChanged.
        /// CmbPeriod_SelectionChanged returns while it is set, so a default combo item is never
        /// applied to the charts as a user choice.
        /// </summary>
        private bool _bSetDefaultCmbPeriodSelectItem = false;


        private Security _security;
        public Security Security
        {
            get
            {
                return _security;
            }
            // The comparison below only guards the field. Every step after it runs even when the
            // same security is assigned again, so a reassignment still refreshes the F10 and
            // diagnostic tags and re-queues the period buttons.
            set
            {
                if (_security != value)
                {
                    _security = value;
                }
                // The web pages exist only after their tab has been opened once. Before that, they
                // get the security when ChartTabBarSelectionChanged or OpenF10WebPage creates or
                // shows them.
                if (_f10Page != null)
                {
                    _f10Page.Security = value;
                }

                if (_diagnostPage != null)
                {
                    _diagnostPage.Security = value;
                }

                // Both tag updates read the Security property, so they run after the field has
                // been assigned above.
                SetF10Tag();
                SetDiagnosticTag();
                // OTC funds use a reduced bar: multi-period, more-period, the combo, the tool
                // button and the period panel are hidden. Checking CandleTag raises its Checked
                // event, which runs HandleTabBarCommand and switches to the daily candle chart.
                if (value.IsOtcFund())
                {
                    MultiPeriodModeTag.Visibility = Visibility.Collapsed;
                    MorePeriodTag.Visibility = Visibility.Collapsed;
                    CandleTag.IsChecked = true;
                    cmbPeriodTag.Visibility = Visibility.Collapsed;
                    cmbPeriod.Visibility = Visibility.Collapsed;
                    _toolButton.Visibility = Visibility.Collapsed;
                    periodPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Queues an asynchronous rebuild of the period buttons for the new market.
                    // Only the Common group type pushes the security into the three chart groups
                    // here; other types hand it over in InitChartGroup when a group is first
                    // shown.
                    ChangePeriodsBtnBySecurity();
                    if (ChartGroupType == ChartGroupBusType.Common)
                    {
                        (_trendChartGroup as ISecuritySettable).Security = value;
                        (_candleChartGroup as ISecuritySettable).Security = value;
                        (_tickChartGroup as ISecuritySettable).Security = value;
                    }
                }
            }
        }
        private bool _chipButtonVisble;
        /// <summary>
        /// Driven by the candle group's visibility in _candleChartGroup_IsVisibleChanged, so the
        /// chip button follows the candle chart. The setter reads Security.Market, so a security
        /// must already be set before the candle chart becomes visible.
        /// </summary>
        public bool ChipButtonVisble
        {
            get { return _chipButtonVisble; }
            set
            {
                // Foreign markets, OTC funds and a set QUOTE_CHIP special config force the button
                // hidden and store false, whatever value was requested.
                if (Security.Market.IsOneOfForeign() || Security.IsOtcFund() || Helpers.GetSpecialConfig(Functions.QUOTE_CHIP, false))
                {
                    _chipButtonVisble = false;
                    chip_button.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _chipButtonVisble = value;
                    chip_button.Visibility = _chipButtonVisble ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Common skips the right collapse button and the tool button in InitChartTabBar, keeps its
        /// own combo choice in _diySelectCommand, and receives security changes directly in the
        /// Security setter. It is read during InitView, so it has to be set before that call.
        /// </summary>
        public ChartGroupBusType ChartGroupType { get; set; }

        public MainChartGroup(ViewableModule parent_module)
            : base(parent_module)
        {
        }

        /// <summary>
        /// The DIY container's link group this page stands in (none outside a DIY container).
        /// </summary>
        public string DiyGroup { get; set; }

        //顶部X项
        private WeldalioTag CandleTag
        {
            get;
            set;
        }

        /// <summary>
        /// Created in InitChartTabBar only when trend is enabled. ResetPeriodChecked checks it when
        /// there is no stored selection, so that path expects trend to be enabled.
        /// </summary>
        private WeldalioTag TrendTag
        {
            get;
            set;
        }

        /// <summary>
        /// Its Content is cmbPeriod, so this tag stands for whichever overflow period the combo has
        /// selected. OnPeriodSizeChanged shows it only when at least one period was folded into the
        /// combo.
        /// </summary>
        private WeldalioTag cmbPeriodTag
        {
            get;
            set;
        }

        private NoBorderComboBox cmbPeriod
        {
            get;
        }

        /// <summary>
        /// Taken from MutilPeriodPage.TabItem and given a WeeksTab command with Period._bad_value.
        /// Its Checked event routes through HandleTabBarCommand to show the multi-period page.
        /// </summary>
        private WeldalioTag MultiPeriodModeTag { get; set; }

        /// <summary>
        /// Hosts the _f10Button split button. SetF10Tag collapses it when there is no valid
        /// security or when the market is not supported.
        /// </summary>
        private WeldalioTag F10Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Added to the tab bar only when the DIAGNOSTIC special config is on. SetDiagnosticTag
        /// still sets its visibility when it has not been added.
        /// </summary>
        private WeldalioTag DiagnosticTag
        {
            get;
            set;
        }

        /// <summary>
        /// Opens the all-periods popup. It never stays checked, because MorePeriodTag_Click
        /// unchecks it at the end.
        /// </summary>
        private WeldalioTag MorePeriodTag
        {
            get;
            set;
        }

        /// <summary>
        /// The popup's checkbox list is rebuilt on every open by ResetMoreperiodListBox.
        /// Btn_ok_Click closes it after applying the choice.
        /// </summary>
        private Popup MorePeriodDropDownPopup { get; }
        private StackPanel MorePeriodSelector { get; }

        /// <summary>
        /// The top bar. Its SizeChanged drives OnPeriodSizeChanged, and its direct children are
        /// measured to find the width left for period buttons.
        /// </summary>
        DockPanel chartTabBar;
        DockPanel chartMainPanel;
        /// <summary>
        /// Holds the period buttons that fit. It is cleared and refilled on each fold, and
        /// SetCurrentBtnList reaches into it because it is a DockPanel.
        /// </summary>
        DockPanel periodPanel;
        /// <summary>
        /// Docked right in the tab bar. Buttons added with Dock.Right stack from the right edge
        /// inward in the order they are added: the right collapse button, then the tool button, the
        /// draw button and the chip button.
        /// </summary>
        DockPanel RightPanel;

        /// <summary>
        /// Added to the control grid in InitChartTabBar. HandlePreviewKeyDown checks its visibility
        /// to send several shortcuts to the future-quotes command instead of to the chart groups.
        /// </summary>
        private MutilPeirodStock MutilPeriodPage { get; set; }
        //特殊功能
        private BubbleWrapper _chipBubble;
        /// <summary>
        /// Wired and added to RightPanel only when ChartGroupType is not Common. Its visibility is
        /// still switched in ChangeBtnVisibilityStatus, OpenF10WebPage and the diagnostic branch.
        /// </summary>
        private DropDownButton _toolButton;
        private Button btnDiy;
        private Button btnOk;

        //F10按钮标签
        F10WebPage _f10Page;
        /// <summary>
        /// Created on the first diagnostic selection and kept. The Security setter updates it once
        /// it exists.
        /// </summary>
        DiagnosticWebPage _diagnostPage;
        private Label right_button;
        private Grid ControlGrid;
        #endregion
        #region 成员
        //图表控件
        private Widget _trendChartGroup;
        /// <summary>
        /// Made by MakeChartGroup from a ModuleHost widget and then addressed through
        /// IRefactoryChartGroup, IChartGroupShortCut and other interface casts. Trend and candle
        /// exist when enabled; the tick group is created only when tickEnable is true and is
        /// otherwise null.
        /// </summary>
        private Widget _candleChartGroup;
        private Widget _tickChartGroup;
        private TransparentButton draw_button;
        private TransparentButton chip_button;
        private readonly WeldalioIcon _collapseButton;
        private readonly WeldalioIcon _expandButton;
        /// <summary>
        /// The pending operation from ChangePeriodsBtnBySecurity. A newer security change aborts it
        /// while it is still Pending, so rapid changes rebuild the period buttons only once, for
        /// the latest security.
        /// </summary>
        private DispatcherOperation ChangeOperation;
        private BubbleWrapper _tipBubble;
        public delegate void RefreshPeriodHandler();
        #endregion
        /// <summary>
        /// Mirrors the left side container's reported visibility onto the expand and collapse
        /// buttons.
        /// </summary>
        void OnLeftSideContainerStateChanged(LeftSideContainerStateChangedEvent argEvent)
        {
            UpdateLeftSideContainerButtonState(argEvent.IsVisible);
        }

        /// <summary>
        /// Does nothing unless LumiSystemSupport.IsSupported. Otherwise the collapse button stays
        /// as InitView left it, collapsed.
        /// </summary>
        void UpdateLeftSideContainerButtonState(bool isVisible)
        {
            if (LumiSystemSupport.IsSupported)
            {
                _expandButton.Visibility = isVisible ? Visibility.Collapsed : Visibility.Visible;
                _collapseButton.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Reacts only to an open request that carries a button name. A close request leaves both
        /// buttons as they are.
        /// </summary>
        void OnCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var pathArgs = e.Parameter as LeftSideBarChangeEventArgs;
            if (pathArgs == null || string.IsNullOrEmpty(pathArgs.BtnName))
            {
                return;
            }
            if (pathArgs.IsOpen && _collapseButton != null && _expandButton != null)
            {
                _collapseButton.Visibility = Visibility.Visible;
                _expandButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only the floating draw-line control follows width changes; in fixed mode it sits in its
        /// own grid column. Its left margin pins it 32 pixels from the right edge, so a new width
        /// of 1000 gives a left margin of 968.
        /// </summary>
        private void MainChartGroup_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DrawLineControl?.IsVisible == true && !DrawlineStateManager.GetInstance().IsFixed)
            {
                DrawLineControl.Margin = new Thickness(e.NewSize.Width - 32, 0, 0, 0);
            }
        }

        #region 事件响应函数

        private void MainChartGroup_Loaded(object sender, RoutedEventArgs e)
        {
            // A pending form-list focus flag is consumed once: the first load after it was set
            // leaves focus where it is. Later loads make the widget focusable and take focus.
            if (FocusState.is_form_list)
            {
                FocusState.is_form_list = false;
            }
            else
            {
                this.Focusable = true;
                this.Focus();
            }
        }

        /// <summary>
        /// Notifies each tools menu item with the current security and period before the menu
        /// shows, so items can enable themselves. Each item is cast to IMenuItem and called
        /// directly, so the menu is expected to hold only IMenuItem entries.
        /// </summary>
        private void ToolsMenu_Opened(object sender, RoutedEventArgs e)
        {
            var menu = sender as ContextMenu;
            if (menu != null)
            {
                Period period = GetCurrentPeriod();
                foreach (var item in menu.Items)
                {
                    var menuItem = item as IMenuItem;
                    menuItem.OnNotifyContextMenuOpening(Security, period);
                }
            }
        }
        private void OnPeriodSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 计算控件所占的长度
            // 初始化的过程时需要将界面更新到正确的位置才行
            if (periodItemParameters.Count <= 1)
            {
                cmbPeriodTag.Visibility = Visibility.Collapsed;
                if(sender == null)
                {
                    return;
                }
            }
            // Sums the width already used by the other visible tab-bar children, skipping the
            // period panel and the combo tag. Each child is measured against 300 by 300, and its
            // right margin is added to its desired width.
            double width = 0;
            foreach (var tt in chartTabBar.Children)
            {
                var child = tt as FrameworkElement;
                if (child != null && child.Visibility == Visibility.Visible && child != periodPanel && child != cmbPeriodTag)
                {
                    child.Measure(new Size(300, 300));
                    width += (child.DesiredSize.Width + child.Margin.Right);
                }
            }
            // 根据窗口的宽度与当前h滚动条的宽度调整显示
            List<PeriodItemParameter> comdList = new List<PeriodItemParameter>();
            List<PeriodItemParameter> buttonList = new List<PeriodItemParameter>();
            // AdaptFold splits periodItemParameters by the remaining width, ActualWidth minus the
            // summed width, into buttons that fit and items for the combo. The two trailing
            // numbers are passed through as given.
            try
            {
                // 当前变动周期设置的宽度为两个按钮的宽度
                CalculateToolFunc.AdaptFold<PeriodItemParameter>(periodItemParameters, ref buttonList, ref comdList, chartTabBar.ActualWidth - width, 53, 58);
            }
            catch ( Exception ex)
            {
                // The exception is logged and the method goes on with the two lists as they stand
                // after the failed call.
                Logger.Error(ex.ToString());
            }
            // Both containers are emptied before refilling, so each fold fully replaces the
            // previous buttons and combo items. Entries whose IsInvalid is true are skipped in
            // both loops.
            periodPanel.Children.Clear();
            cmbPeriod.Items.Clear();
            foreach (var cc in comdList)
            {
                if (!cc.IsInvalid())
                {
                    AddPeriodCmbItem(cc.command, cc.period);
                    // The first valid combo item becomes the default selection while the
                    // suppression flag is set, so CmbPeriod_SelectionChanged does not switch the
                    // chart.
                    if (cmbPeriod.SelectedItem == null)
                    {
                        _bSetDefaultCmbPeriodSelectItem = true;
                        cmbPeriod.SelectedIndex = 0;
                        _bSetDefaultCmbPeriodSelectItem = false;
                    }
                }

            }
            foreach (var bb in buttonList)
            {
                if (!bb.IsInvalid())
                {
                    AddPeriodButton(bb.name, bb.command, bb.period);
                }

            }
            // Each container is shown only when it received at least one entry. For example, if
            // all periods fit, the combo tag is collapsed and the panel holds every button.
            periodPanel.Visibility = buttonList.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            cmbPeriodTag.Visibility = comdList.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

            // Must follow the refill, because the buttons just added are new objects and _btnList
            // would otherwise point at removed ones.
            SetCurrentBtnList();
            // Only a real resize restores the checked state here. ReSetChartTabBar passes a null
            // sender, and its callers run ResetPeriodChecked themselves once the rebuild is
            // finished.
            if (sender != null)
            {
                ResetPeriodChecked();
            }
            // Turning CanContentScroll off makes the combo's drop-down scroll by pixels rather
            // than by item.
            cmbPeriod.SetCurrentValue(ScrollViewer.CanContentScrollProperty, false);
        }

        /// <summary>
        ///处理按钮 ,所有所有周期被集中到HandleTabBarCommand处理 
        /// </summary>
        void HandleTabBarCommand(object sender, RoutedEventArgs e)
        {
            // 统一处理行情周期内外的参数信息，诸如：60、30、5、3、1
            WeldalioTag btn = sender as WeldalioTag;
            // The period is read before and after the switch to build a "previous 切换 current"
            // action text. That text is pushed to the client context manager only when both reads
            // return a period.
            Period priorPeriod = GetCurrentPeriod();
            QuotationBarCommandInfo commandInfo = btn?.Tag as QuotationBarCommandInfo;
            _lastSelectTabItem = btn;
            // Setting IsChecked again is harmless when this handler runs from Checked. The line
            // matters when the method is called directly with an unchecked tag.
            btn.IsChecked = true;
            ChartTabBarSelectionChanged(commandInfo);   // 对于当前的选中切页，需要更新当前界面的显示周期参数
            var curPeriod = GetCurrentPeriod();
            string output = "";
            if (priorPeriod != null && curPeriod != null)
                output = priorPeriod.name + " 切换 " + curPeriod.name;
            if (!string.IsNullOrEmpty(output))
                WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(output, this);
        }
        /// <summary>
        /// 选择周期对话框确认按钮
        /// </summary>
        void Btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // The checkboxes come from the shared MultiPageSettingInstance list that
            // ResetMoreperiodListBox filled when the popup opened. Each checked box's Tag is the
            // Period it represents.
            List<Period> list_period = new List<Period>();
            foreach (CheckBox checkbox in Singleton<MultiPageSettingInstance>.GetInstance().list_check_box)
            {
                if (checkbox.IsChecked == true)
                    list_period.Add((Period)checkbox.Tag);
            }
            // The bar is rebuilt before the selection is restored, so ResetPeriodChecked can find
            // the new buttons.
            ReSetChartTabBar(list_period);
            ResetPeriodChecked();
            MorePeriodDropDownPopup.IsOpen = false;

            // Builds the stored form "id|name," for each chosen period; two periods A and B give
            // "idA|nameA,idB|nameB,". The names alone, comma-joined, go into the action report.
            string strIdName = string.Empty;
            string paixu = string.Empty;
            foreach (Period period in list_period)
            {
                strIdName += string.Format("{0}|{1},", period.Id(), period.name);
                paixu += period.name + ",";
            }
            // With nothing checked, the saved setting falls back to the day period so the stored
            // list is not empty. The bar itself was already rebuilt from the empty list above.
            if (list_period.Count == 0)
            {
                Period periodMonth = Periods.day;
                strIdName += string.Format("{0}|{1},", periodMonth.Id(), periodMonth.name);
                paixu += periodMonth.name + ",";
            }
            WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "周期设置", "周期", "月线", "所有外露周期", paixu);
            // Persisted under periods/show_period, which LoadPeriodBtn reads back through
            // Helpers.GetShowPeriods.
            personal_center.instance.SetValue("periods/show_period", strIdName, true);
        }
        /// <summary>
        /// 添加自定义周期按钮点击事件
        /// </summary>
        void Btn_diy_Click(object sender, RoutedEventArgs e)
        {
            // The custom-period editor runs as an owned modal window. Its Loaded and Closed
            // handlers restyle the window and unhook themselves.
            WeldalioWindow wnd = new WeldalioWindow(true, false)
            {
                Title = "自定义周期",
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize
            };
            // 添加自定义周期的界面并显示
            var ccc = new CustomPeriodSetCtrol();
            // While the dialog is open, RefreshPeriodPanel from its left module calls
            // CustomPeriodRefreshPanel, so the bar updates before the dialog closes.
            ccc.MildTip = new MildTip(wnd);
            wnd.Content = ccc;
            wnd.Owner = WeldalioWindow.GetParentWindow(this);
            wnd.SizeToContent = SizeToContent.WidthAndHeight;
            wnd.EnableEscapeQuit();
            wnd.EnableDragging(false);
            wnd.ShowInTaskbar = false;
            wnd.Loaded += CustomPeriodWindow_Loaded;
            wnd.Closed += CustomPeriodWindow_Closed;
            ccc.leftModule.RefreshPeriodPanel += this.CustomPeriodRefreshPanel;
            WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "周期设置", "自定义");
            // ShowDialog blocks until the window closes. The bar is then reloaded from the stored
            // period list and the previous selection is re-applied.
            wnd.ShowDialog();
            LoadPeriodBtn();
            ResetPeriodChecked();
        }

        private void CmbPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns on a cleared selection and on the default pick made during a fold.
            if (cmbPeriod.SelectedItem == null || _bSetDefaultCmbPeriodSelectItem) return;
            // A combo change acts only when the combo tag is visible and is the active selector.
            // Otherwise the new item just waits until ClickPeriodTag applies it.
            if ((cmbPeriodTag.Visibility == Visibility.Visible) && (_lastSelectTabItem == cmbPeriodTag))
            {
                cmbPeriodTag.IsChecked = true;
                QuotationBarCommandInfo commandInfo = (cmbPeriod.SelectedItem as ComboBoxItem).Tag as QuotationBarCommandInfo;
                //分时x日线与周线保留选择过的设置
                if (ChartGroupType == ChartGroupBusType.Common)
                {
                    _diySelectCommand = commandInfo;//保存选择的参数
                }
                else
                {
                    QuotationInstance.instance.SelectCommand = commandInfo;//设置选择的命令值
                }
                ChartTabBarSelectionChanged(commandInfo);
            }
        }
        private void CmbPeriodTag_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking an unchecked combo tag applies the combo's current item and swallows the
            // mouse press, so the drop-down does not open on that click. Once the tag is checked,
            // presses pass through to the combo.
            if (cmbPeriodTag.IsChecked.Value == false)
            {
                ClickPeriodTag();

                e.Handled = true;
            }
        }
        /// <summary>
        /// 点击周期tag，强制去触发界面更新
        /// </summary>
        void ClickPeriodTag()
        {
            // The tag is checked even when the combo is empty; the chart only switches when an
            // item is selected.
            cmbPeriodTag.IsChecked = true;
            if (cmbPeriod.SelectedItem != null)
            {
                _lastSelectTabItem = cmbPeriodTag;
                QuotationBarCommandInfo commandInfo = (cmbPeriod.SelectedItem as ComboBoxItem).Tag as QuotationBarCommandInfo;
                ChartTabBarSelectionChanged(commandInfo);
                QuotationInstance.instance.SelectCommand = commandInfo;//设置选择的命令值
            }
        }
        private void CustomPeriodWindow_Closed(object sender, EventArgs e)
        {
            // Unhooking both handlers lets the dialog be collected, since nothing else in this
            // class keeps a reference to it.
            WeldalioWindow dialog = sender as WeldalioWindow;
            dialog.Closed -= CustomPeriodWindow_Closed;
            dialog.Loaded -= CustomPeriodWindow_Loaded;
        }
        /// <summary>
        /// Caption styling is applied on Loaded because the CaptionBar and the caption buttons are
        /// used only after the window has loaded.
        /// </summary>
        private void CustomPeriodWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = sender as WeldalioWindow;
            window.CaptionBar.BorderThickness = ThickNessHelper.zero;
            window.ResizeMode = ResizeMode.NoResize;
            window.SetTitleContent("自定义周期");
            window.MinimizeButton.Visibility = Visibility.Collapsed;
            window.MaximizeButton.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Does the same rebuild and re-selection as Btn_ok_Click, but without saving the setting
        /// or closing the popup.
        /// </summary>
        public void CustomPeriodRefreshPanel()
        {
            List<Period> list_period = new List<Period>();
            foreach (CheckBox checkbox in Singleton<MultiPageSettingInstance>.GetInstance().list_check_box)
            {
                if (checkbox.IsChecked == true)
                    list_period.Add((Period)checkbox.Tag);
            }
            ReSetChartTabBar(list_period);
            ResetPeriodChecked();
        }
        #endregion

        #region 更多功能命令响应函数
        /// <summary>
        /// 更多周期点击响应
        /// </summary>
        private void MorePeriodTag_Click(object sender, RoutedEventArgs e)
        {
            // Unchecks the combo tag, refreshes the checkbox list, and opens the popup as
            // light-dismiss. Unchecking MorePeriodTag last keeps it from staying selected.
            cmbPeriodTag.IsChecked = false;

            WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "周期设置");
            ResetMoreperiodListBox(MorePeriodSelector, MorePeriodDropDownPopup);
            MorePeriodDropDownPopup.StaysOpen = false;
            MorePeriodDropDownPopup.IsOpen = true;
            e.Handled = true;
            MorePeriodTag.IsChecked = false;
        }

        #endregion
        #region 初始化控制
        public void InitView(string pageName, bool trendEnable = true, bool candleEnable = true, bool tickEnable = false)
        {
            // Must be set before MakeChartGroup, which uses the page name as the indicator group
            // name and reads the saved indicator keys under it.
            _pageName = pageName;
            // A single star column holds every chart child. Fixed draw-line mode adds
            // DrawLineColumn as a second column.
            ControlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MakeChartGroup(trendEnable, candleEnable, tickEnable);

            // Each resize of the bar refolds the period buttons.
            chartTabBar.SizeChanged += OnPeriodSizeChanged;

            var border = new Border() { BorderThickness = new Thickness(0, 1, 0, 0) };
            border.SetBorderBrushKey(BrushKeys.L2);
            border.Child = chartTabBar;
            chartMainPanel.AddChild(border, Dock.Top);
            chartMainPanel.AddChild(ControlGrid, Dock.Top);

            // The collapse and expand buttons go into the tab bar before InitChartTabBar adds the
            // tags, so they come first in the bar.
            _collapseButton.Visibility = LumiSystemSupport.IsSupported ? Visibility.Visible : Visibility.Collapsed;
            chartTabBar.Children.Add(_collapseButton);
            chartTabBar.Children.Add(_expandButton);
            // Sets the initial button pair from the last known left-container state, so the
            // buttons match before any change event arrives.
            UpdateLeftSideContainerButtonState(LeftSideContainerStateChangedEvent.CurrentIsVisible);
            // Both lambdas publish a LeftSideContainerEvent, with IsVisible true to expand, and
            // flip the button pair at once without waiting for an echo event.
            _expandButton.MouseDown += (s, e) =>
            {
                AggregatorInstance.EventAggregator?.Publisher(new LeftSideContainerEvent() { IsVisible = true });
                //显示左侧列表按钮处理
                _expandButton.Visibility = Visibility.Collapsed;
                _collapseButton.Visibility = Visibility.Visible;
            };
            _collapseButton.MouseDown += (s, e) =>
            {
                AggregatorInstance.EventAggregator?.Publisher(new LeftSideContainerEvent());
                //显示左侧列表按钮处理
                _expandButton.Visibility = Visibility.Visible;
                _collapseButton.Visibility = Visibility.Collapsed;
            };
            // Runs after MakeChartGroup because it adds the created chart groups to the grid.
            // InitDrawLineView then places the draw-line control next to or over them.
            InitChartTabBar(trendEnable, candleEnable);
            InitDrawLineView();
            this.Child = chartMainPanel;
            // Both handlers are removed in Dispose.
            ConsoleCommands.quotation_active_sub_page_tabitem.command_binding.Executed += OnActiveSubPageTabItemExecuted;
            ConsoleCommands.quotation_period_change_command.command_binding.Executed += OnPeriodChangeCommandExecuted;
        }

        private void OnActiveSubPageTabItemExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The active-sub-page command always selects the trend tab, whatever its parameter.
            SetSelItemByCommand(QuotationBarCommand.TrendTab);
        }

        private void OnPeriodChangeCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is cast with as, so ChangePeriodAndButton receives whatever Period the
            // command carries.
            ChangePeriodAndButton(e.Parameter as Period);
        }

        /// <summary>
        /// Null while no draw-line view is shown. ClearDrawLineView resets it, and the Make methods
        /// create a new one.
        /// </summary>
        private DrawlineControl DrawLineControl;
        private ColumnDefinition DrawLineColumn;

        /// <summary>
        /// 根据当前的画线状态初始化画线图层
        /// </summary>
        private void InitDrawLineView()
        {
            // Rebuilds the draw-line layer from the shared state manager, removing the other
            // mode's layout first so that only one layout exists.
            if (DrawlineStateManager.GetInstance().IsOpenDrawLine)
            {
                if (DrawlineStateManager.GetInstance().IsFixed)
                {
                    ClearDrawLineView(isFixed: true);
                    MakeDrawLineFixedView();
                }
                else
                {
                    ClearDrawLineView(isFixed: false);
                    MakeDrawLineUnFixedView();
                }
            }
        }

        /// <summary>
        /// 初始化顶部界面
        /// </summary>
        /// <param name="TrendEnable"></param>
        /// <param name="CandleEnable"></param>
        private void InitChartTabBar(bool TrendEnable = true, bool CandleEnable = true)
        {
            // Runs after MakeChartGroup. Tags are appended left to right in creation order:
            // collapse and expand buttons, trend, candle, period panel, combo, more-period,
            // multi-period, F10, diagnostic.
            chartTabBar.SetResourceReference(BackgroundProperty, Weldalio.UI.BrushKeys.F3);
            if (ChartGroupType != ChartGroupBusType.Common)
            {
                // Non-Common types get the right-panel toggle label, added into RightPanel before
                // RightPanel itself is docked into the bar.
                MakeRightCollapsedButton();
            }
            if (TrendEnable)
            {
                // Trend gets a tag and its group goes into the grid, collapsed like every grid
                // child.
                TrendTag = AddButton("Common.TimeSharing", "分时", QuotationBarCommand.TrendTab, Periods.trend);
                AddControlToGrid(_trendChartGroup);
                _lastSelectTabItem = TrendTag;
            }

            // The tick group joins the grid only with candle enabled, because this branch is its
            // only entry point.
            if (CandleEnable)
            {
                CandleTag = AddButton("Common.DailyCandle", "日线", QuotationBarCommand.CandleTab, Periods.day);
                AddControlToGrid(_candleChartGroup);
                if (_tickChartGroup != null)
                {
                    AddControlToGrid(_tickChartGroup);
                }
            }
            // 根据Tab的显示逻辑来确定默认选中的页签。原因：因为判断逻辑是取标签栏上第一个IsVisible = true的书签，
            // 直接切换分页的处理，逻辑是为了兼容成交时间轴功能，需精确选择标签，所以存在这种判断
            _lastSelectTabItem = TrendEnable ? TrendTag : CandleTag;

            chartTabBar.Children.Add(periodPanel);

            // The combo tag starts hidden and is revealed by OnPeriodSizeChanged when periods
            // overflow.
            cmbPeriodTag.Visibility = Visibility.Collapsed;
            cmbPeriodTag.Content = cmbPeriod;
            cmbPeriodTag.PreviewMouseDown += CmbPeriodTag_PreviewMouseDown;
            chartTabBar.Children.Add(cmbPeriodTag);

            MorePeriodSelector.SetBackgroundKey(BrushKeys.F1);

            Border periodDropDown = new Border() { BorderThickness = new Thickness(1) };
            periodDropDown.SetResourceReference(BorderBrushProperty, UI.BrushKeys.L1);
            periodDropDown.Child = MorePeriodSelector;

            MorePeriodDropDownPopup.Child = periodDropDown;
            MorePeriodDropDownPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

            MorePeriodTag = new WeldalioTag {
                Margin = new Thickness(2, 2, 2, 2),
                Padding = new Thickness(7, 0, 7, 0),
                Content = "▪▪▪",
                GroupName = _radioBtnGroupName
            };
            MorePeriodTag.SetContentKey("Common.MorePeriod");
            MorePeriodDropDownPopup.PlacementTarget = MorePeriodTag;
            // The group name set in the initializer is cleared again, so MorePeriodTag stays
            // outside the radio group.
            MorePeriodTag.GroupName = "";

            MorePeriodTag.Click += MorePeriodTag_Click;
            chartTabBar.Children.Add(MorePeriodTag);

            // 添加多周期控件
            MutilPeriodPage = new MutilPeirodStock(this);
            // Passes this widget and the page name to the multi-period page, then stacks it in the
            // grid like the chart groups.
            MutilPeriodPage.PageName = _pageName;
            AddControlToGrid(MutilPeriodPage);
            MutilPeriodPage.SetValue(DockPanel.DockProperty, Dock.Top);

            MultiPeriodModeTag = MutilPeriodPage.TabItem;
            MultiPeriodModeTag.Tag = new QuotationBarCommandInfo("多周期图", QuotationBarCommand.WeeksTab, Period._bad_value);
            MultiPeriodModeTag.Name = "多周期图";
            MultiPeriodModeTag.IsChecked = false;
            MultiPeriodModeTag.Checked += HandleTabBarCommand;
            chartTabBar.Children.Add(MultiPeriodModeTag);

            // 个股资料
            F10Tag = new WeldalioTag
            {
                Margin = new Thickness(2, 2, 2, 2),
                Padding = new Thickness(7, 0, 7, 0),
                GroupName = _radioBtnGroupName,
                Size = WidgetSize.Normal
            };

            // The split button's title text is swapped by SetF10Tag per market. Its drop-down part
            // opens the F10 variant menu.
            _f10Button = new Split_Button("个股资料", "Common.StockProfile");
            F10Tag.Content = _f10Button;
            F10Tag.Tag = new QuotationBarCommandInfo("个股资料", QuotationBarCommand.F10Tab, Period._bad_value);
            F10Tag.Checked += HandleTabBarCommand;
            _f10Button.DropDownButton.PreviewMouseLeftButtonDown += F10DropDownButton_PreviewMouseDown;
            chartTabBar.Children.Add(F10Tag);
            // 诊股
            DiagnosticTag = new WeldalioTag
            {
                Margin = new Thickness(2, 2, 2, 2),
                Padding = new Thickness(7, 0, 7, 0),
                Content = "诊股",
                GroupName = _radioBtnGroupName
            };
            // Its Checked event routes to the diagnostic branch of ChartTabBarSelectionChanged.
            DiagnosticTag.SetContentKey("Common.StockDiagnostic");
            DiagnosticTag.Tag = new QuotationBarCommandInfo("诊股", QuotationBarCommand.DiagnosticTab, Period._bad_value);
            DiagnosticTag.Checked += HandleTabBarCommand;
            if (Weldalio.Sdk.Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.DIAGNOSTIC, true))
            {
                chartTabBar.Children.Add(DiagnosticTag);
            }
            // 右侧按钮面板
            chartTabBar.AddChild(RightPanel, Dock.Right);
            // Buttons docked right stack inward in the order added, so the tool button sits left
            // of the right toggle, and the draw and chip buttons follow further left.
            if (ChartGroupType != ChartGroupBusType.Common)
            {
                MakeToolButton();
            }
            MakeDrawLineButton();
            MakeChipButton();
            btnDiy.Click += Btn_diy_Click;
            btnOk.Click += Btn_ok_Click;

            // The F10 URL command is handled at Background priority. Checking F10Tag opens the F10
            // page through its Checked handler; a URL containing ".html" is then navigated to
            // directly, and any other non-empty parameter just reassigns the security. An empty
            // parameter only checks the tag.
            ConsoleCommands.F10_url_change_cast.command_binding.Executed += (sender, e) =>
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    F10Tag.IsChecked = true;
                    var urlString = e.Parameter as string;
                    if (string.IsNullOrEmpty(urlString))
                        return;
                    if (urlString.Contains(".html"))
                        _f10Page.NavigateUrl = urlString;
                    else
                        _f10Page.Security = Security;
                }));
            };
        }

        Split_Button _f10Button;
        private ContextMenu F10DropDownMenu;
        private Weldalio.Sdk.Controls.MenuItemWithLabel _f10Link;
        private Weldalio.Sdk.Controls.MenuItemWithLabel _AiF10Link;

        /// <summary>
        /// The menu and its two items are created on the first press. The current variant is read
        /// from the stored F10type, "AI" or not. Later presses only toggle IsOpen.
        /// </summary>
        private void F10DropDownButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (F10DropDownMenu == null)
            {
                F10DropDownMenu = new ContextMenu();
                F10DropDownMenu.PlacementTarget = (F10Tag.Content as StackPanel);
                F10DropDownMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;


                _f10Link = CreateTipMenuItem("F10Button.GarvitiaF10", null);
                _AiF10Link = CreateTipMenuItem("F10Button.AIF10", "F10Button.AIF10Tip");

                var valueStr = personal_center.instance.GetValue("function_set/F10_set/F10type");
                SetIsUseAiF10 = valueStr == "AI";
            }
            F10DropDownMenu.IsOpen = !F10DropDownMenu.IsOpen;
        }

        /// <summary>
        /// Adds the item to F10DropDownMenu, so it may only be called after that menu exists. A
        /// non-null tipsKey appends a question icon on the right whose tooltip shows that text.
        /// </summary>
        private Weldalio.Sdk.Controls.MenuItemWithLabel CreateTipMenuItem(string headerKey, string tipsKey)
        {
            var menuItem = new Weldalio.Sdk.Controls.MenuItemWithLabel() { MinWidth = 150 };
            menuItem.Click += OnMenuItemClick;

            DockPanel contentPanel = new DockPanel() { LastChildFill = false };
            TextBlock textBlock = new TextBlock();
            textBlock.SetTextKey(headerKey);
            contentPanel.Children.Add(textBlock);
            if (tipsKey != null)
            {
                WeldalioIcon icon = new WeldalioIcon("DrawingGroup.EmptyAsk") { Width = 16, Height = 16, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                TextBlock tip = new TextBlock();
                tip.set_ui_text(tipsKey);
                icon.ToolTip = tip;
                Border border = new Border() { CornerRadius = new CornerRadius(5), Margin = new Thickness(0, 0, 5, 0) };
                border.Child = icon;
                contentPanel.AddChild(border, Dock.Right);
            }

            menuItem.Header = contentPanel;
            Grid.SetColumnSpan(contentPanel, 2);

            F10DropDownMenu.Items.Add(menuItem);
            return menuItem;
        }
        /// <summary>
        /// f10设置切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            // The AI variant is identified by reference to _AiF10Link. The choice is saved as "AI"
            // or "Normal" and, when F10Tag carries a command, the F10 page is reopened with that
            // variant.
            var menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                bool isUseAiF10 = sender == _AiF10Link;
                SetIsUseAiF10 = isUseAiF10;
                personal_center.instance.SetValue("function_set/F10_set/F10type",isUseAiF10 ? "AI"  : "Normal", true);

                if (F10Tag.Tag != null && F10Tag.Tag is QuotationBarCommandInfo)
                {
                    OpenF10WebPage(F10Tag.Tag as QuotationBarCommandInfo, isUseAiF10);
                }

                Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(29917, Weldalio.Sdk.WeldalioBratenor.NoneKey, Weldalio.Sdk.WeldalioBratenor.LeftButtonDown, "个股", "图表", "个股资料", menuItem.Tag ?.ToString(), menuItem.IsChecked ? "开启" : "关闭");
            }
        }
        /// <summary>
        /// Write-only. It keeps the two menu items mutually exclusive: true checks the AI item and
        /// unchecks the normal one.
        /// </summary>
        private bool SetIsUseAiF10 {
            set
            {
                _f10Link.IsChecked = !value;
                _AiF10Link.IsChecked = value;
            }
        }

        /// <summary>
        /// 添加点击按钮
        /// </summary>
        private WeldalioTag AddPeriodButton(string name, QuotationBarCommand command, Period period)
        {
            // An empty name falls back to the period's own name for the label, while the command
            // info keeps the name as passed.
            WeldalioTag btn = new WeldalioTag
            {
                Content = string.IsNullOrEmpty(name) ? period.name : name,
                Margin = new Thickness(2, 2, 2, 2),
                Padding = new Thickness(7, 0, 7, 0),
                GroupName = _radioBtnGroupName,
                TagType = TagType.Hover
            };
            btn.Tag = new QuotationBarCommandInfo(name, command, period);
            // Re-checks the new button when the active tag had the same command and period, so a
            // refold keeps the highlight. This happens before the Checked handler is attached, so
            // the chart is not switched again.
            if (_lastSelectTabItem?.IsChecked == true)
            {
                var lastSelectedToolBarItemInfo = _lastSelectTabItem.Tag as QuotationBarCommandInfo;
                if (lastSelectedToolBarItemInfo != null && lastSelectedToolBarItemInfo.command.Equals(command)
                    && lastSelectedToolBarItemInfo.period.Equals(period))
                {
                    btn.IsChecked = true;
                }
            }
            btn.Checked += HandleTabBarCommand;
            periodPanel.Children.Add(btn);

            return btn;
        }

        /// <summary>
        /// 添加指定名称的选项按钮
        /// </summary>
        public WeldalioTag AddButton(string content_key, string content, QuotationBarCommand command, Period period)
        {
            // Checked is hooked but the tag starts unchecked, so creation never switches the
            // chart.
            WeldalioTag btn = new WeldalioTag
            {
                Margin = new Thickness(2, 2, 2, 2),
                Content = content,
                GroupName = _radioBtnGroupName,
            };
            btn.SetContentKey(content_key);
            btn.Tag = new QuotationBarCommandInfo(content, command, period);
            btn.Checked += HandleTabBarCommand;
            chartTabBar.Children.Add(btn);
            return btn;
        }

        private void SetLeftbuttonStatus(string name)
        {
            // "LeftPanel" stores false and "RightPanel" stores true. Any other name leaves the
            // setting untouched.
            if (string.Equals(name, "LeftPanel"))
            {
                personal_center.instance.SetValue("function_set/quotation_page/left_fold_btn", "false", true);
            }
            else if (string.Equals(name, "RightPanel"))
            {
                personal_center.instance.SetValue("function_set/quotation_page/left_fold_btn", "true", true);
            }
        }

        public void SetButtonStatus()
        {
            // Reads the layout's collapsed-button list and aligns right_button's shown icon with
            // it.
            string collapsedButton = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
            SetStatus("quotation_page_right_button", right_button, collapsedButton);
        }

        private void SetStatus(string configKey, Label uIElement, string configkey)
        {
            // The label keeps two icons, swapping Content and Tag. If the stored list names the
            // right button, the shown icon must not be RightPanel; if it does not, the shown icon
            // must not be LeftPanel. Any other state is left alone.
            if (configkey.Contains(configKey))
            {
                if (((uIElement.Content as FrameworkElement) as FrameworkElement).Name == "RightPanel")
                {
                    var left = uIElement.Content;
                    uIElement.Content = uIElement.Tag;
                    uIElement.Tag = left;
                }
            }
            else
            {
                if (((uIElement.Content as FrameworkElement) as FrameworkElement).Name == "LeftPanel")
                {
                    var left = uIElement.Content;
                    uIElement.Content = uIElement.Tag;
                    uIElement.Tag = left;
                }
            }
        }

        private void AdjustPageStatus()
        {
            // The bottom panel is reported as true in both branches. The left panel is closed only
            // when the bottom key is stored, and the right panel follows the presence of the right
            // key.
            string collapsedButton = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
            if (collapsedButton.Contains("quotation_page_bottom_button"))
            {
                OnPageStatusChanged?.Invoke(MessageType.BottomPanel, true, true);
                OnPageStatusChanged?.Invoke(MessageType.LeftPanel, false, true);
            }
            else if (!collapsedButton.Contains("quotation_page_bottom_button"))
            {
                OnPageStatusChanged?.Invoke(MessageType.BottomPanel, true, true);
            }
            if (collapsedButton.Contains("quotation_page_right_button"))
            {
                OnPageStatusChanged?.Invoke(MessageType.RightPanel, false, true);
            }
            else if (!collapsedButton.Contains("quotation_page_right_button"))
            {
                OnPageStatusChanged?.Invoke(MessageType.RightPanel, true, true);
            }
        }
        /// <summary>
        /// 滑块被刷新
        /// </summary>
        /// <param name="commandInfo"></param>
        private void ChartTabBarSelectionChanged(QuotationBarCommandInfo commandInfo)
        {
            (_candleChartGroup as IRefactoryChartGroup).menu_is_show_cross_line = false;
            // F10 returns early and handles its own page, buttons and draw line. The variant comes
            // from the stored F10type.
            if (commandInfo.command == QuotationBarCommand.F10Tab)
            {
                OpenF10WebPage(commandInfo, personal_center.instance.GetValue("function_set/F10_set/F10type") == "AI");
                return;
            }
            else if (commandInfo.command == QuotationBarCommand.DiagnosticTab)
            {
                // The diagnostic page is created once and added to the grid. The multi-period tag
                // is unchecked so it does not stay highlighted beside diagnostics.
                if (_diagnostPage == null)
                {
                    _diagnostPage = new DiagnosticWebPage();
                    AddControlToGrid(_diagnostPage);
                }

                if (MultiPeriodModeTag?.IsChecked == true)
                {
                    MultiPeriodModeTag.IsChecked = false;
                }
                // Mirrors OpenF10WebPage: right panel hidden, bottom panel reported, draw line
                // hidden, selection stored, tool and draw buttons collapsed. It returns before
                // ChangeBtnVisibilityStatus.
                _diagnostPage.Security = Security;
                UpdateChartGroupVisiable(_diagnostPage);
                OnPageStatusChanged?.Invoke(MessageType.RightPanel, false, false);
                OnPageStatusChanged?.Invoke(MessageType.BottomPanel, false, true);
                WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "诊股");
                HideDrawlineView();
                QuotationInstance.instance.SelectCommand = commandInfo;//设置选择的命令值
                _toolButton.Visibility = Visibility.Collapsed;
                draw_button.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                // Every chart tab first restores the side panels from the stored layout.
                AdjustPageStatus();
            }

            if (commandInfo.command == QuotationBarCommand.TrendTab)
            {
                (_trendChartGroup as IRefactoryChartGroup).ResetMultiTrendStatus();
                (_trendChartGroup as IRefactoryChartGroup).menu_is_show_cross_line = false;

                // Helpers.IsTrend is set to true here and back to false in the candle branch, so
                // it follows the last trend or candle switch.
                Helpers.IsTrend = true;
                UpdateChartGroupVisiable(_trendChartGroup);
                (_candleChartGroup as IRefactoryChartGroup)?.UpdateChartParam();//切换时更新以下画线参数
                WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", commandInfo.period.ToString());
                SetFocus(_trendChartGroup);
                ShowDrawlineView();

                // Announces the trend period to the main window through NotifyPeriodCommand. The
                // candle branch sends no such notice.
                ConsoleCommands.NotifyPeriodCommand.command.Execute(Periods.trend, Application.Current.MainWindow);
            }
            else if (commandInfo.command == QuotationBarCommand.WeeksTab)
            {
                WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "多周期图");
                UpdateChartGroupVisiable(MutilPeriodPage);
            }
            else if (commandInfo.command == QuotationBarCommand.CandleTab)
            {
                IRefactoryChartGroup candleGroup = _candleChartGroup as IRefactoryChartGroup;
                if (candleGroup == null)
                {
                    return;
                }
                //设置K线图表的周期显示参数
                (_candleChartGroup as IRefactoryChartGroup).UpdateChartParam();
                // The candle group's module_period is what GetCurrentPeriod reports while candles
                // are visible, so it is set before focus and visibility change.
                candleGroup.module_period = commandInfo.period;

                SetFocus(_candleChartGroup);
                Helpers.IsTrend = false;
                UpdateChartGroupVisiable(_candleChartGroup);

                WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", commandInfo.period.ToString());
                ShowDrawlineView();
            }
            else if (commandInfo.command == QuotationBarCommand.TickTab)
            {
                // Without a tick group this shows nothing, since UpdateChartGroupVisiable ignores
                // null.
                UpdateChartGroupVisiable(_tickChartGroup);
            }
            // 更新自身状态
            QuotationInstance.instance.SelectCommand = commandInfo;//设置选择的命令值
            // Reached by the trend, candle, tick, multi-period and any other chart command, but
            // not by F10 or diagnostics.
            ChangeBtnVisibilityStatus(commandInfo);
        }

        /// <summary>
        /// Creates the F10 page once with the requested variant and the current security, then
        /// shows it in place of the charts.
        /// </summary>
        private void OpenF10WebPage(QuotationBarCommandInfo commandInfo, bool isAiF10)
        {
            if (_f10Page == null)
            {
                _f10Page = new F10WebPage();
                _f10Page.UseAiF10 = isAiF10;
                _f10Page.Security = Security;
                AddControlToGrid(_f10Page);
            }
            // Captures whether the page was already visible before this call. The URL is refreshed
            // only in that case, for example when the variant is switched while F10 is showing.
            var isFirstTime = _f10Page.IsVisible;
            _f10Page.UseAiF10 = isAiF10;
            if (MultiPeriodModeTag?.IsChecked == true)
            {
                MultiPeriodModeTag.IsChecked = false;
            }
            UpdateChartGroupVisiable(_f10Page);
            OnPageStatusChanged?.Invoke(MessageType.RightPanel, false, false);
            OnPageStatusChanged?.Invoke(MessageType.BottomPanel, false, true);
            WeldalioBratenor.Current.SendActionNew(25713, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", isAiF10 ? "AI-F10" : "常规F10");
            _f10Page.Focus();
            if (isFirstTime)
            {
                _f10Page.RefreshF10Url();
            }
            HideDrawlineView();
            QuotationInstance.instance.SelectCommand = commandInfo;//设置选择的命令值
            _toolButton.Visibility = Visibility.Collapsed;
            draw_button.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 添加控件到GRID同时进行显示
        /// </summary>
        /// <param name="obj"></param>
        private void AddControlToGrid(UIElement obj)
        {
            // All children share cell (0,0) and start collapsed, so nothing shows until
            // UpdateChartGroupVisiable picks one.
            _groupControlList.Add(obj);
            ControlGrid.AddChild(obj, 0, 0);
            obj.Visibility = Visibility.Collapsed;
            Grid.SetRow(obj, 0);
            Grid.SetColumn(obj, 0);
        }
        /// <summary>
        /// 收起其他控件显示当前控件
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateChartGroupVisiable(UIElement obj)
        {
            // A null argument leaves every child as it was, so a missing tick group does not blank
            // the area.
            if (obj != null)
            {
                foreach (var aControl in _groupControlList)
                {
                    aControl.Visibility = aControl == obj ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 根据选择的commandInfo改变按钮状态
        /// </summary>
        /// <param name="commandInfo"></param>
        private void ChangeBtnVisibilityStatus(QuotationBarCommandInfo commandInfo)
        {
            //系统有两种状态，一种是常规曲线状态，一种是F10和诊股显示状态
            if (commandInfo.command == QuotationBarCommand.F10Tab || commandInfo.command == QuotationBarCommand.DiagnosticTab)
            {
                // F10 and diagnostics hide both tools. This method is called only from
                // ChartTabBarSelectionChanged, where both of those commands return before reaching
                // it.
                _toolButton.Visibility = Visibility.Collapsed;
                draw_button.Visibility = Visibility.Collapsed;
            }
            else
            {
                // OTC funds get only the draw button and return here, so neither the right-button
                // notice nor the tag updates below run for them.
                if (Security.IsOtcFund())
                {
                    draw_button.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    _toolButton.Visibility = Visibility.Visible;
                    draw_button.Visibility = Visibility.Visible;
                }
            }
            // F10 and diagnostics collapse the right link button; Layout and NoneTab restore it.
            // Other commands leave it as is.
            if (commandInfo.command == QuotationBarCommand.DiagnosticTab || commandInfo.command == QuotationBarCommand.F10Tab)
            {
                NotifyCollapsRightButton(true);//切工具栏收起右边按钮
            }
            else if (commandInfo.command == QuotationBarCommand.Layout || commandInfo.command == QuotationBarCommand.NoneTab)
            {
                NotifyCollapsRightButton(false);
            }
            // 更多周期
            if (commandInfo.command == QuotationBarCommand.WeeksTab)
            {
                foreach (WeldalioTag tag in _btnList)
                {
                    if (tag != MultiPeriodModeTag)//因为被选中的是多周期，所以跳过，什么都不做
                    {
                        tag.IsChecked = false;
                    }
                }
                if (cmbPeriodTag.Visibility == Visibility.Visible)
                {
                    cmbPeriodTag.IsChecked = false;
                }
            }
            else
            {
                //更多周期设置
                if (cmbPeriodTag.Visibility == Visibility.Visible && (_lastSelectTabItem == cmbPeriodTag))
                {
                    if ((commandInfo.command == QuotationBarCommand.CandleTab && commandInfo.period != Periods.day) || commandInfo.command == QuotationBarCommand.TickTab)
                    {
                        foreach (WeldalioTag tag in _btnList)
                        {
                            if (tag != cmbPeriodTag)
                            {
                                tag.IsChecked = false;
                            }
                        }
                        return;
                    }
                    else
                    {
                        if (commandInfo.command != QuotationBarCommand.CandleTab || commandInfo.period == Periods.day)
                        {
                            if (_lastSelectTabItem != null && (_lastSelectTabItem == cmbPeriodTag))
                            {
                                cmbPeriodTag.IsChecked = false;
                                return;
                            }
                        }
                    }
                }
                // Any other chart switch clears the multi-period tag and the visible combo tag.
                if (MultiPeriodModeTag != null)
                {
                    MultiPeriodModeTag.IsChecked = false;
                }
                if (cmbPeriodTag.Visibility == Visibility.Visible)
                {
                    cmbPeriodTag.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 收起最右边的链接按钮
        /// </summary>
        /// <param name="param"></param>
        private void NotifyCollapsRightButton(object param)
        {
            // Ignored in full screen. The parameter is compared as text, so bool true (which
            // prints "True") and the string "true" both collapse, and anything else expands.
            if (_isFullScreen)
                return;
            string strParm = param.ToString();
            bool isCollapseButton = (strParm == "true" || strParm == "True");
            if (isCollapseButton)
            {
                if (right_button != null)
                    right_button.Visibility = Visibility.Collapsed;
                OnPageStatusChanged?.Invoke(MessageType.RightPanel, false, true);
            }
            else
            {
                if (right_button != null)
                    right_button.Visibility = Visibility.Visible;
                OnPageStatusChanged?.Invoke(MessageType.RightPanel, true, true);
            }
        }

        /// <summary>
        /// 指据当前的状态改变F10按钮的显示信息
        /// </summary>
        private void SetF10Tag()
        {
            // 弹提示气泡
            if (!NewProtocol.CurrentToken.IsGuest)
            {
                // A signed-in user without the F10Tip flag registers this widget with the global
                // timers. TimerElapedCallBack then shows the AI F10 bubble once and sets the flag.
                string flag = personal_center.instance.GetValue("function_set/F10_set/F10Tip");
                if (string.IsNullOrEmpty(flag) || flag.Equals("bad_value"))
                {
                    GlobalTimers.Instance.Registry(this, 5);
                }
            }


            // Without a valid security or before the tag exists, the tag is hidden (when present)
            // and nothing else changes.
            if (Security.IsNullOrBad(Security) || F10Tag == null)
            {
                if (F10Tag != null) F10Tag.Visibility = Visibility.Collapsed; // 设置为不可见
                return;
            }

            // Titles are chosen in order: REITs first, then exchange and OTC funds, futures, the
            // index market, and stock otherwise. A REIT listed in a fund market therefore gets the
            // REITs title.
            if (Security.Market.IsUnSupportF10())
            {
                F10Tag.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (SecurityToBlock.instance.IsREITs(Security))
                {
                    _f10Button.title.set_ui_text("Common.REITsProfile");
                }
                else if (Security.Market.IsOneOf(Markets.ShenzhenFund, Markets.ShanghaiFund) || Security.IsOtcFund())
                {
                    _f10Button.title.set_ui_text("Common.FundProfile");
                }
                else if (Security.Market.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.IndexFuture))
                {
                    _f10Button.title.set_ui_text("Common.FuturesProfile");
                }
                else if (Security.Market.IsOneOf(Markets.JalsavanIndex))
                {
                    _f10Button.title.set_ui_text("Common.IndexProfile");
                }
                else
                {
                    _f10Button.title.set_ui_text("Common.StockProfile");
                }

                // The variant drop-down shows only for signed-in users on Shanghai or Shenzhen A
                // shares. The tag's right padding shrinks from 7 to 3 when the drop-down is shown.
                if (NewProtocol.CurrentToken.IsGuest)
                {
                    _f10Button.DropDownButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _f10Button.DropDownButton.Visibility = IsMarketSupportAiF10(Security) ? Visibility.Visible : Visibility.Collapsed;
                }
                F10Tag.Padding = _f10Button.DropDownButton.Visibility == Visibility.Visible ? new Thickness(7, 0, 3, 0) : new Thickness(7, 0, 7, 0);

                F10Tag.Visibility = Visibility.Visible;
            }
        }

        private static bool IsMarketSupportAiF10(Security security)
        {
            // AI F10 availability is decided by market alone.
            return security.Market.IsOneOfShanghaiShenzhenStockA();
        }

        /// <summary>
        /// 指据当前的状态改变诊股按钮的显示信息
        /// </summary>
        private void SetDiagnosticTag()
        {
            // Diagnostics are hidden for the listed market families, including B shares and CDRs.
            // The New Third Board and Beijing family is hidden except for its index market. Every
            // other market shows the tag.
            if (Security.Market.IsOneOf(Markets.UsaIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.IndexFuture, Markets.ShangHaiGold, Markets.HongkongIndex)
                || (Security.Market.IsOneOfHongkong() || Security.Market == Markets.USKT || Security.Market == Markets.UZKT)
                || Security.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG, Markets.HongkongW, Markets.HongkongFund, Markets.HongkongD, Markets.HongkongB, Markets.USKI, Markets.UZKI, Markets.USKM, Markets.USKG, Markets.UZKM)
                || Security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund)
                || Security.Market.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.SpecialFutures, Markets.PreciousMetal)
                || Security.Market.IsCMERealtimeMarket()
                || Security.Market.IsOneOfUsa()
                || (Security.Market.IsOneOfNewThreeOrBeiJing() && Security.Market != Markets.NewThreeBoardIndex)
                || Security.Market.IsOneOfForeign()
                || Security.Market.IsNeedReveal()
                || Security.IsOtcFund()
                || Security.Market.IsHongKongFutures()
                || Security.Market.IsOneOf(Markets.UKQBYG)
                || Security.Market == Markets.ShanghaiStockB || Security.Market == Markets.ShenzhenStockB
                || Security.Market == Markets.ShanghaiCDR)
            {
                DiagnosticTag.Visibility = Visibility.Collapsed; //设置为不可见
            }
            else
            {
                DiagnosticTag.Visibility = Visibility.Visible;
            }
        }

        //载入周期按钮
        private void LoadPeriodBtn()
        {
            // Reads the stored show list and sorts it before rebuilding.
            List<Period> list_period = Helpers.GetShowPeriods(false);
            list_period = Helpers.sort_list_period(list_period);
            ReSetChartTabBar(list_period);
        }

        #endregion

        #region 设置成功
        /// <summary>
        /// Turns a period list into periodItemParameters and refolds. The tick period is kept only
        /// for China futures and second periods only for markets that have them; tick maps to
        /// TickTab and the others to CandleTab. For example, 1-minute, day and tick on a stock keep
        /// two entries.
        /// </summary>
        public void ReSetChartTabBar(List<Period> listPeriod)
        {
            bool isChinaFutures = !Security.IsNullOrBad(_security) && _security.Market.IsChinaFutures();
            bool isHasSecondPeriodChinaFutures = !Security.IsNullOrBad(_security) && _security.Market.IsHasSecondPeriodChinaFutures();

            // Detached during the rebuild so that clearing and refilling the combo cannot switch
            // the chart.
            cmbPeriod.SelectionChanged -= CmbPeriod_SelectionChanged;

            periodItemParameters.Clear();
            foreach (var period in listPeriod)
            {
                if (((period == Periods.tick) && isChinaFutures == false) || ((period.IsSecond) && isHasSecondPeriodChinaFutures == false))
                {
                    continue;
                }
                if (period == Periods.tick)
                {
                    periodItemParameters.Add(new PeriodItemParameter(period.name, QuotationBarCommand.TickTab, period));
                }
                else
                {
                    periodItemParameters.Add(new PeriodItemParameter(period.name, QuotationBarCommand.CandleTab, period));
                }
            }

            // A null sender marks this as a rebuild. OnPeriodSizeChanged then skips
            // ResetPeriodChecked and, with one or no period, skips the refold.
            OnPeriodSizeChanged(null, null);
            cmbPeriod.SelectionChanged += CmbPeriod_SelectionChanged;
        }

        /// <summary>
        /// Tags directly in the bar, and those one level down in DockPanels such as periodPanel,
        /// are listed when their Tag is a QuotationBarCommandInfo. Tags without one, such as
        /// MorePeriodTag, are left out.
        /// </summary>
        public void SetCurrentBtnList()
        {
            _btnList.Clear();
            foreach (var tt in chartTabBar.Children)
            {
                WeldalioTag tag = tt as WeldalioTag;
                if (tag != null)
                {
                    if (tag.Tag is QuotationBarCommandInfo)
                    {
                        _btnList.Add(tag);
                    }
                    continue;
                }
                var panel = tt as DockPanel;
                if (panel != null)
                {
                    foreach (var tp in panel.Children)
                    {
                        WeldalioTag sub_tag = tp as WeldalioTag;
                        if (sub_tag != null)
                        {
                            if (sub_tag.Tag is QuotationBarCommandInfo)
                            {
                                _btnList.Add(sub_tag);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the shared checkbox list from every known period and checks those whose name
        /// matches a period in the show list.
        /// </summary>
        private void ResetMoreperiodListBox(StackPanel panel, Popup pop)
        {
            Singleton<MultiPageSettingInstance>.GetInstance().list_check_box.Clear();
            List<Period> allPeiods = Helpers.GetAllPeiods(false, true);//所有的行情周期
            Brush brush = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(Color.FromRgb(0x32, 0x33, 0x37));
            foreach (Period period in allPeiods)
            {
                CheckBox cb = new CheckBox() { Padding = new Thickness(2, 2, 0, 0), Content = period.name.ToString(), Tag = period };
                Singleton<MultiPageSettingInstance>.GetInstance().list_check_box.Add(cb);
                cb.Margin = new Thickness(10, 0, 0, 0);
            }
            List<Period> list_period = Helpers.GetShowPeriods(false);
            foreach (CheckBox cb in Singleton<MultiPageSettingInstance>.GetInstance().list_check_box)
            {
                foreach (Period period in list_period)
                {
                    if (period.name.ToString().Equals(cb.Content.ToString()))
                        cb.IsChecked = true;
                }
            }
            // Sorted before the rows are built, so the popup lists them in sort order.
            sort_list_check_box();
            // With the TICK config on and a non-futures security, the tick row is hidden.
            // Second-period rows are hidden when the security lacks second periods. Both flags are
            // false without a valid security, so every row shows then.
            bool isShowTick = Helpers.GetSpecialConfig(Functions.TICK, false) && !Security.IsNullOrBad(_security) && (!_security.Market.IsChinaFutures());
            bool isShowSecond = !Security.IsNullOrBad(_security) && (!_security.Market.IsHasSecondPeriodChinaFutures());
            //删除重建周期盒子
            panel.Children.Clear();
            foreach (CheckBox cb in Singleton<MultiPageSettingInstance>.GetInstance().list_check_box)
            {
                Label lb_color = new Label() { Content = cb, Margin = new Thickness(4, 3, 4, 3) };
                lb_color.MouseEnter += (object sender, MouseEventArgs e) =>
                {
                    lb_color.SetBackgroundKey(BrushKeys.T2);
                };
                lb_color.MouseLeave += (object sender, MouseEventArgs e) =>
                {
                    lb_color.SetBackgroundKey(BrushKeys.Transparent);
                };
                panel.Children.Add(lb_color);
                if (isShowTick == true && (Period)cb.Tag == Periods.tick)
                {
                    lb_color.Visibility = Visibility.Collapsed;
                }
                else if (isShowSecond == true && ((Period)cb.Tag).IsSecond)
                {
                    lb_color.Visibility = Visibility.Collapsed;
                }
                if (((Period)cb.Tag).IsSecond)
                {
                    cb.ToolTip = "秒周期仅支持国内商品期货";
                }
            }
            //恢复自定义周期按钮和分割线
            panel.Children.Add(btnDiy);
            Separator sp_btm_line = new Separator();
            panel.Children.Add(sp_btm_line);
            panel.Children.Add(btnOk); //确定按钮
            panel.Width = 80;
        }

        /// <summary>
        /// Checkboxes with a real id of 16384 or more come first in ascending order, then the rest
        /// in ascending order. Ids from 12544 up to 16383 are keyed 5000 lower, so 12600 sorts as
        /// 7600. For ids 16400, 20, 12600 and 8000 the order is 16400, 20, 12600, 8000; boxes that
        /// share a key keep only the last one.
        /// </summary>
        public void sort_list_check_box()
        {
            SortedDictionary<int, CheckBox> temporary_list_box = new SortedDictionary<int, CheckBox>();
            SortedDictionary<int, CheckBox> temporary_miunte_list_box = new SortedDictionary<int, CheckBox>();

            foreach (CheckBox cb in Singleton<MultiPageSettingInstance>.GetInstance().list_check_box)
            {
                Period period = (Period)cb.Tag;
                if (period.GetRealId() >= 16384)
                {
                    temporary_list_box[period.GetRealId()] = cb;
                }
                else if (period.GetRealId() >= 12544)
                {
                    temporary_miunte_list_box[period.GetRealId() - 5000] = cb;
                }
                else
                {
                    temporary_miunte_list_box[period.GetRealId()] = cb;
                }
            }
            Singleton<MultiPageSettingInstance>.GetInstance().list_check_box.Clear();
            foreach (var item in temporary_list_box)
            {
                Singleton<MultiPageSettingInstance>.GetInstance().list_check_box.Add(item.Value);
            }
            foreach (var item in temporary_miunte_list_box)
            {
                Singleton<MultiPageSettingInstance>.GetInstance().list_check_box.Add(item.Value);
            }
        }

        /// <summary>
        /// The item's Tag carries the command info that the combo handlers apply.
        /// </summary>
        private void AddPeriodCmbItem(QuotationBarCommand command, Period period)
        {
            ComboBoxItem cmbi = new ComboBoxItem();
            cmbi.Padding = new Thickness(7, 0, 7, 0);
            cmbi.Tag = new QuotationBarCommandInfo(period.name, command, period);
            cmbi.Content = period.name;
            cmbPeriod.Items.Add(cmbi);
        }

        /// <summary>
        /// 根据当前标的刷新周期按钮的显示
        /// </summary>
        private void ChangePeriodsBtnBySecurity()
        {
            // An operation still pending from an earlier change is aborted, so a burst of security
            // changes runs one rebuild.
            if (ChangeOperation != null && ChangeOperation.Status == DispatcherOperationStatus.Pending)
            {
                ChangeOperation.Abort();
            }
            // Deferred through the dispatcher. After the rebuild, tick tags show only for China
            // futures and second-period tags only for markets with second periods, and then the
            // selection is restored.
            ChangeOperation = Dispatcher.BeginInvoke(new Action(() =>
            {
                LoadPeriodBtn();
                bool isChinaFutures = !Security.IsNullOrBad(_security) && _security.Market.IsChinaFutures();
                bool isHasSecondPeriodChinaFutures = !Security.IsNullOrBad(_security) && _security.Market.IsHasSecondPeriodChinaFutures();
                foreach (var tag in _btnList)
                {
                    QuotationBarCommandInfo commandInfo = tag.Tag as QuotationBarCommandInfo;
                    if (commandInfo.period == Periods.tick && isChinaFutures)
                    {
                        tag.Visibility = Visibility.Visible;
                    }
                    else if (commandInfo.period == Periods.tick && !isChinaFutures)
                    {
                        tag.Visibility = Visibility.Collapsed;
                    }
                    if (commandInfo.period.IsSecond && isHasSecondPeriodChinaFutures)
                    {
                        tag.Visibility = Visibility.Visible;
                    }
                    else if (commandInfo.period.IsSecond && !isHasSecondPeriodChinaFutures)
                    {
                        tag.Visibility = Visibility.Collapsed;
                    }
                }
                ResetPeriodChecked();
            }));
        }

        /// <summary>
        /// 根据当前选择的命令恢复周期按钮的选中状态
        /// </summary>
        private void ResetPeriodChecked()
        {
            // Reads the local choice for Common and the shared one otherwise. With no local
            // choice, trend is checked, which switches the chart, and the shared selection is
            // used.
            QuotationBarCommandInfo selectCommand = ChartGroupType == ChartGroupBusType.Common ? _diySelectCommand : QuotationInstance.instance.SelectCommand;
            if (selectCommand == null)
            {
                cmbPeriodTag.IsChecked = false;
                TrendTag.IsChecked = true;
                selectCommand = QuotationInstance.instance.SelectCommand;
            }
            // The multi-period and F10 selections are re-checked directly and the method returns.
            if (selectCommand.command == QuotationBarCommand.WeeksTab && MultiPeriodModeTag != null)
            {
                cmbPeriodTag.IsChecked = false;
                MultiPeriodModeTag.IsChecked = true;
                return;
            }
            if (selectCommand.command == QuotationBarCommand.F10Tab)
            {
                cmbPeriodTag.IsChecked = false;
                F10Tag.IsChecked = true;
                return;
            }
            if (selectCommand.command == QuotationBarCommand.TrendTab || selectCommand.command == QuotationBarCommand.CandleTab || selectCommand.command == QuotationBarCommand.TickTab)
            {
                bool isFound = false;
                // A non-day candle or tick selection is looked up in the visible combo. If that
                // item is already selected, ClickPeriodTag forces the switch, because setting the
                // same SelectedItem raises no change.
                if ((selectCommand.command == QuotationBarCommand.CandleTab && selectCommand.period != Periods.day) || selectCommand.command == QuotationBarCommand.TickTab)
                {
                    if (cmbPeriodTag.Visibility == Visibility.Visible)
                    {
                        foreach (var item in cmbPeriod.Items)
                        {
                            QuotationBarCommandInfo itemInfo = (item as ComboBoxItem).Tag as QuotationBarCommandInfo;
                            if (selectCommand.period == itemInfo.period)
                            {
                                _lastSelectTabItem = cmbPeriodTag;
                                cmbPeriodTag.IsChecked = true;
                                if (cmbPeriod.SelectedItem == item)
                                {
                                    ClickPeriodTag();
                                }
                                else
                                {
                                    cmbPeriod.SelectedItem = item;
                                }
                                isFound = true;
                                break;
                            }
                        }
                    }
                }
                // Buttons are then matched by period; only visible matches are checked and all
                // others are unchecked. A match in both places leaves the later button as
                // _lastSelectTabItem.
                foreach (var tag in _btnList)
                {
                    QuotationBarCommandInfo tagInfo = tag.Tag as QuotationBarCommandInfo;
                    if (selectCommand.period == tagInfo.period && tag.Visibility == Visibility.Visible)
                    {
                        _lastSelectTabItem = tag;
                        tag.IsChecked = true;
                        isFound = true;
                    }
                    else
                    {
                        tag.IsChecked = false;
                    }
                }
                // When no tag or combo item holds the period, the selection is applied directly,
                // so the chart still changes even though nothing is highlighted.
                if (!isFound)
                {
                    ChartTabBarSelectionChanged(selectCommand);
                }
            }
        }
        #endregion

        #region 右键菜单
        /// <summary>
        /// Passes the event args to IMenuArgs items and notifies IMenuItem items with the current
        /// security and period. Any other item marks the event handled, which in WPF keeps the menu
        /// from opening.
        /// </summary>
        public void ChartGroup_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var menu = (sender as FrameworkElement).ContextMenu;
            if (menu != null)
            {
                Period period = GetCurrentPeriod();
                foreach (var item in menu.Items)
                {
                    var menuArgs = item as IMenuArgs;
                    if (menuArgs != null)
                    {
                        menuArgs.EventArgs = e;
                    }
                    var menuItem = item as IMenuItem;
                    if (menuItem != null)
                    {
                        menuItem.OnNotifyContextMenuOpening(Security, period);
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Items come from the component config for the trend menu type, filtered by
        /// TrendFunctionList.
        /// </summary>
        public ContextMenu InitTrendMenuItems()
        {
            var menu = new ContextMenu();
            foreach (var item in FuncComponentConfigManager.Instance.GetTrendMenuItems(TrendMenuType, TrendFunctionList))
            {
                menu.Items.Add(item);
            }
            return menu;
        }

        /// <summary>
        /// Same as the trend menu, using the candle menu type and CandleFunctionList.
        /// </summary>
        public ContextMenu InitCandleMenuItems()
        {
            var menu = new ContextMenu();
            foreach (var item in FuncComponentConfigManager.Instance.GetCandleMenuItems(CandleMenuType, CandleFunctionList))
            {
                menu.Items.Add(item);
            }
            return menu;
        }

        /// <summary>
        /// Tick menu items come straight from TickMenuItemList.
        /// </summary>
        public ContextMenu InitTickMenuItems()
        {
            var menu = new ContextMenu();
            foreach (var item in TickMenuItemList)
            {
                menu.Items.Add(item);
            }
            return menu;
        }
        #endregion

        #region 右边板块处理，如下：

        #region 筹码按钮
        /// <summary>
        /// Hover lights the chip button. Leaving the button dims it again only while the chips
        /// widget is closed, so an open widget keeps it lit.
        /// </summary>
        private void MakeChipButton()
        {
            chip_button.set_ui_text("Product.Jeton");
            chip_button.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                chip_button.SetForegroundKey(BrushKeys.C4);
            };
            chip_button.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                if (!ChipsParamManger.GetInstance().IsOpen)
                {
                    chip_button.SetForegroundKey(BrushKeys.C2);
                }
            };
            // A click closes the hint bubble, toggles the chips widget on the candle group, and
            // then colours the button from the resulting state.
            chip_button.Click += (object sender, RoutedEventArgs e) =>
            {
                if (_chipBubble != null)
                {
                    _chipBubble.Close();
                }
                WeldalioBratenor.Current.SendActionNew(25210, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "筹码");
                (_candleChartGroup as IRefactoryChartGroup).SetShowChipsWidget();
                if (ChipsParamManger.GetInstance().IsOpen)
                {
                    chip_button.SetForegroundKey(BrushKeys.C4);
                }
                else
                {
                    chip_button.SetForegroundKey(BrushKeys.C2);
                }
            };
            // The hint bubble shows only while the stored flag reads "bad_value", and the flag is
            // set to true right away, so the hint appears once per profile. Hiding the button
            // closes any open bubble.
            chip_button.IsVisibleChanged += (object s, DependencyPropertyChangedEventArgs e) =>
            {
                string noShowFlag = personal_center.instance.GetValue("function_set/information/chiptip_no_show");
                if ((bool)e.NewValue)
                {
                    if (noShowFlag == "bad_value")
                    {
                        _chipBubble = new BubbleWrapper(chip_button, null, PositionType.Top, PositionType.Center, false)
                        {
                            TimeoutValue = 5,
                            CloseType = BubbleCloseType.Timeout
                        };
                        _chipBubble.SetText("筹码功能在这里哦");
                        _chipBubble.ShowNow();
                        personal_center.instance.SetValue("function_set/information/chiptip_no_show", "true", true);
                    }
                }
                else
                {
                    _chipBubble?.Close();
                }
            };
            RightPanel.AddChild(chip_button, Dock.Right);
        }
        #endregion

        #region 画线按钮
        /// <summary>
        /// Switching modes clears the opposite layout first. For example, choosing fixed removes
        /// the floating overlay before adding the column version.
        /// </summary>
        private void OnAutoCheckBoxChecked(bool isFixed)
        {
            if (isFixed)
            {
                ClearDrawLineView(isFixed: false);
                MakeDrawLineFixedView();
            }
            else
            {
                ClearDrawLineView(isFixed: true);
                MakeDrawLineUnFixedView();
            }
        }

        /// <summary>
        /// Reuses an existing control or creates one and registers it with the draw-line manager.
        /// The column is added only when absent, so repeated calls do not stack columns.
        /// </summary>
        private void MakeDrawLineFixedView()
        {
            if (DrawLineControl == null)
            {
                DrawLineControl = new DrawlineControl();
                DrawlineManager.GetInstance().AddDrawlineControl(DrawLineControl);
            }
            if (!ControlGrid.ColumnDefinitions.Contains(DrawLineColumn))
            {
                ControlGrid.ColumnDefinitions.Add(DrawLineColumn);
            }
            ControlGrid.AddChild(DrawLineControl, 1, 0);
        }

        /// <summary>
        /// The floating control is created 80 percent opaque at the right edge of the grid's
        /// current width. MainChartGroup_SizeChanged moves it afterwards, and Z-index 999 keeps it
        /// above the charts.
        /// </summary>
        private void MakeDrawLineUnFixedView()
        {
            if (DrawLineControl == null)
            {
                DrawLineControl = new DrawlineControl
                {
                    Margin = new Thickness((double)ControlGrid.ActualWidth - 32, 0, 0, 0),
                    Opacity = 0.8
                };
                DrawlineManager.GetInstance().AddDrawlineControl(DrawLineControl);

            }
            ControlGrid.Children.Add(DrawLineControl);
            Panel.SetZIndex(DrawLineControl, 999);
        }

        /// <summary>
        /// Fixed mode removes the control and its column so the web page gets the full width.
        /// Floating mode only collapses the control, which the caller expects to exist while draw
        /// line is open.
        /// </summary>
        private void HideDrawlineView()
        {
            if (DrawlineStateManager.GetInstance().IsOpenDrawLine)
            {
                if (DrawlineStateManager.GetInstance().IsFixed)
                {
                    ClearDrawLineView(isFixed: true);
                }
                else
                {
                    DrawLineControl.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Fixed mode rebuilds the view only when the stored selection is not trend or candle.
        /// ChartTabBarSelectionChanged calls this before updating the selection, so the rebuild
        /// happens when leaving F10, diagnostics or another page that had removed it.
        /// </summary>
        private void ShowDrawlineView()
        {
            if (DrawlineStateManager.GetInstance().IsOpenDrawLine)
            {
                if (DrawlineStateManager.GetInstance().IsFixed)
                {
                    var category = QuotationInstance.instance.SelectCommand.command;
                    if (category != QuotationBarCommand.TrendTab && category != QuotationBarCommand.CandleTab)
                    {
                        ClearDrawLineView(isFixed: true);
                        MakeDrawLineFixedView();
                    }
                }
                else
                {
                    SetDrawlineControlVisible(Visibility.Visible);
                }
            }
        }
        /// <summary>
        /// Does nothing when no control exists.
        /// </summary>
        private void SetDrawlineControlVisible(Visibility visibility)
        {
            if (DrawLineControl != null)
            {
                this.DrawLineControl.Visibility = visibility;//收起画线图层
            }
        }

        /// <summary>
        /// Both modes detach the control from the grid and the manager and drop the reference;
        /// fixed mode also removes its column. With no control this is a no-op.
        /// </summary>
        private void ClearDrawLineView(bool isFixed)
        {
            if (DrawLineControl == null) { return; }
            if (isFixed)
            {
                ControlGrid.ColumnDefinitions.Remove(DrawLineColumn);
                ControlGrid.Children.Remove(DrawLineControl);
                DrawlineManager.GetInstance().RemoveDrawlineControl(DrawLineControl);
                DrawLineControl = null;
            }
            else
            {
                ControlGrid.Children.Remove(DrawLineControl);
                DrawlineManager.GetInstance().RemoveDrawlineControl(DrawLineControl);
                SetDrawlineControlVisible(Visibility.Collapsed);
                DrawLineControl = null;
            }
        }

        /// <summary>
        /// Subscribes to the manager's auto check-box event for mode switches. The button is lit
        /// while the draw-line master switch is on and dims on mouse leave only when it is off.
        /// </summary>
        private void MakeDrawLineButton()
        {
            DrawlineManager.GetInstance().OnAutoCheckBoxChecked += OnAutoCheckBoxChecked;
            draw_button.SetFontSizeKey(FontKeys.Small);
            draw_button.set_ui_text("Product.DrawingLine");
            //方法：如果画线主开关开启，则行情按钮常亮，否则暗色显示
            if (DrawlineStateManager.GetInstance().IsOpenDrawLine)
            {
                draw_button.SetForegroundKey(BrushKeys.C4);
            }
            else
            {
                draw_button.SetForegroundKey(BrushKeys.C2);
            }
            draw_button.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                draw_button.SetForegroundKey(BrushKeys.C4);
            };
            draw_button.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                if (DrawlineStateManager.GetInstance().IsOpenDrawLine == false)
                {
                    draw_button.SetForegroundKey(BrushKeys.C2);
                }
            };
            // A click flips the shared switch. Turning it on rebuilds the view in the current mode
            // after clearing the other mode's layout; turning it off clears the current mode's
            // view.
            draw_button.Click += (object sender, RoutedEventArgs e) =>
            {
                DrawlineStateManager.GetInstance().IsOpenDrawLine = !DrawlineStateManager.GetInstance().IsOpenDrawLine;
                if (DrawlineStateManager.GetInstance().IsOpenDrawLine)
                {
                    if (DrawlineStateManager.GetInstance().IsFixed)
                    {
                        ClearDrawLineView(isFixed: false);
                        MakeDrawLineFixedView();
                    }
                    else
                    {
                        ClearDrawLineView(isFixed: true);
                        MakeDrawLineUnFixedView();
                    }
                    //修改按钮为亮显示
                    draw_button.SetForegroundKey(BrushKeys.C4);
                }
                else
                {
                    draw_button.SetForegroundKey(BrushKeys.C2);
                    ClearDrawLineView(isFixed: DrawlineStateManager.GetInstance().IsFixed);
                }
                //埋点
                WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "画线");
            };
            RightPanel.AddChild(draw_button, Dock.Right);
        }
        #endregion

        #region 特殊工具按钮

        private void MakeToolButton()
        {
            //小工具点击按钮响应
            _toolButton.Click += (object sender, RoutedEventArgs e) =>
            {
                // Any period other than trend opens the candle tools menu. Each menu is created
                // when its chart group is first shown, so a click before that opens nothing.
                ContextMenu toolsMenu = GetCurrentPeriod() == Periods.trend ? TrendToolsMenu : CandleToolsMenu;
                if (toolsMenu != null)
                {
                    toolsMenu.PlacementTarget = _toolButton;
                    toolsMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    toolsMenu.IsOpen = true;
                }
            };
            RightPanel.AddChild(_toolButton, Dock.Right);
        }
        /// <summary>
        /// Shared tools menus, created once in the first-visibility handlers and reused.
        /// </summary>
        private ContextMenu TrendToolsMenu;
        private ContextMenu CandleToolsMenu;

        /// <summary>
        /// The enum's type picks the item source: TrendMenuToolTypes reads the trend tools, and any
        /// other type reads the candle tools, using the configured tool type and function list.
        /// </summary>
        private ContextMenu MakeToolsMenu(Enum enumm)
        {
            var menu = new ContextMenu();
            if (menu.Items.Count > 0)
            {
                menu.Items.Clear();
            }
            List<Control> itemList;
            if (enumm is TrendMenuToolTypes)
            {
                itemList = FuncComponentConfigManager.Instance.GetTrendToolsItems(TrendMenuToolType, TrendFunctionList, true);
            }
            else
            {
                itemList = FuncComponentConfigManager.Instance.GetCandleToolsItems(CandleMenuToolType, CandleFunctionList, true);
            }
            foreach (var item in itemList)
            {
                menu.Items.Add(item);
            }
            return menu;
        }
        #endregion


        #region 右侧联动按钮（收起与展开最右边的阿AIMARK按钮）
        /// <summary>
        /// Builds a two-icon status label, sets both icons' fill to Brush.C4, and docks it in
        /// RightPanel.
        /// </summary>
        public Label MakeRightCollapsedButton()
        {
            right_button = Weldalio.UI.Theme.MakeBoolStatusLabel("DrawingGroup.RightPanel", "DrawingGroup.LeftPanel");
            ((WeldalioIcon)right_button.Content).IconFillKey = ((WeldalioIcon)right_button.Tag).IconFillKey = "Brush.C4";
            // The click reads the name of the icon held in Tag. A Tag named RightPanel reports the
            // right panel as hidden, and LeftPanel reports it as shown.
            right_button.MouseLeftButtonDown += (sender2, e2) =>
            {
                if (((right_button.Tag as WeldalioIcon) as FrameworkElement).Name == "RightPanel")
                {
                    OnPageStatusChanged?.Invoke(MessageType.RightPanel, false, true);
                }
                else if (((right_button.Tag as WeldalioIcon) as FrameworkElement).Name == "LeftPanel")
                {
                    OnPageStatusChanged?.Invoke(MessageType.RightPanel, true, true);
                }
            };
            right_button.Name = "Quotation_RightLayoutButton";
            RightPanel.AddChild(right_button, Dock.Right);
            return right_button;
        }
        #endregion
        #endregion

        #region 公用函数
        /// <summary>
        /// Candle visibility is tested first and returns the candle group's module_period; a
        /// visible tick group returns tick. Every other state, including F10, diagnostics and
        /// multi-period, reports trend.
        /// </summary>
        public Period GetCurrentPeriod()
        {
            if (_candleChartGroup.Visibility == Visibility.Visible)
            {
                return (_candleChartGroup as IRefactoryChartGroup).module_period;
            }
            else if (_tickChartGroup != null)
            {
                if (_tickChartGroup.IsVisible == true)
                {
                    return Periods.tick;
                }
            }
            return Periods.trend;
        }
        /// <summary>
        /// Maps a shortcut or page code to a selection. "05" toggles between trend and candle, "10"
        /// and "F10" open F10 ("F10" refuses while the tag is hidden), and stored period keys
        /// select that period. Every path in the code returns false, including the
        /// ChangePeriodTagByKey fallback.
        /// </summary>
        public bool ChangePage(string code)
        {
            if (code == "05")
            {
                if (GetCurrentPeriod() == Periods.trend)
                    SetSelItemByCommand(QuotationBarCommand.CandleTab);
                else
                    SetSelItemByCommand(QuotationBarCommand.TrendTab);
            }
            else if (code == "10") //F10
            {
                SetSelItemByCommand(QuotationBarCommand.F10Tab);
            }
            else if (Sdk.Helpers.is_contans_period(code)) //代码为在周期范围之内
            {
                ChangePeriodTagByName(code);
            }
            else if (code == "CANDLE") // canvasChart页签集选中状态更新
            {
                SetSelItemByCommand(QuotationBarCommand.CandleTab);
            }
            else if (code == "TREND") // canvasChart页签集选中状态更新
            {
                SetSelItemByCommand(QuotationBarCommand.TrendTab);
            }
            else if (code == "GLOBAL")
            {
                var global_command = QuotationInstance.instance.SelectCommand;
                SetSelItemByCommand(global_command.command);
            }
            else if (code == "F10")
            {
                if (this.F10Tag.Visibility == Visibility.Collapsed)
                {
                    return false;
                } //解决全屏切换标的问题 跳转F10后无标的问题
                SetSelItemByCommand(QuotationBarCommand.F10Tab);
            }
            else
            {
                switch (code)
                {
                    #region 快捷键切换
                    case "F5":
                    case "Enter":
                    case "DoubleClick":
                        // F5, Enter and double-click toggle between trend and candle unless F10 is
                        // checked; on trend this needs a visible candle tag. While F10 is checked,
                        // only Enter returns to trend.
                        if (!F10Tag.IsChecked.Value)
                        {
                            if (GetCurrentPeriod() == Periods.trend)
                            {
                                if (CandleTag.Visibility == Visibility.Visible)
                                {
                                    SetSelItemByCommand(QuotationBarCommand.CandleTab);
                                }
                            }
                            else //日K线，如果是双击了十字光标，则转到分时
                            {
                                // A double-click on the candle chart does not switch to trend
                                // while the cross line is shown.
                                if (code == "DoubleClick")
                                {
                                    var candleGroup = _candleChartGroup as IRefactoryChartGroup;
                                    if (candleGroup != null && candleGroup.menu_is_show_cross_line)//显示十字线禁止双击切换
                                    {
                                        return false;
                                    }
                                }
                                SetSelItemByCommand(QuotationBarCommand.TrendTab);
                            }
                        }
                        else if (code == "Enter") //回车
                        {
                            SetSelItemByCommand(QuotationBarCommand.TrendTab);
                        }
                        break;
                    case "70":
                    case "CYFX":
                    case "YLFX":
                    case "ZCFX":
                        var strCfg_1 = RightManager.instance.get_key_value("fuquan_state");
                        var rightArgs_1 = RightManager.instance.GetRight(strCfg_1);
                        //财鱼风向线切换时维护
                        if (((FrameworkElement)this).IsVisible && _candleChartGroup.Visibility == Visibility.Visible && Security.Market.IsOneOfShanghaiShenzhenStockA() && rightArgs_1.Status == RightStatus.AfterRight) ////1代表后复权
                        {
                            // These codes auto-draw only when this widget and the candle chart are
                            // visible, the security is a Shanghai or Shenzhen A share, the price
                            // adjustment reads AfterRight, and the day button is checked.
                            // Otherwise a tip box is shown.
                            var chkBtnDay = _btnList.FirstOrDefault(it => (it.Tag as QuotationBarCommandInfo).period == Periods.day); //日线按钮状态
                            if (chkBtnDay?.IsChecked == true)
                            {
                                AutoDrawLine?.Invoke("70"); //画财鱼风向线
                                break;
                            }
                        }
                        Weldalio.Sdk.TippBox.Show("Common.TipBox.DayLineAutoDraw", this, PlacementMode.Center, 1);
                        break;
                    case "71":
                    case "HJFX":
                    case "HJFG":
                    case "HJFGX":
                        var strCfg_2 = RightManager.instance.get_key_value("fuquan_state");
                        var rightArgs_2 = RightManager.instance.GetRight(strCfg_2);
                        if (((FrameworkElement)this).IsVisible && _candleChartGroup.Visibility == Visibility.Visible && Security.Market.IsOneOfShanghaiShenzhenStockA() && rightArgs_2.Status == RightStatus.AfterRight) ////1代表后复权
                        {
                            // Same gate as the previous case, but raising AutoDrawLine with "71".
                            var chkBtnDay = _btnList.FirstOrDefault(it => (it.Tag as QuotationBarCommandInfo).period == Periods.day); //日线按钮状态
                            if (chkBtnDay?.IsChecked == true)
                            {
                                AutoDrawLine?.Invoke("71"); //画后复权黄金分割线
                                break;
                            }
                        }
                        Weldalio.Sdk.TippBox.Show("Common.TipBox.DayLineAutoDraw", this, PlacementMode.Center, 1);
                        break;

                    case "311":
                        SetSelItemByCommand(QuotationBarCommand.WeeksTab);
                        break;

                    default:
                        return ChangePeriodTagByKey(code);
                        #endregion
                }
            }

            return false; //全部匹配失败后，代表快捷键无效
        }

        /// <summary>
        /// 设置新子项为选中状态
        /// </summary>
        /// <param name="command"></param>
        private void SetSelItemByCommand(QuotationBarCommand command)
        {
            // Picks the first listed tag with the command, skipping hidden tags unless the command
            // is F10Tab. An already checked tag raises no Checked event, so needRefresh applies
            // the selection directly. An unchecked tag switches through its Checked handler, and
            // the shared selection is then set here.
            if (_btnList.Count > 0)
            {
                foreach (var tag in _btnList)
                {
                    if (tag == null)
                    {
                        continue;
                    }
                    if (tag.Visibility != Visibility.Visible && command != QuotationBarCommand.F10Tab)
                    {
                        continue;
                    }
                    QuotationBarCommandInfo commandInfo = tag.Tag as QuotationBarCommandInfo;
                    if (commandInfo == null)
                    {
                        continue;
                    }
                    if (command == commandInfo.command)
                    {
                        bool needRefresh = tag.IsChecked == true && !commandInfo.command.Equals(QuotationInstance.instance.SelectCommand);
                        tag.IsChecked = true;

                        if (needRefresh)
                        {
                            _lastSelectTabItem = tag;
                            ChartTabBarSelectionChanged(commandInfo);
                        }
                        else
                        {
                            QuotationInstance.instance.SelectCommand = commandInfo; //设置选择的命令值
                        }
                        break;
                    }
                }
            }
            else
            {
                // With no tags yet, only trend and multi-period record a shared selection, with
                // the trend period. Other commands are dropped.
                if (command == QuotationBarCommand.TrendTab || QuotationBarCommand.WeeksTab == command)
                {
                    QuotationInstance.instance.SelectCommand = new QuotationBarCommandInfo("", command, Periods.trend); //设置选择的命令值
                }
            }
        }

        /// <summary>
        /// Matches a period key in the visible combo first, then among the listed buttons, checking
        /// matches and unchecking the rest. If any stored period has the key, it is applied as a
        /// CandleTab command whether or not a tag matched.
        /// </summary>
        private void ChangePeriodTagByName(string code)
        {
            bool isSelectPeriod = false;
            if (cmbPeriodTag.Visibility == Visibility.Visible)
            {
                foreach (var obj in cmbPeriod.Items)
                {
                    string val = ((obj as ComboBoxItem).Content).ToString();
                    if (code == ((obj as ComboBoxItem).Tag as QuotationBarCommandInfo).period.Key)
                    {
                        if (cmbPeriodTag.IsChecked == false)
                        {
                            ClickPeriodTag();
                        }
                        cmbPeriod.SelectedItem = obj;
                        isSelectPeriod = true;
                        _lastSelectTabItem = cmbPeriodTag;
                        break;
                    }
                }
            }
            foreach (var tag in _btnList)
            {
                QuotationBarCommandInfo commandInfo = tag.Tag as QuotationBarCommandInfo;
                if (commandInfo.period.Key == code)
                {
                    tag.IsChecked = true;
                    isSelectPeriod = true;

                    _lastSelectTabItem = tag;
                }
                else
                {
                    tag.IsChecked = false;
                }
            }
            // When nothing matched, the active tag is cleared, so the combo handlers no longer
            // treat any tag as the selector.
            if (isSelectPeriod == false)
            {
                _lastSelectTabItem = null;
            }
            List<string> periodKeys = Helpers.GetAllPeiods(false, true).Select(it => it.Key).ToList();
            // 在按钮中，没有找到，再从下拉列表中查找选中状态
            if (periodKeys.Contains(code))
            {
                this.ChartTabBarSelectionChanged(new QuotationBarCommandInfo(null, QuotationBarCommand.CandleTab, Helpers.GetAllPeiods(false, true).FirstOrDefault(it => it.Key == code)));
            }
        }
        /// <summary>
        /// 改变状态栏选中的选项,更新点亮的节点
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ChangePeriodTagByKey(string key)
        {
            // Checks the first visible trend, candle or tick tag with the key, which switches
            // through its handler. Any combo item with the key is selected as well, which only
            // takes effect while the combo is the active selector.
            foreach (var tag in _btnList)
            {
                if (tag.Tag is QuotationBarCommandInfo)
                {
                    QuotationBarCommandInfo commandInfo = tag.Tag as QuotationBarCommandInfo;
                    if (tag.IsVisible)
                    {
                        if (commandInfo.command == QuotationBarCommand.TrendTab || commandInfo.command == QuotationBarCommand.CandleTab || commandInfo.command == QuotationBarCommand.TickTab)
                        {
                            if (commandInfo.period.Key == key)
                            {
                                tag.IsChecked = true;
                                break;
                            }
                        }
                    }

                }
            }
            foreach (var obj in cmbPeriod.Items)
            {
                if (((obj as ComboBoxItem).Tag as QuotationBarCommandInfo).period.Key == key)
                {
                    cmbPeriod.SelectedItem = obj;
                }
            }

            return false;
        }
        #endregion

        #region 快捷键处理
        /// <summary>
        /// 处理快捷键
        /// </summary>
        /// <param name="e"></param>
        public void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts are ignored while this widget is hidden. Each recognised key is marked
            // handled except Escape or Back routed to the multi-period page.
            if (!this.IsVisible)
            {
                return;
            }
            if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.L, ModifierKeys.Control))
            {
                if (!this._isFullScreen)//个股页面的切换按钮事件
                {
                    // Ctrl+L simulates a left press on the right toggle, outside full screen only,
                    // so it runs the same handler as a click.
                    MouseButtonEventArgs temp = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                    temp.RoutedEvent = MouseLeftButtonDownEvent;
                    MouseButtonEventArgs args = temp;
                    right_button?.RaiseEvent(args);
                    e.Handled = true;
                }
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.F1, ModifierKeys.Alt))
            {
                SendShortCutToChartGroup(QuamevikShortCutType.KDJ);
                e.Handled = true;
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.F12, ModifierKeys.Control))
            {
                SendShortCutToChartGroup(QuamevikShortCutType.BRAR);
                e.Handled = true;
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.OemPlus, ModifierKeys.Control))
            {
                // While the multi-period page is visible, Ctrl+=, Ctrl+-, Alt+R and Alt+E go to
                // the future-quotes command instead of the chart groups.
                if (MutilPeriodPage.IsVisible)
                {
                    ConsoleCommands.future_quotes_command.command.Execute(ShortCutType.TransformToISPeriod, Application.Current.MainWindow);
                }
                else
                {
                    SendShortCutToChartGroup(QuamevikShortCutType.Insert);
                }
                e.Handled = true;
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.OemMinus, ModifierKeys.Control))
            {
                if (MutilPeriodPage.IsVisible)
                {
                    ConsoleCommands.future_quotes_command.command.Execute(ShortCutType.Right, Application.Current.MainWindow);
                }
                else
                {
                    this.SendShortCutToChartGroup(QuamevikShortCutType.S);
                }
                e.Handled = true;
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.R, ModifierKeys.Alt))
            {
                if (MutilPeriodPage.IsVisible)
                {
                    ConsoleCommands.future_quotes_command.command.Execute(ShortCutType.Left, Application.Current.MainWindow);
                }
                else
                {
                    this.SendShortCutToChartGroup(QuamevikShortCutType.X);
                }
                e.Handled = true;
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.E, ModifierKeys.Alt))
            {
                if (MutilPeriodPage.IsVisible)
                {
                    ConsoleCommands.future_quotes_command.command.Execute(ShortCutType.AltYear, Application.Current.MainWindow);
                }
                else
                {
                    SendShortCutToChartGroup(QuamevikShortCutType.ALT_Year);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // Tab, Delete and an unmodified Insert are forwarded as the Home, End and Tab
                // shortcut types of the visible chart group.
                SendShortCutToChartGroup(QuamevikShortCutType.Home);
                e.Handled = true;
            }
            else if (e.Key == Key.Delete)
            {
                SendShortCutToChartGroup(QuamevikShortCutType.End);
                e.Handled = true;
            }
            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key == Key.Insert)
            {
                SendShortCutToChartGroup(QuamevikShortCutType.Tab);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape || ((e.Key == Key.Back) && !F10Tag.IsChecked.Value))
            {
                // Escape, or Back while F10 is not checked, sends Enter to the first visible of
                // trend, candle and multi-period. The two chart groups receive the sender, and the
                // multi-period page receives the key args.
                if (_trendChartGroup?.IsVisible == true && null != e.RoutedEvent)
                {
                    e.Handled = true;
                    SendShortCutToChartGroup(QuamevikShortCutType.Enter, sender);
                }
                else if (_candleChartGroup?.IsVisible == true && null != e.RoutedEvent)
                {
                    e.Handled = true;
                    SendShortCutToChartGroup(QuamevikShortCutType.Enter, sender);
                }
                else if (MutilPeriodPage?.IsVisible == true && null != e.RoutedEvent)
                {
                    SendShortCutToChartGroup(QuamevikShortCutType.Enter, e);
                }
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.Q, ModifierKeys.Control) || Weldalio.Sdk.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.B, ModifierKeys.Control))
            {
                // Ctrl+Q and Ctrl+B send BSJ with the key args.
                SendShortCutToChartGroup(QuamevikShortCutType.BSJ, e);
                e.Handled = true;
            }
            else if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.Space, ModifierKeys.Alt))
            {
                // Alt+Space is swallowed in every state but is forwarded only when the candle
                // chart is visible.
                if (_candleChartGroup?.IsVisible == true)
                {
                    (_candleChartGroup as IChartGroupShortCut).ShortCutNotify(QuamevikShortCutType.ALT_P, e);
                }
                e.Handled = true;
            }
            else
            {
                //屏蔽掉画线是控件快捷键响应

                KeyEventHandler barKeyEventHandler = DrawlineHoverToolBarWindow.GetInstance().BarKeyEventHandler;
                // Unmatched keys go to the draw-line toolbar handler when one is registered, so
                // draw-line hotkeys work over the chart.
                if (barKeyEventHandler == null)
                {
                    return;
                }
                barKeyEventHandler(sender, e);
            }
        }
        /// <summary>
        /// Only the first visible target receives the shortcut, tested in the order trend, candle,
        /// tick, multi-period. With none visible, it is dropped.
        /// </summary>
        private void SendShortCutToChartGroup(QuamevikShortCutType shortCutType, object paramter = null)
        {
            if (_trendChartGroup?.IsVisible == true)
            {
                (_trendChartGroup as IChartGroupShortCut).ShortCutNotify(shortCutType, paramter);
            }
            else if (_candleChartGroup?.IsVisible == true)
            {
                (_candleChartGroup as IChartGroupShortCut).ShortCutNotify(shortCutType, paramter);
            }
            else if (_tickChartGroup?.IsVisible == true)
            {
                (_tickChartGroup as IChartGroupShortCut).ShortCutNotify(shortCutType, paramter);
            }
            //多周期
            else if (MutilPeriodPage?.IsVisible == true)
            {
                (MutilPeriodPage as IChartGroupShortCut)?.ShortCutNotify(shortCutType, paramter);
            }
        }
        #endregion
        #region 动态加载图表
        /// <summary>
        /// 快捷键动态加载图表
        /// </summary>
        /// <param name="period"></param>

        public void ChangePeriodAndButton(Period period)
        {
            // A call made while another is running returns at once. The trend period goes through
            // "TREND" and focuses the trend group; any other period goes through its key and
            // focuses the candle group.
            if (_isChangingPeriod)
            {
                return;
            }
            _isChangingPeriod = true;
            if (period.Equals(Periods.trend))
            {
                ChangePage("TREND");
                SetFocus(_trendChartGroup);
            }
            else
            {
                ChangePage(period.Key);
                SetFocus(_candleChartGroup);
            }
            _isChangingPeriod = false;
        }

        /// <summary>
        /// Focusable is set first because Focus has no effect on an element that cannot take focus.
        /// </summary>
        private void SetFocus(Widget chart)
        {
            if (chart != null)
            {
                chart.Focusable = true;
                chart.Focus();
            }
        }
        #endregion

        #region 自定义菜单树
        /// <summary>
        /// Copied into each group's AllIndicatorKeys in MakeChartGroup, so they must be set before
        /// InitView.
        /// </summary>
        public HashSet<string> TrendIndicator { get; set; }
        public HashSet<string> CandleIndicator { get; set; }
        public HashSet<string> TickIndicator { get; set; }

        /// <summary>
        /// Built once from TrendComponentType on first read and cached, so later changes to the
        /// component type are not picked up.
        /// </summary>
        public List<IChartFunction> TrendFunctionList
        {
            get
            {
                if (_trendFunctionList == null)
                {
                    _trendFunctionList = FuncComponentConfigManager.Instance.GetTrendComponents(TrendComponentType);
                }
                return _trendFunctionList;
            }
        }

        /// <summary>
        /// Same lazy cache as TrendFunctionList, keyed by CandleComponentType.
        /// </summary>
        public List<IChartFunction> CandleFunctionList
        {
            get
            {
                if (_candleFunctionList == null)
                {
                    _candleFunctionList = FuncComponentConfigManager.Instance.GetCandleComponents(CandleComponentType);
                }
                return _candleFunctionList;
            }
        }
        /// <summary>
        /// These types drive MakeChartGroup, the menus and the tool menus, so they should be set
        /// before InitView.
        /// </summary>
        public TrendComponentTypes TrendComponentType { get; set; }
        public CandleComponentTypes CandleComponentType { get; set; }
        public List<IChartFunction> TickFunctionList { get; set; }
        public TrendMenuItemsTypes TrendMenuType { get; set; }
        public CandleMenuItemsTypes CandleMenuType { get; set; }
        public TrendMenuToolTypes TrendMenuToolType { get; set; }
        public CandleMenuToolTypes CandleMenuToolType { get; set; }
        public List<Control> TickMenuItemList { get; set; }
        public List<Control> ToolMenuItemList { get; set; }
        private List<IChartFunction> _trendFunctionList;
        private List<IChartFunction> _candleFunctionList;
        #endregion

        /// <summary>
        /// 当前分时是否显示
        /// </summary>
        public bool IsTrendVisible
        {
            // False when the group was never created or is not visible.
            get
            {
                return (_trendChartGroup != null && _trendChartGroup.IsVisible);
            }
        }
        /// <summary>
        /// 当前K线控件是否显示
        /// </summary>
        public bool IsCandleVisible
        {
            get
            {
                return (_candleChartGroup != null && _candleChartGroup.IsVisible);
            }
        }
        /// <summary>
        /// False when no tick group exists.
        /// </summary>
        public bool IsTickVisible
        {
            get
            {
                return (_tickChartGroup != null && _tickChartGroup.IsVisible);
            }
        }
        /// <summary>
        /// Forwards the new visibility to PipeServiceHost's static callback with this widget as the
        /// source.
        /// </summary>
        void NotifyComponentVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)//当mcp窗口出现的时候  触发子窗口发消息
        {
            PipeServiceHost.OnComponentVisibilityChanged?.Invoke(this, (bool)e.NewValue);  //初始加载分时线时也会触发这段
        }

        /// <summary>
        /// Relays to subscribers of TrendIsVisibleChanged.
        /// </summary>
        void _trendChartGroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (TrendIsVisibleChanged != null)
                TrendIsVisibleChanged(sender, e);
        }
        /// <summary>
        /// Besides relaying, feeds the candle visibility into ChipButtonVisble, so the chip button
        /// shows and hides with the candle chart.
        /// </summary>
        void _candleChartGroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CandleIsVisibleChanged != null)
                CandleIsVisibleChanged(sender, e);

            ChipButtonVisble = (bool)e.NewValue;
        }
        /// <summary>
        /// On a double-click, a position inside the auction area is consumed without switching, and
        /// a position outside the main chart is ignored. Any other double-click switches to candle.
        /// </summary>
        void _trendChartGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && _trendChartGroup != null)
            {
                if (!(_trendChartGroup as IRefactoryChartGroup).IsOutOfMainChartAutionRange(Mouse.GetPosition(_trendChartGroup)))
                {
                    e.Handled = true;//发现位置在标题内，不应该切换到日线
                    return;
                }
                if ((_trendChartGroup as IRefactoryChartGroup).IsOutOfMainChartRange(Mouse.GetPosition(_trendChartGroup)))
                {
                    return;
                }
                ChangePage("CANDLE");
            }
        }
        /// <summary>
        /// Data changes are turned back on here, having been disabled in MakeChartGroup, so a group
        /// processes data only once it is first shown. It then gets the parent grid, the init
        /// event, the security and two visibility notices, in that order.
        /// </summary>
        private void InitChartGroup(Widget chartGroup)
        {
            (chartGroup as IRefactoryChartGroup).DataChangeEnabled = true;
            (chartGroup as IRefactoryChartGroup).ParentGrid = ParentGrid;            
            (chartGroup as IRefactoryChartGroup).RaiseNotifyCustomizedEvent(EventType.OnBasInit, new EventArgs());
            (chartGroup as ISecuritySettable).Security = Security;
            (chartGroup as IRefactoryChartGroup).RaiseNotifyCustomizedEvent(EventType.Visibility, new IsVisibleChangedArgs(true));
            (chartGroup as IRefactoryChartGroup).RaiseNotifyCustomizedEvent(EventType.Visibility2, new IsVisibleChangedArgs(true));
        }

        /// <summary>
        /// 分时图首次显示时初始化菜单和功能
        /// </summary>
        private void TrendChartGroup_FirstVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Menus, tools and functions are set up later through the dispatcher, and the handler
            // removes itself right away, so this setup runs once. The tools menu is shared and
            // built only if it is still missing.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _trendChartGroup.ContextMenu = InitTrendMenuItems();
                _trendChartGroup.ContextMenuOpening += ChartGroup_ContextMenuOpening;
                if (TrendToolsMenu == null)
                {
                    TrendToolsMenu = MakeToolsMenu(TrendMenuToolType);
                    TrendToolsMenu.Opened += ToolsMenu_Opened;
                }
                RegisterFunctionByComponentType(_trendChartGroup as IChartRegisterable, ChartFamily.Trend, TrendFunctionList);
                InitChartGroup(_trendChartGroup);
            }));
            _trendChartGroup.IsVisibleChanged -= TrendChartGroup_FirstVisibleChanged;
        }

        /// <summary>
        /// K线图首次显示时初始化菜单和功能
        /// </summary>
        private void CandleChartGroup_FirstVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same one-shot setup as the trend group, using the candle menus and
            // CandleFunctionList.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _candleChartGroup.ContextMenu = InitCandleMenuItems();
                _candleChartGroup.ContextMenuOpening += ChartGroup_ContextMenuOpening;
                if (CandleToolsMenu == null)
                {
                    CandleToolsMenu = MakeToolsMenu(CandleMenuToolType);
                    CandleToolsMenu.Opened += ToolsMenu_Opened;
                }
                RegisterFunctionByComponentType(_candleChartGroup as IChartRegisterable, ChartFamily.Candle, CandleFunctionList);
                InitChartGroup(_candleChartGroup);
            }));
            _candleChartGroup.IsVisibleChanged -= CandleChartGroup_FirstVisibleChanged;
        }

        /// <summary>
        /// 分笔图首次显示时初始化菜单和功能
        /// </summary>
        private void TickChartGroup_FirstVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The tick group has no tools menu; it gets the tick menu and TickFunctionList only.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _tickChartGroup.ContextMenu = InitTickMenuItems();
                _tickChartGroup.ContextMenuOpening += ChartGroup_ContextMenuOpening;
                RegisterFunctionByComponentType(_tickChartGroup as IChartRegisterable, ChartFamily.Tick, TickFunctionList);
                InitChartGroup(_tickChartGroup);
            }));
            _tickChartGroup.IsVisibleChanged -= TickChartGroup_FirstVisibleChanged;
        }

        /// <summary>
        /// Kept so that groups initialised after SetFloatwindowDockgrid receive the grid in
        /// InitChartGroup.
        /// </summary>
        private Grid ParentGrid { get; set; }
        /// <summary>
        /// 为画图工具设置浮窗父元素
        /// </summary>
        /// <param name="grid"></param>
        public void SetFloatwindowDockgrid(Grid grid)
        {
            // Applies the grid to each existing group and stores it for groups shown later.
            if (_trendChartGroup != null)
            {
                (_trendChartGroup as IRefactoryChartGroup).ParentGrid = grid;
            }
            if (_candleChartGroup != null)
            {
                (_candleChartGroup as IRefactoryChartGroup).ParentGrid = grid;
            }
            if (_tickChartGroup != null)
            {
                (_tickChartGroup as IRefactoryChartGroup).ParentGrid = grid;
            }
            this.ParentGrid = grid;
        }

        /// <summary>
        /// 创建K线图对象
        /// </summary>
        /// <param name="trendEnable"></param>
        /// <param name="candleEnable"></param>
        /// <param name="tickEnable"></param>
        /// <returns></returns>
        public DockPanel MakeChartGroup(bool trendEnable = true, bool candleEnable = true, bool tickEnable = false)
        {
            // Each enabled family is made through a RefactoryChartGroup agent, configured, and
            // left with data changes off until first shown. Indicator keys are read from the
            // layout under _pageName, so that name must already be set. The returned panel is not
            // used by InitView.
            if (trendEnable)
            {
                IChartGroupAgent agent = ModuleHost.CreateWidget(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent;

                _trendChartGroup = agent.MakeChartGroup(ChartFamily.Trend) as Widget;
                // The cast to TrendChartGroup lets user actions from the trend chart reach
                // OnUserActionHandler.
                _trendChartGroup.CastGroup = WidgetGroups.InLayout;
                ((IRefactoryChartGroup)_trendChartGroup).ChartGroupType = ChartGroupType;
                ((TrendChartGroup)(_trendChartGroup as TrendChartGroup)).OnUserActionHandler = this.OnUserActionHandler;
                (_trendChartGroup as IRefactoryChartGroup).IndicatorGroupName = _pageName;
                (_trendChartGroup as IRefactoryChartGroup).AllIndicatorKeys = TrendIndicator;
                (_trendChartGroup as IRefactoryChartGroup).is_have_cross_line = true;
                (_trendChartGroup as IRefactoryChartGroup).InitializeLayout();
                // The float mask is set up only when the trend component list includes
                // TotalAmountRepeated.
                if (FuncComponentConfigManager.Instance.PageChartGroupConfig.GetTrendComponent(TrendComponentType).Any(it => it == ComponentType.TotalAmountRepeated))
                {
                    (_trendChartGroup as IRefactoryChartGroup).InitFloatMask();
                }
                (_trendChartGroup as IRefactoryChartGroup).DataChangeEnabled = false;
                // The first-visibility handler is attached before the relay, so both run on the
                // first show, in attachment order.
                _trendChartGroup.IsVisibleChanged += TrendChartGroup_FirstVisibleChanged;  //为了节省*mcp*前期数据加载要先等0数据加载到了才去发送数据
                (_trendChartGroup as IRefactoryChartGroup).ShowIndicatorKeys = GetIndicatorKeys("trend_index");
                _trendChartGroup.IsVisibleChanged += _trendChartGroup_IsVisibleChanged;
                _trendChartGroup.MouseLeftButtonDown += _trendChartGroup_MouseLeftButtonDown;

                // AddControlToGrid later collapses this group again, like every grid child.
                _trendChartGroup.Visibility = Visibility.Visible;
            }
            if (candleEnable)
            {
                IChartGroupAgent agent = ModuleHost.CreateWidget(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent;

                // Configured like trend, except that it also receives KLineType and has no mouse
                // handler.
                _candleChartGroup = agent.MakeChartGroup(ChartFamily.Candle) as Widget;
                (_candleChartGroup as IRefactoryChartGroup).ChartGroupType = ChartGroupType;
                (_candleChartGroup as IRefactoryChartGroup).is_have_cross_line = true;
                (_candleChartGroup as CandleChartGroup).OnUserActionHandler = this.OnUserActionHandler;
                (_candleChartGroup as IRefactoryChartGroup).InitializeLayout();
                _candleChartGroup.CastGroup = WidgetGroups.InLayout;
                (_candleChartGroup as IRefactoryChartGroup).IndicatorGroupName = _pageName;
                (_candleChartGroup as IRefactoryChartGroup).AllIndicatorKeys = CandleIndicator;
                (_candleChartGroup as IRefactoryChartGroup).SetKlineType(KLineType);
                (_candleChartGroup as IRefactoryChartGroup).DataChangeEnabled = false;
                _candleChartGroup.IsVisibleChanged += CandleChartGroup_FirstVisibleChanged;
                (_candleChartGroup as IRefactoryChartGroup).ShowIndicatorKeys = GetIndicatorKeys("candle_index");
                _candleChartGroup.IsVisibleChanged += _candleChartGroup_IsVisibleChanged;
            }

            if (tickEnable)
            {
                IChartGroupAgent agent = ModuleHost.CreateWidget(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent;

                // Gets no IsVisibleChanged relay; only the one-shot setup is hooked.
                _tickChartGroup = agent.MakeChartGroup(ChartFamily.Tick) as Widget;
                (_tickChartGroup as IRefactoryChartGroup).ChartGroupType = ChartGroupType;
                _tickChartGroup.CastGroup = WidgetGroups.InLayout;
                (_tickChartGroup as IRefactoryChartGroup).IndicatorGroupName = _pageName;
                (_tickChartGroup as IRefactoryChartGroup).is_have_cross_line = true;
                (_tickChartGroup as IRefactoryChartGroup).InitializeLayout();
                (_tickChartGroup as IRefactoryChartGroup).AllIndicatorKeys = TickIndicator;
                (_tickChartGroup as IRefactoryChartGroup).DataChangeEnabled = false;
                _tickChartGroup.IsVisibleChanged += TickChartGroup_FirstVisibleChanged;
                (_tickChartGroup as IRefactoryChartGroup).ShowIndicatorKeys = GetIndicatorKeys("tick_index");
            }

            return chartMainPanel;
        }

        /// <summary>
        /// Splits the stored comma list and drops empty entries, renaming MA to its display name.
        /// For example, "MA,VOL,,MACD" yields 均线, VOL and MACD, and duplicates collapse into the
        /// set.
        /// </summary>
        public HashSet<string> GetIndicatorKeys(string configname)
        {
            string strValue = personal_center.instance.GetLayoutValue(_pageName, configname);
            var keys = new HashSet<string>();
            var indicators = strValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var it in indicators)
            {
                string showName = it == "MA" ? "均线" : it;
                keys.Add(showName);
            }

            return keys;
        }

        /// <summary>
        /// Registers every function in the list on the target in order. The target is cast by the
        /// caller, so it must implement IChartRegisterable.
        /// </summary>
        public void RegisterFunctionByComponentType(IChartRegisterable registerable, ChartFamily family, List<IChartFunction> functionList)
        {
            foreach (var it in functionList)
            {
                registerable.RegisterFunction(it);
            }
        }

        /// <summary>
        /// Reports the widget's own IsVisible.
        /// </summary>
        public bool IsCanVisble
        {
            get { return IsVisible; }
        }

        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            // The candle group is checked first, then trend, and tick otherwise. If the tick group
            // was never created this last branch returns an empty array.
            if (_candleChartGroup.IsVisible)
            {
                var mainCandleChartGroup = _candleChartGroup as IMcpGetDataInterface;

                return await mainCandleChartGroup.GetDataToMcpServiceAsync(moduleName, includeDataConfig, includeCurrentData);
            }
            else if (_trendChartGroup.IsVisible)
            {
                var mainTrendChartGroup = _trendChartGroup as IMcpGetDataInterface;

                return await mainTrendChartGroup.GetDataToMcpServiceAsync(moduleName, includeDataConfig, includeCurrentData);
            }
            else
            {
                var mainTickChartGroup = _tickChartGroup as IMcpGetDataInterface;
                if (mainTickChartGroup == null)
                {
                    return new JArray();
                }

                return await mainTickChartGroup.GetDataToMcpServiceAsync(moduleName, includeDataConfig, includeCurrentData);
            }
        }
        /// <summary>
        /// Builds the context snapshot: component id, a fixed component name, the security, and
        /// details for the visible chart.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            Dictionary<string, object> pluginContext = new Dictionary<string, object>()
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "分时K线",
                ["Security"] = Security.ToString()
            };
            // The current tab label is taken from the first checked tag: its string content, else
            // its Name, else a split button's title text. For example, F10Tag gives its title and
            // the multi-period tag gives its Name.
            string curTab = string.Empty;
            foreach (var tag in _btnList)
            {
                if (tag.IsChecked == true)
                {
                    // 首先尝试Content 作为字符串
                    if (tag.Content is string content && !string.IsNullOrEmpty(content))
                    {
                        curTab = content;
                        break;
                    }

                    // 如果Content不是字符串或为空，尝试使用Name
                    if (!string.IsNullOrEmpty(tag.Name))
                    {
                        curTab = tag.Name;
                        break;
                    }

                    if (!(tag.Content is Split_Button splitButton))
                    {
                        break;
                    }
                    if (string.IsNullOrEmpty(splitButton.title?.Text))
                    {
                        break;
                    }
                    curTab = splitButton.title.Text;
                    break;
                }
            }
            // A visible trend reports its indicator keys and period. A visible candle reports its
            // period, main indicators and sub-indicators. Any other page reports only the tab
            // label.
            if (IsTrendVisible)
            {
                pluginContext["MainIndicaotors"] = GetIndicatorKeys("trend_index");
                pluginContext["Period"] = GetCurrentPeriod().ToString();
            }
            else if (IsCandleVisible)
            {
                // Read once so the moving-average settings below use the same period.
                Period showPeriod = GetCurrentPeriod();
                pluginContext["Period"] = showPeriod.ToString();
                List<string> mainIndicatorsShowList = new List<string>();
                foreach (var keyValPain in ((CandleChartGroup)_candleChartGroup).MainIndicatorBtnDic)
                {
                    // The moving-average handler expands into its line names. A line is listed
                    // when it is shown and its parameter is not zero, so lines [shown, 5],
                    // [hidden, 10] and [shown, 0] list only the first. Other handlers list their
                    // key.
                    if (keyValPain.Value is CandleMaDataHandler)
                    {
                        List<int> maParams = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleMaPack, showPeriod);
                        List<IndicatorLineInfo> lineInfos = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleMaPack, showPeriod);
                        for (int i = 0; i < lineInfos.Count; i++)
                        {
                            if (lineInfos[i].IsShow && maParams[i] != 0)
                            {
                                mainIndicatorsShowList.Add(lineInfos[i].DisplayName);
                            }
                        }
                    }
                    else
                    {
                        mainIndicatorsShowList.Add(keyValPain.Key);
                    }
                }

                pluginContext["MainIndicaotors"] = mainIndicatorsShowList;
                pluginContext["DeputyIndicaotors"] = GetIndicatorKeys("candle_index");
            }
            else { 
                pluginContext["Tab"] = curTab;
            }
            
            return pluginContext;
        }

        /// <summary>
        /// Prefixes the action with this widget's ComponentId before pushing it to the client
        /// context manager. The trend and candle groups call it through their OnUserActionHandler.
        /// </summary>
        public void OnUserActionHandler(string userAction)
        {
            WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(ComponentId + ": " + userAction, this);
        }
        /// <summary>
        /// A fixed list of eight tool names, the same for every instance.
        /// </summary>
        public string[] GetMcpTools()
        {
            return new[] { "getCandlestickChartsInfo", "switchChartPeriod", "addDrawingTool", "addSystemIndicator", "listChartElements", "setAdjustPrice", "generateIndicator", "removeChartElement" };
        }
        #region 事件定义
        /// <summary>
        /// Raised with a panel type and two flags to open or close the side and bottom panels.
        /// </summary>
        public event EventMessageNotify OnPageStatusChanged;     //页面交互事件
        public event Action ShowDrawLineWindow;                 //显示画线对话框
        public event Action ShowChipWindow;                     //显示筹码对话框
        public event DependencyPropertyChangedEventHandler TrendIsVisibleChanged;//分时控件隐藏或显示
        public event DependencyPropertyChangedEventHandler CandleIsVisibleChanged;//K线控件隐藏或显示
        /// <summary>
        /// Raised by ChangePage with "70" or "71" when the auto-draw gate passes.
        /// </summary>
        public event Action<string> AutoDrawLine;
        #endregion

        /// <summary>
        /// The cross time is stored on the candle group in every case, but applied only while the
        /// candle chart is visible.
        /// </summary>
        public void SetCurrentCrossTime(DateTime time)
        {
            var candleGroup = _candleChartGroup as IRefactoryChartGroup;
            candleGroup.IsStockflag = true;
            candleGroup.time = time;
            if (_candleChartGroup.IsVisible)
            {
                (_candleChartGroup as IRefactoryChartGroup)?.SetCrossDateAsync(time, true);
            }
        }

        #region IDS
        /// <summary>
        /// Disposes whichever chart groups exist and removes the two console command handlers added
        /// in InitView.
        /// </summary>
        public void Dispose()
        {
            (_trendChartGroup as IDisposable)?.Dispose();
            (_candleChartGroup as IDisposable)?.Dispose();
            (_tickChartGroup as IDisposable)?.Dispose();
            ConsoleCommands.quotation_active_sub_page_tabitem.command_binding.Executed -= OnActiveSubPageTabItemExecuted;
            ConsoleCommands.quotation_period_change_command.command_binding.Executed -= OnPeriodChangeCommandExecuted;
            GC.SuppressFinalize(this);
        }
        #endregion
        #region 预留

        public override bool isLogicSealMember { get; set; }

        public override void MarketChanged(string market)
        {

        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {

        }
        #endregion

        /// <summary>
        /// Unregisters first so the callback acts only once. If the drop-down button is not
        /// visible, it returns without setting the flag, so a later security change can register
        /// the timer again.
        /// </summary>
        public void TimerElapedCallBack()
        {
            // 显示一次性之后不再需要用到，不定以为什么这个方法会被调用2次，可能是netready和ready各调有一次。直接注销，防止每次启动App再start一个计时器，如果长时间生效可能误显示其他页面气泡提示

            GlobalTimers.Instance.UnRegistry(this);
            // netready可能比ready先被调用，此时按钮不可见
            var widgetsTabBar = _f10Button.DropDownButton;
            // The bubble needs a visible anchor, so a hidden drop-down skips it.
            if (!widgetsTabBar.IsVisible)
                return;
            // The bubble closes after its timeout or on user action. Closing it by button sends a
            // report, and the F10Tip flag is saved as true after it shows so SetF10Tag stops
            // scheduling it.
            _tipBubble = new BubbleWrapper(widgetsTabBar, null, Weldalio.UI.Controls.PositionType.Top, Weldalio.UI.Controls.PositionType.Left, true);
            _tipBubble.TimeoutValue = 10;
            _tipBubble.CloseType = BubbleCloseType.UserAction | Weldalio.UI.Controls.BubbleCloseType.Timeout;
            _tipBubble.ShowCloseButton = true;
            _tipBubble.CloseButton.Click += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionNew(25161, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "个股资料", "推荐气泡", "关闭");
            };
            _tipBubble.SetTitleByKey("F10Button.AIF10BubbleTitle");
            _tipBubble.SetTextByKey("F10Button.AIF10BubbleContent");
            _tipBubble.Show();
            personal_center.instance.SetValue("function_set/F10_set/F10Tip", "true", true);
            WeldalioBratenor.Current.SendShow(24896, "个股", "图表", "个股资料", "推荐气泡");
        }

        /// <summary>
        /// Backing field for the lazily created ComponentId.
        /// </summary>
        private string _componentId;
        public string ComponentName { get; set; }
        /// <summary>
        /// A new GUID is made on first read and kept, so the id stays the same for the life of this
        /// instance.
        /// </summary>
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }
    }
}

/*
 * Builds the chart context-menu entries as WPF MenuItem subclasses, each of which refreshes its
 * state whenever the host calls OnNotifyContextMenuOpening with the current security and period.
 * Items that also implement IChartFunction pass requests back to the host through NotifyHostEvent.
 * IndicatorModifyMenuItem also keeps the last indicator arguments it received through
 * OnNotifyCustomizedEvent, and its clicks act on them. The three custom-arbitrage items decide
 * their visibility with an awaited lookup and use a per-instance counter to drop stale results.
 * The other items open dialogs or windows, or toggle chart display settings in
 * AppService.ConfigAccessor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataVisualization.Interface;
using Weldalio.Bratenor;
using System.Linq.Expressions;
using Flight.Base;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.UI.StandardWindows;
using Weldalio.CompositeControl;
using Weldalio.BusinessModule;
using Weldalio.DataModel.Business;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.DataVisualization.Component
{
    #region IndicatorModifyMenuItem

    /// <summary>
    /// Menu entry for the indicator under the cursor. On a main chart it is a single clickable
    /// item. On a sub chart it becomes a parent with two children, one to modify the formula and
    /// one to close the indicator. Both paths rely on arguments cached from an earlier
    /// DiyIndicatorManager event.
    /// </summary>
    public class IndicatorModifyMenuItem : MenuItem, IMenuItem, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Default localization key, applied through HeaderTextKey in the constructor. On a sub
        /// chart, OnNotifyContextMenuOpening replaces the header with a different key.
        /// </summary>
        private string _HeaderTextKey = "MyLanguage.MainIndicatorModify";

        /// <summary>
        /// Key of MenuItem Header text
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                // Storing the key and applying it together keeps the header in step with
                // HeaderTextKey. SetHeaderText receives the key, not display text.
                this.SetHeaderText(value);
            }
        }

        /// <summary>
        /// Latest arguments accepted from a DiyIndicatorManager event. They are reused by both
        /// click handlers and by the menu-opening logic until a newer event replaces them.
        /// </summary>
        private ModifyIndicatorSettingArgs _modifyIndicatorArgs;

        /// <summary>
        /// Children built once here and attached only when the indicator belongs to a sub chart.
        /// </summary>
        private MenuItem _modifyCurrentIndicatorCodeMenuItem;
        private MenuItem _closeCurrentDeputyIndicaotrMenuItem;

        /// <summary>
        /// 当前Menu所属的合约/指数
        /// </summary>
        public Security CurSecurity { get; set; } = Security.BadSecurity;

        /// <summary>
        /// 构造函数
        /// </summary>
        public IndicatorModifyMenuItem()
        {
            // Assigning the field to its own property runs the setter, so the default header is
            // applied at construction.
            this.HeaderTextKey = _HeaderTextKey;
            this._modifyCurrentIndicatorCodeMenuItem = new MenuItem { Header = "修改当前指标公式" };
            this._modifyCurrentIndicatorCodeMenuItem.Click += _modifyCurrentIndicatorCodeMenuItem_Click;
            this._closeCurrentDeputyIndicaotrMenuItem = new MenuItem { Header = "关闭当前副图指标" };
            this._closeCurrentDeputyIndicaotrMenuItem.Click += _closeCurrentDeputyIndicaotrMenuItem_Click;
            // The item itself is clickable, which is the main-chart path where it has no children.
            // It shares the modify handler with the child item.
            this.Click += _modifyCurrentIndicatorCodeMenuItem_Click;
        }

        /// <summary>
        /// 关闭当前副图指标 Menu直接响应事件
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param>
        private void _closeCurrentDeputyIndicaotrMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Sends the close action through BratenorControl, then passes the cached arguments
            // unchanged to the host under DiyIndicatorManager. Unlike the modify path,
            // IsOpenModifySourceCode is not set here.
            BratenorControl.SendActionAnywhere(0, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "副图指标", "关闭当前副图指标");

            this.NotifyHostEvent?.Invoke(EventType.DiyIndicatorManager, sender, _modifyIndicatorArgs);
        }

        /// <summary>
        /// 修改当前指标公式 Menu直接响应事件
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param>
        private void _modifyCurrentIndicatorCodeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null && mi.Header.Equals("副图指标"))
            {
                return;
            }

            // _modifyIndicatorArgs is assigned only through OnNotifyCustomizedEvent, so a click
            // before any DiyIndicatorManager event has nothing to act on.
            if (_modifyIndicatorArgs == null)
            {
                return;
            }

            // The only difference between the two calls is the label, which comes from
            // IsMainChart. Everything after this is the same for both chart kinds.
            if (_modifyIndicatorArgs.IsMainChart)
            {
                BratenorControl.SendActionAnywhere(0, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "主图指标", "修改当前指标公式");
            }
            else
            {
                BratenorControl.SendActionAnywhere(0, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "副图指标", "修改当前指标公式");
            }

            // A new argument object is built rather than changing the cached one. This way the
            // IsOpenModifySourceCode flag does not leak into later uses of _modifyIndicatorArgs,
            // such as the close handler or the next menu opening.
            ModifyIndicatorSettingArgs customerArgs = new ModifyIndicatorSettingArgs(_modifyIndicatorArgs.IndicatorName, _modifyIndicatorArgs.IsMainChart,
                _modifyIndicatorArgs.IsSystemIndicator, _modifyIndicatorArgs.IsPython, _modifyIndicatorArgs.IndicatorId);
            customerArgs.IsOpenModifySourceCode = true;

            this.NotifyHostEvent?.Invoke(EventType.DiyIndicatorManager, sender, customerArgs);
        }

        /// <summary>
        /// 通知组件自定义的事件，每个组件其内部进行筛选、转换及处理，与NotifyHostEvent基本配对使用
        /// </summary>
        /// <param name="type"></param>
        /// <param name="e"></param>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            // Other event types are ignored. A DiyIndicatorManager event whose arguments are not
            // ModifyIndicatorSettingArgs leaves the previously cached arguments in place rather
            // than clearing them.
            if (EventType.DiyIndicatorManager == type)
            {
                var indicatorMenuArgs = e as ModifyIndicatorSettingArgs;
                if (indicatorMenuArgs != null)
                {
                    _modifyIndicatorArgs = indicatorMenuArgs;
                }
                else
                {
                    return;
                }
            }
        }

        #region IChartFunction Members
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// DiyIndicatorManager is also the only event type that OnNotifyCustomizedEvent acts on.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.DiyIndicatorManager };

        public ComponentType componentType
        {
            get { return ComponentType.DIYCodeStyleContextMenu; }
        }

        public bool IsNeedReverseNotify { get; set; }

        /// <summary>
        /// 该组件内部设置的数据提供者
        /// </summary>
        public IOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 容器对象，能获取同屏中的其他组件
        /// </summary>
        public IGetContainer Containers { get; set; }

        /// <summary>
        /// 提供组件内部所有的行情字段，包含所有必须行情字段和取自数据提供者的行情字段
        /// 如果当前组件没有数据提供者，则返回必须行情字段和NeedData中的行情字段名
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // This item uses no quote data, so it returns a new empty list on every call.
            return new List<QuoteField>();
        }

        /// <summary>
        /// 当关联的合约改变的时候通知组件
        /// </summary>
        /// <param name="security"></param>
        /// <param name="period"></param>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            // If no arguments have been cached yet, only CurSecurity changes. Header, children and
            // enabled state stay as the last opening left them.
            this.CurSecurity = security;
            if (_modifyIndicatorArgs != null)
            {
                this.IsEnabled = true;
                // The children are removed before the menu is rebuilt, so repeated openings do not
                // add the same items again. A main-chart opening therefore leaves no children.
                this.Items.Clear();
                if (_modifyIndicatorArgs.IsMainChart)
                {
                    // For a main chart, the item itself carries a literal header and is disabled
                    // when the cached indicator has no name.
                    this.Header = "修改当前指标公式";
                    if (string.IsNullOrEmpty(_modifyIndicatorArgs.IndicatorName))
                    {
                        this.IsEnabled = false;
                    }
                }
                else//副图
                {
                    // For a sub chart, the header comes from a localization key and both children
                    // are attached. The item then acts as a submenu parent.
                    this.SetHeaderText("MyLanguage.DeputyIndicatorModify");
                    this.Items.Add(this._modifyCurrentIndicatorCodeMenuItem);
                    this.Items.Add(this._closeCurrentDeputyIndicaotrMenuItem);
                }

                // Each child that is not collapsed is enabled only when IndicatorName is
                // non-empty. In the main-chart case Items is empty, so this loop does nothing.
                foreach (MenuItem menuItem in this.Items)
                {
                    if (menuItem.Visibility != Visibility.Collapsed)
                    {
                        if (string.IsNullOrEmpty(_modifyIndicatorArgs.IndicatorName))
                        {
                            menuItem.IsEnabled = false;
                        }
                        else
                        {
                            menuItem.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 注册组件
        /// </summary>
        public void RegistComponent()
        {
        }

        /// <summary>
        /// 移除组件
        /// </summary>
        public void RemoveComponent()
        {
        }
        #endregion

    }
    #endregion

    #region LocateCandleTimeMenuItem
    /// <summary>
    /// Menu entry that opens a modal dialog for picking a time range. The chosen start and end are
    /// sent to the host as a LocateCandleTime event. The entry is hidden for periods where it does
    /// not apply.
    /// </summary>
    public class LocateCandleTimeMenuItem : MenuItem, IMenuItem, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        private string _HeaderTextKey = "Charting.LocateCandle";
        /// <summary>
        /// Key of MenuItem Header text
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.SetHeaderText(value);
            }
        }

        /// <summary>
        /// 当前Menu所属的合约/指数
        /// </summary>
        public Security CurSecurity { get; set; } = Security.BadSecurity;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LocateCandleTimeMenuItem()
        {
            // Running the setter applies the default header at construction.
            this.HeaderTextKey = _HeaderTextKey;
            this.Click += LocateCandleTimeMenuItem_Click;
        }

        /// <summary>
        /// Period captured at the last menu opening. It is passed to the dialog control so the
        /// dialog matches the chart being viewed.
        /// </summary>
        private Period _period;
        private void LocateCandleTimeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Records the action through BratenorControl with its own fixed numeric id before the
            // dialog is built.
            BratenorControl.SendActionAnywhere(24888, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "时间定位弹窗", "打开");
            // The bottom margin on the control adds space above the confirm/cancel bar of the
            // BusinessWindow.
            LocateCandleUserControl control = new LocateCandleUserControl(_period);
            control.Margin = new Thickness(0, 0, 0, 10);
            BusinessWindow window = new BusinessWindow(control, BottomBarType.ConfirmCancel)
            {
                Owner = LayoutWindowManager.GetWindowWithInCursor(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = "K线定位",
                MaxHeight = 500,
                IsSizeToContentEnable = false,
                WindowWidthKey = PopWindowWidthKeys.Small,
            };
            window.Focus();
            // ShowDialog blocks until the window closes, so control.Result and the chosen times
            // read below are final.
            window.ShowDialog();
            // Nothing is sent when Result is false, for example when the dialog is cancelled.
            if (control.Result)
            {
                LocateCandleTimeArgs args = new LocateCandleTimeArgs();
                args.StartDateTime = control.StartDateTime;
                args.EndDateTime = control.EndDateTime;
                // The sender is null and the arguments carry only the two chosen times. The host
                // must take the security from elsewhere.
                this.NotifyHostEvent?.Invoke(EventType.LocateCandleTime, null, args);
            }
        }

        #region IChartFunction Members
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.LocateCandle };

        public ComponentType componentType
        {
            get { return ComponentType.LocateCandleTimeMenu; }
        }

        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// 该组件内部设置的数据提供者
        /// </summary>
        public IOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 容器对象，能获取同屏中的其他组件
        /// </summary>
        public IGetContainer Containers { get; set; }

        /// <summary>
        /// 提供组件内部所有的行情字段，包含所有必须行情字段和取自数据提供者的行情字段
        /// 如果当前组件没有数据提供者，则返回必须行情字段和NeedData中的行情字段名
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        /// <summary>
        /// 注册组件,组件被加载到界面中触发
        /// </summary>
        public void RegistComponent()
        {
        }

        /// <summary>
        /// 移除组件,组件被释放时触发
        /// </summary>
        public void RemoveComponent()
        {
        }

        /// <summary>
        /// 通知当前Menu所属的合约/指数
        /// </summary>
        /// <param name="security"></param>
        /// <param name="period"></param>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this._period = period;
            CurSecurity = security;
            // Trend, any second-based period and tick hide the entry. Every other period shows it
            // again, so the visibility is recomputed on every opening.
            if (period == Periods.trend|| period.IsSecond || period == Periods.tick)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 通知组件自定义的事件，每个组件其内部进行筛选、转换及处理，与NotifyHostEvent基本配对使用
        /// </summary>
        /// <param name="type"></param>
        /// <param name="e"></param>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
        }

        #endregion

    }
    #endregion

    #region ChartSettingMenuItem
    /// <summary>
    /// Menu entry that opens the shared chart configuration window. It ignores the security and
    /// period it is notified with.
    /// </summary>
    public class ChartSettingMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Charting.Setting";
        /// <summary>
        /// Key of MenuItem Header text
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.SetHeaderText(value);
            }
        }

        /// <summary>
        /// 当前Menu所属的合约/指数
        /// </summary>
        public Security CurSecurity { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ChartSettingMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            this.Click += ChartSettingMenuItem_Click;
        }

        private void ChartSettingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // ChartConfigWindow is reached through GetInstance and shown only when not already
            // visible. A second click while it is open does nothing.
            if (!ChartConfigWindow.GetInstance().Visible)
            {
                ChartConfigWindow.GetInstance().ShowDialogWithLayer();
            }
        }

        /// <summary>
        /// 通知当前Menu所属的合约/指数
        /// </summary>
        /// <param name="security"></param>
        /// <param name="period"></param>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
        }
    }
    #endregion

    #region Diy Arbitrage Menu
    /// <summary>
    /// Menu entry that deletes the current custom arbitrage contract after the user confirms. It is
    /// shown only for securities in the custom-arbitrage market that the contract manager reports
    /// as existing.
    /// </summary>
    public class DeleteDiyArbitrageMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "DiyArbitrage.Delete";
        /// <summary>
        /// Key of MenuItem Header text
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.SetHeaderText(value);
            }
        }

        /// <summary>
        /// 当前Menu所属的合约/指数
        /// </summary>
        public Security CurSecurity { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Incremented on every opening. An awaited lookup compares its own snapshot with this
        /// counter to tell whether a newer opening has happened since it started.
        /// </summary>
        private int _openingVersion;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeleteDiyArbitrageMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            this.Click += DeleteDiyArbitrageMenuItem_Click;
        }

        /// <summary>
        /// async void lets the handler await the deletion. The action is recorded only after
        /// DeleteDiyArbitrage completes.
        /// </summary>
        private async void DeleteDiyArbitrageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = new DialogWindowViewModel();
            viewModel.Title = "删除自定义套利合约";
            viewModel.ContentText = "删除自定义套利合约后将无法查看其行情信息，确认删除当前合约？";
            viewModel.LeftButtonText = "确认删除";
            // Only the left button, labelled as the confirm-delete text, proceeds. Any other
            // result or closing the dialog leaves the contract untouched.
            if (new DialogWindow(DialogWindowType.FreeContentNormalKinds, viewModel).ShowDialog() == StandardDialogResult.LeftButton)
            {
                await DiyArbitrageContractManager.DeleteDiyArbitrage(this.CurSecurity);
                BratenorControl.SendActionInPage(25147, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "自定义套利", "删除");
            }
        }

        /// <summary>
        /// async void: visibility is set only after Contains completes, so the menu may already be
        /// on screen with the previous visibility. Opening the menu again for another security
        /// while a lookup is pending discards the older result when it arrives.
        /// </summary>
        public async void OnNotifyContextMenuOpening(Security security, Period period)
        {
            CurSecurity = security;
            // The counter is bumped even when the market check fails and no await happens. A
            // pending lookup from an earlier opening will then see a mismatch and not overwrite
            // the synchronously set Collapsed.
            int version = ++_openingVersion;
            // The market test runs first and without awaiting. For other markets the item is
            // collapsed at once with no lookup.
            bool visible = security.Market.IsDiyArbitrageMarket();
            if (visible)
            {
                visible = await DiyArbitrageContractManager.Contains(security);
                if (version != _openingVersion)
                {
                    return;
                }
            }

            if (visible)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Menu entry that opens the custom arbitrage edit window for the current security. Its
    /// visibility follows the same rule and counter scheme as DeleteDiyArbitrageMenuItem.
    /// </summary>
    public class EditDiyArbitrageMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "DiyArbitrage.Modify";
        /// <summary>
        /// Key of MenuItem Header text
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.SetHeaderText(value);
            }
        }

        /// <summary>
        /// 当前Menu所属的合约/指数
        /// </summary>
        public Security CurSecurity { get; set; } = Security.BadSecurity;

        private int _openingVersion;

        /// <summary>
        /// 构造函数
        /// </summary>
        public EditDiyArbitrageMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            this.Click += EditDiyArbitrageMenuItem_Click;
        }

        private void EditDiyArbitrageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            BratenorControl.SendActionInPage(25147, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "自定义套利", "编辑");
            // The edit window receives the Window that hosts this item, Modify as the operation,
            // and the security captured at the last opening.
            DiyArbitrageEditControl.ShowDiyArbitrageEditWindow(Window.GetWindow(this), DiyArbitrageOperation.Modify, CurSecurity);
        }

        public async void OnNotifyContextMenuOpening(Security security, Period period)
        {
            CurSecurity = security;
            int version = ++_openingVersion;
            // Non-arbitrage markets skip the lookup and collapse the item at once. The counter has
            // still advanced, which invalidates any older pending lookup.
            bool visible = security.Market.IsDiyArbitrageMarket();
            if (visible)
            {
                visible = await DiyArbitrageContractManager.Contains(security);
                // A lookup that finishes after a later opening is discarded.
                if (version != _openingVersion)
                {
                    return;
                }
            }

            if (visible)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }
    }
    #endregion

    #region FunctionVisibleMenuItem

    /// <summary>
    /// Parent menu for display toggles. Its two checkable children write their state to
    /// ChartShowConfig, and the two buy/sell mark children receive the same opening notification as
    /// this item.
    /// </summary>
    public class FunctionVisibleMenuItem : MenuItem, IMenuItem, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        private string _HeaderTextKey = "Charting.FunctionVisibleSetting";

        /// <summary>
        /// Key of MenuItem Header text
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.SetHeaderText(value);
            }
        }

        /// <summary>
        /// Readonly children created once in the constructor. Only their checked state and handlers
        /// change on each opening.
        /// </summary>
        readonly MultipleSelectMenuItem _indicatorSelectPanelMenuItem;
        readonly MultipleSelectMenuItem _crossLineFloatWindowMenuItem;
        readonly MultipleSelectMenuItem _trendBSPointMenuItem;
        readonly MultipleSelectMenuItem _candleBSPointMenuItem;

        /// <summary>
        /// 当前Menu所属的合约/指数
        /// </summary>
        public Security CurSecurity { get; set; } = Security.BadSecurity;

        /// <summary>
        /// 是否反向通知
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// 需要的事件
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public FunctionVisibleMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            this._indicatorSelectPanelMenuItem = new MultipleSelectMenuItem { Header = "指标选择栏" };
            // StaysOpenOnClick keeps the menu open after a toggle, so several options can be
            // changed in one visit.
            this._indicatorSelectPanelMenuItem.StaysOpenOnClick = true;
            this._crossLineFloatWindowMenuItem = new MultipleSelectMenuItem { Header = "十字浮窗" };
            this._crossLineFloatWindowMenuItem.StaysOpenOnClick = true;
            // The buy/sell mark entries are subclasses held through the MultipleSelectMenuItem
            // fields. They set their own headers and state, so only StaysOpenOnClick is set here.
            this._trendBSPointMenuItem = new TrendBSMarkMenuItem { StaysOpenOnClick = true };
            this._candleBSPointMenuItem = new CandleBSMarkMenuItem { StaysOpenOnClick = true };

            this.Items.Add(this._indicatorSelectPanelMenuItem);
            this.Items.Add(this._crossLineFloatWindowMenuItem);
            this.Items.Add(this._trendBSPointMenuItem);
            this.Items.Add(this._candleBSPointMenuItem);
        }

        /// <summary>
        /// 指标选择栏点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IndicatorSelectPanel_Click(object sender, RoutedEventArgs e)
        {
            // The stored config value is inverted rather than copied from IsChecked. Example: the
            // stored value is true and the user unchecks, so Unchecked fires and false is written.
            AppService.ConfigAccessor.SetProperty((ChartShowConfig s) => s.IsShowIndicatorPanel, !AppService.ConfigAccessor.Get<ChartShowConfig>().IsShowIndicatorPanel);
        }

        /// <summary>
        /// 十字浮窗点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CrossLineFloatWindow_Click(object sender, RoutedEventArgs e)
        {
            // Same inversion rule as the indicator panel toggle, applied to
            // CrossFloat.CrossFloatStatus.
            AppService.ConfigAccessor.SetProperty((ChartShowConfig s) => s.CrossFloat.CrossFloatStatus, !AppService.ConfigAccessor.Get<ChartShowConfig>().CrossFloat.CrossFloatStatus);
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            // The mark children are notified first with the same security and period, so their
            // state is refreshed whenever this parent is.
            this.CurSecurity = security;
            ((IMenuItem)_trendBSPointMenuItem).OnNotifyContextMenuOpening(security, period);
            ((IMenuItem)_candleBSPointMenuItem).OnNotifyContextMenuOpening(security, period);

            // Handlers are detached before IsChecked is synced from config. Otherwise the sync
            // itself would raise Checked or Unchecked and invert the value it just read. Removing
            // a handler that is not attached is harmless, so the first opening also works.
            this._indicatorSelectPanelMenuItem.Checked -= IndicatorSelectPanel_Click;
            this._indicatorSelectPanelMenuItem.Unchecked -= IndicatorSelectPanel_Click;
            this._crossLineFloatWindowMenuItem.Checked -= CrossLineFloatWindow_Click;
            this._crossLineFloatWindowMenuItem.Unchecked -= CrossLineFloatWindow_Click;
            // Both boxes are loaded from the current ChartShowConfig on every opening, so changes
            // made elsewhere are shown.
            this._crossLineFloatWindowMenuItem.IsChecked = AppService.ConfigAccessor.Get<ChartShowConfig>().CrossFloat.CrossFloatStatus;
            this._indicatorSelectPanelMenuItem.IsChecked = AppService.ConfigAccessor.Get<ChartShowConfig>().IsShowIndicatorPanel;
            // Reattaching after the sync leaves exactly one subscription per event, however many
            // times the menu is opened.
            this._indicatorSelectPanelMenuItem.Checked += IndicatorSelectPanel_Click;
            this._indicatorSelectPanelMenuItem.Unchecked += IndicatorSelectPanel_Click;
            this._crossLineFloatWindowMenuItem.Checked += CrossLineFloatWindow_Click;
            this._crossLineFloatWindowMenuItem.Unchecked += CrossLineFloatWindow_Click;
        }
        #region IChartFunction Members
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public ComponentType componentType
        {
            get { return ComponentType.FunctionVisibleSettingMenu; }
        }

        /// <summary>
        /// 该组件内部设置的数据提供者
        /// </summary>
        public IOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 容器对象，能获取同屏中的其他组件
        /// </summary>
        public IGetContainer Containers { get; set; }

        /// <summary>
        /// 提供组件内部所有的行情字段，包含所有必须行情字段和取自数据提供者的行情字段
        /// 如果当前组件没有数据提供者，则返回必须行情字段和NeedData中的行情字段名
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }


        /// <summary>
        /// 通知组件自定义的事件，每个组件其内部进行筛选、转换及处理，与NotifyHostEvent基本配对使用
        /// </summary>
        /// <param name="type"></param>
        /// <param name="e"></param>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {

        }

        public void RegistComponent()
        {

        }

        public void RemoveComponent()
        {

        }
        #endregion
    }

    #endregion

    #region StrategyBacktestingMenuItem

    /// <summary>
    /// Menu entry that opens or focuses a strategy backtesting window for the current security. It
    /// keeps at most one window per menu item and creates a new one after the previous window
    /// closes.
    /// </summary>
    public class StrategyBacktestingMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Product.StrategyBacktesting";

        /// <summary>
        /// Key of MenuItem Header text
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.SetHeaderText(value);
            }
        }

        /// <summary>
        /// 当前Menu所属的合约/指数
        /// </summary>
        public Security CurSecurity { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Null means no window is open. It is set on the first click and reset by the Closed
        /// handler.
        /// </summary>
        private StrategyBacktestingWindow _strategyBacktestingWindow = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StrategyBacktestingMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            this.Click += HandleClick;
        }

        /// <summary>
        /// 通知当前Menu所属的合约/指数
        /// </summary>
        /// <param name="security"></param>
        /// <param name="period"></param>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.CurSecurity = security;

            // The operation config is fetched synchronously on each opening.
            OperationConfig operationConfig = OperationManager.Getinstance().GetOperationConfigSync(FutureOperationType.StrategyBacktest);
            // Visible only when that config exists with IsAvailable equal to 1, the security
            // passes Security.IsGood, and its market passes IsOnlyChinaFutures. Any failed check
            // collapses the item.
            if (operationConfig != null && operationConfig.IsAvailable == 1 && Security.IsGood(security) && security.Market.IsOnlyChinaFutures())
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }

        private void HandleClick(object sender, RoutedEventArgs e)
        {
            // A null or bad security, which includes the initial Security.BadSecurity, makes the
            // click do nothing.
            if (Security.IsNullOrBad(CurSecurity))
            {
                return;
            }

            // A window that is already visible is only brought forward. Its home page is not
            // reloaded, so it keeps its current content.
            if (this._strategyBacktestingWindow != null && this._strategyBacktestingWindow.IsVisible)
            {
                this._strategyBacktestingWindow.Show();
                this._strategyBacktestingWindow.Activate();
            }
            else
            {
                // The window is created only when none exists. An existing window that is not
                // visible is reused and pointed at the new security below.
                if (this._strategyBacktestingWindow == null)
                {
                    // The constructor receives an empty string and the sizes 850 and 700.
                    this._strategyBacktestingWindow = new StrategyBacktestingWindow(string.Empty, 850, 700);
                    this._strategyBacktestingWindow.Owner = this.GetOwnerWindow();
                    this._strategyBacktestingWindow.Closed += _strategyBacktestingWindow_Closed;
                }

                // OpenHomePage runs before Show, so the window appears with the current security
                // loaded. The action is recorded only on this path, not when an open window is
                // just focused.
                this._strategyBacktestingWindow.OpenHomePage(CurSecurity);
                this._strategyBacktestingWindow.Show();
                this._strategyBacktestingWindow.Activate();
                BratenorControl.SendActionAnywhere(25040, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "策略回测");
            }
        }

        private void _strategyBacktestingWindow_Closed(object sender, EventArgs e)
        {
            Window window = sender as Window;
            window.Closed -= _strategyBacktestingWindow_Closed;
            // Clearing the field makes the next click build a new window, because a closed WPF
            // window cannot be shown again. The handler is also detached from the closed window.
            this._strategyBacktestingWindow = null;
        }
    }

    #endregion

    #region

    /// <summary>
    /// Menu entry that opens the arbitrage order window for the current security. It uses the same
    /// version-counter scheme as the other custom-arbitrage items.
    /// </summary>
    public class TradeDiyArbitrageMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "LeftListWidget.Order";
        /// <summary>
        /// Key of MenuItem Header text
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.SetHeaderText(value);
            }
        }

        /// <summary>
        /// 当前Menu所属的合约/指数
        /// </summary>
        public Security CurSecurity { get; set; } = Security.BadSecurity;

        private int _openingVersion;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TradeDiyArbitrageMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            this.Click += TradeDiyArbitrageMenuItem_Click;
        }

        private void TradeDiyArbitrageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The security is passed as its string form to the ITradeEntryService obtained from
            // AppService.
            AppService.GetService<ITradeEntryService>().ShowArbitrageOrderWindow(this.CurSecurity.ToString());
        }

        public async void OnNotifyContextMenuOpening(Security security, Period period)
        {
            CurSecurity = security;
            int version = ++_openingVersion;
            // Both synchronous checks must pass before the contract lookup runs: arbitrage trading
            // must be enabled and the market must be a custom-arbitrage market. If either fails,
            // the item is collapsed at once.
            bool visible = DiyArbitrageHelper.IsArbitrageTradeEnable() && security.Market.IsDiyArbitrageMarket();
            if (visible)
            {
                visible = await DiyArbitrageContractManager.Contains(security);
                // A lookup that finishes after a later opening is discarded.
                if (version != _openingVersion)
                {
                    return;
                }
            }

            if (visible)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }
    }
    #endregion


}

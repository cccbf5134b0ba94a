/*
 * Hosts a security grid widget in a WPF Grid, with an optional trade mask layered above it and
 * optional title-bar buttons, and keeps the grid in step with the shared trading state.
 * Lock-status, account and force-refresh messages update Model and the buttons; account changes
 * and refreshes then call the subclass's stop and start data-feed callbacks in that order. Each
 * time the plugin becomes visible, the subscriptions for SubscribeShareKeys are rebuilt. Each push
 * whose reply type matches a key starts a feed. Subclasses supply the scroll, stop and start
 * callbacks and may override the virtual configuration properties.
 */
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace Product.B2B
{
    //Weldalio2Trade的Grid实现，所有的实现都应该基于此GridPlugin
    internal abstract class IntradeBaseGridMTPlugin<TOptions, TGeneralSettings, TSecureSettings> : MTPluginBase<TOptions, TGeneralSettings, TSecureSettings>, IPluginBusiness
        where TOptions : PluginSettingsObject<TGeneralSettings, TSecureSettings>
        where TGeneralSettings : IPluginGroupSettings, new()
        where TSecureSettings : new()
    {
        #region 需要子类实现的属性
        protected TextBlock TipsTextBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Holds the lock, sensitive-hide, account and login flags copied from incoming messages;
        /// IsActivation and subclass queries read it.
        /// </summary>
        protected VeldaFenGridModel Model { get; } = new VeldaFenGridModel();
        /// <summary>
        /// A null or empty value makes the details button do nothing when clicked.
        /// </summary>
        public virtual string TradeMenuId { get { return null; } } //只有可以跳转菜单的插件才实现该功能
        #endregion

        #region 留给子类选择的配置

        /// <summary>
        /// 显示折叠按钮、刷新、锁定、解锁功能
        /// </summary>
        public virtual bool ShowTitleBtns { get { return true; } }

        /// <summary>
        /// 推送支持的Key值
        /// </summary>
        protected virtual string[] SubscribeShareKeys { get { return null; } }

        /// <summary>
        /// 增加本地配置列
        /// </summary>
        protected virtual Weldalio.Core.Field[] LocalCalcFields { get { return null; } }

        /// <summary>
        /// 默认可隐藏敏感字段
        /// </summary>
        protected virtual bool NeedHideSensitive { get { return true; } }
        #endregion

        #region 属性
        /// <summary>
        /// Stays null when NeedHideSensitive is false, which is why every call on it uses the
        /// null-conditional operator.
        /// </summary>
        private TradeMask tradeMask;
        protected Widget GridWidget { get; }
        protected Grid MainGrid { get; }
        /// <summary>
        /// Holds only the jobs for the current visible period; every visibility change stops and
        /// clears them before any new ones are added.
        /// </summary>
        protected List<IntradeDataPushJob> IntradePushJobs { get; } = new List<IntradeDataPushJob>();
        /// <summary>
        /// Starts true, so the first query asks for fresh data; becoming visible or a forced
        /// refresh sets it again, and a subclass may clear it after a good reply.
        /// </summary>
        protected bool ForceRefresh { get; set; } = true;
        #endregion

        #region 按钮事件
        /// <summary>
        /// All three stay null when ShowTitleBtns is false; SetArgs checks the same flag before
        /// touching them.
        /// </summary>
        private WeldalioIcon LockBtn;
        private WeldalioIcon UnlockBtn;
        private WeldalioIcon RefreshBtn;
        #endregion

        #region 回调事件,子类需要实现
        /// <summary>
        /// Receives the grid's new scroll position and total size, letting the subclass query the
        /// rows that have scrolled into view.
        /// </summary>
        protected abstract void GridVScrollChangedEvent(int position, int total_size);
        protected abstract void GridStopDataFeedEvent();
        protected abstract void GridStartDataFeedEvent();
        #endregion

        #region 构造函数

        public IntradeBaseGridMTPlugin(IPluginDirectorCommon director, string pluginGuid = "")
             : base(director, pluginGuid)
        {
            // The widget's capability interfaces are reached by casting it below, so this widget
            // must implement each of them.
            GridWidget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            GridWidget.CastGroup = WidgetGroups.InLayout;
            (GridWidget as IFunctionSettable).weldalio_func = weldalio_function.h_trade; //默认是交易功能
            (GridWidget as ILocalDataChanged).StartDataFeedDelegate += GridStartDataFeedEvent;
            (GridWidget as ILocalDataChanged).StopDataFeedDelegate += GridStopDataFeedEvent;
            (GridWidget as IGridQueryCountSettable).VisibleRowChangedDelegate += GridVisibleRowChangedEvent;
            (GridWidget as ISecurityGridVScrollPositionChanged).VScrollChanged += GridVScrollChangedEvent;
            (GridWidget as IFrozenColumnCountSettable).SetFrozenColumnCount(0);
            (GridWidget as IIntradeLocalDataSettable).LoaclCalcFields = LocalCalcFields;
            (GridWidget as ISecurityGridConfig).FixedFontSizeKey = "FontSize.Smaller";
            // Showing the plugin rebuilds the push subscriptions; see GridVisibleChanged.
            IsVisibleChanged += GridVisibleChanged;
            MainGrid = new Grid();
            MainGrid.Children.Add(GridWidget);
            // The grid sits at Z index 1 and the mask content at 2, so the mask covers the grid
            // when it shows content.
            Panel.SetZIndex(GridWidget, 1);
            if (NeedHideSensitive)
            {
                tradeMask = new TradeMask(GridWidget) { NeedHideSensitive = NeedHideSensitive };
                MainGrid.AddChild(tradeMask.MaskContent);
                Panel.SetZIndex(tradeMask.MaskContent, 2);
            }
            // Title buttons are built after the content is set and before the state is applied, so
            // SetArgs finds them already created.
            MTPluginContent = MainGrid;
            InitializeButtons();
            // Seeds the plugin from the current shared state. AccountChangedEvent ends in the
            // abstract start callback, which therefore runs here before the derived constructor
            // body.
            LockStatusChangedEvent(IntradeState.Current.LockStatusArgs);
            AccountChangedEvent(IntradeState.Current.AccountChangedArgs);
        }

        /// <summary>
        /// 初始化折叠、解锁等按钮
        /// </summary>
        private void InitializeButtons()
        {
            // With the buttons off, LockBtn, UnlockBtn and RefreshBtn remain null.
            if (!ShowTitleBtns)
            {
                return;
            }
            RefreshBtn = TradeTitleBtns.CreateRefreshBtn(() =>
            {
                // A refresh from the button always forces fresh data, unlike a pushed refresh
                // whose Force flag may be false.
                StrongRefreshedEvent(new VeldaFenForceRefreshArgs(this) { Force = true });
            });

            LockBtn = TradeTitleBtns.CreateLockBtn();
            UnlockBtn = TradeTitleBtns.CreateUnlockBtn();
            WeldalioIcon info_btn = new WeldalioIcon("DrawingGroup.Details") { Margin = new Thickness(2, 0, 2, 0) };
            info_btn.set_text_tooltip("Product.VeldaFen.JumpToDetails");
            info_btn.MouseDown += InfoBtnClick;
            // Places the details, refresh, lock and unlock buttons at the end of the title bar.
            MTPluginTitleBar.AddTitleBarTailElement(info_btn, RefreshBtn, LockBtn, UnlockBtn);
        }

        /// <summary>
        /// 跳转某个交易菜单
        /// </summary>
        private void InfoBtnClick(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(TradeMenuId))
            {
                // The 'as' cast gives null when the shared instance is another type, and the
                // null-conditional call then skips the jump.
                var trade_commands = Weldalio.Sdk.trade_commands.instance as TradeCommandsB2B;
                trade_commands?.SendJumpMenuToTrade(TradeMenuId);
            }
        }
        #endregion

        #region Plugin MT基类方法实现
        public override void CastMessage(PluginMessageArgs args)
        {
            // Only direction messages are forwarded to the shared state; all other outgoing
            // messages are dropped.
            if (args is VeldaFenDirectionArgs)
            {
                IntradeState.Current.CastMessage(args);
            }
        }

        public override void MarketChanged(string market)
        {
            return;
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            // Each message type goes to its own handler; unmatched types are ignored.
            if (args is VeldaFenLockStatusArgs lock_status_changed_args)
            {
                LockStatusChangedEvent(lock_status_changed_args);
            }
            else if (args is VeldaFenForceRefreshArgs is_force_refresh_args)
            {
                StrongRefreshedEvent(is_force_refresh_args);
            }
            else if (args is VeldaFenAccountChangedArgs account_changed_args)
            {
                AccountChangedEvent(account_changed_args);
            }
        }

        public override bool isLogicSealMember { get; set; }

        //锁状态变化
        private void LockStatusChangedEvent(VeldaFenLockStatusArgs arg)
        {
            // Model is updated first so a feed started later sees the new lock and hide state in
            // IsActivation.
            Model.IsSensitiveHide = arg.IsSensitiveHide;
            Model.IsLock = arg.IsLock;
            Model.IsNormalTradeAccount = arg.IsNormalTradeAccount;
            // Updates the title-bar buttons before the mask reacts to the same change.
            SetArgs(arg);
            tradeMask?.LockStatusChangedEvent(arg);
        }

        //账户变化
        private void AccountChangedEvent(VeldaFenAccountChangedArgs arg)
        {
            // The new account and login flag must be stored before the refresh below, because the
            // query reads them from Model.
            Model.Account = arg.Account;
            Model.IsLogin = arg.IsLogin;
            SetTitle(arg.Account);
            // Stops, then restarts the feed, so the grid requeries for the new account.
            GridRefreshDataFeedEvent();
        }

        private void SetTitle(string title)
        {
            var old_title = MTPluginTitleBar.Title;
            // Keeps only the text before the first hyphen. For example, "Orders-12345" with
            // account "678" becomes "Orders-678", and with an empty account it becomes "Orders".
            old_title = old_title.Split(new[] { "-" }, StringSplitOptions.None).FirstOrDefault();
            if (string.IsNullOrEmpty(title))
            {
                MTPluginTitleBar.Title = old_title;
                return;
            }
            MTPluginTitleBar.Title = old_title + "-" + title;
        }
        #endregion

        #region Plugin本身Stop方法和Start方法实现单模块的功能
        public override void StartDataFeed()
        { }

        public override void StopDataFeed()
        { }
        #endregion

        #region 本身方法
        //是否是可用状态
        protected bool IsActivation
        {
            get
            {
                // Queries only run while the plugin is shown and neither hidden for sensitivity
                // nor locked.
                if (IsVisible && !Model.IsSensitiveHide && !Model.IsLock)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Handle Event

        /// <summary>
        /// Runs on both hide and show, so old subscriptions never outlive a visibility period.
        /// </summary>
        private void GridVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (IntradePushJobs)?.Stop();
            IntradePushJobs.Clear();
            // NewValue carries the new IsVisible flag; hiding leaves the job list empty.
            if ((bool)e.NewValue)
            {
                if (SubscribeShareKeys != null && SubscribeShareKeys.Any())
                {
                    var subscribeJobs = IntradeProtocol.Current.SubscribeData(SubscribeShareKeys);
                    foreach (var pushJob in subscribeJobs)
                    {
                        // Each push is routed to DoSubscribe, which decides whether it should
                        // start a feed.
                        pushJob.Pushed += DoSubscribe;
                    }
                    IntradePushJobs.AddRange(subscribeJobs);
                }
                // The next query after reappearing asks for fresh rather than cached data.
                ForceRefresh = true;
            }
        }

        private void StrongRefreshedEvent(VeldaFenForceRefreshArgs e)
        {
            // A Force of false still refreshes the grid but keeps ForceRefresh at its current
            // value.
            if (e.Force)
            { ForceRefresh = true; }
            GridRefreshDataFeedEvent();
        }

        protected virtual void DoSubscribe(IntradeDataPushJob pushJob, IntradeResponse data_response)
        {
            // A null response or reply at any level yields a null type, and the method returns.
            var repsponseType = data_response?.ResponseReplyData?.Type;
            if (string.IsNullOrEmpty(repsponseType)) { return; }
            // DoSubscribe is only attached when SubscribeShareKeys is non-empty, so the lookup has
            // a list to search.
            if (SubscribeShareKeys.Contains(repsponseType))
            {
                GridStartDataFeedEvent();
            }
        }

        /// <summary>
        /// A change in the visible rows starts a new query for the rows now on screen.
        /// </summary>
        protected virtual void GridVisibleRowChangedEvent()
        {
            GridStartDataFeedEvent();
        }

        protected void GridRefreshDataFeedEvent()
        {
            // Stop runs before start so a subclass can end its current feed first.
            GridStopDataFeedEvent();
            GridStartDataFeedEvent();
        }

        /// <summary>
        /// 设置按钮状态。
        /// </summary>
        /// <param name="args"> 锁定状态参数 </param>
        public void SetArgs(VeldaFenLockStatusArgs args)
        {
            // Matches InitializeButtons: with the buttons off, they were never created.
            if (!ShowTitleBtns)
            { return; }
            // Exactly one of the lock and unlock buttons is visible at a time; while locked only
            // unlock shows.
            LockBtn.Visibility = args.IsLock ? Visibility.Collapsed : Visibility.Visible;
            UnlockBtn.Visibility = args.IsLock ? Visibility.Visible : Visibility.Collapsed;
            // Refresh is disabled for accounts that are not normal trade accounts.
            RefreshBtn.IsEnabled = args.IsNormalTradeAccount;
        }
        #endregion
    }
}

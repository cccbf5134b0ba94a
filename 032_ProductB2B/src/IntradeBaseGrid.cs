/*
 * Hosts a security grid widget for intraday trade data and turns its data feed on and off as
 * visibility, account, lock and sensitive-information state change. Subclasses supply the feed
 * through three abstract hooks (start, stop and scroll). This class decides when to call them: on
 * becoming visible, on account or strong-refresh events, on visible-row changes and on matching
 * push replies. Showing the control hooks the global protocol events and creates push jobs for
 * SubscribeShareKeys. Hiding it stops those jobs and unhooks the events. For grids that need it, a
 * text overlay covers the grid and stops the feed while sensitive information is hidden.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B
{
    #region IntradeBaseGrid

    abstract class IntradeBaseGrid : WeakEventUserControl
    {
        /// <summary>
        /// Overlay built lazily on the first visibility change and kept for the control's lifetime;
        /// it is shown only while sensitive data is hidden.
        /// </summary>
        protected Grid TipsGridContent;

        public virtual string TradeMenuId
        {
            get { return null; }
        }

        /// <summary>
        /// Reply types that trigger a re-query when pushed; null or empty means no push jobs are
        /// created.
        /// </summary>
        protected virtual string[] SubscribeShareKeys
        {
            get { return null; }
        }

        protected virtual Field[] LocalCalcFields
        {
            get { return null; }
        }

        protected virtual bool NeedHideSensitive
        {
            get { return true; }
        }
        /// <summary>
        /// 添加到可用容器中，如果每个容器都实现自己的滚动请求个数的方法则新增容器后每个容器都调用是不断的扩大当前请求列表
        /// </summary>
        protected List<IntradeDataPushJob> IntradePushJobs { get; } = new List<IntradeDataPushJob>();

        protected TextBlock TipsTextBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };

        protected Widget GridWidget
        {
            get;
        }

        protected Grid MainGrid
        {
            get;
        }
        protected string LoginAccount
        {
            get
            {
                return IntradeState.Current.Account;
            }
        }

        protected bool IsSensitiveHide
        {
            get { return IntradeState.Current.IsSensitiveHide; }
        }

        protected bool IsLock
        {
            get { return IntradeState.Current.IsLock; }
        }

        /// <summary>
        /// Passed to subclass requests. It starts true, is set again on each show and on a forced
        /// strong refresh, and subclasses clear it only after a response that is not bad.
        /// </summary>
        protected bool ForceRefresh { get; set; } = true;

        protected IntradeBaseGrid()
        {
            // Every interface cast below is applied to the widget created for this key, so it must
            // implement each one or the constructor fails with a null reference. LocalCalcFields
            // is a virtual call here and reaches a subclass override before that subclass's
            // constructor body runs.
            GridWidget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            GridWidget.CastGroup = WidgetGroups.InLayout;
            (GridWidget as IFunctionSettable).weldalio_func = weldalio_function.board;
            (GridWidget as ILocalDataChanged).StartDataFeedDelegate += GridStartDataFeedEvent;
            (GridWidget as ILocalDataChanged).StopDataFeedDelegate += GridStopDataFeedEvent;
            (GridWidget as IGridQueryCountSettable).VisibleRowChangedDelegate += GridVisibleRowChangedEvent;
            (GridWidget as ISecurityGridVScrollPositionChanged).VScrollChanged += GridVScrollChangedEvent;
            (GridWidget as IFrozenColumnCountSettable).SetFrozenColumnCount(0);
            (GridWidget as IIntradeLocalDataSettable).LoaclCalcFields = LocalCalcFields;
            (GridWidget as ISecurityGridConfig).FixedFontSizeKey = FontKeys.Smaller;

            this.IsVisibleChanged += GridVisibleChanged;

            MainGrid = new Grid();
            MainGrid.Children.Add(GridWidget);
            Child = MainGrid;
        }

        #region Grid Additional Feature

        /// <summary>
        /// 不可见，请求数量0, 有锁屏，有高敏信息，尚未登录禁止刷行行情，切换主次账户等都需要重置一次
        /// </summary>
        private void GridVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both show and hide. On hide, any refresh it triggers returns early in the
            // querying subclasses because IsActivation is false.
            IntradeGridVisableChanged();

            // Old push jobs are stopped and dropped on every change, so showing the control again
            // subscribes afresh instead of adding a second set.
            IntradePushJobs?.Stop();
            IntradePushJobs.Clear();
            if ((bool)e.NewValue)
            {
                // Global handlers are attached only while visible and removed in the else branch,
                // so a hidden grid ignores account, lock, sensitive and refresh events.
                IntradeProtocol.LockStateChanged += LockStateChangedEvent;
                IntradeProtocol.AccountChanged += IntradeAccontChanged;
                IntradeProtocol.HideSensitiveStateChanged += HideSensitiveStateEvent;
                IntradeProtocol.StrongRefreshed += StrongRefreshedEvent;

                if (SubscribeShareKeys != null && SubscribeShareKeys.Any())
                {
                    var intrade_push_jobs = IntradeProtocol.Current.SubscribeData(SubscribeShareKeys);
                    foreach (var push_job in intrade_push_jobs)
                    {
                        push_job.Pushed += DoSubscribe;
                    }
                    IntradePushJobs.AddRange(intrade_push_jobs);
                }
                ForceRefresh = true;
            }
            else
            {
                IntradeProtocol.AccountChanged -= IntradeAccontChanged;
                IntradeProtocol.LockStateChanged -= LockStateChangedEvent;
                IntradeProtocol.HideSensitiveStateChanged -= HideSensitiveStateEvent;
                IntradeProtocol.StrongRefreshed -= StrongRefreshedEvent;
            }
        }

        /// <summary>
        /// A non-forced refresh restarts the feed with whatever ForceRefresh already holds; a
        /// forced one raises it first.
        /// </summary>
        private void StrongRefreshedEvent(object sender, StrongRefreshedEventArgs e)
        {
            if (e.Force)
            {
                ForceRefresh = true;
            }
            GridRefreshDataFeedEvent();
        }

        protected abstract void GridVScrollChangedEvent(int position, int total_size);

        protected abstract void GridStopDataFeedEvent();

        protected abstract void GridStartDataFeedEvent();

        /// <summary>
        /// On the first call, CreateTipsGrid calls back into this method once TipsGridContent is
        /// set, so the visibility logic and its feed stop or refresh run twice.
        /// </summary>
        private void IntradeGridVisableChanged()
        {
            if (TipsGridContent == null)
            {
                CreateTipsGrid();
            }

            // Only the sensitive flag is tested here, so a lock falls into the else branch; the
            // querying subclasses still skip work through IsActivation, which also checks IsLock.
            if (IsSensitiveHide && NeedHideSensitive)
            {
                TipsTextBlock.set_ui_text("Product.SensitiveHidden");
                TipsGridContent.Visibility = Visibility.Visible;
                GridStopDataFeedEvent();
            }
            else
            {
                //始终屏蔽锁屏界面，也不需要解锁输入密码，谈不上锁屏
                TipsGridContent.Visibility = Visibility.Collapsed;
                GridRefreshDataFeedEvent();
            }
        }

        private void CreateTipsGrid()
        {
            DockPanel tipsContentPanel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            tipsContentPanel.AddChild(TipsTextBlock, Dock.Top);

            TipsGridContent = IntradeUtility.CreateVisualBrushGrid(GridWidget, tipsContentPanel);
            MainGrid.Children.Add(TipsGridContent);
            IntradeGridVisableChanged();
        }

        private void HideSensitiveStateEvent(object sender, HideSensitiveInfoChangedEventArgs e)
        {
            IntradeGridVisableChanged();
        }

        private void LockStateChangedEvent(object sender, LockChangedEventArgs e)
        {
            IntradeGridVisableChanged();
        }

        /// <summary>
        /// Ignores replies with no type, then starts the feed without a stop when the type is one
        /// of SubscribeShareKeys. This handler is attached only to jobs created when those keys
        /// were non-empty.
        /// </summary>
        protected virtual void DoSubscribe(IntradeDataPushJob pushJob, IntradeResponse data_response)
        {
            var intrade_response = data_response?.ResponseReplyData?.Type;
            if (string.IsNullOrEmpty(intrade_response))
            {
                return;
            }
            if (SubscribeShareKeys.Contains(intrade_response) == true)
            {
                GridStartDataFeedEvent();
            }
        }

        protected virtual void GridVisibleRowChangedEvent()
        {
            GridStartDataFeedEvent();
        }

        private void IntradeAccontChanged(object sender, AccountChangedEventArgs e)
        {
            GridRefreshDataFeedEvent();
        }

        protected void GridRefreshDataFeedEvent()
        {
            GridStopDataFeedEvent();
            GridStartDataFeedEvent();
        }

        /// <summary>
        /// True only when the control is visible, sensitive data is not hidden and the screen is
        /// not locked; the subclass queries return without requesting when it is false.
        /// </summary>
        protected bool IsActivation
        {
            get
            {
                if (IsVisible && !IsSensitiveHide && !IsLock)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion Grid Additional Feature
    }
    #endregion IntradeBaseGrid
}

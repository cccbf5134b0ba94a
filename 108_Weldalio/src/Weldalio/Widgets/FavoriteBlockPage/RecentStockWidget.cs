/*
 * Hosts a favorite-style stock grid in a tab container with its header hidden, and keeps that grid
 * pointed at the block the scheme manager selects. The constructor builds one grid for the
 * Blocks.my_recent block. A scheme change is replayed as a SelectChanged event through
 * OnBarEventHander, which reuses or creates the tab whose board type matches the manager's
 * recent_type. _targetRecentWidget tracks the active grid. _dataFeedStarted lets SetTargetWidget
 * re-attach the grid's security handler after a switch, so selections in the grid keep reaching
 * the layout group.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;



namespace Weldalio.Widgets.FavoriteBlockPage
{
    public class RecentStockWidget : Widget
    {
        public override bool isLogicSealMember { get; set; }

        private readonly WidgetContainer _mainTab;
        /// <summary>
        /// Grid whose SecurityInGridChanged events are forwarded; SetTargetWidget replaces it when
        /// another tab becomes active.
        /// </summary>
        private FavoriteStockWidget _targetRecentWidget;
        /// <summary>
        /// Records whether StartDataFeed or StopDataFeed ran last, so a newly targeted grid is
        /// wired up only while the feed runs.
        /// </summary>
        private bool _dataFeedStarted;
        public RecentStockWidget(ViewableModule viewableModule)
        {
            _mainTab = new WidgetContainer();
            // The first grid shows the my_recent block under the manager's favorite_type board
            // type.
            var newWidget = ModuleHost.CreateWidget(WidgetKeys.FavoriteStockWidget) as FavoriteStockWidget;
            newWidget.BoardType = list_head_scheme_manager.instance.favorite_type;
            newWidget.BlockStockId = Blocks.my_recent;
            _targetRecentWidget = newWidget;
            _mainTab.add_tag_and_item("Product.Favorite", newWidget);
            _mainTab.HideHeader();

            // Subscribes to the singleton scheme manager; the subscription is removed on unload
            // and restored on load.
            list_head_scheme_manager.instance.SchemeChanged += OnSchemeChangeHander;
            // HideTabHeader detaches itself after the first Loaded, so header collapsing happens
            // once per instance.
            Loaded += HideTabHeader;
            Loaded += SubscribeScheme;
            Unloaded += UnsubscribeScheme;
            Child = _mainTab;
        }
        /// <summary>
        /// Forwards only the first security in the selection; a null or empty collection, or a
        /// first entry rejected by IsNullOrBad, is ignored.
        /// </summary>
        private void OnSecurityInGridChanged(ICollection<Security> se)
        {
            Security securit = se?.FirstOrDefault();
            if (Security.IsNullOrBad(securit))
            {
                return;
            }
            WeldalioTableHelper.CastSecurityChanged(securit, ParentModuleGroupObject, WidgetGroups.InLayout);
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            _dataFeedStarted = true;
            if (_targetRecentWidget != null)
            {
                // Removing before adding keeps exactly one handler attached even when
                // StartDataFeed runs repeatedly, as it does from SetTargetWidget.
                _targetRecentWidget.SecurityInGridChanged -= OnSecurityInGridChanged;
                _targetRecentWidget.SecurityInGridChanged += OnSecurityInGridChanged;
            }
        }

        public override void StopDataFeed()
        {
            _dataFeedStarted = false;

            if (_targetRecentWidget != null)
            {
                _targetRecentWidget.SecurityInGridChanged -= OnSecurityInGridChanged;
            }
        }
      
        private void OnSchemeChangeHander(object sender, EventArgs e)
        {
            // BeginInvoke defers the tab switch to the UI thread so the manager's event returns
            // first; a widget that is not visible skips the update.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsVisible) return;
                var recentStockWidget = _mainTab.SelectedItem;

                // With nothing selected, falls back to the first tab so that its block id is the
                // one re-applied.
                if (recentStockWidget == null && _mainTab.Items.Count > 0)
                {
                    _mainTab.SelectedIndex = 0;
                    recentStockWidget = _mainTab.SelectedItem;
                }
                if (recentStockWidget != null)
                {
                    var selectedTabItem = recentStockWidget as TabItem;
                    if (selectedTabItem.Content is FavoriteStockWidget fw)
                    {
                        var content = selectedTabItem.Content as FavoriteStockWidget;
                        // Replays the selected grid's current block through the same path a bar
                        // command takes, which selects or creates the tab for the manager's
                        // current recent_type.
                        OnBarEventHander(this, new FavoriteEventArgs() { type = FavoriteCommand.SelectChanged, block = content.BlockStockId });
                    }
                }
            }));
        }
        private void HideTabHeader(object? obj, EventArgs e)
        {
            this.Loaded -= HideTabHeader;
            _mainTab.InnerTab.Items.Cast<TabItem>().ToList().ForEach(t => { t.Visibility = Visibility.Collapsed; });
            _mainTab.InnerTab.SetTabPanelVisible(Visibility.Collapsed);
        }
        private void SubscribeScheme(object? obj, EventArgs e)
        {
            list_head_scheme_manager.instance.SchemeChanged -= OnSchemeChangeHander;
            list_head_scheme_manager.instance.SchemeChanged += OnSchemeChangeHander;
        }
        private void UnsubscribeScheme(object? obj, EventArgs e)
        {
            list_head_scheme_manager.instance.SchemeChanged -= OnSchemeChangeHander;
        }
        private void SetTargetWidget(FavoriteStockWidget widget)
        {
            // The old grid is detached before switching so it stops forwarding selections; the new
            // grid gets the handler only if the feed is running, through StartDataFeed.
            if (_targetRecentWidget != null)
            {
                _targetRecentWidget.SecurityInGridChanged -= OnSecurityInGridChanged;
            }
            _targetRecentWidget = widget;
            if (_dataFeedStarted)
            {
                StartDataFeed();
            }
        }
        private void OnBarEventHander(object? sender, FavoriteEventArgs e)
        {
            if (e.type == FavoriteCommand.SelectChanged)
            {
                var blockStock = e.block;
                // Tabs are matched on board type, not on block: the first tab whose BoardType
                // equals recent_type is reused and only receives the new block id.
                var tabname = list_head_scheme_manager.instance.recent_type;
                foreach (TabItem tabItem in _mainTab.Items)
                {
                    if (tabItem.Content is FavoriteStockWidget)
                    {
                        var tabwidget = tabItem.Content as FavoriteStockWidget;

                        if (tabwidget.BoardType == tabname)
                        {
                            // The previous grid is emptied only when it is a different grid, so
                            // reselecting the active tab keeps its data.
                            if (_targetRecentWidget is not null && _targetRecentWidget != tabwidget)
                            {
                                _targetRecentWidget.EmptyData();
                            }
                            tabItem.IsSelected = true;
                            tabwidget.BlockStockId = blockStock;
                            SetTargetWidget(tabwidget);
                            return;
                        }
                    }
                }
                // No tab matched. For example, if favorite_type differs from recent_type, the
                // first event after construction lands here and adds a second tab; later events
                // reuse that tab.
                var newWidget = ModuleHost.CreateWidget(WidgetKeys.FavoriteStockWidget) as FavoriteStockWidget;
                newWidget.BoardType = tabname;
                newWidget.BlockStockId = blockStock;
                if (_targetRecentWidget is not null)
                {
                    _targetRecentWidget.EmptyData();
                }
                SetTargetWidget(newWidget);
                _mainTab.add_tag_and_item("Common.MyFavourite", newWidget).IsSelected = true;

            }
        }
    }
}

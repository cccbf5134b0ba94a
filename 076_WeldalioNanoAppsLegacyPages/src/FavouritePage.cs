/*
 * Hosts a page built around a draggable, saveable tab strip (MainTab) and lazily builds each tab's
 * content the first time that tab is selected. Keyboard jumps and sub-page path commands pick a
 * tab and, where they can, push the requested block into the widget stored in
 * _favoriteBlockSettable. That field is filled only as a side effect of building the favourite or
 * same-column default layouts, so those jump paths depend on that layout having been built. Tab
 * switches, drags and menu actions send user-action records through SendActionNew. The remaining
 * methods assemble default docking layouts, and each layout's pane tree sets star sizes and plugin
 * widgets for its anchorables.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Interface;
using Weldalio.LayoutManager.Layout;
using Weldalio.Plugin.Settings;
using Weldalio.Plugins;
using Weldalio.Plugin.Interface;
using Weldalio.DataModel.Business.Foundation;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Managers;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;

using Weldalio.CompositeControl;
using Weldalio.Table.BaseModel;

using Weldalio.Sdk.ModuleModel;

using Weldalio.Widgets;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using PageNames = Weldalio.Context.Misc.PageNames;


namespace Weldalio.NanoApps.LegacyPages
{
    public partial class FavouritePage : WidgetLayout,IChangePageShowTab,IMcpCapabilityProvider, IClawBasePage
    {
        /// <summary>
        /// Tab name keys used to look up tabs in MainTab through FindTabItemByName; Favorite is
        /// also the DockingName that GetDockingManager matches.
        /// </summary>
        private static class DragTabMap
        {
            public const string Favorite = "Favorite";  //自选
            public const string StrageItem = "StrageItem";  //板块方案
            public const string InterlligentGroupingItem = "InterlligentGroupingItem";  //智能分组
            public const string BlockSameColItem = "BlockSameColItem";  //板块同列
            public const string LimitUpAnalyseItem = "LimitUpAnalyseItem";  //打板分析
            public const string LimitUpReviewItem = "LimitUpReviewItem";  //涨停复盘
            public const string MarketCloudMapItem = "MarketCloudMapItem";    // 大盘云图
            public const string Recent = "Recent";    // 最近浏览
            public const string MarketView = "MarketView";  //市场总览
            public const string HSJ = "HSJ";  //回时间
            public const string HotBlock = "HotBlock";    //热点板块
            public const string SsHk = "SsHk";  //沪深港通
            public const string LeftLHB = "LeftLHB";  //龙虎榜
            public const string WZMM = "WZMM";  //五周买卖
            public const string HkHome = "HkHome";
            public const string AllHK = "AllHK";
            public const string UsaHome = "UsaHome";
            public const string AllUsa = "AllUsa";
            public const string AuctionInitiative = "AuctionInitiative"; // 竞价先机
        }

        /// <summary>
        /// Classifies a BlockThirdBar's Tag in ThirdBarBarRadioChanged; only Widget causes the
        /// chosen block to be forwarded.
        /// </summary>
        private enum BarTagType
        {
            None,
            Widget,
            HotBlockPage,
        }

        /// <summary>
        /// The last tab reported by Main_tab_SelectionChanged; it changes only while the page is
        /// visible, so it can lag behind MainTab.SelectedItem after switches made while hidden.
        /// </summary>
        private DragTabItem selectedDragTab = null;

        /// <summary>
        /// Fixed 500-pixel width for the right column, used when MakeLayout splits the layouter and
        /// again when InitMiniChartGroupStatus shows the mini chart column.
        /// </summary>
        private readonly GridLength rightColumnLength = new GridLength(500);
        /// <summary>
        /// Searched by GetDockingManager by DockingName; CreateCustomDockingPage returns its
        /// managers and does not add them here itself.
        /// </summary>
        private readonly List<PluginDockingManager> dockingManagers = new List<PluginDockingManager>(); 

        /// <summary>
        /// A 14x14 tip icon placed at the right of the tab strip by InitUI; clicking it opens a
        /// help web window.
        /// </summary>
        private readonly WeldalioIcon _emptyAsk = new WeldalioIcon()
        {
            Width = 14,
            Height = 14,
            HideStatus = true,
            ImagePath = Resource.pack("DragTabResource/tip.png"),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        /// <summary>
        /// 板块方案
        /// </summary>
        private BlockStragePage _BlockStrageControl;
        /// <summary>
        /// Set when CreateDefaultFavoriteDockingManager or CreateDefaultSameColDockingManager
        /// builds a first widget that implements the interface, so the most recently built of those
        /// layouts wins; null until then, and every reader checks for null.
        /// </summary>
        private IFavoriteBlockSettable _favoriteBlockSettable;

        private readonly List<FrameworkElement> _moduleGroupsManager;

        /// <summary>
        /// Page name used by the IClawBasePage side of this page.
        /// </summary>
        public string ClawPageName { get; set; }
        /// <summary>
        /// The tab control that InitUI installs as this page's Child; all tab lookups, selection
        /// and save handling go through it.
        /// </summary>
        public SetableDragControl MainTab { get; set; }
        /// <summary>
        /// Prefix that marks a tab's QuoteName as a claw entry; it must be set before InitUI or any
        /// remove/delete runs, because StartsWith throws on a null argument.
        /// </summary>
        public string ClawEntryPrefix { get; set; }

        /// <summary>
        /// Runs one time: it unhooks itself, builds content for the tab that is selected at load,
        /// and only then attaches the tab event handlers.
        /// </summary>
        private void FavouritePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching here keeps a later reload of the page from attaching the tab handlers a
            // second time.
            this.Loaded -= new RoutedEventHandler(FavouritePage_Loaded);
            var selectNode = MainTab.SelectedItem as SaveableDragTabItem;
            // If the selected item is not a SaveableDragTabItem, or nothing is selected, no
            // content is built here; content then waits for the first SelectionChanged.
            if (selectNode != null)
            {
                BratenorData.SetCurPath(ePageNodeLevel.Level1, selectNode.Header.ToString(), false);
                CreateTabItemContentByKey(selectNode);
            }
            // Because this is attached after the initial content is built, the initial selection
            // sends no tab-switch action.
            MainTab.SelectionChanged += Main_tab_SelectionChanged;
            MainTab.OnItemMoved += new EventHandler<DragTabItemEventArgs>(Main_tab_OnItemMoved);
            MainTab.OnRemoveItem += new EventHandler<DragTabItemEventArgs>(Main_tab_OnRemoveItem);
            MainTab.OnDeleteItem += new EventHandler<DragTabItemEventArgs>(OnDeleteItem);
        }

        /// <summary>
        /// Tab delete from the tab strip; it shares its handling with hide and differs only by the
        /// operation label in the menu action.
        /// </summary>
        private void OnDeleteItem(object sender, DragTabItemEventArgs e)
        {
            OnRemoveOrDeleteItem(sender, e, "删除");
        }

        /// <summary>
        /// Tab hide from the tab strip; handled like delete, but logged with the hide label.
        /// </summary>
        private void Main_tab_OnRemoveItem(object sender, DragTabItemEventArgs e)
        {
            OnRemoveOrDeleteItem(sender, e, "隐藏");
        }

        /// <summary>
        /// For claw-entry tabs it first tears down the preview and widget container keyed by the
        /// QuoteName minus the prefix, then for every tab it reports the operation as a menu action
        /// built from the header.
        /// </summary>
        private void OnRemoveOrDeleteItem(object sender, DragTabItemEventArgs e, string operation)
        {
            var tabItem = e.DragTabItem;
            var saveableTabItem = tabItem as SaveableDragTabItem;
            // Only saveable tabs whose QuoteName starts with ClawEntryPrefix are claw entries; for
            // a prefix P and QuoteName P+id, the Substring calls below yield id.
            if (saveableTabItem != null && saveableTabItem.QuoteName.StartsWith(ClawEntryPrefix))
            {
                // The same stripped id is passed to RemovePreviewClaw and to RemoveContainer, so
                // both must key their entries by the id without the prefix.
                WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().RemovePreviewClaw(saveableTabItem.QuoteName.Substring(ClawEntryPrefix.Length));
                Singleton<LumiWidgetContainerManager>.GetInstance().RemoveContainer(saveableTabItem.QuoteName.Substring(ClawEntryPrefix.Length));
                // Action record for the claw removal, carrying the delete label and the tab's
                // FullName no matter which operation fired.
                WeldalioBratenor.Current.SendActionNew(
                   29806,
                   WeldalioBratenor.NoneKey,
                   WeldalioBratenor.LeftButtonDown,
                   new[] { "删除", saveableTabItem.FullName });
            }
            // Header must be non-null here; the string is reused both as the page name and inside
            // the menu item text, e.g. header H with the hide label gives the label, a space, H,
            // and the page suffix.
            var tabName = tabItem.Header.ToString();
            PageMenuItemClickWeldalioBratenor(tabName, $"{operation} {tabName} 页面");
        }

        /// <summary>
        /// Handles a keyboard jump and returns true when this page consumed it; codes are checked
        /// in a fixed order: "06", then "102", then a market containing "SPECIAL".
        /// </summary>
        public virtual bool ChangePageShowTab(KeyboardElfResultCastArgs args)
        {
            // The code is compared as a string, so "06" matches only that exact text and not a
            // numeric 6.
            var code = args.new_security.Code.ToString();
            // Code "06" always switches to the Favorite tab and returns true, even when the block
            // is bad or no favourite widget exists yet.
            if (code == "06")
            {
                this.MainTab.SelectedItem = this.MainTab.FindTabItemByName(DragTabMap.Favorite);
                this.MainTab.Focus();

                // The block is pushed only when it is valid and the favourite widget has been
                // built.
                if (!args.block.IsBad && this._favoriteBlockSettable != null)
                {
                    this._favoriteBlockSettable.SelectedBlock(args.block);
                }

                // Returning true here means the "102" and market checks are never reached for this
                // code.
                return true;
            }

            // The strategy tab is looked up before the code check; if it is absent, code "102"
            // falls through to the market check.
            var strageItem = this.MainTab.FindTabItemByName(DragTabMap.StrageItem);
            if (code == "102" && strageItem != null)
            {
                this.MainTab.SelectedItem = strageItem;

                //设置板块定义系数标签文案项
                foreach (var fsettable in LogicTreeHelpers.FindLogicChildren<INewStrategySettable>(this))
                {
                    // The search starts at this page, so the page itself is skipped in case it
                    // implements the interface.
                    if (this != fsettable)
                    {
                        fsettable.SetNewStrategyBtnMsg = "九转序列买入结构";
                    }
                }

                this.MainTab.Focus();
                return true;
            }
            

            // Any market whose text contains "SPECIAL" switches to the Favorite tab, but returns
            // true only if a block was handed over; otherwise the tab still changes and false is
            // returned.
            if (args.new_security.Market.ToString().Contains("SPECIAL"))
            {
                this.MainTab.SelectedItem = this.MainTab.FindTabItemByName(DragTabMap.Favorite);
                this.MainTab.Focus();

                if (!args.block.IsBad && this._favoriteBlockSettable != null)
                {
                    this._favoriteBlockSettable.SelectedBlock(args.block);
                    return true;
                }
            }

            // False lets the caller handle the jump elsewhere.
            return false;
        }

        /// <summary>
        /// Forwards the previous security to the shared custom widget settings box and does not
        /// call the base implementation.
        /// </summary>
        public override void on_security_changed(Core.Security old_security)
        {
            CustomPageManager.Instance.CustomWidgetSettingBox.SetSecurity(old_security);
        }

        /// <summary>
        /// Wiring order matters: the save handler and claw extensions hook up before MainTab.Init,
        /// claw tabs are adjusted after Init, and only then does the strip become the page's Child
        /// and get a default selection.
        /// </summary>
        private void InitUI()
        {
            // The tip icon is added to the strip's right side before Init, so it is in place when
            // the tabs are built.
            MainTab.AddToRight(this._emptyAsk);
            MainTab.SaveSettingHandle += Main_tab_SaveSettingHandle;
            // Lets the claw base page logic attach itself to this page before the tabs are
            // initialised.
            ClawBasePageExtensions.Init(this);

            // The debug window event is delivered on the UI thread, so its handler can touch
            // controls directly.
            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent, ThreadOption.UIThread);
            // Tab items come into being here; SettingTabItem below needs them present.
            MainTab.Init();
            // Clears ResetEnable on the claw-entry tabs.
            SettingTabItem();
            this.Child = this.MainTab;
            // When Init restored no selection but tabs exist, index 0 is selected and its content
            // built explicitly, since the SelectionChanged handler is attached only later in
            // FavouritePage_Loaded.
            if (MainTab.SelectedItem == null)
            {
                // The null-conditional count treats a missing Items collection like an empty one,
                // leaving nothing selected.
                if (MainTab.Items?.Count > 0)
                {
                    MainTab.SelectedIndex = 0;
                    CreateTabItemContentByKey(MainTab.SelectedItem as SaveableDragTabItem);
                }
            }

            // 最后一个方块的跳转事件
            this._emptyAsk.PreviewMouseLeftButtonDown += (s, e) =>
            {
                // Opens a 950 by 700 web window; the null-conditional Show skips display when no
                // window is returned.
                WebWindowControl.OpenWebWindow(WebKeys.CircleArticle, "https://community.example/pid_000000.shtml", string.Empty, 950, 700)?.Show();
            };
        }

        /// <summary>
        /// Claw-entry tabs get ResetEnable cleared; other tabs keep whatever value they already
        /// have.
        /// </summary>
        private void SettingTabItem()
        {
            foreach (var item in MainTab.SaveableDragTabItems)
            {
                // Uses the same prefix test as OnRemoveOrDeleteItem, so ClawEntryPrefix must
                // already be set.
                if (item.QuoteName.StartsWith(ClawEntryPrefix))
                {
                    item.ResetEnable = false;
                }
            }
        }

        /// <summary>
        /// After each settings save, claw tabs are re-flagged and, if the save left nothing
        /// selected, the Favorite tab is selected; if no Favorite tab exists, the selection stays
        /// null.
        /// </summary>
        private void Main_tab_SaveSettingHandle()
        {
            SettingTabItem();

            // This fallback runs only when nothing is selected; an existing selection is kept.
            if (MainTab.SelectedItem == null)
            {
                var tabItem = MainTab.FindTabItemByName(DragTabMap.Favorite);
                MainTab.SelectedItem = tabItem;
            }
        }


        /// <summary>
        /// Builds content lazily for the newly selected tab, then reports the switch as a user
        /// action when the page is visible and the tab differs from the last reported one.
        /// </summary>
        private void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabItem = MainTab.SelectedItem as SaveableDragTabItem;
            // Content is created only once per tab; tabs that already have content skip both the
            // path update and the build.
            if (tabItem != null && tabItem.Content == null)
            {
                // The path holds the header of the newly selected tab.
                BratenorData.SetCurPath(ePageNodeLevel.Level1, tabItem.Header?.ToString(), false);
                CreateTabItemContentByKey(tabItem);
            }
            // Switches made while hidden are not reported, and selectedDragTab keeps its old
            // value: if A was tracked, a hidden switch to B followed by a visible switch to C
            // reports A to C.
            if (this.IsVisible)
            {
                var curDragTabItem = this.MainTab.SelectedItem as SaveableDragTabItem;
                // Reselecting the same tab, or a non-saveable item, sends nothing.
                if (curDragTabItem != null && curDragTabItem != this.selectedDragTab)
                {
                    var lastTabHeader = this.selectedDragTab?.Header;
                    // On the first reported switch there is no previous tab, so an empty label is
                    // pushed.
                    var logLabel = lastTabHeader != null ? $"自选 Tab 切换：{this.selectedDragTab.Header} -> {curDragTabItem.Header}" : "";
                    // The tracker is updated before the action is sent, so the action carries the
                    // new tab's header.
                    this.selectedDragTab = curDragTabItem;
                    WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "自选", this.selectedDragTab.Header.ToString() });
                    // Pushes the switch label to the client context manager with no extra data.
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(logLabel, null);
                }
            }
        }


        /// <summary>
        /// Writes a performance log line with the current ActualHeight on every render pass, not
        /// only the first.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            Logger.PerformanceOutput($"触发 FavouritePage 加载完毕事件,控件高度{this.ActualHeight}");
        }

        /// <summary>
        /// Reloads board-type widgets under MainTab whose head group is a self-stock board type,
        /// using that group's current item definitions.
        /// </summary>
        private void OnSchemeContentChanged(object obj, EventArgs e)
        {
            foreach (var fsettable in LogicTreeHelpers.FindLogicWigetChildren<IBoardTypeSettable>(this.MainTab))
            {
                GridIdentity bordtype = fsettable.GetBordType();
                // Widgets with no board type, or with a board type outside the self-stock groups,
                // are left alone.
                if (bordtype != null && list_head_scheme_manager.instance.IsSelfStockBoardType(bordtype.HeadGroupUniqueID))
                {
                    var list = list_head_scheme_manager.instance.GetItemsDefs(bordtype.HeadGroupUniqueID);
                    // Only lists with more than two definitions trigger a reload; a null list or
                    // one with two or fewer entries is skipped.
                    if (list != null && list.Count > 2)
                    {
                        fsettable.ReloadedType(bordtype, list.ToArray(), "reset");
                    }
                }
            }
        }

        /// <summary>
        /// Creates a docking manager with the given name and wires its layout edit events before
        /// Init, so edits raised during Init already reach this page.
        /// </summary>
        private PluginDockingManager CreateCustomDockingPage(string dockingName, Func<LayoutPanel> defaultDockingCreateHandler)
        {
            var dockingManager = new PluginDockingManager(dockingName);
            // Editing shows the tab's state logo and finished editing hides it; see the handlers
            // in the PluginDockingManager events region.
            dockingManager.LayoutEditting += FavoriteManager_LayoutEditting;
            dockingManager.LayoutEditted += FavoriteManager_LayoutEditted;
            // The handler is passed along rather than called here; it is the source of the default
            // LayoutPanel.
            dockingManager.Init(defaultDockingCreateHandler);
            return dockingManager;
        }

        /// <summary>
        /// Idempotent: a tab that already has content is left untouched, so the Loaded, InitUI and
        /// SelectionChanged callers cannot build it twice.
        /// </summary>
        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            // The Content check is the only guard against duplicate builds; clearing a tab's
            // Content makes the next call rebuild it.
            if (dragTabItem.Content != null)
            {
                return;
            }
            var quoteName = dragTabItem.QuoteName;
            FrameworkElement content = CreateTabItemContent(quoteName, dragTabItem);
            dragTabItem.Content = content;
        }

        /// <summary>
        /// One-shot handler for a docking manager's Loaded event; non-DockingManager senders are
        /// ignored.
        /// </summary>
        private void DockingManager_Loaded(object sender, RoutedEventArgs e)
        {
            var dockingManager = sender as DockingManager;
            if (dockingManager != null)
            {
                // Detaching first keeps later reloads of the same manager from re-raising the
                // event.
                dockingManager.Loaded -= DockingManager_Loaded;
                // If recommendations are already open, OpenStateChanged is re-raised with this
                // page as sender; when they are closed nothing is raised.
                if (SelfStockRecommendMng.Instance.IsOpen)
                {
                    SelfStockRecommendMng.Instance.OpenStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #region 创建 自选 页的内容
        /// <summary>
        /// Returns null when the key has no entry in BratenorData.PathNodes; the path info travels in
        /// Tag.
        /// </summary>
        public static TabItem CreateTabItem(string tagNameKey)
        {
            // Only keys present in PathNodes get a tab; for any other key the method builds
            // nothing.
            Info info;
            if (BratenorData.PathNodes.TryGetValue(tagNameKey, out info))
            {
                TabItem tabItem = new TabItem();
                tabItem.Tag = info;
                tabItem.SetResourceReference(Control.FontSizeProperty, FontKeys.Small);
                // The key doubles as the header text, and the font size is bound as a resource
                // reference, so it follows later changes to the Small font resource.
                tabItem.set_header_text(tagNameKey);
                return tabItem;
            }
            return null;
        }

        /// <summary>
        /// Shows or hides the layouter's second child cell and sizes the grid's last column to
        /// match: 500 pixels when shown, 0 when hidden.
        /// </summary>
        private void InitMiniChartGroupStatus(RecursiveLayouter recursiveLayouter, bool status)
        {
            if (status)
            {
                recursiveLayouter.ChildCell_1.Visibility = Visibility.Visible;
                // Assumes the grid has at least one column, as Last throws on an empty collection.
                recursiveLayouter.ActualGrid.ColumnDefinitions.Last().Width = this.rightColumnLength;
                return;
            }

            recursiveLayouter.ChildCell_1.Visibility = Visibility.Collapsed;
            // Collapsing the cell alone would leave empty space, so the column width is also set
            // to zero.
            recursiveLayouter.ActualGrid.ColumnDefinitions.Last().Width = new GridLength(0);
        }

        /// <summary>
        /// Builds a security grid widget for a board type and sets its default sort field and
        /// order.
        /// </summary>
        private static Widget CreateSecurityGridByCollectionId(GridBoardTypes type, QuoteField field, SortOrder order, bool needGridHead = true)
        {
            Widget widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            if (needGridHead)
            {
                (widget as IFunctionSettable).weldalio_func = weldalio_function.KeyCode;
            }
            // Marks the widget as part of a layout before its board type and sort defaults are
            // applied.
            widget.CastGroup = WidgetGroups.InLayout;
            (widget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(type, string.Empty));
            (widget as IBoardTypeSettable).SetDefaultFields((Field)field, order);
            (widget as IFunctionSettable).weldalio_func = weldalio_function.Ranking;

            return widget;
        }

        /// <summary>
        /// Forwards the block chosen on a third-level block bar to the widget stored in the bar's
        /// Tag.
        /// </summary>
        private void ThirdBarBarRadioChanged(object sender, BarEventArgs e)
        {
            BarEventArgs args = e as BarEventArgs;

            var thirdBar = sender as BlockThirdBar;
            var tagType = BarTagType.None;
            // Only a Widget tag is handled; any other tag, or a null tag, leaves tagType at None
            // and nothing is forwarded.
            if (thirdBar.Tag is Widget)
            {
                tagType = BarTagType.Widget;
            }

            // Starts from the bad block, so commands other than the five handled below forward
            // Blocks.bad to the widget.
            Block block = Blocks.bad;
            // Arrow and shift commands, and the radio change below, all take the block carried in
            // the event arguments.
            if (args.type == BlockBarCommand.UP
                || args.type == BlockBarCommand.DOWN
                || args.type == BlockBarCommand.SHIFT_LEFT
                || args.type == BlockBarCommand.SHIFT_RIGHT)
            {
                block = args.block;
            }
            else if (args.type == BlockBarCommand.RADIO_CHANGED)
            {
                block = args.block;
            }


            // The tag is cast to IBlockSettable, so a Widget tag is expected to implement that
            // interface.
            if (tagType.Equals(BarTagType.Widget))
            {
                (thirdBar.Tag as IBlockSettable).Block = block;
            }
        }

        /// <summary>
        /// 创建左右 页面
        /// </summary>
        /// <param name="bar"></param>
        /// <param name="ment"></param>
        /// <returns></returns>
        private DockPanel MakePanle(BlockThirdBar bar, UIElement ment)
        {
            // Both children dock to the top and LastChildFill is on, so the bar keeps its own
            // height and the second element fills the remaining space.
            DockPanel dp = new DockPanel() { LastChildFill = true, Margin = new Thickness(0, 0, 0, 0) };
            dp.AddChild(bar, Dock.Top);
            dp.AddChild(ment, Dock.Top);

            return dp;
        }

        /// <summary>
        /// 创建多方块 板块页面
        /// </summary>
        /// <param name="wid"></param>
        /// <returns></returns>
        private RecursiveLayouter MakeLayout(UIElement wid, Widget chart1, Widget chart2)
        {
            // Each chart sits in its own container with a visible header and empty title texts.
            WidgetContainer container1 = new WidgetContainer();
            container1.HideHeader(false);
            container1.SetSingleWidget(chart1, "", "", Visibility.Visible);

            WidgetContainer container2 = new WidgetContainer();
            container2.HideHeader(false);
            container2.SetSingleWidget(chart2, "", "", Visibility.Visible);

            RecursiveLayouter layouter = new RecursiveLayouter();
            // Splits the layouter into a star-sized child and a 500-pixel child; index 0 takes wid
            // and index 1 is split further.
            List<RecursiveLayouter> layouters = layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), rightColumnLength, 0, 0);

            //右边栏
            RecursiveLayouter rightLayouter = layouters[0];

            //页面主体
            List<RecursiveLayouter> cells = layouters[1].DivideToChildsAverage(Dock.Top);
            // DivideToChildsAverage gives the two cells equal heights, so chart1 goes on top and
            // chart2 below, each with half of the main area.
            RecursiveLayouter leftLayouter = cells[0];
            RecursiveLayouter insideLayouter = cells[1];

            // wid goes into the layouter that InitMiniChartGroupStatus later shows or collapses
            // through ChildCell_1 and the last column.
            rightLayouter.SetContent(wid);
            leftLayouter.SetContent(container1);
            insideLayouter.SetContent(container2);

            return layouter;
        }

        /// <summary>
        /// 创建最简版右边小图
        /// </summary>
        /// <returns></returns>
        private Widget MakeTrendSimple()
        {
            // Builds the chart through Helpers with a top bar style.
            Widget widget = Helpers.MakeChartNumber01(ChartGroupBarTypes.TopBar);
            return widget;
        }

        /// <summary>
        /// 创建最简版右边小图
        /// </summary>
        /// <returns></returns>
        private Widget MakeCandleSimple()
        {
            // Same as MakeTrendSimple, but built by the second chart helper.
            Widget widget = Helpers.MakeChartNumber02(ChartGroupBarTypes.TopBar);
            return widget;
        }
        #endregion

        #region 函数类
        private void Main_tab_OnItemMoved(object sender, DragTabItemEventArgs e)
        {
            //拖动一次必然调这个方法2次，第一次是创建一个临时DragTab，第二次交换，两个操作带来4次Header_SelectionChanged事件
            var tabItem = e.DragTabItem;
            // Because a drag calls this twice, each drag produces two shift actions, each carrying
            // the header of the tab in the event.
            WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new[] { "自选", tabItem.Header.ToString(), "平移" });
        }

        /// <summary>
        /// Sends a tab menu action whose payload is the fixed page label, the page name, a menu
        /// marker and the item text, in that order.
        /// </summary>
        private void PageMenuItemClickWeldalioBratenor(string pageName, string menuItemName)
        {
            WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "自选", pageName, "菜单", menuItemName });
        }
        #endregion

        #region PluginDockingManager 事件

        /// <summary>
        /// Hides the tab's state logo once a layout edit ends, but only while the page is visible;
        /// edits that finish while hidden leave the logo showing.
        /// </summary>
        private void FavoriteManager_LayoutEditted(object sender, EventArgs e)
        {
            var dockingManager = sender as PluginDockingManager;
            if (dockingManager != null && this.IsVisible)
            {
                // Dispatcher.Invoke runs the update synchronously on the UI thread, so the event
                // may be raised from another thread.
                Dispatcher.Invoke(() =>
                {
                    // Works only when the manager's direct parent is a DragTabItem; other parents
                    // are skipped.
                    if(dockingManager.Parent is DragTabItem dragTabItem)
                    {
                        dragTabItem.SetStateLogoVisible(Visibility.Collapsed);
                    }
                });
            }
        }

        /// <summary>
        /// Shows the tab's state logo while a layout is being edited; unlike the finished-edit
        /// handler it does not check visibility and runs on the caller's thread.
        /// </summary>
        private void FavoriteManager_LayoutEditting(object sender, EventArgs e)
        {
            var dockingManager = sender as PluginDockingManager;
            if (dockingManager != null)
            {
                if (dockingManager.Parent is DragTabItem dragTabItem)
                {
                    dragTabItem.SetStateLogoVisible(Visibility.Visible);
                }
            }
        }
        #endregion

        #region 布局
        /// <summary>
        /// Both public factories build the same three-column layout and differ only in the plugin
        /// identifier passed to the second anchorable.
        /// </summary>
        public static LayoutPanel CreateChinaMarketABlockManager()
        {
            return CreateDefaultABlockDockingManager("96AF6949-751C-4407-8108-185C79BE969A");
        }
        public static LayoutPanel CreateFavouriateABlockManager()
        {
            return CreateDefaultABlockDockingManager("D8B1E27E-81B3-459E-8629-152CF32E7503");
        }

        /// <summary>
        /// Horizontal layout of three columns: a two-tab pane, then two vertical groups that each
        /// hold two mini chart panes, except that the last group's top pane holds an introduction
        /// widget.
        /// </summary>
        public static LayoutPanel CreateDefaultABlockDockingManager(string pluginGuid)
        {
            var layoutPanel = new LayoutPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            // The root takes the whole docking area; the child columns then share its width in
            // proportion to their star values.
            layoutPanel.DockWidth = new GridLength(100, GridUnitType.Star);
            layoutPanel.DockHeight = new GridLength(100, GridUnitType.Star);

            var firstPane = new LayoutAnchorablePane();
            // Column weights are 762, 420 and 228 out of 1410, so the first column gets about 54
            // percent of the width, the second about 30 and the third about 16.
            firstPane.DockWidth = new GridLength(762, GridUnitType.Star);
            firstPane.DockHeight = new GridLength(844, GridUnitType.Star);
            // files view
            var pageFirstAnchorable = new LayoutAnchorable();
            pageFirstAnchorable.AutoHideMinWidth = 100;
            pageFirstAnchorable.AutoHideMinHeight = 100;
            pageFirstAnchorable.IsSelected = true;
            pageFirstAnchorable.ContentId = "HotBlockMT";
            pageFirstAnchorable.FloatingLeft = 1464;
            pageFirstAnchorable.FloatingTop = 578;
            pageFirstAnchorable.FloatingWidth = 1440;
            pageFirstAnchorable.FloatingHeight = 759;
            // Marks this anchorable as the layout's default one; the second anchorable in the same
            // pane does not set the flag.
            pageFirstAnchorable.IsDefault = true;
            var fileContent1 = PluginHelps.CreateCustomWidget(pageFirstAnchorable.ContentId, pageFirstAnchorable, null);
            pageFirstAnchorable.Content = fileContent1;
            var pageSecondAnchorable = new LayoutAnchorable();
            pageSecondAnchorable.AutoHideMinWidth = 100;
            pageSecondAnchorable.AutoHideMinHeight = 100;
            pageSecondAnchorable.IsSelected = false;
            pageSecondAnchorable.ContentId = "BlockRotationMT";
            pageSecondAnchorable.FloatingLeft = 1464;
            pageSecondAnchorable.FloatingTop = 578;
            pageSecondAnchorable.FloatingWidth = 1440;
            pageSecondAnchorable.FloatingHeight = 759;
            // Only the second anchorable carries the caller's plugin identifier.
            pageSecondAnchorable.PluginGuid = pluginGuid;
            var fileContent2 = PluginHelps.CreateCustomWidget(pageSecondAnchorable.ContentId, pageSecondAnchorable, null);
            pageSecondAnchorable.Content = fileContent2;
            firstPane.Children.Add(pageFirstAnchorable);
            firstPane.Children.Add(pageSecondAnchorable);
            // The first widget is cast to HotBlockMTPlugin and its subtitle bar group is set to
            // Group2 and saved, so the widget created for this content id must be that plugin
            // type.
            var hotBlockPlugin = fileContent1 as HotBlockMTPlugin;
            hotBlockPlugin.MTOptions.GeneralSettings.StockSubTitleBarSettings.PluginGroupID = PluginGroupIDs.Group2;
            hotBlockPlugin.SaveSettings();

            var secondPaneGroup = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            // Inside this group the two panes both have height 422, so they split the column's
            // height equally.
            secondPaneGroup.DockWidth = new GridLength(420, GridUnitType.Star);
            secondPaneGroup.DockHeight = new GridLength(100, GridUnitType.Star);
            var secondPane1 = new LayoutAnchorablePane();
            secondPane1.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPane1.DockHeight = new GridLength(422, GridUnitType.Star);
            // secondCamera1View
            var anchorable1 = new LayoutAnchorable();
            anchorable1.AutoHideMinWidth = 100;
            anchorable1.AutoHideMinHeight = 100;
            anchorable1.IsSelected = true;
            anchorable1.ContentId = "MiniChartGroupMT";
            anchorable1.FloatingLeft = 1464;
            anchorable1.FloatingTop = 578;
            anchorable1.FloatingWidth = 1440;
            anchorable1.FloatingHeight = 759;
            // The first mini chart group keeps the group the helper gives it; the second and third
            // set Group2 before saving.
            var minichartWidget = PluginHelps.CreateCustomMinichartGroupWidget(anchorable1, null, true) as MiniChartGroupMTPlugin;
            anchorable1.Content = minichartWidget;
            secondPane1.Children.Add(anchorable1);

            var secondPane2 = new LayoutAnchorablePane();
            secondPane2.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPane2.DockHeight = new GridLength(422, GridUnitType.Star);
            // secondCamera2View
            var anchorable2 = new LayoutAnchorable();
            anchorable2.AutoHideMinWidth = 100;
            anchorable2.AutoHideMinHeight = 100;
            anchorable2.IsSelected = true;
            anchorable2.ContentId = "MiniChartGroupMT";
            anchorable2.FloatingLeft = 1464;
            anchorable2.FloatingTop = 578;
            anchorable2.FloatingWidth = 1440;
            anchorable2.FloatingHeight = 759;
            var minichartWidget2 = PluginHelps.CreateCustomMinichartGroupWidget(anchorable2, null, true) as MiniChartGroupMTPlugin;
            // Setting the group before SaveSettings and SaveConfig keeps Group2 in the persisted
            // state.
            minichartWidget2.MTOptions.GeneralSettings.PluginGroupID = PluginGroupIDs.Group2;
            minichartWidget2.SaveSettings();
            minichartWidget2.SaveConfig();
            anchorable2.Content = minichartWidget2;
            secondPane2.Children.Add(anchorable2);
            secondPaneGroup.Children.Add(secondPane1);
            secondPaneGroup.Children.Add(secondPane2);

            var thirdPaneGroup = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            // The two panes in this group also have equal heights of 422, so each gets half of the
            // column.
            thirdPaneGroup.DockWidth = new GridLength(228, GridUnitType.Star);
            thirdPaneGroup.DockHeight = new GridLength(100, GridUnitType.Star);
            var thirdPane1 = new LayoutAnchorablePane();
            thirdPane1.DockWidth = new GridLength(100, GridUnitType.Star);
            thirdPane1.DockHeight = new GridLength(422, GridUnitType.Star);
            // thirdCamera1View
            var anchorable11 = new LayoutAnchorable();
            anchorable11.AutoHideMinWidth = 100;
            anchorable11.AutoHideMinHeight = 100;
            anchorable11.IsSelected = true;
            anchorable11.ContentId = "BlockIntroductionMT";
            anchorable11.FloatingLeft = 1464;
            anchorable11.FloatingTop = 578;
            anchorable11.FloatingWidth = 1440;
            anchorable11.FloatingHeight = 759;
            var blockIntroductionWidget = PluginHelps.CreateCustomWidget(anchorable11.ContentId, anchorable11, null);
            anchorable11.Content = blockIntroductionWidget;
            thirdPane1.Children.Add(anchorable11);

            var thirdPane2 = new LayoutAnchorablePane();
            thirdPane2.DockWidth = new GridLength(100, GridUnitType.Star);
            thirdPane2.DockHeight = new GridLength(422, GridUnitType.Star);
            // thirdCamera2View
            var anchorable22 = new LayoutAnchorable();
            anchorable22.AutoHideMinWidth = 100;
            anchorable22.AutoHideMinHeight = 100;
            anchorable22.IsSelected = true;
            anchorable22.ContentId = "MiniChartGroupMT";
            anchorable22.FloatingLeft = 1464;
            anchorable22.FloatingTop = 578;
            anchorable22.FloatingWidth = 1440;
            anchorable22.FloatingHeight = 759;
            // This mini chart group is created with the flag false, unlike the other two in this
            // layout.
            var minichartWidget22 = PluginHelps.CreateCustomMinichartGroupWidget(anchorable22, null, false) as MiniChartGroupMTPlugin;
            anchorable22.Content = minichartWidget22;
            thirdPane2.Children.Add(anchorable22);
            // The group is assigned before the save calls, so the saved config carries Group2.
            minichartWidget22.MTOptions.GeneralSettings.PluginGroupID = PluginGroupIDs.Group2;
            minichartWidget22?.SaveConfig();
            minichartWidget22.SaveSettings();
            thirdPaneGroup.Children.Add(thirdPane1);
            thirdPaneGroup.Children.Add(thirdPane2);

            // Columns are added left to right in this order, which fixes their on-screen order.
            layoutPanel.Children.Add(firstPane);
            layoutPanel.Children.Add(secondPaneGroup);
            layoutPanel.Children.Add(thirdPaneGroup);

            return layoutPanel;
        }

        /// <summary>
        /// Two columns with weights 100 and 40, so the same-column widget takes about 71 percent of
        /// the width and two stacked mini charts share the rest.
        /// </summary>
        private LayoutPanel CreateDefaultSameColDockingManager()
        {
            var layoutPanel = new LayoutPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            layoutPanel.DockWidth = new GridLength(100, GridUnitType.Star);
            layoutPanel.DockHeight = new GridLength(100, GridUnitType.Star);

            var firstPane = new LayoutAnchorablePane();
            // The 433 height has no effect on its own; within the second group both panes use 433,
            // giving an even split.
            firstPane.DockWidth = new GridLength(100, GridUnitType.Star);
            firstPane.DockHeight = new GridLength(433, GridUnitType.Star);
            // files view
            var pageFirstAnchorable = new LayoutAnchorable();
            pageFirstAnchorable.AutoHideMinWidth = 100;
            pageFirstAnchorable.AutoHideMinHeight = 100;
            pageFirstAnchorable.IsSelected = true;
            pageFirstAnchorable.ContentId = "BlockSameMT";
            pageFirstAnchorable.FloatingLeft = 1464;
            pageFirstAnchorable.FloatingTop = 578;
            pageFirstAnchorable.FloatingWidth = 1440;
            pageFirstAnchorable.FloatingHeight = 759;
            pageFirstAnchorable.IsDefault = true;
            var fileContent1 = PluginHelps.CreateCustomWidget(pageFirstAnchorable.ContentId, pageFirstAnchorable, null);
            pageFirstAnchorable.Content = fileContent1;
            firstPane.Children.Add(pageFirstAnchorable);

            var secondPaneGroup = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            // The 40-star column against the first pane's 100 leaves the right column 40 of 140
            // parts of the width.
            secondPaneGroup.DockWidth = new GridLength(40, GridUnitType.Star);
            secondPaneGroup.DockHeight = new GridLength(100, GridUnitType.Star);
            var secondPane1 = new LayoutAnchorablePane();
            secondPane1.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPane1.DockHeight = new GridLength(433, GridUnitType.Star);
            // secondCamera1View
            var anchorable1 = new LayoutAnchorable();
            anchorable1.AutoHideMinWidth = 100;
            anchorable1.AutoHideMinHeight = 100;
            anchorable1.IsSelected = true;
            anchorable1.ContentId = "MiniChartGroupMT";
            anchorable1.FloatingLeft = 1125;
            anchorable1.FloatingTop = 300;
            anchorable1.FloatingWidth = 252;
            anchorable1.FloatingHeight = 225;
            anchorable1.IsDefault = false;
            // The two mini charts differ by the flag passed to the helper and by their floating
            // positions; each saves its config only if it is a MiniChartGroupMTPlugin.
            var minichartWidget = PluginHelps.CreateCustomMinichartGroupWidget(anchorable1, null, true);
            (minichartWidget as MiniChartGroupMTPlugin)?.SaveConfig();
            anchorable1.Content = minichartWidget;
            secondPane1.Children.Add(anchorable1);

            var secondPane2 = new LayoutAnchorablePane();
            secondPane2.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPane2.DockHeight = new GridLength(433, GridUnitType.Star);
            // secondCamera2View
            var anchorable2 = new LayoutAnchorable();
            anchorable2.AutoHideMinWidth = 100;
            anchorable2.AutoHideMinHeight = 100;
            anchorable2.IsSelected = true;
            anchorable2.ContentId = "MiniChartGroupMT";
            anchorable2.FloatingLeft = 1200;
            anchorable2.FloatingTop = 525;
            anchorable2.FloatingWidth = 252;
            anchorable2.FloatingHeight = 225;
            anchorable2.IsDefault = false;
            var minichartWidget2 = PluginHelps.CreateCustomMinichartGroupWidget(anchorable2, null, false);
            (minichartWidget2 as MiniChartGroupMTPlugin)?.SaveConfig();
            anchorable2.Content = minichartWidget2;
            secondPane2.Children.Add(anchorable2);
            secondPaneGroup.Children.Add(secondPane1);
            secondPaneGroup.Children.Add(secondPane2);

            layoutPanel.Children.Add(firstPane);
            layoutPanel.Children.Add(secondPaneGroup);

            // Caching the first widget here makes it the target for keyboard jumps and sub-page
            // paths, replacing any widget cached by the favourite layout.
            if (fileContent1 is IFavoriteBlockSettable favoriteBlockSettable)
            {
                this._favoriteBlockSettable = favoriteBlockSettable;
            }

            return layoutPanel;
        }


        /// <summary>
        /// Same structure and sizes as the same-column layout, but the main widget is the favourite
        /// block widget.
        /// </summary>
        private LayoutPanel CreateDefaultFavoriteDockingManager()
        {
            var layoutPanel = new LayoutPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            layoutPanel.DockWidth = new GridLength(100, GridUnitType.Star);
            layoutPanel.DockHeight = new GridLength(100, GridUnitType.Star);

            var firstPane = new LayoutAnchorablePane();
            firstPane.DockWidth = new GridLength(100, GridUnitType.Star);
            firstPane.DockHeight = new GridLength(433, GridUnitType.Star);
            // files view
            var pageFirstAnchorable = new LayoutAnchorable();
            pageFirstAnchorable.AutoHideMinWidth = 100;
            pageFirstAnchorable.AutoHideMinHeight = 100;
            pageFirstAnchorable.IsSelected = true;
            pageFirstAnchorable.ContentId = "FavoriteBlockMT";
            pageFirstAnchorable.FloatingLeft = 1464;
            pageFirstAnchorable.FloatingTop = 578;
            pageFirstAnchorable.FloatingWidth = 1440;
            pageFirstAnchorable.FloatingHeight = 759;
            pageFirstAnchorable.IsDefault = true;
            var fileContent1 = PluginHelps.CreateCustomWidget(pageFirstAnchorable.ContentId, pageFirstAnchorable, null);
            pageFirstAnchorable.Content = fileContent1;
            firstPane.Children.Add(pageFirstAnchorable);

            var secondPaneGroup = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            secondPaneGroup.DockWidth = new GridLength(40, GridUnitType.Star);
            secondPaneGroup.DockHeight = new GridLength(100, GridUnitType.Star);
            var secondPane1 = new LayoutAnchorablePane();
            secondPane1.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPane1.DockHeight = new GridLength(433, GridUnitType.Star);
            // secondCamera1View
            var anchorable1 = new LayoutAnchorable();
            anchorable1.AutoHideMinWidth = 100;
            anchorable1.AutoHideMinHeight = 100;
            anchorable1.IsSelected = true;
            anchorable1.ContentId = "MiniChartGroupMT";
            anchorable1.FloatingLeft = 1125;
            anchorable1.FloatingTop = 300;
            anchorable1.FloatingWidth = 252;
            anchorable1.FloatingHeight = 225;
            anchorable1.IsDefault = false;
            var minichartWidget = PluginHelps.CreateCustomMinichartGroupWidget(anchorable1, null, true);
            (minichartWidget as MiniChartGroupMTPlugin)?.SaveConfig();
            anchorable1.Content = minichartWidget;
            secondPane1.Children.Add(anchorable1);

            var secondPane2 = new LayoutAnchorablePane();
            secondPane2.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPane2.DockHeight = new GridLength(433, GridUnitType.Star);
            // secondCamera2View
            var anchorable2 = new LayoutAnchorable();
            anchorable2.AutoHideMinWidth = 100;
            anchorable2.AutoHideMinHeight = 100;
            anchorable2.IsSelected = true;
            anchorable2.ContentId = "MiniChartGroupMT";
            anchorable2.FloatingLeft = 1200;
            anchorable2.FloatingTop = 525;
            anchorable2.FloatingWidth = 252;
            anchorable2.FloatingHeight = 225;
            anchorable2.IsDefault = false;
            var minichartWidget2 = PluginHelps.CreateCustomMinichartGroupWidget(anchorable2, null, false);
            (minichartWidget2 as MiniChartGroupMTPlugin)?.SaveConfig();
            anchorable2.Content = minichartWidget2;
            secondPane2.Children.Add(anchorable2);
            secondPaneGroup.Children.Add(secondPane1);
            secondPaneGroup.Children.Add(secondPane2);

            layoutPanel.Children.Add(firstPane);
            layoutPanel.Children.Add(secondPaneGroup);

            // Building this layout also replaces _favoriteBlockSettable when its main widget
            // implements the interface.
            if (fileContent1 is IFavoriteBlockSettable favoriteBlockSettable)
            {
                this._favoriteBlockSettable = favoriteBlockSettable;
            }

            return layoutPanel;
        }

        /// <summary>
        /// A vertical layout with a top row of three panes (two index mini charts and a gain/loss
        /// widget) and a bottom row holding an auction monitor, two auction data grids and two mini
        /// charts.
        /// </summary>
        private LayoutPanel CreateDefaultAuctionInitiativeDockingManager()
        {
            var layoutPanel = new LayoutPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            layoutPanel.DockWidth = new GridLength(100, GridUnitType.Star);
            layoutPanel.DockHeight = new GridLength(100, GridUnitType.Star);

            // The top row has height weight 100 and the bottom row 300, so the top row gets a
            // quarter of the height.
            var secondPaneGroup = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            secondPaneGroup.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPaneGroup.DockHeight = new GridLength(100, GridUnitType.Star);
            var secondPane1 = new LayoutAnchorablePane();
            secondPane1.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPane1.DockHeight = new GridLength(100, GridUnitType.Star);
            // secondCamera1View
            var anchorable1 = new LayoutAnchorable();
            anchorable1.AutoHideMinWidth = 100;
            anchorable1.AutoHideMinHeight = 100;
            anchorable1.IsSelected = true;
            anchorable1.ContentId = "MiniChartGroupMT";
            anchorable1.FloatingLeft = 1464;
            anchorable1.FloatingTop = 578;
            anchorable1.FloatingWidth = 1440;
            anchorable1.FloatingHeight = 759;
            anchorable1.CanFloat = true;
            var minichartWidget = PluginHelps.CreateCustomMinichartGroupWidget(anchorable1, null, true) as MiniChartGroupMTPlugin;
            // The two top charts are pinned to the Shanghai and Shenzhen index securities in
            // candle mode before their config is saved, so the saved config keeps the fixed
            // security.
            minichartWidget.FixSecurity = releated_securites.sh_index.ToString();
            minichartWidget.CurChartType = AnalysisChartType.candle;
            minichartWidget?.SaveConfig();
            anchorable1.Content = minichartWidget;
            secondPane1.Children.Add(anchorable1);

            var secondPane2 = new LayoutAnchorablePane();
            secondPane2.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPane2.DockHeight = new GridLength(100, GridUnitType.Star);
            // secondCamera2View
            var anchorable2 = new LayoutAnchorable();
            anchorable2.AutoHideMinWidth = 100;
            anchorable2.AutoHideMinHeight = 100;
            anchorable2.IsSelected = true;
            anchorable2.ContentId = "MiniChartGroupMT";
            anchorable2.FloatingLeft = 1464;
            anchorable2.FloatingTop = 578;
            anchorable2.FloatingWidth = 1440;
            anchorable2.FloatingHeight = 759;
            anchorable2.CanFloat = true;
            var minichartWidget2 = PluginHelps.CreateCustomMinichartGroupWidget(anchorable2, null, true) as MiniChartGroupMTPlugin;
            minichartWidget2.FixSecurity = releated_securites.sz_index.ToString();
            minichartWidget2.CurChartType = AnalysisChartType.candle;
            minichartWidget2?.SaveConfig();
            anchorable2.Content = minichartWidget2;
            secondPane2.Children.Add(anchorable2);

            var secondPane3 = new LayoutAnchorablePane();
            secondPane3.DockWidth = new GridLength(100, GridUnitType.Star);
            secondPane3.DockHeight = new GridLength(100, GridUnitType.Star);
            // secondCamera2View
            var anchorable3 = new LayoutAnchorable();
            anchorable3.AutoHideMinWidth = 100;
            anchorable3.AutoHideMinHeight = 100;
            anchorable3.IsSelected = true;
            anchorable3.ContentId = "MassiveGainOrLossMT";
            anchorable3.FloatingLeft = 1464;
            anchorable3.FloatingTop = 578;
            anchorable3.FloatingWidth = 1440;
            anchorable3.FloatingHeight = 759;
            anchorable3.CanFloat = true;
            // Third top-row pane; all three top panes are 100 stars wide, so each takes a third of
            // the row.
            var content = PluginHelps.CreateCustomWidget(anchorable3.ContentId, anchorable3, null);
            anchorable3.Content = content;
            secondPane3.Children.Add(anchorable3);

            secondPaneGroup.Children.Add(secondPane1);
            secondPaneGroup.Children.Add(secondPane2);
            secondPaneGroup.Children.Add(secondPane3);

            var thirdPaneGroup = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            // The bottom row's children are weighted 900, 300 and 400, so the auction monitor
            // takes 900 of 1600 parts, about 56 percent of the width.
            thirdPaneGroup.DockWidth = new GridLength(1600, GridUnitType.Star);
            thirdPaneGroup.DockHeight = new GridLength(300, GridUnitType.Star);
            var thirdPane1 = new LayoutAnchorablePane();
            // The monitor anchorable is the default for this layout.
            thirdPane1.DockWidth = new GridLength(900, GridUnitType.Star);
            thirdPane1.DockHeight = new GridLength(300, GridUnitType.Star);
            // thirdCamera1View
            var anchorable11 = new LayoutAnchorable();
            anchorable11.AutoHideMinWidth = 100;
            anchorable11.AutoHideMinHeight = 100;
            anchorable11.IsSelected = true;
            anchorable11.ContentId = "AuctionMonitorMTPluginMT";
            anchorable11.FloatingLeft = 1464;
            anchorable11.FloatingTop = 578;
            anchorable11.FloatingWidth = 1440;
            anchorable11.FloatingHeight = 759;
            anchorable11.IsDefault = true;
            var anchorableWidget = PluginHelps.CreateCustomWidget(anchorable11.ContentId, anchorable11, null);
            anchorable11.Content = anchorableWidget;
            thirdPane1.Children.Add(anchorable11);

            var thirdPaneGroup1 = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            thirdPaneGroup1.DockWidth = new GridLength(300, GridUnitType.Star);
            thirdPaneGroup1.DockHeight = new GridLength(300, GridUnitType.Star);

            var rankGridPane1 = new LayoutAnchorablePane();
            rankGridPane1.DockWidth = new GridLength(300, GridUnitType.Star);
            rankGridPane1.DockHeight = new GridLength(150, GridUnitType.Star);

            var rankGridAnchorable = new LayoutAnchorable();
            rankGridAnchorable.AutoHideMinWidth = 100;
            rankGridAnchorable.AutoHideMinHeight = 100;
            rankGridAnchorable.IsSelected = true;
            rankGridAnchorable.ContentId = "AuctionDataMTPluginMT";
            rankGridAnchorable.FloatingLeft = 1464;
            rankGridAnchorable.FloatingTop = 578;
            rankGridAnchorable.FloatingWidth = 1440;
            rankGridAnchorable.FloatingHeight = 759;
            rankGridAnchorable.CanFloat = true;
            // The two auction data grids start on different tabs, index 1 and index 3; both
            // widgets must be AuctionDataMTPlugin for these calls.
            var rankAuctionDataWidget1 = PluginHelps.CreateCustomWidget(rankGridAnchorable.ContentId, rankGridAnchorable, null);
            (rankAuctionDataWidget1 as AuctionDataMTPlugin).SetAuctionDataSelectedIndex(1);

            rankGridAnchorable.Content = rankAuctionDataWidget1;
            rankGridPane1.Children.Add(rankGridAnchorable);

            var rankGridPane2 = new LayoutAnchorablePane();
            rankGridPane2.DockWidth = new GridLength(300, GridUnitType.Star);
            rankGridPane2.DockHeight = new GridLength(150, GridUnitType.Star);

            var rankGridAnchorable1 = new LayoutAnchorable();
            rankGridAnchorable1.AutoHideMinWidth = 100;
            rankGridAnchorable1.AutoHideMinHeight = 100;
            rankGridAnchorable1.IsSelected = true;
            rankGridAnchorable1.ContentId = "AuctionDataMTPluginMT";
            rankGridAnchorable1.FloatingLeft = 1464;
            rankGridAnchorable1.FloatingTop = 578;
            rankGridAnchorable1.FloatingWidth = 1440;
            rankGridAnchorable1.FloatingHeight = 759;
            rankGridAnchorable1.CanFloat = true;
            // The second grid sits under the first; both panes are 150 high, so they split the
            // group's height equally.
            var rankGridWidget2 = PluginHelps.CreateCustomWidget(rankGridAnchorable1.ContentId, rankGridAnchorable1, null);
            (rankGridWidget2 as AuctionDataMTPlugin).SetAuctionDataSelectedIndex(3);

            rankGridAnchorable1.Content = rankGridWidget2;
            rankGridPane2.Children.Add(rankGridAnchorable1);

            var thirdPaneGroup2 = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            thirdPaneGroup2.DockWidth = new GridLength(400, GridUnitType.Star);
            thirdPaneGroup2.DockHeight = new GridLength(300, GridUnitType.Star);

            var thirdCameraPane1 = new LayoutAnchorablePane();
            thirdCameraPane1.DockWidth = new GridLength(100, GridUnitType.Star);
            thirdCameraPane1.DockHeight = new GridLength(100, GridUnitType.Star);

            // thirdCamera1View
            var anchorable151 = new LayoutAnchorable();
            anchorable151.AutoHideMinWidth = 100;
            anchorable151.AutoHideMinHeight = 100;
            anchorable151.IsSelected = true;
            anchorable151.ContentId = "MiniChartGroupMT";
            anchorable151.FloatingLeft = 1464;
            anchorable151.FloatingTop = 578;
            anchorable151.FloatingWidth = 1440;
            anchorable151.FloatingHeight = 759;
            anchorable151.CanFloat = true;
            // The two stacked mini charts differ only by the helper flag; each saves its config
            // only if the cast succeeds.
            var minichartGroup1 = PluginHelps.CreateCustomMinichartGroupWidget(anchorable151, null, true);
            anchorable151.Content = minichartGroup1;
            thirdCameraPane1.Children.Add(anchorable151);
            (minichartGroup1 as MiniChartGroupMTPlugin)?.SaveConfig();

            var thirdCameraPane2 = new LayoutAnchorablePane();
            thirdCameraPane2.DockWidth = new GridLength(100, GridUnitType.Star);
            thirdCameraPane2.DockHeight = new GridLength(100, GridUnitType.Star);
            // thirdCamera2View
            var anchorable152 = new LayoutAnchorable();
            anchorable152.AutoHideMinWidth = 100;
            anchorable152.AutoHideMinHeight = 100;
            anchorable152.IsSelected = true;
            anchorable152.ContentId = "MiniChartGroupMT";
            anchorable152.FloatingLeft = 1464;
            anchorable152.FloatingTop = 578;
            anchorable152.FloatingWidth = 1440;
            anchorable152.FloatingHeight = 759;
            anchorable152.CanFloat = true;
            var minichartGroup2 = PluginHelps.CreateCustomMinichartGroupWidget(anchorable152, null, false);
            (minichartGroup2 as MiniChartGroupMTPlugin)?.SaveConfig();
            anchorable152.Content = minichartGroup2;
            thirdCameraPane2.Children.Add(anchorable152);

            thirdPaneGroup1.Children.Add(rankGridPane1);
            thirdPaneGroup1.Children.Add(rankGridPane2);

            thirdPaneGroup2.Children.Add(thirdCameraPane1);
            thirdPaneGroup2.Children.Add(thirdCameraPane2);

            thirdPaneGroup.Children.Add(thirdPane1);
            thirdPaneGroup.Children.Add(thirdPaneGroup1);
            thirdPaneGroup.Children.Add(thirdPaneGroup2);


            // Only two rows are added, the three-pane top row and then the bottom row.
            layoutPanel.Children.Add(secondPaneGroup);
            layoutPanel.Children.Add(thirdPaneGroup);

            return layoutPanel;
        }


        /// <summary>
        /// Limit Up Pane Docking Manage
        /// </summary>
        /// <returns></returns>
        private LayoutPanel CreateDefaultLimitUpDockingManager()
        {
            // Three columns weighted 460, 895 and 526 (total 1881), so the middle column takes
            // about 48 percent of the width.
            var layoutPanel = new LayoutPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            layoutPanel.DockWidth = new GridLength(100, GridUnitType.Star);
            layoutPanel.DockHeight = new GridLength(100, GridUnitType.Star);

            var firstPaneGroup = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            // This group stacks three items with heights 208, 425 and 318, so the middle
            // side-by-side pair gets about 45 percent of the column's height.
            firstPaneGroup.DockWidth = new GridLength(460, GridUnitType.Star);
            firstPaneGroup.DockHeight = new GridLength(953, GridUnitType.Star);

            var firstPane1 = new LayoutAnchorablePane();
            firstPane1.DockWidth = new GridLength(627, GridUnitType.Star);
            firstPane1.DockHeight = new GridLength(208, GridUnitType.Star);
            // firstCamera1View
            var anchorable1 = new LayoutAnchorable();
            anchorable1.AutoHideMinWidth = 100;
            anchorable1.AutoHideMinHeight = 100;
            anchorable1.IsSelected = true;
            anchorable1.ContentId = "AigcLimitStrengthMT";
            anchorable1.FloatingLeft = 1464;
            anchorable1.FloatingTop = 578;
            anchorable1.FloatingWidth = 1440;
            anchorable1.FloatingHeight = 759;
            anchorable1.CanFloat = true;
            var widget1 = PluginHelps.CreateCustomWidget(anchorable1.ContentId, anchorable1, null);
            anchorable1.Content = widget1;
            firstPane1.Children.Add(anchorable1);

            var firstPane2 = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            firstPane2.DockWidth = new GridLength(100, GridUnitType.Star);
            firstPane2.DockHeight = new GridLength(425, GridUnitType.Star);
            var firstPane2Pane1 = new LayoutAnchorablePane();
            // Both panes in this horizontal pair are 313.5 wide, so they split the row evenly.
            firstPane2Pane1.DockWidth = new GridLength(313.5, GridUnitType.Star);
            firstPane2Pane1.DockHeight = new GridLength(100, GridUnitType.Star);
            // pageSecondAnchorable
            var anchorable2 = new LayoutAnchorable();
            anchorable2.AutoHideMinWidth = 100;
            anchorable2.AutoHideMinHeight = 100;
            anchorable2.IsSelected = true;
            anchorable2.ContentId = "BlockCloudMT";
            anchorable2.FloatingLeft = 1464;
            anchorable2.FloatingTop = 578;
            anchorable2.FloatingWidth = 1440;
            anchorable2.FloatingHeight = 759;
            var widget2 = PluginHelps.CreateCustomWidget(anchorable2.ContentId, anchorable2, null);
            anchorable2.Content = widget2;
            firstPane2Pane1.Children.Add(anchorable2);

            var firstPane2Pane2 = new LayoutAnchorablePane();
            firstPane2Pane2.DockWidth = new GridLength(313.5, GridUnitType.Star);
            firstPane2Pane2.DockHeight = new GridLength(317, GridUnitType.Star);
            // pageSecondAnchorable
            var anchorable22 = new LayoutAnchorable();
            anchorable22.AutoHideMinWidth = 100;
            anchorable22.AutoHideMinHeight = 100;
            anchorable22.IsSelected = true;
            anchorable22.ContentId = "IndexHeatmapMT";
            anchorable22.FloatingLeft = 1464;
            anchorable22.FloatingTop = 578;
            anchorable22.FloatingWidth = 1440;
            anchorable22.FloatingHeight = 759;
            var widget22 = PluginHelps.CreateCustomWidget(anchorable22.ContentId, anchorable22, null);
            anchorable22.Content = widget22;
            firstPane2Pane2.Children.Add(anchorable22);

            // The heatmap pane is added before the cloud pane, so it shows on the left even though
            // it was built second.
            firstPane2.Children.Add(firstPane2Pane2);
            firstPane2.Children.Add(firstPane2Pane1);

            var firstPane3 = new LayoutAnchorablePane();
            firstPane3.DockWidth = new GridLength(627, GridUnitType.Star);
            firstPane3.DockHeight = new GridLength(318, GridUnitType.Star);
            // pageFirstAnchorable
            var anchorable3 = new LayoutAnchorable();
            anchorable3.AutoHideMinWidth = 100;
            anchorable3.AutoHideMinHeight = 100;
            anchorable3.IsSelected = true;
            anchorable3.ContentId = "AIGCStockTableMT";
            anchorable3.FloatingLeft = 1464;
            anchorable3.FloatingTop = 578;
            anchorable3.FloatingWidth = 1440;
            anchorable3.FloatingHeight = 759;
            var widget3 = PluginHelps.CreateCustomWidget(anchorable3.ContentId, anchorable3, null);
            anchorable3.Content = widget3;
            firstPane3.Children.Add(anchorable3);

            firstPaneGroup.Children.Add(firstPane1);
            firstPaneGroup.Children.Add(firstPane2);
            firstPaneGroup.Children.Add(firstPane3);

            var secondPaneGroup = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            // The middle column splits its height 139 to 496 between the ladder and the
            // abnormality list, giving the list about 78 percent.
            secondPaneGroup.DockWidth = new GridLength(895, GridUnitType.Star);
            secondPaneGroup.DockHeight = new GridLength(953, GridUnitType.Star);
            var secondPane1 = new LayoutAnchorablePane();
            secondPane1.DockWidth = new GridLength(626, GridUnitType.Star);
            secondPane1.DockHeight = new GridLength(139, GridUnitType.Star);
            // firstCamera1View
            var anchorable5 = new LayoutAnchorable();
            anchorable5.AutoHideMinWidth = 100;
            anchorable5.AutoHideMinHeight = 100;
            anchorable5.IsSelected = true;
            anchorable5.ContentId = "AigcLianBanLadderMT";
            anchorable5.FloatingLeft = 1464;
            anchorable5.FloatingTop = 578;
            anchorable5.FloatingWidth = 1440;
            anchorable5.FloatingHeight = 759;
            anchorable5.CanFloat = true;
            var widget5 = PluginHelps.CreateCustomWidget(anchorable5.ContentId, anchorable5, null);
            anchorable5.Content = widget5;
            secondPane1.Children.Add(anchorable5);

            var secondPane2 = new LayoutAnchorablePane();
            secondPane2.DockWidth = new GridLength(626, GridUnitType.Star);
            secondPane2.DockHeight = new GridLength(496, GridUnitType.Star);
            // pageSecondAnchorable
            var anchorable6 = new LayoutAnchorable();
            anchorable6.AutoHideMinWidth = 100;
            anchorable6.AutoHideMinHeight = 100;
            anchorable6.IsSelected = true;
            anchorable6.ContentId = "AIGCAbnormalyListMT";
            anchorable6.FloatingLeft = 1464;
            anchorable6.FloatingTop = 578;
            anchorable6.FloatingWidth = 1440;
            anchorable6.FloatingHeight = 759;
            anchorable6.CanFloat = true;
            var widget6 = PluginHelps.CreateCustomWidget(anchorable6.ContentId, anchorable6, null);
            anchorable6.Content = widget6;
            secondPane2.Children.Add(anchorable6);

            secondPaneGroup.Children.Add(secondPane1);
            secondPaneGroup.Children.Add(secondPane2);

            var thirdPaneGroup = new LayoutAnchorablePaneGroup()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            // The right column stacks the stock analysis and two mini charts with heights 209, 363
            // and 380.
            thirdPaneGroup.DockWidth = new GridLength(526, GridUnitType.Star);
            thirdPaneGroup.DockHeight = new GridLength(100, GridUnitType.Star);

            var thirdPane1 = new LayoutAnchorablePane();
            thirdPane1.DockWidth = new GridLength(628, GridUnitType.Star);
            thirdPane1.DockHeight = new GridLength(209, GridUnitType.Star);
            // firstCamera1View
            var anchorable7 = new LayoutAnchorable();
            anchorable7.AutoHideMinWidth = 100;
            anchorable7.AutoHideMinHeight = 100;
            anchorable7.IsSelected = true;
            anchorable7.ContentId = "AigcStockAnalysisMT";
            anchorable7.FloatingLeft = 1464;
            anchorable7.FloatingTop = 578;
            anchorable7.FloatingWidth = 1440;
            anchorable7.FloatingHeight = 759;
            anchorable7.CanFloat = true;
            var widget7 = PluginHelps.CreateCustomWidget(anchorable7.ContentId, anchorable7, null);
            anchorable7.Content = widget7;
            thirdPane1.Children.Add(anchorable7);

            var thirdPane2 = new LayoutAnchorablePane();
            thirdPane2.DockWidth = new GridLength(628, GridUnitType.Star);
            thirdPane2.DockHeight = new GridLength(363, GridUnitType.Star);
            // pageLeftAnchorable
            var anchorable8 = new LayoutAnchorable();
            anchorable8.AutoHideMinWidth = 100;
            anchorable8.AutoHideMinHeight = 100;
            anchorable8.IsSelected = true;
            anchorable8.ContentId = "MiniChartGroupMT";
            anchorable8.FloatingLeft = 1464;
            anchorable8.FloatingTop = 578;
            anchorable8.FloatingWidth = 1440;
            anchorable8.FloatingHeight = 759;
            anchorable8.CanFloat = true;
            var minichartGroup3 = PluginHelps.CreateCustomMinichartGroupWidget(anchorable8, null, true);
            anchorable8.Content = minichartGroup3;
            thirdPane2.Children.Add(anchorable8);
            (minichartGroup3 as MiniChartGroupMTPlugin)?.SaveConfig();

            var thirdPane3 = new LayoutAnchorablePane();
            thirdPane3.DockWidth = new GridLength(100, GridUnitType.Star);
            thirdPane3.DockHeight = new GridLength(380, GridUnitType.Star);
            // pageSecondAnchorable
            var anchorable = new LayoutAnchorable();
            anchorable.AutoHideMinWidth = 100;
            anchorable.AutoHideMinHeight = 100;
            anchorable.IsSelected = true;
            anchorable.ContentId = "MiniChartGroupMT";
            anchorable.FloatingLeft = 1464;
            anchorable.FloatingTop = 578;
            anchorable.FloatingWidth = 1440;
            anchorable.FloatingHeight = 759;
            anchorable.CanFloat = true;
            // The last mini chart is built with the flag false, unlike the one above it.
            var minichartGroup4 = PluginHelps.CreateCustomMinichartGroupWidget(anchorable, null, false);
            (minichartGroup4 as MiniChartGroupMTPlugin)?.SaveConfig();
            anchorable.Content = minichartGroup4;
            thirdPane3.Children.Add(anchorable);

            thirdPaneGroup.Children.Add(thirdPane1);
            thirdPaneGroup.Children.Add(thirdPane2);
            thirdPaneGroup.Children.Add(thirdPane3);

            // Columns are added left to right in this order.
            layoutPanel.Children.Add(firstPaneGroup);
            layoutPanel.Children.Add(secondPaneGroup);
            layoutPanel.Children.Add(thirdPaneGroup);

            return layoutPanel;
        }
        #endregion

        #region Managers
        /// <summary>
        /// Returns the five MCP tool names this page exposes, as a new array on each call.
        /// </summary>
        public string[] GetMcpTools()
        {
            return new[] { "tableHeadScheme", "tableAction", "manageSector", "updateSectorStocks", "manageDividerLine" };
        }

        /// <summary>
        /// Returns the first manager named after the Favorite tab, or null when none is in the
        /// list.
        /// </summary>
        public PluginDockingManager GetDockingManager()
        {
            return this.dockingManagers.FirstOrDefault(d => d.DockingName == DragTabMap.Favorite);
        }
        #endregion

        /// <summary>
        /// When the page becomes hidden, any open scheme head window tied to it is closed; becoming
        /// visible does nothing.
        /// </summary>
        private void FavouritePage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                WindowHelpers.CloseSchemeHeadWindow(this);
            }
        }

        /// <summary>
        /// Handles a sub-page path command aimed at this page: it selects the tab whose header
        /// equals primary_key, then for two specific keys passes the block or strategy on.
        /// </summary>
        private void OnSubPagePathExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            sub_page_path_args args = e.Parameter as sub_page_path_args;
            // Commands aimed at other pages are ignored; a parameter that is not
            // sub_page_path_args leaves args null.
            if (PageNames.FavouritesPage != args.target_type)
            {
                return;
            }
            // Headers are compared as strings, so a tab whose header is not a string never
            // matches.
            foreach (TabItem item in this.MainTab.Items)
            {
                if (item.Header as string != args.primary_key)
                {
                    continue;
                }
                // Selects the first matching tab; the loop stops after it, so later tabs with the
                // same header are never considered.
                item.IsSelected = true;
                // For this key the Favorite tab is selected explicitly and the block is pushed
                // only when the favourite widget exists.
                if (args.primary_key == "自选股")
                {
                    this.MainTab.SelectedItem = this.MainTab.FindTabItemByName(DragTabMap.Favorite);
                    this.MainTab.Focus();
                    if (this._favoriteBlockSettable != null)
                    {
                        this._favoriteBlockSettable.SelectedBlock(args.extra_agrs.block);
                        // Any extra_params already present are replaced with a new dictionary
                        // whose only entry is CustomBlock set to true before DealLocation sees the
                        // arguments.
                        var extraParams = new Dictionary<string, object>();
                        args.extra_agrs.extra_params = extraParams;
                        extraParams.Add("CustomBlock", true);   //扩展参数设置
                        // Location handling runs only if the favourite widget also implements
                        // IBelongsLocation.
                        if (this._favoriteBlockSettable is IBelongsLocation altSele)
                        {
                            altSele.DealLocation(args.extra_agrs);
                        }
                    }
                }
                else if (args.primary_key == "策略板块")
                {
                    Logger.Info(args.extra_agrs?.block?.name, true);
                    Logger.Info(args.extra_agrs?.block?.id.ToString(), true);
                    Logger.Info(args.secondary_key, true);
                    // The strategy item is set only for requests from other_dapan that carry a
                    // non-bad block; the log lines above run in every case.
                    if (args.from_type == where_from_type.other_dapan
                        && args.extra_agrs != null
                        && args.extra_agrs.block != null
                        && !args.extra_agrs.block.IsBad)
                    {
                        _BlockStrageControl.set_strage_item(args.secondary_key);
                    }
                }
                // Breaks after the first match, so at most one tab is selected per command.
                break;
            }
        }
    }
}

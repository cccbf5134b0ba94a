/*
 * Builds a small tabbed panel holding a favourites securities grid, a user-block grid with a block
 * picker, two plugin widgets and an optional embedded browser tab. The constructor wires all of
 * it: it creates the tabs and widgets, layers a click-through overlay over the tab control, and
 * subscribes to visibility, favourites-change and block-list notifications. The favourites tab
 * swaps between an empty-state message and the grid, depending on whether the favourites query
 * returns any items. The block tab keeps one block shown in both sec_widget and the drop-down
 * button, and switching blocks through the context menu moves the name-change subscription from
 * the old block to the new one. A remote config request started at construction may later remove
 * the browser tab.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Indicator;
using Weldalio.MarketData;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Text.Json;
using Weldalio.Common;
using Weldalio.Sdk.WebIntegration;
using static Weldalio.Sdk.NewProtocol;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.UI.Controls;
using Weldalio.UI;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using Weldalio.Sdk.Plugin;
using PageNames = Weldalio.Context.Misc.PageNames;


namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Implements IMiniAppConfig through IsMiniApp, MiniAppEvent and MiniAppTitleMouseWheel at the
    /// end of the class.
    /// </summary>
    class TabControlPanel : UserControl, IMiniAppConfig
    {
        /// <summary>
        /// 关闭爱问财Tab之前访问的url
        /// </summary>
        public readonly string get_ad_jiqiren_url = "http://sp.ads.example/ads/api/get/adinfo/176";

        /// <summary>
        /// Hosts every tab; its SelectedIndex drives the mapping in the selection handler.
        /// </summary>
        public WeldalioTabControl MiniAppMainTab = new WeldalioTabControl { TabItemMinWidth = 48 };

        private TabItem SelfStockTab { get; } = new TabItem { Header = new WeldalioIcon("DrawingGroup.SelfStock"), Padding = new Thickness(4) };
        private TabItem BlockTab { get; } = new TabItem { Header = new WeldalioIcon("DrawingGroup.SelfDiyBlock"), Padding = new Thickness(4) };
        private TabItem WatchAssistTab { get; } = new TabItem { Header = new WeldalioIcon("DrawingGroup.WatchAssist"), Padding = new Thickness(4) };
        private TabItem DaPanUnsualTab { get; } = new TabItem { Header = new WeldalioIcon("DrawingGroup.DapanUnsual"), Padding = new Thickness(4) };
        private TabItem IWenCaiWebTab { get; } = new TabItem { Header = new WeldalioIcon("DrawingGroup.MiniAppJQR"), Padding = new Thickness(4) };

        DockPanel ContentPanel = new DockPanel();
        /// <summary>
        /// mainTab 内容面板
        /// </summary>
        public Grid TabContentGird = new Grid();
        /// <summary>
        /// 自选板块面板
        /// </summary>
        public DockPanel BlockStockPanel = new DockPanel();
        
        /// <summary>
        /// 没有自选股时布局
        /// </summary>
        public DockPanel NoSelfStockPanel = new DockPanel();

        Label TxtMsg = new Label { Content = "还没有自选股哦,快去添加股票吧", Margin = new Thickness(0, 8, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Center };
        DockPanel overlay_header_panel = new DockPanel { Background = Brushes.Transparent, IsHitTestVisible = false };
        DockPanel overlay_panel = new DockPanel { Background = Brushes.Transparent, IsHitTestVisible = false };
        Border overlay_left_spacer = new Border { Width = 253, IsHitTestVisible = false };
        Border overlay_top_strip = new Border { BorderThickness = new Thickness(0), Background = Brushes.Transparent, Height = 28, IsHitTestVisible = false };
        Grid back_grid = new Grid();

        public CefWinformBrowser cefWinform = new CefWinformBrowser(new DispatchType[] { DispatchType.JsObj }) { Url = "https://eq.assistant.example/ai/webapp/?source=pc_client" };
        /// <summary>
        /// 短线精灵widget
        /// </summary>
        public Widget WatchAssist;
        /// <summary>
        /// 自选股区域的证券列表
        /// </summary>
        public Widget SecurityGird;
        /// <summary>
        /// Securities grid of the block tab; whatever Block is set on it is treated as the
        /// currently shown block.
        /// </summary>
        public Widget sec_widget;
        /// <summary>
        /// Shows the name of the shown block; clicking it opens Block_ContextMenus below it.
        /// </summary>
        readonly DropDownButton comboBox = new DropDownButton { MaxWidth = 200 };
        // 添加自选端股板块
        List<Block> DiyBlocks = new List<Block>();


        /// <summary>
        /// 自选股分类按钮的右键菜单
        /// </summary>
        ContextMenu Block_ContextMenus;

        /// <summary>
        /// MakeBlockStockPanel must run before any comboBox click, because it creates the
        /// Block_ContextMenus that the click handler dereferences.
        /// </summary>
        public TabControlPanel()
        {
            WatchAssist = PluginInfoFactory.CreatePlugin("WatchAssistMT").AsWidget();
            BlockStockPanel = MakeBlockStockPanel();
            SelfStockTab.Content = TabContentGird;
            BlockTab.Content = BlockStockPanel;
            WatchAssistTab.Content = WatchAssist;
            var DaPanUnsual = PluginInfoFactory.CreatePlugin("MarketVolatilityMT").AsWidget();
                DaPanUnsual.CastGroup = WidgetGroups.InLayout;
            DaPanUnsualTab.Content = DaPanUnsual;
            IWenCaiWebTab.Content = cefWinform;
            cefWinform.Background = Brushes.White;
            MiniAppMainTab.AddItem(SelfStockTab);
            MiniAppMainTab.AddItem(BlockTab);
            MiniAppMainTab.AddItem(WatchAssistTab);
            MiniAppMainTab.AddItem(DaPanUnsualTab);
            // The browser tab is added only when this config flag is on (default true), so
            // SelectedIndex 4 exists only in that case.
            if (Helpers.GetSpecialConfig(Functions.Enable_MiniApp_IWenCai, true))
            {
                MiniAppMainTab.AddItem(IWenCaiWebTab);
            }

            // 转义背景色
            this.SetBackgroundKey(BrushKeys.F2);
            ContentPanel.SetBackgroundKey(BrushKeys.F2);
            MiniAppMainTab.SetBackgroundKey(BrushKeys.F2); // TabControl的背景
            SelfStockTab.SetBackgroundKey(BrushKeys.F2);
            BlockTab.SetBackgroundKey(BrushKeys.F2);
            WatchAssistTab.SetBackgroundKey(BrushKeys.F2);
            DaPanUnsualTab.SetBackgroundKey(BrushKeys.F2);
            IWenCaiWebTab.SetBackgroundKey(BrushKeys.F2);

            MiniAppMainTab.SelectionChanged += (sender, e) =>
            {
                var tab = sender as TabControl;
                // Reports only changes on a visible tab control while the mouse is over it, and
                // only when the event comes from a TabControl, which filters out SelectionChanged
                // events bubbling up from selectors inside the tab contents.
                if (tab != null && tab.IsVisible && e.Source is TabControl && tab.IsMouseOver)
                {
                    if (SelfStockTab.IsSelected)
                    {
                        WeldalioBratenor.Current.SendActionAnywhere(24866, PageNames.GlobalPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, new string[2] { "自选股", "小窗" });
                    }
                    if (WatchAssistTab.IsSelected)
                    {
                        if (e.Source is TabControl)
                        {
                            WeldalioBratenor.Current.SendActionAnywhere(24840, PageNames.GlobalPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, new string[2] { "短线精灵", "小窗" });
                        }
                        
                    }
                // Index mapping follows the AddItem order: 0 favourites, 1 blocks, 2 watch assist,
                // 3 market volatility, 4 browser. Index 0 raises TabFirstSelected with empty text;
                // the others raise TabSelectionChanged with a label.
                if (MiniAppMainTab.SelectedIndex == 1)
                {
                    MiniAppEvent?.Invoke(MiniAppType.TabSelectionChanged, Security.BadSecurity, "自选板块");
                    WeldalioBratenor.Current.SendActionAnywhere(24836, PageNames.GlobalPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, new string[2] { "自选板块", "小窗" });
                }
                else if (MiniAppMainTab.SelectedIndex == 2)
                {
                    MiniAppEvent?.Invoke(MiniAppType.TabSelectionChanged, Security.BadSecurity, "短线精灵");
                }
                else if  (MiniAppMainTab.SelectedIndex == 3)
                {
                    MiniAppEvent?.Invoke(MiniAppType.TabSelectionChanged, Security.BadSecurity, "股市异动");
                    WeldalioBratenor.Current.SendActionAnywhere(24841, PageNames.GlobalPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, new string[2] { "股市异动", "小窗" });
                }
                else if (MiniAppMainTab.SelectedIndex == 0)
                {
                   MiniAppEvent?.Invoke(MiniAppType.TabFirstSelected, Security.BadSecurity, "");
                }
                else if (MiniAppMainTab.SelectedIndex == 4)
                {
                    MiniAppEvent?.Invoke(MiniAppType.TabSelectionChanged, Security.BadSecurity, "智能客服-小花");
                    WeldalioBratenor.Current.SendActionAnywhere(24850, PageNames.GlobalPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, new string[2] { "智能客服", "小窗" });
                }
                }
                // Set on every SelectionChanged, even unreported ones, so the event does not
                // bubble on to outer containers.
                e.Handled = true;
            };

            NoSelfStockPanel.AddChild(TxtMsg); // 没有自选股布局初始化

            // The favourites grid is bound to the my_favourite block and starts collapsed until a
            // visibility check shows it.
            SecurityGird = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            SecurityGird.CastGroup = WidgetGroups.InLayout;

            // 设置自选股miniapp属性
            (SecurityGird as IMiniAppConfig).IsMiniApp = true;
            (WatchAssist as IMiniAppConfig).IsMiniApp = true;

            (SecurityGird as IBlockSettable).Block = Weldalio.DataModel.Business.Blocks.my_favourite;
            (SecurityGird as IGridConf).SetGrid(FontKeys.Normal);
            (SecurityGird as IGridConf).SetHorizontalScrollBarVisibility(false);// 不能在滚动  
            (SecurityGird as IFunctionSettable).weldalio_func = weldalio_function.datagrid_first_focus_func;
            WatchAssist.CastGroup = WidgetGroups.InLayout;

            SecurityGird.Visibility = Visibility.Collapsed;


            // Both children share one Grid cell; the visibility handlers keep exactly one of them
            // visible.
            TabContentGird.Children.Add(NoSelfStockPanel);
            TabContentGird.Children.Add(SecurityGird);

            NoSelfStockPanel.SetBackgroundKey(BrushKeys.F1);

            // The overlay header is a fixed-width left spacer plus a 28-high top strip, all
            // transparent and excluded from hit testing.
            overlay_header_panel.AddChild(overlay_left_spacer, Dock.Left);
            overlay_header_panel.AddChild(overlay_top_strip, Dock.Top);

            overlay_panel.AddChild(overlay_header_panel, Dock.Top);
            overlay_panel.Children.Add(new TextBlock { IsHitTestVisible = false, Background = Brushes.Transparent });

            back_grid.Children.Add(MiniAppMainTab);
            // Added after MiniAppMainTab, so it renders on top; hit testing is off, so mouse input
            // still reaches the tabs underneath.
            back_grid.Children.Add(overlay_panel);

            ContentPanel.Children.Add(back_grid);

            Content = ContentPanel;


            // Re-queries favourites each time the panel becomes visible. For example, a count of 0
            // shows the message and collapses the grid, while any other count does the reverse.
            this.IsVisibleChanged += async (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if ((await NewProtocol.SelfStock.Query()).Count == 0)
                    {
                        NoSelfStockPanel.Visibility = Visibility.Visible;      // 表示没自选
                        SecurityGird.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        NoSelfStockPanel.Visibility = Visibility.Collapsed;
                        SecurityGird.Visibility = Visibility.Visible;
                    }
                }
            };
            // Changes arriving while hidden are skipped; the IsVisibleChanged handler refreshes
            // the state when the panel is shown again.
            NewProtocol.SelfStock.SelfStockChanged += async (sender, e) =>
            {
                // 优化性能
                if (!this.IsVisible)
                {
                    return;
                }
                if ((await NewProtocol.SelfStock.Query()).Count == 0)
                {
                    NoSelfStockPanel.Visibility = Visibility.Visible;      // 表示没自选
                    SecurityGird.Visibility = Visibility.Collapsed;
                }
                else
                {
                    NoSelfStockPanel.Visibility = Visibility.Collapsed;
                    SecurityGird.Visibility = Visibility.Visible;
                }
            };


            // 绑定右键菜单
            comboBox.Click += (sender, e) =>
            {
                Block_ContextMenus.PlacementTarget = comboBox;
                Block_ContextMenus.Placement = PlacementMode.Bottom;
                Block_ContextMenus.IsOpen = true;
            };

            // Handled on Loaded because template parts such as the header panel exist only once
            // the template is applied.
            MiniAppMainTab.Loaded += Tab_Loaded;
            
            // Fire-and-forget async call; the tab removal can happen after the constructor has
            // returned.
            DoRequestHideiwencai();
        }
        private void Tab_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Calls the protected GetTemplateChild through reflection on the tab control to
                // reach its header panel. A missing part yields null and is skipped; any exception
                // is only logged.
                DockPanel parent = typeof(WidgetContainer).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(sender, new object[] { "header_parent_panel" }) as DockPanel;
                if (parent != null)
                {
                    // 设置tab header背景颜色
                    parent.SetBackgroundKey(BrushKeys.F2);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Tab_Loaded:" + ex.Message, true);
            }
        }

        private async void DoRequestHideiwencai()
        {
            // The fetch sits outside the try, so only parsing and lookup failures below are
            // swallowed here.
            var json = await Globals.HttpGetStringAsync(get_ad_jiqiren_url, false);
            try
            {
                using var itmes = JsonDocument.Parse(json);
                var jo = itmes.RootElement;
                var errorcode = jo.GetProperty("errorcode");
                // Compared through ToString, so both a numeric 0 and the string "0" count as
                // success.
                if (errorcode.ToString() == "0")
                
                {

                    var result = jo.GetProperty("result");
                    result = result.GetProperty("176-1314");
                    result = result.GetProperty("data");
                    var ad = result.GetProperty("ad");
                    var len = ad.GetArrayLength();
                    // Scans ad entries in order: text "0" removes the browser tab, "1" stops the
                    // scan, and any other value is skipped. For example, ["1","0"] keeps the tab
                    // and ["0"] removes it.
                    for (int i = 0; i < len; i++)
                    {
                        var jarray = ad[i];
                        var textElement = jarray.GetProperty("text");
                        string text = textElement.ToString();
                        if (text.Equals("0"))
                        {
                            this.MiniAppMainTab.Items.Remove(this.IWenCaiWebTab);
                        }
                        else if (text.Equals("1"))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Malformed or incomplete JSON leaves the tabs as they are.
                return;
            }
        }

        /// <summary>
        /// Builds the block tab: a drop-down row on top and sec_widget filling the rest. It also
        /// creates Block_ContextMenus and registers block-manager callbacks. With no blocks,
        /// sec_widget gets no Block and the button stays empty.
        /// </summary>
        DockPanel MakeBlockStockPanel()
        {
            var dockPanel = new DockPanel { LastChildFill = true };
            var comboBoxPanel = new DockPanel { LastChildFill = false };

            Block_ContextMenus = new ContextMenu();
            comboBox.ContextMenu = Block_ContextMenus;
            // DiyBlocks holds fresh Block copies built from id and name, not the manager's own
            // objects.
            DiyBlocks.Clear();
            foreach (var block in BlockStockManager.current.GetBlockList())
            {
                Block b = new Block(block.id, block.name);
                DiyBlocks.Add(b);
            }
            Block_ContextMenus.Opened += Block_ContextMenus_Opened;


            sec_widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            sec_widget.CastGroup = WidgetGroups.InLayout;

            (sec_widget as IMiniAppConfig).IsMiniApp = true;
            (sec_widget as IGridConf).SetGrid(FontKeys.Normal);
            (sec_widget as IGridConf).SetHorizontalScrollBarVisibility(false);// 不能在滚动  
            (sec_widget as IFunctionSettable).weldalio_func = weldalio_function.datagrid_first_focus_func;

            if (DiyBlocks.Count > 0)
            {
                comboBox.Content = DiyBlocks[0].name;
                (sec_widget as IBlockSettable).Block = DiyBlocks[0];
                BindBlockSecuritiesChanged(DiyBlocks[0].id);
            }
            // Security changes go to OnBlockSecuritiesHandler and block-list changes go to
            // BlockStockChanged.
            BlockStockManager.current.RegistorBlockSecurities(OnBlockSecuritiesHandler);
            BlockStockManager.current.RegistorBlockList((ReplyData data) =>
            {
                BlockStockChanged();
            });


            // The row has LastChildFill off, so the button keeps its natural width, capped by
            // MaxWidth.
            comboBoxPanel.Children.Add(comboBox);
            dockPanel.AddChild(comboBoxPanel, Dock.Top);

            dockPanel.AddChild(sec_widget, Dock.Top);
            return dockPanel;
        }


        // 绑定多板块切换
        public void BindBlockSecuritiesChanged(int id)
        {
            // Looks the id up in the manager's current list; an id that is not there subscribes
            // nothing.
            var b = Weldalio.Sdk.BlockStockManager.current.GetBlockList().FirstOrDefault(a => a.id.Equals(id));
            if (b != null)
            {
                b.BlockStockNameChanged += OnBlockStockNameChanged;
            }
        }
        /// <summary>
        /// Ignores replies of other types and changes to blocks not shown. For the shown block, it
        /// reassigns the same Block so the widget's Block setter runs again.
        /// </summary>
        void OnBlockSecuritiesHandler(ReplyData e)
        {
            var blockData = e as BlockSecuritiesChangedReplyData;
            if (blockData != null)
            {
                // Assumes sec_widget already has a Block set.
                Block shownBlock = (sec_widget as IBlockSettable).Block;
                if (shownBlock.id == blockData.blockid)
                {
                    (sec_widget as IBlockSettable).Block = shownBlock;
                }
            }
        }
        /// <summary>
        /// Mirror of BindBlockSecuritiesChanged; an unknown id removes nothing.
        /// </summary>
        public void UnbindBlockSecuritiesChanged(int id)
        {
            var b = Weldalio.Sdk.BlockStockManager.current.GetBlockList().FirstOrDefault(a => a.id.Equals(id));
            if (b != null)
            {
                b.BlockStockNameChanged -= OnBlockStockNameChanged;
            }
        }
        /// <summary>
        /// Refreshes the button text from the manager's list by the shown block's id; if that id is
        /// gone, Content becomes null.
        /// </summary>
        void OnBlockStockNameChanged(object sender, EventArgs args)
        {
            Block block = (sec_widget as IBlockSettable).Block;
            comboBox.Content = Weldalio.Sdk.BlockStockManager.current.GetBlockList().FirstOrDefault(a => a.id.Equals(block.id))?.name;
        }

        /// <summary>
        /// Runs on block-list changes while visible. If the shown block is still listed, nothing
        /// changes. Otherwise it moves to the first block: with list [A, B] and the shown block C
        /// deleted, A is shown. An empty list clears the button and reassigns the old block.
        /// </summary>
        public void BlockStockChanged()
        {
            if (!this.IsVisible)
            {
                return;
            }
            Block block = (sec_widget as IBlockSettable).Block;

            var list = BlockStockManager.current.GetBlockList();
            if (list.Any(a => a.id.Equals(block.id)))
            {
                return;
            }
            if (list.Count > 0)
            {
                comboBox.Content = list[0].name;
                (sec_widget as IBlockSettable).Block = new Block(list[0].id, list[0].name);
                BindBlockSecuritiesChanged(list[0].id);
            }
            else
            {
                comboBox.Content = "";
                (sec_widget as IBlockSettable).Block = block;
            }
        }

        #region 右键菜单

        /// <summary>
        /// Rebuilds the menu on every open so it mirrors the current block list. Entries are
        /// de-duplicated by name, so of two blocks with the same name only the first one's id is
        /// kept.
        /// </summary>
        private void Block_ContextMenus_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu contextMenu = sender as ContextMenu;
            DiyBlocks.Clear();
            foreach (var block in BlockStockManager.current.GetBlockList())
            {
                bool isExisted = false;
                foreach (Block listed in DiyBlocks)
                {
                    if (listed.name.Equals(block.name))
                    {
                        isExisted = true;
                        break;
                    }
                }
                if (!isExisted)
                {
                    Block b = new Block(block.id, block.name);
                    DiyBlocks.Add(b);
                }
            }
            // Click handlers are detached before the items are cleared, so old items keep no
            // reference to this handler.
            foreach (MenuItem menuItem in contextMenu.Items)
            {
                menuItem.Click -= DiyClidrenItemClick;
            }
            contextMenu.Items.Clear();
            foreach (var block in DiyBlocks)
            {
                var BlockMenuItem = new MenuItem
                {
                    Header = new Label
                    {
                        Content = block.name,
                        MaxWidth = 120
                    },
                    Tag = block
                };
                contextMenu.Items.Add(BlockMenuItem);
                BlockMenuItem.Click += DiyClidrenItemClick;
            }

            // 被选中的板块给选中的选项
            foreach (MenuItem menuItem in contextMenu.Items)
            {
                // Checks each item whose name matches the button text, which marks the shown
                // block.
                if (((Block)menuItem.Tag).name.Equals(comboBox.Content)) { menuItem.IsChecked = true; }
            }
        }

        /// <summary>
        /// Takes the new name from the item's Label and the block from its Tag. It moves the
        /// name-change subscription from the current block id to the new one, then sets the block
        /// on sec_widget.
        /// </summary>
        private void DiyClidrenItemClick(object sender, RoutedEventArgs e)
        {
            comboBox.Content = ((sender as MenuItem).Header as Label).Content.ToString();
            Block block = (Block)(sender as MenuItem).Tag;
            // Requires sec_widget to already hold a non-null Block.
            UnbindBlockSecuritiesChanged((sec_widget as IBlockSettable).Block.id);
            BindBlockSecuritiesChanged(block.id);
            (sec_widget as IBlockSettable).Block = block;
        }
        #endregion

        /// <summary>
        /// Auto-property; nothing in this class reads it.
        /// </summary>
        public bool IsMiniApp { get; set; }

        /// <summary>
        /// Raised only from the tab selection handler in the constructor.
        /// </summary>
        public event MiniAppDelegate MiniAppEvent;

        /// <summary>
        /// Left empty, so mouse-wheel events on the title have no effect here.
        /// </summary>
        public void MiniAppTitleMouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

    }
}

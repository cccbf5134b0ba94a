/*
 * Builds a tab strip docked at the bottom that holds four module widgets and fits their tab
 * headers to the available width. The constructor creates the widgets, registers them in a
 * key-to-element map and fills the tab container through reset_default_tab_page. Each time the
 * Security property changes, the new security is pushed to the registered modules, and the market
 * decides which tabs, header strip and add button are shown. SelfAdaption measures the headers
 * left to right. Headers that do not fit are collapsed and listed in a context menu that opens
 * from the "more" button, and that menu's checked item records which overflow tab is selected.
 */
using System;
using System.Collections.Generic;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using static Weldalio.Core.Protocols.Logger;
using static Weldalio.Sdk.ModuleModel.ModuleHost;
using c = Weldalio.Sdk.ModuleModel.WidgetKeys;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Through ISecuritySettable, the host sets the security; through IGroupable, it sets a cast
    /// group that is stored but not used inside this class.
    /// </summary>
    public class RightBottomWidget : WeakEventUserControl, ISecuritySettable, IGroupable
    {
        public Widget transaction_history_nav;
        /// <summary>
        /// Container for all tabs, with headers along the bottom edge. Its header strip is looked
        /// up by reflection in the Security setter.
        /// </summary>
        public WidgetContainer transaction_and_captal_tab   = new WidgetContainer() { TabStripPlacement = Dock.Bottom , TabItemMinWidth = 50, HeaderDefualtVisibility = Visibility.Visible };
        /// <summary>
        /// Element for the chips module, registered under the "chips_label" key. SelfAdaption and
        /// the overflow menu check for that key by its literal text.
        /// </summary>
        public DockPanel chips_label = new DockPanel() { Width = 256 };
        public Widget capital_nav;
        public Widget finance_nav;
        public Widget gene_nav;
        public TabItem chips_tag;
        public double ChipBottomHeight = 26;
        private WeldalioIcon       image_btn_normal_add = new WeldalioIcon("DrawingGroup.Add");
        private TransparentButton btn_new = new TransparentButton() { Width = 25, Height = 23 };
        /// <summary>
        /// Holds the template's "headerPanel" element, found by reflection in the Security setter.
        /// It is typed as object, so each use casts it back to FrameworkElement.
        /// </summary>
        private object TabPanel;
        /// <summary>
        /// Maps module keys to their elements. set_module_security uses it to find which tab-page
        /// definitions belong to this control.
        /// </summary>
        Dictionary<string, System.Windows.FrameworkElement> ModuleDictionary = new Dictionary<string, System.Windows.FrameworkElement>();
        //股性/财务/筹码/资金/明细/逐笔
        private double tagMaxwidth = Weldalio.UI.Theme.Fonts.MakeFormattedText("国国", System.Windows.Media.Brushes.White, Weldalio.UI.Theme.Fonts.Normal).Width;
        /// <summary>
        /// Opens the overflow menu. SelfAdaption shows this button only when some eligible tab had
        /// to be collapsed.
        /// </summary>
        private TransparentButton btn_more = new TransparentButton() { Width = 25, Height = 23, Content = "▪▪▪" };
        private ContextMenu menu = new ContextMenu();
        /// <summary>
        /// When false, a chips tab that is not visible is left out of the layout pass completely.
        /// It does not show as a header or in the menu.
        /// </summary>
        public bool is_need_show_chip = false;
        /// <summary>
        /// Pairs each tab header text with its resource key. The same pairs are passed as literals
        /// in reset_default_tab_page.
        /// </summary>
        Dictionary<string, string> tabInfos = new Dictionary<string, string>()
        {
            {"逐笔","Product.Buttom.TradingDetails"},
            {"明细","Product.Buttom.Detail"},
            {"资金","Product.Buttom.Money"},
            {"财务","Product.Buttom.Finance"},
            {"股性","Product.Buttom.Gene" }
        };
        public WeldalioWindow NewWindow;

        /// <summary>
        /// Starts as Security.BadSecurity, so the first real security assigned passes the equality
        /// check in the setter.
        /// </summary>
        public Security _security = Security.BadSecurity;
        public event EventHandler TapeDiy_section2_panel_changed;
        public event EventHandler HeaderHeightChanged;
        /// <summary>
        /// Raised with a null sender and null args when the chips entry is picked from the overflow
        /// menu.
        /// </summary>
        public event EventHandler ChipsShow;
        public RightBottomWidget()
        {
            // This widget is created from NewTradingHistory but registered under the
            // TradingHistory key. reset_default_tab_page and set_module_security look it up by
            // TradingHistory, so the registration key must stay as it is.
            this.transaction_history_nav = CreateWidget(c.NewTradingHistory);
            this.transaction_history_nav.CastGroup = WidgetGroups.InLayout;
            ModuleDictionary[c.TradingHistory.ToString()] = transaction_history_nav;

            capital_nav = CreateWidget(c.CapitalFlow);
            capital_nav.CastGroup = WidgetGroups.InLayout;
            ModuleDictionary[c.CapitalFlow.ToString()] = capital_nav;

            // This cast sets the brief board to its finance mode before the board is added as the
            // finance tab.
            finance_nav = CreateWidget(c.SecurityBriefBoard);
            (finance_nav as i_mode_settable).mode = brief_board_mode_type.finance;
            finance_nav.CastGroup = WidgetGroups.InLayout;
            ModuleDictionary[c.SecurityBriefBoard.ToString()] = finance_nav;
            ((FrameworkElement)finance_nav).VerticalAlignment = VerticalAlignment.Stretch;
            gene_nav = CreateWidget(c.LimitupGene);
            gene_nav.CastGroup = WidgetGroups.InLayout;
            ModuleDictionary[c.LimitupGene.ToString()] = gene_nav;


            // The tab container becomes this control's only visual child. All four widgets are
            // shown through its tabs.
            this.Child = transaction_and_captal_tab;
            ModuleDictionary["chips_label"] = this.chips_label;

            // Creates the chips tab collapsed. It stays out of the header layout until
            // is_need_show_chip or the tab's own visibility changes.
            chips_tag = transaction_and_captal_tab.CreateWidget("筹码", "Product.Jeton");
            chips_tag.Visibility = Visibility.Collapsed;
            btn_new.Content = this.image_btn_normal_add;
            transaction_and_captal_tab.Loaded += new RoutedEventHandler(load_control_modules);
            // Fills the tabs in their default order. This order fixes the tab indices that the
            // Security setter later selects: 0 is details, 1 is capital flow, 2 is finance and 3
            // is gene.
            this.reset_default_tab_page();
            btn_more.ContextMenu = menu;
            // Opens the menu on mouse-down, placed above the button, so the menu appears without a
            // right click.
            btn_more.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                menu.IsOpen = true;
                menu.PlacementTarget = this.btn_more;
                menu.Placement = PlacementMode.Top;
            };
            // Selection handler that runs for selections by the user and by code alike.
            transaction_and_captal_tab.SelectionChanged += (sender, e) =>
            {
                if (transaction_and_captal_tab.SelectedItem != null && transaction_and_captal_tab.SelectedItem is TabItem)
                {
                    TabItem tab = transaction_and_captal_tab.SelectedItem as TabItem;
                    // The mouse-over check limits the action report to clicks on a header.
                    // Programmatic selections are not reported.
                    if (tab.IsMouseOver)
                    {
                        if (tab.Tag is moduleinfo)
                        {
                            var info = tab.Tag as moduleinfo;
                            // Sends the module name of the clicked tab along with a fixed action
                            // id.
                            WeldalioBratenor.Current.SendActionInPage(25054, BratenorInputDevice.无, BratenorUserInput.无, BratenorBurying.无, new[] { info.ModuleName });
                        }
                    }

                    //消除选中样式
                    foreach (var ck in menu.Items)
                    {
                        (ck as MenuItem).IsChecked = false;
                    }
                }
            };
        }

        /// <summary>
        /// Lays out the headers left to right within the container's desired width. A header is
        /// shown while it fits and collapsed into the overflow menu once it does not, and the
        /// selection is kept where it can be. It does nothing until the container is loaded and
        /// visible.
        /// </summary>
        public void SelfAdaption()
        {
            if (transaction_and_captal_tab.IsLoaded && transaction_and_captal_tab.IsVisible)
            {//是否需要检查控件是否加载且可见
                double buttonWidth = 25;//更多按扭的宽度
                var items = transaction_and_captal_tab.Items;
                Size size = transaction_and_captal_tab.DesiredSize;

                // Reserves room for the add button (25) and the more button (25). For example, a
                // desired width of 400 leaves 350 for headers.
                double containerWidth = size.Width - btn_new.Width - buttonWidth;
                int n = 0;
                //隐藏筹码探针
                Dictionary<int, TabItem> hideKeys = new Dictionary<int, TabItem>();
                foreach (TabItem itx in items)
                {
                    // If any tab's Tag is not a moduleinfo, the whole pass stops before any
                    // visibility changes. Later steps rely on every Tag being a moduleinfo.
                    if ((itx.Tag as moduleinfo) == null) return;
                    // Records the index of a chips tab that is neither visible nor requested. Such
                    // tabs are skipped below and left out of every count.
                    if ((itx.Tag as moduleinfo).ModuleKey == "chips_label" && itx.Visibility != Visibility.Visible && !is_need_show_chip)
                        hideKeys.Add(n, itx);
                    n++;
                }
                //查找上一次选中的
                string selectedKey = string.Empty;
                // An overflow entry checked by a menu click takes priority over the container's
                // current selection. That entry may belong to a tab that is now collapsed.
                foreach (var ck in this.menu.Items)
                {
                    if ((ck as MenuItem).IsChecked)
                    {
                        selectedKey = ((ck as MenuItem).Tag as moduleinfo).ModuleKey;
                        break;
                    }
                }
                // Falls back to the tab the container has selected when no menu entry is checked.
                if (string.IsNullOrEmpty(selectedKey))
                    selectedKey = ((this.transaction_and_captal_tab.SelectedItem as TabItem)?.Tag as moduleinfo)?.ModuleKey;
                //如果隐藏的包含则置空selectedKey
                if (hideKeys.Values.Any(it => (it.Tag as moduleinfo)!=null && (it.Tag as moduleinfo).ModuleKey.Equals(selectedKey)))
                    selectedKey = string.Empty;
                //如果未选中 选中第一项
                if (string.IsNullOrEmpty(selectedKey) && transaction_and_captal_tab.Items.Count >= 1)
                {
                    // With no usable key, the first tab is selected by default. This also applies
                    // when the key pointed to a hidden chips tab.
                    selectedKey = ((transaction_and_captal_tab.Items[0] as TabItem)?.Tag as moduleinfo)?.ModuleKey;
                }

                List<MenuItem> menuItems = new List<MenuItem>();
                int showCount = 0;
                double headerWidth = 0;
                // Tabs are placed left to right. headerWidth is the running x offset, and it grows
                // only for tabs that are shown.
                for (int i = 0; i < items.Count; i++)
                {

                    if (!hideKeys.Any(it => it.Key == i))//判断筹码探针状态
                    {
                        TabItem tabitem = items[i] as TabItem;
                        // Measures the header with unlimited space, so the size returned is its
                        // natural size, not the size the current layout gave it.
                        Size tabSize = get_tabitem_width(tabitem, headerWidth);
                        double itemWidth = tabSize.Width;
                        if ((headerWidth + itemWidth) < containerWidth && itemWidth != 0)//剩余空间小于上限，才更改tabpage可见性为可见，否则菜单显示
                        {
                            // Arranges the header at the running offset so it is positioned within
                            // this pass.
                            tabitem.Arrange(new Rect(headerWidth, 0, tabSize.Width, tabSize.Height));
                            tabitem.Visibility = Visibility.Visible;
                            if (((tabitem.Tag) as moduleinfo).ModuleKey.Equals(selectedKey))
                            {
                                tabitem.IsSelected = true;
                            }
                            headerWidth += itemWidth;
                            showCount++;
                        }
                        else if (((headerWidth + itemWidth) < (containerWidth + buttonWidth)) && (showCount == items.Count - hideKeys.Count - 1))//剩余1个，额外加上按钮的宽度比较，小于则直接显示
                        {
                            // This branch handles the last eligible tab, which may also use the 25
                            // reserved for the more button because that button will then be
                            // hidden. For example, with a width of 350 and four 90-wide tabs,
                            // three fit (270), and the fourth (360 < 375) is still shown.
                            tabitem.Visibility = Visibility.Visible;
                            if (((tabitem.Tag) as moduleinfo).ModuleKey.Equals(selectedKey))
                            {
                                tabitem.IsSelected = true;
                            }
                            headerWidth += itemWidth;
                            showCount++;
                        }
                        else
                        {
                            // Collapses the header, so the tab can be reached only through its
                            // menu entry.
                            tabitem.Visibility = Visibility.Collapsed;

                            string header = string.Empty;
                            header = get_tabitem_text(tabitem);

                            //菜单内容
                            MenuItem menuItem = new MenuItem() { Header = header, Tag = tabitem.Tag };
                            // On a menu click, the chips entry clears the inner tab's selection
                            // and raises ChipsShow. Any other entry selects its tab. Selecting
                            // that tab fires the SelectionChanged handler, which unchecks every
                            // entry, so the clicked entry is checked afterward.
                            menuItem.Click += (object sender, RoutedEventArgs e) =>
                            {
                                moduleinfo module = tabitem.Tag as moduleinfo;
                                if (module != null && (module != null && module.ModuleKey.Equals("chips_label")))
                                {
                                    this.transaction_and_captal_tab.InnerTab.SelectedIndex = -1;
                                    ChipsShow?.Invoke(null, null);
                                }
                                else
                                {
                                    tabitem.IsSelected = true;
                                }
                                var ch = sender as MenuItem;
                                foreach (var ck in this.menu.Items)
                                {
                                    (ck as MenuItem).IsChecked = false;
                                }
                                // The checked entry survives to the next SelfAdaption run, where
                                // it is read back as the preferred selection.
                                ch.IsChecked = true;
                                this.transaction_and_captal_tab.InnerTab.Focus();
                            };

                            //添加到集合，并移除，再添加
                            menuItems.Add(menuItem);
                            // Each time a tab overflows, the menu is rebuilt from every entry
                            // gathered so far in this pass. An entry is checked again if it
                            // matches the kept selection.
                            menu.Items.Clear();
                            foreach (var menu_1 in menuItems)
                            {
                                this.menu.Items.Add(menu_1);
                                if ((menu_1 is MenuItem && (menu_1 as MenuItem).Tag is moduleinfo && ((menu_1 as MenuItem).Tag as moduleinfo).ModuleKey.Equals(selectedKey)))
                                {
                                    menu_1.IsChecked = true;
                                }
                            }
                        }
                    }
                }

                // The more button is needed only when fewer tabs were shown than were eligible,
                // that is, tabs not excluded as hidden chips.
                if (transaction_and_captal_tab.Items.Count - hideKeys.Count > showCount)//使菜单按钮显示，包括筹码探针
                {
                    btn_more.Visibility = Visibility.Visible;
                }
                else//隐藏按钮
                {
                    btn_more.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Measures first because DesiredSize is updated only by a Measure call.
        /// </summary>
        public Size get_tabitem_width(TabItem item, double relative)
        {
            item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return item.DesiredSize;
        }

        /// <summary>
        /// Gets the menu text from the tab's moduleinfo, not from its header. SelfAdaption calls
        /// this only after confirming that every Tag is a moduleinfo.
        /// </summary>
        public string get_tabitem_text(TabItem item)
        {
            moduleinfo t = item.Tag as moduleinfo;
            string header = t.ModuleName;
            return header;
        }

        /// <summary>
        /// Clears the tabs and adds the four widgets again, each with its resource key, its header
        /// and the matching entry from the current tab_page_definition. FirstOrDefault passes null
        /// when no entry has that key.
        /// </summary>
        public void reset_default_tab_page()
        {
            var defaultModuleList = Weldalio.Sdk.Misc.tape_custom_manager.current.tab_page_definition;
            //添加list中数据
            transaction_and_captal_tab.ClearItem();
            // isStop is raised for the whole batch of adds and lowered when it ends.
            transaction_and_captal_tab.isStop = true;

            this.transaction_and_captal_tab.AddWidget_Animation(this.transaction_history_nav, "Product.Buttom.Detail", "明细", defaultModuleList.FirstOrDefault(it => it.ModuleKey == c.TradingHistory.ToString()));
            this.transaction_and_captal_tab.AddWidget_Animation(this.capital_nav, "Product.Buttom.Money", "资金", defaultModuleList.FirstOrDefault(it => it.ModuleKey == c.CapitalFlow.ToString()));
            this.transaction_and_captal_tab.AddWidget_Animation(this.finance_nav, "Product.Buttom.Finance", "财务", defaultModuleList.FirstOrDefault(it => it.ModuleKey == c.SecurityBriefBoard.ToString()));
            this.transaction_and_captal_tab.AddWidget_Animation(gene_nav, "Product.Buttom.Gene", "股性", defaultModuleList.FirstOrDefault(it => it.ModuleKey == c.LimitupGene.ToString()));
            transaction_and_captal_tab.isStop = false;
        }

        /// <summary>
        /// Empty handler for the container's Loaded event.
        /// </summary>
        private void load_control_modules(object o, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Entry point for the owner to run the header layout again.
        /// </summary>
        public void update_tab()
        {
            this.SelfAdaption();
        }

        /// <summary>
        /// Pushes the security to registered modules whose definition entry has isVisible set to
        /// false. An element that is not ISecuritySettable is skipped, and the assignment is
        /// skipped when the module already holds an equal security.
        /// </summary>
        private void set_module_security(Weldalio.Core.Security _value)
        {
            foreach (var item in Weldalio.Sdk.Misc.tape_custom_manager.current.tab_page_definition)
            {
                if (ModuleDictionary.ContainsKey(item.ModuleKey) && (!item.isVisible))
                {
                    var target = ModuleDictionary[item.ModuleKey] as ISecuritySettable;
                    if (target != null && !target.Security.Equals(_value))
                        target.Security = _value;
                }
            }
        }

        /// <summary>
        /// Setting an equal security does nothing. Otherwise, modules are updated first, then the
        /// field is stored, and then the market picks one of four layouts: mainland stock, other
        /// tradable instruments, Jalsavan index, or fully collapsed.
        /// </summary>
        public Weldalio.Core.Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                var old_security = _security;
                if (_security == value) return;

                set_module_security(value);

                // A first pass at the add button: visible only for A-share, risk-board and CDR
                // markets. The branches below may override this.
                if (value.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.ShanghaiCDR, Markets.ShenzhenCDR))
                {
                    btn_new.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_new.Visibility = Visibility.Collapsed;
                }

                // The new value is stored before the reflection lookup. If that lookup fails, the
                // security is still updated, but none of the layout branches run.
                _security = value;

                var return_security = _security;

                // The container type's non-public GetTemplateChild method is found by reflection
                // and called to reach the header strip named "headerPanel". The strip is not
                // exposed publicly.
                System.Reflection.MethodInfo methodInfo = typeof(WidgetContainer).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                try
                {
                    TabPanel = methodInfo.Invoke(this.transaction_and_captal_tab.InnerTab, new object[] { "headerPanel" }) as FrameworkElement;
                }
                catch (Exception e)
                {
                    // Logs the failure and leaves the visibility state as the previous security
                    // left it.
                    Weldalio.Core.Protocols.Logger.Error("RightBottomWidget.Security:" + e.Message, true);
                    return;
                }

                // The mainland stock group shows both this control and the header strip.
                if (return_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiCDR, Markets.ShenzhenCDR, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.ShanghaiCDR))
                {
                    Visibility = Visibility.Visible;
                    if (TabPanel != null) { (TabPanel as FrameworkElement).Visibility = Visibility.Visible; }

                    //解决切换股票市场时窗口显示的特殊情况
                    if (old_security.Market.IsNotOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiCDR,Markets.ShenzhenCDR, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff, Markets.ShanghaiCDR))
                    {
                        // When the previous market was outside this group, the add button is shown
                        // again, except for B shares and CDR, and the first tab is selected.
                        if (null != btn_new)
                            btn_new.Visibility = Visibility.Visible;
                        if (return_security.Market.IsOneOfStockB() || SecurityToBlock.instance.IsCdrSecurity(return_security)) btn_new.Visibility = Visibility.Collapsed;
                        transaction_and_captal_tab.SelectedIndex = 0;
                    }

                    // Resets to the first tab unless the move stays among A shares, or stays among
                    // B shares and CDR. Moving from an A share to a B share therefore lands on tab
                    // 0.
                    if (!(return_security.Market.IsOneOfShanghaiShenzhenStockA() && old_security.Market.IsOneOfShanghaiShenzhenStockA()) &&
                        !((return_security.Market.IsOneOfStockB() || SecurityToBlock.instance.IsCdrSecurity(return_security)) && (old_security.Market.IsOneOfStockB() || SecurityToBlock.instance.IsCdrSecurity(old_security))))
                        transaction_and_captal_tab.SelectedIndex = 0;
                }
                else if (return_security.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG, Markets.HongkongFund, Markets.HongkongB, Markets.HongkongD, Markets.HongkongW, Markets.USKM, Markets.USKG, Markets.UZKM, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqS, Markets.UsaNasdaqQ, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.SpecialFutures, Markets.BasicForeignExchange, Markets.CrossForeignExchange, Markets.ReverseForeignExchange, Markets.USKT, Markets.UZKT))
                {
                    // For Hong Kong, US, fund, futures and forex markets, the tabs are rebuilt,
                    // the first tab is selected and the header strip is hidden. Only the first
                    // tab's content can then be seen.
                    if (null != btn_new)
                        btn_new.Visibility = Visibility.Collapsed;

                    reset_default_tab_page();
                    transaction_and_captal_tab.SelectedIndex = 0;

                    Visibility = Visibility.Visible;
                    if (TabPanel != null)
                    {
                        (TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // Index markets rebuild the tabs and collapse the control. The check that
                    // follows is separate, so these markets also reach its final else, which
                    // collapses the control again.
                    if (return_security.Market.IsOneOf(Markets.HongkongIndex, Markets.UsaIndex, Markets.ShenzhenIndex, Markets.ShanghaiIndex, Markets.USKI, Markets.UZKI))
                    {
                        if (null != btn_new)
                            btn_new.Visibility = Visibility.Collapsed;

                        reset_default_tab_page();
                        Visibility = Visibility.Collapsed;
                    }
                    // Jalsavan index markets show the control on tab 1, which is capital flow
                    // after the rebuild, with the header strip hidden.
                    if (return_security.Market.IsOneOf(Markets.JalsavanIndex)||return_security.Market.IsOneOf(Markets.JalsavanTreeIndustry))
                    {
                        if (null != btn_new)
                            btn_new.Visibility = Visibility.Collapsed;

                        reset_default_tab_page();
                        transaction_and_captal_tab.SelectedIndex = 1;
                        Visibility = Visibility.Visible;
                        if (TabPanel != null)
                        {
                            (TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // Any market that matches none of the lists above ends here, with a reset
                        // tab set and the whole control collapsed.
                        if (null != btn_new)
                            btn_new.Visibility = Visibility.Collapsed;

                        reset_default_tab_page();
                        Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Standalone until the host assigns another group through CastGroup.
        /// </summary>
        protected WidgetGroup _cast_group = WidgetGroups.Standalone;
        public WidgetGroup CastGroup
        {
            get { return _cast_group; }
            set { _cast_group = value; }
        }
    }
}

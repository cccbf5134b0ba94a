/*
 * Builds a bottom-tabbed panel from four child widgets made in the constructor: trade details,
 * capital flow, a brief board put in finance mode, and limit-up gene. Each child is kept in
 * ModuleDictionary by key string. Setting Security first passes the new security to the child
 * modules, then decides by market group whether the panel, its add button and the tab header strip
 * are shown. For markets other than the listed stock group it also rebuilds the default tabs
 * through reset_default_tab_page. SelfAdaption fits the tabs into the panel's width and moves
 * those that don't fit into a context menu opened by btn_more. It runs on Loaded and through
 * update_tab. When the header strip can't be found while Security is set, the Tag value
 * "IsNeedCosllesp" tells the Loaded handler to collapse the strip later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using static Weldalio.UI.Theme;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{

    /// <summary>
    /// ISecuritySettable is met by the Security property and IGroupable by CastGroup at the end of
    /// the class.
    /// </summary>
    public class Level2RightBottomWidget : WeakEventUserControl, ISecuritySettable, IGroupable
    {
        public Widget trade_detail_nav;
        public Widget capital_nav;//资金流向
        public Widget finance_nav; //财务
        public Widget gene_nav;//股性
        /// <summary>
        /// Holds the inner tab control's "headerPanel" template part. It is fetched by reflection
        /// in the Loaded handler and on every Security change, and stays null when the lookup
        /// returns nothing.
        /// </summary>
        object TabPanel = null;
        /// <summary>
        /// Tabs sit along the bottom edge with a minimum width of 50. In this class, tabs are added
        /// only by reset_default_tab_page.
        /// </summary>
        public WidgetContainer transaction_and_captal_tab = new WidgetContainer() { TabStripPlacement = System.Windows.Controls.Dock.Bottom, TabItemMinWidth = 50, HeaderDefualtVisibility = Visibility.Visible };
        private WeldalioIcon image_btn_normal_add = new WeldalioIcon("DrawingGroup.Add");
        /// <summary>
        /// Its width of 25 is taken off the available width in SelfAdaption.
        /// </summary>
        private TransparentButton btn_new = new TransparentButton() { Width = 25 };

        /// <summary>
        /// Keys are the strings from WidgetKeys.ToString(). set_module_security finds modules here
        /// by comparing them with each tab definition's ModuleKey.
        /// </summary>
        Dictionary<string, FrameworkElement> ModuleDictionary = new Dictionary<string, FrameworkElement>();
        private double tagMaxwidth = Weldalio.UI.Theme.Fonts.MakeFormattedText("国国", System.Windows.Media.Brushes.White, Weldalio.UI.Theme.Fonts.Normal).Width;
        private Dictionary<string, string> tabInfos = new Dictionary<string, string>
        {
            {"逐笔", "Product.Buttom.TradingDetails"},
            {"明细", "Product.Buttom.Detail"},
            {"资金", "Product.Buttom.Money"},
            {"财务", "Product.Buttom.Finance"},
            {"股性", "Product.Buttom.Gene"},
        };
        /// <summary>
        /// Shown by SelfAdaption only when at least one tab was collapsed into the overflow menu.
        /// </summary>
        private TransparentButton btn_more = new TransparentButton() { Width = 25, Height = 23, Content = "▪▪▪" };
        /// <summary>
        /// Holds one MenuItem for each collapsed tab. The item's Tag is that tab's moduleinfo, and
        /// a checked item marks the tab picked from the overflow.
        /// </summary>
        private System.Windows.Controls.ContextMenu menu = new System.Windows.Controls.ContextMenu();

        public WeldalioWindow NewWindow;

        /// <summary>
        /// Each widget is registered under the WidgetKeys name of its tab definition.
        /// set_module_security looks them up by ModuleKey, so the two names must match.
        /// </summary>
        public Level2RightBottomWidget()
        {
            // The widget is created from TradingDetails but stored below under the TradingHistory
            // name, which is also the ModuleKey reset_default_tab_page uses to find its tab
            // definition. The as-cast on the next line throws if the widget does not implement
            // ISetBigTradeDetails.
            this.trade_detail_nav = ModuleHost.CreateWidget(WidgetKeys.TradingDetails);
            (this.trade_detail_nav as ISetBigTradeDetails).IsBigTradeMode = false;
            // All four child widgets join the InLayout group, while this widget itself starts in
            // Standalone.
            trade_detail_nav.CastGroup = WidgetGroups.InLayout;
            ModuleDictionary[WidgetKeys.TradingHistory.ToString()] = trade_detail_nav;

            this.capital_nav = ModuleHost.CreateWidget(WidgetKeys.CapitalFlow);
            this.capital_nav.CastGroup = WidgetGroups.InLayout;
            ModuleDictionary[WidgetKeys.CapitalFlow.ToString()] = capital_nav;

            // The brief board is switched to finance mode through i_mode_settable. As with the
            // trade widget, a widget without that interface makes the cast throw.
            this.finance_nav = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            finance_nav.CastGroup = WidgetGroups.InLayout;
            ((finance_nav as i_mode_settable)).mode = brief_board_mode_type.finance;
            ModuleDictionary[WidgetKeys.SecurityBriefBoard.ToString()] = finance_nav;
            finance_nav.VerticalAlignment = VerticalAlignment.Stretch;

            // The container becomes this control's only child. The child widgets are not placed
            // into tabs here but only in reset_default_tab_page.
            this.Child = transaction_and_captal_tab;

            this.gene_nav = ModuleHost.CreateWidget(WidgetKeys.LimitupGene);
            gene_nav.CastGroup = WidgetGroups.InLayout;
            ModuleDictionary[WidgetKeys.LimitupGene.ToString()] = gene_nav;

            btn_new.Content = image_btn_normal_add;

            //财务
            transaction_and_captal_tab.Loaded += load_control_modules;

            // After the container loads, the tabs are fitted first. Then, if the Security setter
            // left the collapse marker because the header strip was not yet available, the lookup
            // is retried so the strip can be hidden.
            transaction_and_captal_tab.Loaded += (o, e) =>
            {
                SelfAdaption();
                // The marker is set by the non-stock branches of Security and cleared in the stock
                // branch, so the strip is hidden here only for those markets.
                if (transaction_and_captal_tab.Tag != null && transaction_and_captal_tab.Tag.ToString() == "IsNeedCosllesp")
                {
                    try
                    {
                        // Calls the non-public GetTemplateChild on the inner tab control to fetch
                        // its template part named headerPanel. A missing method or a failed call
                        // ends in the catch block, which logs the error and leaves the header as
                        // it was.
                        MethodInfo methodInfo = typeof(WidgetContainer).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance);
                        TabPanel = methodInfo.Invoke(transaction_and_captal_tab.InnerTab, new object[] { "headerPanel" }) as FrameworkElement;
                        if (TabPanel != null)
                        {
                            (TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
                        }
                    }
                    catch (Exception error)
                    {
                        Weldalio.Core.Protocols.Logger.Error("transaction_and_captal_tab_Loaded:" + error.Message, true);
                    }
                }
            };

            // Attaching the menu as ContextMenu lets a right click open it as well, while the
            // handler below opens it on a left click.
            btn_more.ContextMenu = menu;
            // A left press opens the overflow menu and places it above the button.
            btn_more.PreviewMouseLeftButtonDown += (o, e) =>
            {
                menu.IsOpen = true;
                menu.PlacementTarget = btn_more;
                menu.Placement = PlacementMode.Top;
            };

            // Reports a user's tab choice, then clears every overflow check mark so a tab chosen
            // directly is not also shown as checked in the menu.
            transaction_and_captal_tab.SelectionChanged += (o, e) =>
            {
                if (transaction_and_captal_tab.SelectedItem != null && transaction_and_captal_tab.SelectedItem is TabItem)
                {
                    var tab = transaction_and_captal_tab.SelectedItem as TabItem;
                    // The tab is reported only while the mouse is over it, so selections set by
                    // code, such as SelectedIndex = 0 in the Security setter, are not reported.
                    if (tab.IsMouseOver)
                    {
                        if (tab.Header is ShowTipTextBlock)
                        {
                            var text = (tab.Header as ShowTipTextBlock).Text;
                        }
                        else
                        {
                            var text = tab.Header.ToString();
                        }

                        if(tab.Tag is moduleinfo)
                        {
                            var moduleinfo = tab.Tag as moduleinfo;
                            // Sends a fixed action id with the module name of the clicked tab as
                            // its label.
                            WeldalioBratenor.Current.SendActionInPage(25054, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.ClickButton, moduleinfo.ModuleName);
                        }
                    }
                    foreach (var m in menu.Items)
                    {
                        (m as MenuItem).IsChecked = false;
                    }
                }
            };
        }

        /// <summary>
        /// Does nothing unless the container is loaded and visible. Otherwise it resets the tab
        /// visibility, works out which module should stay selected, shows tabs from left to right
        /// while they fit, and moves the rest into the overflow menu.
        /// </summary>
        public void SelfAdaption()
        {
            if (transaction_and_captal_tab.IsLoaded && transaction_and_captal_tab.IsVisible)
            {
                double btnMouwWidth = Weldalio.UI.Theme.Fonts.MakeFormattedText("▪▪▪", System.Windows.Media.Brushes.White, Weldalio.UI.Theme.Fonts.Bigger).Width + 10;
                var items = transaction_and_captal_tab.Items;
                var allTabItemWidth = new List<double>();
                // The available width is the panel's laid-out width. Example: an actual width of
                // 400 and overflow text of 20 give btnMouwWidth 30 and totalwidth
                // 400 - 25 - 30 = 345.
                this.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                // The add button's width and the overflow button's width are both reserved out of
                // the control's laid-out width.
                var totalwidth = this.ActualWidth - btn_new.Width - btnMouwWidth;

                // Any tab without a moduleinfo Tag ends the method, so index always matches the
                // tab's position in items.
                int index = 0;
                Dictionary<int, TabItem> hideIndexs = new Dictionary<int, TabItem>();
                foreach (var item in items)
                {
                    if ((item as TabItem).Tag is moduleinfo)
                    {
                        // A chips_label tab that is already hidden is left out of the layout.
                        // Every other tab is made visible again first so the pass below can
                        // measure and place it.
                        if (((item as TabItem).Tag as moduleinfo).ModuleKey == "chips_label" && (item as TabItem).Visibility != Visibility.Visible)
                        {
                            hideIndexs.Add(index, item as TabItem);
                        }
                        else if (!(item as TabItem).IsVisible)
                            (item as TabItem).Visibility = Visibility.Visible;
                        index++;
                    }
                    else
                    {
                        return;
                    }
                }


                // A checked overflow item decides the selection first, then the tab currently
                // selected. If neither gives a ModuleKey, the method returns with every tab made
                // visible and the menu unchanged.
                string selectedName = string.Empty;
                foreach (var item in menu.Items)
                {
                    if ((item as MenuItem).IsChecked)
                    {
                        selectedName = ((item as MenuItem).Tag as moduleinfo).ModuleKey;
                        break;
                    }
                }
                if (string.IsNullOrEmpty(selectedName))
                    selectedName = ((transaction_and_captal_tab.SelectedItem as TabItem)?.Tag as moduleinfo)?.ModuleKey;
                if (string.IsNullOrEmpty(selectedName))
                    return;

                var MoreItems = new List<MenuItem>();
                var canshownum = 0;
                var currentwidth = 0.0;
                // Places tabs greedily. For example, with totalwidth 345, btnMouwWidth 30 and four
                // tabs each 100 wide, tabs one to three fit (300 < 345). Tab four fails both tests
                // (400 is not below 345, nor below 375), so it is collapsed and btn_more is shown.
                // If tab four were 70 wide, 370 < 375 and three tabs already shown would let it
                // take the space kept for the overflow button.
                for (int i = 0; i < items.Count; ++i)
                {
                    // Hidden chips_label tabs take up no width and are not counted as shown.
                    if (hideIndexs.Any(it => it.Key == i))
                        continue;
                    var tabitem = items[i] as TabItem;
                    var currentwidths = get_tabitem_width(tabitem);
                    if (currentwidth + currentwidths < totalwidth)
                    {
                        tabitem.Visibility = Visibility.Visible;
                        // When the tab for the remembered module is still visible, it is selected
                        // again.
                        if ((tabitem.Tag as moduleinfo).ModuleKey.Equals(selectedName))
                        {
                            tabitem.IsSelected = true;
                        }
                        currentwidth += currentwidths;
                        ++canshownum;
                    }
                    else if (currentwidth + currentwidths < totalwidth + btnMouwWidth && canshownum == items.Count - hideIndexs.Count - 1)
                    {
                        tabitem.Visibility = Visibility.Visible;
                        if ((tabitem.Tag as moduleinfo).ModuleKey.Equals(selectedName))
                        {
                            tabitem.IsSelected = true;
                        }
                        currentwidth += currentwidths;
                        ++canshownum;
                    }
                    else
                    {
                        // A tab that doesn't fit is collapsed and gets a menu item labelled with
                        // its ModuleName.
                        tabitem.Visibility = Visibility.Collapsed;
                        string temp = string.Empty;

                        temp = get_tabitem_text(tabitem);

                        var menuitem = new MenuItem()
                        {
                            Header = temp,
                            Tag = tabitem.Tag
                        };
                        // The handler keeps a reference to this tab, so picking the item selects
                        // the collapsed tab even though the tab stays hidden.
                        menuitem.Click += (sender, e) =>
                        {
                            var tabitems = transaction_and_captal_tab.InnerTab.Items;
                            // Selecting the tab raises SelectionChanged, which unchecks every menu
                            // item. The sender is therefore checked only after this line, or its
                            // check mark would be wiped.
                            tabitem.IsSelected = true;
                            var senders = sender as MenuItem;
                            foreach (var m in menu.Items)
                            {
                                (m as MenuItem).IsChecked = false;
                            }
                            senders.IsChecked = true;
                            transaction_and_captal_tab.InnerTab.Focus();
                        };
                        MoreItems.Add(menuitem);

                        // The menu is cleared and refilled each time a tab overflows, so after the
                        // loop it lists exactly the tabs collapsed in this pass. The item matching
                        // selectedName is checked.
                        menu.Items.Clear();
                        foreach (var moreItem in MoreItems)
                        {
                            menu.Items.Add(moreItem);
                            if ((moreItem.Tag as moduleinfo).ModuleKey.Equals(selectedName))
                            {
                                moreItem.IsChecked = true;
                            }
                        }
                    }
                }
                // The overflow button is shown only when fewer tabs were shown than took part in
                // the layout, which excludes hidden chips_label tabs.
                if ((items.Count - hideIndexs.Count) > canshownum)
                {
                    btn_more.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_more.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// A TabItem argument picks this overload over the UIElement one. The width is the desired
        /// size under an unbounded Measure, and no Arrange is done.
        /// </summary>
        public double get_tabitem_width(TabItem item)
        {
            var data = item;
            data.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            return data.DesiredSize.Width;
        }

        /// <summary>
        /// Like the TabItem overload, but it also arranges the element at its desired size before
        /// returning the width.
        /// </summary>
        public double get_tabitem_width(UIElement item)
        {
            var data = item;
            data.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            data.Arrange(new System.Windows.Rect(data.DesiredSize));
            return data.DesiredSize.Width;
        }

        /// <summary>
        /// Throws if the Tag is not a moduleinfo. SelfAdaption calls it only after its first loop
        /// has checked every tab's Tag.
        /// </summary>
        public string get_tabitem_text(TabItem item)
        {
            return (item.Tag as moduleinfo).ModuleName;
        }

        /// <summary>
        /// Rebuilds the four default tabs in the order details, capital, finance, gene. Each tab is
        /// paired with the tab definition whose ModuleKey matches, or null if there is none. The
        /// Security setter then selects among them by index, 0 or 1.
        /// </summary>
        public void reset_default_tab_page()
        {
            var moduleList = tape_custom_manager.current.tab_page_definition;
            transaction_and_captal_tab.ClearItem();
            transaction_and_captal_tab.isStop = true;
            transaction_and_captal_tab.AddWidget_Animation(this.trade_detail_nav, "Common.Brief", "明细", moduleList.FirstOrDefault(it => it.ModuleKey == WidgetKeys.TradingHistory.ToString()));
            transaction_and_captal_tab.AddWidget_Animation(this.capital_nav, "Product.Buttom.Money", "资金", moduleList.FirstOrDefault(it => it.ModuleKey == WidgetKeys.CapitalFlow.ToString()));
            transaction_and_captal_tab.AddWidget_Animation(this.finance_nav, "Product.Buttom.Finance", "财务", moduleList.FirstOrDefault(it => it.ModuleKey == WidgetKeys.SecurityBriefBoard.ToString()));
            transaction_and_captal_tab.AddWidget_Animation(this.gene_nav, "Product.Buttom.Gene", "股性", moduleList.FirstOrDefault(it => it.ModuleKey == WidgetKeys.LimitupGene.ToString()));
            transaction_and_captal_tab.isStop = false;
            // Leaves no tab selected, so callers that need a tab must set SelectedIndex
            // afterwards.
            transaction_and_captal_tab.SelectedIndex = -1;
        }

        /// <summary>
        /// Only reruns SelfAdaption. Its call in the stock branch refits the tabs after a change of
        /// market group.
        /// </summary>
        private void update_tab()
        {
            SelfAdaption();
        }

        private void load_control_modules(object o, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// For each tab definition with a registered module and isVisible false, gives the new
        /// security to that module. Definitions with isVisible true, and modules not in the
        /// dictionary, keep their current security.
        /// </summary>
        private void set_module_security(Security _value)
        {
            var moduleList = tape_custom_manager.current.tab_page_definition;
            foreach (var moduleinfo in moduleList)
            {
                if (ModuleDictionary.ContainsKey(moduleinfo.ModuleKey) && !moduleinfo.isVisible)
                {
                    var obj = ModuleDictionary[moduleinfo.ModuleKey] as ISecuritySettable;
                    // Modules that do not implement ISecuritySettable, or already hold this
                    // security, are left untouched.
                    if (obj != null && !obj.Security.Equals(_value))
                    {
                        obj.Security = _value;
                    }
                }
            }
        }

        /// <summary>
        /// Starts at BadSecurity, so the first real assignment is never treated as unchanged.
        /// </summary>
        public Security _security = Security.BadSecurity;
        /// <summary>
        /// The setter updates the child modules first. Then, by the new market's group, it sets the
        /// add button, the visibility of the whole panel, the header strip and the selected tab.
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                // The previous security is kept so the stock branch can tell whether the market
                // group changed.
                var orgSecurity = _security;
                // Setting the same security does nothing, so the layout is not refreshed.
                if (_security == value)
                    return;

                // The modules get the new value before _security is stored, while the old value is
                // still readable here.
                set_module_security(value);

                // This first pass shows the add button only for Shanghai A, Shenzhen A and
                // ShanghaiRisk. The branches below can change it again.
                if (value.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk))
                {
                    btn_new.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_new.Visibility = Visibility.Collapsed;
                }

                _security = value;

                var vt = _security;
                try
                {
                    // The header strip is looked up on every change. If the lookup fails, the
                    // setter logs the error and returns, so _security is already updated but
                    // visibility and tabs keep their old state.
                    var methodInfo = typeof(WidgetContainer).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance);
                    TabPanel = methodInfo.Invoke(transaction_and_captal_tab.InnerTab, new object[] { "headerPanel" }) as FrameworkElement;
                }
                catch (Exception ex)
                {
                    Weldalio.Core.Protocols.Logger.Error("Level2RightBottomWidget.Security:" + ex.Message, true);
                    return;
                }

                // Stock group: the panel and header strip are shown, and the collapse marker is
                // cleared so the Loaded handler will not hide the strip.
                if (vt.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB,
                                                    Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.ShanghaiCDR, Markets.ShenzhenCDR)) // 股票
                {
                    Visibility = Visibility.Visible;
                    if (TabPanel != null)
                    {
                        (TabPanel as FrameworkElement).Visibility = Visibility.Visible;
                    }
                    transaction_and_captal_tab.Tag = null;
                    // Runs when the old market was outside this list, which is not the same list
                    // as above: it adds StockOff and leaves out ShenzhenCDR. For example, going
                    // from HongkongStock or ShenzhenCDR to ShanghaiStockA shows the add button
                    // (hidden again for B shares or CDR) and selects the first tab.
                    if (orgSecurity.Market.IsNotOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB,
                                                    Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff, Markets.ShanghaiCDR))
                    {
                        if (btn_new != null)
                        {
                            btn_new.Visibility = Visibility.Visible;
                        }
                        if (vt.Market.IsOneOfStockB() || SecurityToBlock.instance.IsCdrSecurity(vt))
                        {
                            btn_new.Visibility = Visibility.Collapsed;
                        }
                        transaction_and_captal_tab.SelectedIndex = 0;
                    }
                    // Skips the refit only when the old and new markets are both A shares, or both
                    // B share or CDR. For example, going from B to A refits, while going from A to
                    // A or from B to B does not.
                    if ((!vt.Market.IsOneOfShanghaiShenzhenStockA() || !orgSecurity.Market.IsOneOfShanghaiShenzhenStockA())
                        && ((!vt.Market.IsOneOfStockB() && !SecurityToBlock.instance.IsCdrSecurity(vt))|| (!orgSecurity.Market.IsOneOfStockB() && !SecurityToBlock.instance.IsCdrSecurity(orgSecurity))))
                    {
                        update_tab();
                        transaction_and_captal_tab.SelectedIndex = 0;
                    }
                    return;
                }
                else if (vt.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG, Markets.HongkongFund,Markets.HongkongB,Markets.HongkongD,Markets.HongkongW,
                    Markets.USKM, Markets.USKG, Markets.UZKM, 
                    Markets.ShanghaiFund, Markets.ShenzhenFund,Markets.ShanghaiBond, Markets.ShenzhenBond,
                    Markets.USTD, Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqS, Markets.UsaNasdaqQ, Markets.IndexFuture,
                    Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.SpecialFutures,
                    Markets.BasicForeignExchange, Markets.CrossForeignExchange, Markets.ReverseForeignExchange))
                {
                    // Quote-type markets: the add button is hidden, the default tabs are rebuilt
                    // with the first one selected, and the header strip is collapsed. If the strip
                    // wasn't found, the marker is set so the Loaded handler collapses it later.
                    if (btn_new != null)
                    {
                        btn_new.Visibility = Visibility.Collapsed;
                    }
                    reset_default_tab_page();
                    transaction_and_captal_tab.SelectedIndex = 0;
                    Visibility = Visibility.Visible;
                    if (TabPanel != null)
                    {
                        (TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        transaction_and_captal_tab.Tag = "IsNeedCosllesp";
                    }
                    return;
                }
                else if (vt.Market.IsOneOf(Markets.HongkongIndex, Markets.UsaIndex, Markets.ShenzhenIndex, Markets.ShanghaiIndex,
                    Markets.USKI, Markets.UZKI))
                {
                    // Index markets hide the panel. This branch has no return, so control reaches
                    // the final else below, which rebuilds the tabs again and keeps the panel
                    // collapsed.
                    if (btn_new != null)
                    {
                        btn_new.Visibility = Visibility.Collapsed;
                    }
                    reset_default_tab_page();
                    Visibility = Visibility.Collapsed;
                }
                // These two markets rebuild the default tabs, select index 1 (capital, by reset
                // order), show the panel and collapse the header strip, or set the marker when the
                // strip is missing.
                if (vt.Market.IsOneOf(Markets.JalsavanIndex) || vt.Market.IsOneOf(Markets.JalsavanTreeIndustry))
                {
                    if (btn_new != null)
                    {
                        btn_new.Visibility = Visibility.Collapsed;
                    }
                    reset_default_tab_page();
                    transaction_and_captal_tab.SelectedIndex = 1;
                    Visibility = Visibility.Visible;
                    if (TabPanel != null)
                    {
                        (TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        transaction_and_captal_tab.Tag = "IsNeedCosllesp";
                    }
                }
                else
                {
                    // Any market not matched above rebuilds the default tabs and hides the whole
                    // panel.
                    if (btn_new != null)
                    {
                        btn_new.Visibility = Visibility.Collapsed;
                    }
                    reset_default_tab_page();
                    Visibility = Visibility.Collapsed;
                }
            }
        } 
        #region
        /// <summary>
        /// Starts as Standalone. CastGroup is a plain get and set, with no change notification or
        /// side effect.
        /// </summary>
        protected WidgetGroup _cast_group = WidgetGroups.Standalone;
        public WidgetGroup CastGroup
        {
            get { return _cast_group; }
            set
            { _cast_group = value; }
        }
        #endregion
    }
}

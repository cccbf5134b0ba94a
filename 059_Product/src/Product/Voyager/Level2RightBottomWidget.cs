/*
 * Builds and manages the tab strip under a security quote, filling it from the shared list
 * tape_custom_manager.current.tab_page_definition plus user-made "page" tabs, and sizing it to the
 * width it has. Setting security drives everything: it passes the security to cached modules,
 * shows or hides the add button and the widget, then rebuilds either the configurable tab set
 * (reset_tab_page) or the fixed four-tab set (reset_default_tab_page). Creating, editing or
 * deleting a custom page changes the shared definition list, saves it through
 * update_tab_page_definition and rebuilds through update_tab. SelfAdaption runs after every
 * rebuild: it shows the tabs that fit and moves the rest into a context menu behind btn_more.
 * ModuleDictionary caches tab content by ModuleKey across rebuilds.
 */
using Weldalio;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Product.Voyager
{
    /// <summary>
    /// Tab widget whose contents depend on the current security's market; it also carries a widget
    /// group through IGroupable.
    /// </summary>
    internal class Level2RightBottomWidget : WeakEventUserControl, ISecuritySettable, IGroupable
    {

        #region property

        /// <summary>
        /// The four widgets below are the fixed tabs that reset_default_tab_page adds, in this
        /// order: details, capital, finance, gene.
        /// </summary>
        public Widget trade_detail_nav = new Widget();

        public Widget capital_nav = new Widget();

        public Widget finance_nav = new Widget();

        public Widget gene_nav = new Widget();

        /// <summary>
        /// Holds every tab; both reset methods clear it and fill it again, and SelfAdaption reads
        /// its Items to decide which headers show.
        /// </summary>
        public WidgetContainer transaction_and_captal_tab = new WidgetContainer();

        /// <summary>
        /// Header panel of the inner tab control, fetched by reflection from the template part
        /// "headerPanel"; it stays null when the template has not been applied yet.
        /// </summary>
        object TabPanel = null;
        WeldalioIcon image_btn_normal_add = new WeldalioIcon("DrawingGroup.Voyager.Level2RightBottom.EwRdBtn");
        TransparentButton btn_new = new TransparentButton();
        /// <summary>
        /// Maps ModuleKey to tab content; reset_tab_page adds a module only when its key is here,
        /// except visible "page" keys, which it creates and registers on first sight.
        /// </summary>
        Dictionary<string, FrameworkElement> ModuleDictionary = new Dictionary<string, FrameworkElement>() {//注册模块
        };
        /// <summary>
        /// Maximum width of a header text block in reset_tab_page.
        /// </summary>
        double tagMaxwidth = 30;
        /// <summary>
        /// Opens the overflow menu; SelfAdaption shows it only when some tabs did not fit.
        /// </summary>
        TransparentButton btn_more = new TransparentButton();
        /// <summary>
        /// Holds one menu item per tab that SelfAdaption collapsed for lack of width.
        /// </summary>
        System.Windows.Controls.ContextMenu menu = new System.Windows.Controls.ContextMenu();
        #endregion

        #region method
        /// <summary>
        /// 重新载入配置页卡
        /// </summary>
        public void reset_tab_page()
        {
            //旧页面的索引

            List<FrameworkElement> element = new List<FrameworkElement>();
            foreach (System.Windows.Controls.TabItem item in transaction_and_captal_tab.Items)
            {
                element.Add((FrameworkElement)item.Content);
            }
            // Remembers the content, not the TabItem, of the selected tab, because the TabItems
            // are recreated below; the comparison further down matches content by reference to
            // select the same module again.
            FrameworkElement element_oldtab = transaction_and_captal_tab.SelectedItem != null ? (transaction_and_captal_tab.SelectedItem as TabItem).Content as FrameworkElement : null;
            transaction_and_captal_tab.ClearItem();

            // The definition list is shared and later saved, so it must not be changed here.
            List<moduleinfo> alltabpage = tape_custom_manager.current.tab_page_definition;//全部Tabpage page
            // GetRange over the full count gives a shallow copy, so the Insert below leaves the
            // shared list alone while the entries stay the same objects.
            alltabpage = alltabpage.GetRange(0, alltabpage.Count);
            // Puts the trade-by-trade entry first in every rebuild; it is fixed in place
            // (is_can_drag false) and only appears if ModuleDictionary has its key.
            alltabpage.Insert(0, new moduleinfo() { ModuleName = "逐笔", ModuleKey = InternalKeys.TradingDetails.ToString(), isVisible = true, isCustom = false, is_can_drag = false });
            foreach (moduleinfo info in alltabpage)
            {
                if (ModuleDictionary.ContainsKey(info.ModuleKey))
                {
                    if (info.isVisible)
                    {

                        TabItemAnimation do_tab_item_animation = null;
                        FrameworkElement content_widget = ModuleDictionary[info.ModuleKey];
                        ShowTipTextBlock builder = new ShowTipTextBlock { Text = info.ModuleName, MaxWidth = tagMaxwidth };
                        // Modules keyed "chips_label" or TradingHistory are never added here, even
                        // when cached and visible.
                        if (info.ModuleKey == "chips_label" || info.ModuleKey == InternalKeys.TradingHistory.ToString())
                            continue;
                        else if (info.ModuleKey.Contains("page"))//直接使用widget tab那边切换的
                        {
                            // Custom pages are left out for B-share markets.
                            if (security.market.IsOneOfStockB)
                            {
                                continue;
                            }
                            (content_widget as DiyPageModule).init_from_local(info, true);
                            // A cached page is re-initialised from the current definition entry
                            // before it is re-added, so a name or field change made in DiyTabEdit
                            // shows after the rebuild.
                            do_tab_item_animation = transaction_and_captal_tab.AddObject_Animation(content_widget, info.ModuleName, info);
                        }
                        else
                        {
                            // LimitupGene modules are also left out for B-share markets.
                            if (info.ModuleKey.Contains("LimitupGene"))
                            {
                                if (security.market.IsOneOfStockB)
                                    continue;
                            }
                            do_tab_item_animation = transaction_and_captal_tab.AddObject_Animation(content_widget, info.ModuleName, info);//添加页卡

                        }
                        // Only the tab holding the previously selected content gets reselected; a
                        // tab whose header is "筹码" is selected only while it is visible, so a
                        // collapsed tab never becomes the selection.
                        if (element_oldtab == content_widget)
                        {
                            if (do_tab_item_animation.GetHeaderName() == "筹码") { if (do_tab_item_animation.Visibility == Visibility.Visible) transaction_and_captal_tab.SelectedItem = do_tab_item_animation; }
                            else transaction_and_captal_tab.SelectedItem = do_tab_item_animation;
                        }
                    }
                }
                else
                {
                    // A visible "page" entry with no cached content is a custom page met for the
                    // first time.
                    if (info.ModuleKey.Contains("page") && info.isVisible)//isvisable 表示用户可用的页卡
                    {
                        if (security.market.IsOneOfStockB)
                            continue;
                        // The page gets DiyTabEdit and DiyTabDelete as handlers; both cast their
                        // sender back to DiyPageModule. Registering it in ModuleDictionary sends
                        // later rebuilds through the cached branch above.
                        var newpage = new DiyPageModule(info, security, new RoutedEventHandler(DiyTabEdit), new RoutedEventHandler(DiyTabDelete)) { CastGroup = WidgetGroups.InLayout };
                        newpage.IsVisibleChanged += DiyTabControl_IsVisibleChanged;
                        ModuleDictionary[info.ModuleKey] = newpage;
                        ShowTipTextBlock builder = new ShowTipTextBlock { Text = info.ModuleName, MaxWidth = 30 };
                        if (!security.market.IsOneOfStockB)
                        {
                            transaction_and_captal_tab.AddObject_Animation(newpage, info.ModuleName, info);
                        }
                    }

                }
            }
            // If the old content was not re-added (hidden, removed or skipped) or nothing was
            // selected, the first tab becomes selected.
            if (!(transaction_and_captal_tab.SelectedItem is TabItem))//旧页卡隐藏后，自动选中第一个页卡
            {
                transaction_and_captal_tab.SelectedIndex = 0;
            }
        }

        public void SelfAdaption()
        {
            // ActualWidth and measured header widths mean nothing until the container is loaded
            // and visible, so the pass is skipped then.
            if (transaction_and_captal_tab.IsLoaded == false || transaction_and_captal_tab.IsVisible == false)
            {
                return;
            }
            // Width kept free for the more button: the width of "▪▪▪" at the biggest font size
            // plus 10.
            double image_btn_with = OS.make_formatted_text("▪▪▪", Brushes.White, Theme.GetFontSize("FontSize.Biggest")).Width + 10;
            var tagstrip = transaction_and_captal_tab.Items;
            var Maxwidth = new List<double>();
            // Width available for headers. Example: ActualWidth 400, btn_new.Width 20 and a
            // reserved width of 30 leave 350.
            double tabwith = this.ActualWidth - btn_new.Width - image_btn_with;

            var t = 0;
            Dictionary<int, TabItemAnimation> keyValues = new Dictionary<int, TabItemAnimation>();
            // First pass: collapsed "chips_label" tabs are recorded by index and left out of the
            // layout. Every other tab is made visible, because a collapsed element measures to
            // zero width and would always look like it fits.
            foreach (TabItemAnimation item in tagstrip)
            {
                // Any tab whose Tag is not a moduleinfo stops the whole pass, leaving the
                // visibilities set so far.
                if (!(item.Tag is moduleinfo))
                    return;
                if ((item.Tag as moduleinfo).ModuleKey == "chips_label" && item.Visibility != Visibility.Visible)
                {
                    keyValues.Add(t, item);
                }
                else
                {
                    if (!item.IsVisible)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }
                t++;
            }
            // The tab to keep selected is the one checked in the overflow menu, else the selected
            // tab; with neither, the method returns before the layout pass.
            var header = string.Empty;
            foreach (MenuItem item in menu.Items)
            {
                if (item.IsChecked)
                {
                    header = (item.Tag as moduleinfo).ModuleKey;
                    break;
                }
            }
            if (string.IsNullOrEmpty(header))
            {
                header = ((transaction_and_captal_tab.SelectedItem as TabItemAnimation)?.Tag as moduleinfo)?.ModuleKey;
            }
            if (string.IsNullOrEmpty(header))
            {
                return;
            }
            List<MenuItem> temp = new List<MenuItem>();
            int index = 0;
            double cun_width = 0;
            // Greedy pass from left to right: each tab is shown while the running width stays
            // under tabwith, and the first tab that does not fit, and every one after it, goes to
            // the menu.
            for (int i = 0; i < tagstrip.Count; i++)
            {

                if (keyValues.Any(it => it.Key == i))
                {
                    continue;
                }
                TabItemAnimation tabitem = (TabItemAnimation)tagstrip[i];
                var tabitemwidth = get_tabitem_width(tabitem);
                // index counts the tabs shown so far and feeds both the last-tab test and the
                // more-button test.
                if ((cun_width + tabitemwidth) < tabwith)
                {
                    tabitem.Visibility = Visibility.Visible;
                    if ((tabitem.Tag as moduleinfo).ModuleKey.Equals(header))
                    {
                        tabitem.IsSelected = true;
                    }

                    cun_width = cun_width + tabitemwidth;
                    index++;
                }
                else if ((cun_width + tabitemwidth) < tabwith + image_btn_with && index == (tagstrip.Count - keyValues.Count - 1))
                {
                    // The last layout tab may also use the width kept for the more button, since
                    // nothing would overflow. Example: tabwith 350, reserved 30, four tabs using
                    // 320, a fifth of 40 gives 360, which is under 380, so it shows and btn_more
                    // collapses.
                    tabitem.Visibility = Visibility.Visible;
                    if ((tabitem.Tag as moduleinfo).ModuleKey.Equals(header))
                    {
                        tabitem.IsSelected = true;
                    }
                    cun_width = cun_width + tabitemwidth;
                    index++;
                }
                else
                {
                    // An overflowing tab is collapsed and gets a menu item carrying the same
                    // moduleinfo Tag, so the item can be matched to the header key.
                    tabitem.Visibility = Visibility.Collapsed;
                    string text = string.Empty;
                    text = get_tabitem_text(tabitem);
                    var item = new MenuItem { Header = text, Tag = tabitem.Tag };
                    // Clicking an overflow item selects its collapsed tab and leaves only this
                    // item checked. On the next SelfAdaption the checked key wins as the header.
                    // The check is set after IsSelected, and tab_selection_changed clears all
                    // checks when the selection changes.
                    item.Click += (sender, e) =>
                     {
                         System.Windows.Controls.ItemCollection headers = transaction_and_captal_tab.InnerTab.Items;
                         tabitem.IsSelected = true;
                         foreach (MenuItem it in menu.Items)
                         {
                             it.IsChecked = false;
                         }
                         var current = sender as MenuItem;
                         current.IsChecked = true;
                         transaction_and_captal_tab.InnerTab.Focus();
                     };
                    temp.Add(item);
                    // The menu is rebuilt from temp each time an item is added, so after a pass
                    // with overflow it holds only this pass's items, with the current header's
                    // item checked.
                    menu.Items.Clear();
                    foreach (MenuItem it in temp)
                    {
                        menu.Items.Add(it);
                        if ((it.Tag as moduleinfo).ModuleKey.Equals(header))
                        {
                            it.IsChecked = true;
                        }
                    }

                }
            }
            // The more button shows only when fewer tabs are shown than the tabs counted in the
            // layout (all minus the excluded chips tabs).
            if (tagstrip.Count - keyValues.Count > index)
            {
                btn_more.Visibility = Visibility.Visible;
            }
            else
            {
                btn_more.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 获取TabItem宽度
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public double get_tabitem_width(TabItemAnimation item)
        {
            // Measuring with unlimited room gives the header's natural width; a collapsed item
            // measures to zero.
            item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return item.DesiredSize.Width;
        }
        /// <summary>
        /// This overload is picked for plain UIElements; it also arranges the element at its
        /// desired size before reading the width.
        /// </summary>
        public double get_tabitem_width(UIElement item)
        {
            item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            item.Arrange(new Rect(item.DesiredSize));
            return item.DesiredSize.Width;

        }
        /// <summary>
        /// Called only after the check that every Tag is a moduleinfo.
        /// </summary>
        public string get_tabitem_text(TabItemAnimation item)
        {
            return (item.Tag as moduleinfo).ModuleName;
        }
        /// <summary>
        /// 设置成默认的Tab页卡
        /// </summary>
        public void reset_default_tab_page()
        {
            // Each fixed tab gets the definition entry with the matching key, or null when the
            // list has none.
            List<moduleinfo> alltabpage = tape_custom_manager.current.tab_page_definition;//全部Tabpage page
            transaction_and_captal_tab.ClearItem();
            // isStop is set around the four additions and cleared afterwards.
            transaction_and_captal_tab.isStop = true;
            transaction_and_captal_tab.AddWidget_Animation(trade_detail_nav, "Common.Brief", "明细", alltabpage.FirstOrDefault(it => it.ModuleKey == InternalKeys.TradingHistory.ToString()));
            transaction_and_captal_tab.AddWidget_Animation(capital_nav, "Product.Buttom.Money", "资金", alltabpage.FirstOrDefault(it => it.ModuleKey == InternalKeys.CapitalFlow.ToString()));
            transaction_and_captal_tab.AddWidget_Animation(finance_nav, "Product.Buttom.Finance", "财务", alltabpage.FirstOrDefault(it => it.ModuleKey == InternalKeys.SecurityBriefBoard.ToString()));
            transaction_and_captal_tab.AddWidget_Animation(gene_nav, "Product.Buttom.Gene", "股性", alltabpage.FirstOrDefault(it => it.ModuleKey == InternalKeys.LimitupGene.ToString()));
            transaction_and_captal_tab.isStop = false;
            // Clears the selection; the security setter then picks index 0 or 1 itself.
            transaction_and_captal_tab.SelectedIndex = -1;

        }
        /// <summary>
        /// Order matters: SelfAdaption measures the tabs that reset_tab_page has just created.
        /// </summary>
        void update_tab()
        {
            reset_tab_page();
            SelfAdaption();
        }
        /// <summary>
        /// Deletes a custom page after a confirm dialog, then saves the shared list and rebuilds
        /// the tabs.
        /// </summary>
        private void DiyTabDelete(object sender, RoutedEventArgs e)
        {

            //删除前弹出确认框 SCDS-3133 【主站产品】【盘头页面】自定义的副窗口，只有二次弹框才允许删除
            DiyPageModule content = sender as DiyPageModule;
            if (content == null)
            {
                return;
            }
            moduleinfo info = content.PageInfo;
            // Confirm dialog asking whether to delete the named tab; the left button deletes and
            // the right one cancels.
            var contentNot = new NotifyBox { Mode = NotifyType.Confirm };
            contentNot.MessageContent.Text = "是否删除\"" + info.ModuleName + "\"页卡";
            contentNot.MessageContent.TextWrapping = TextWrapping.Wrap;
            contentNot.MessageTitle.Visibility = Visibility.Collapsed;
            contentNot.LeftButton.SetContentKey("Common.DialogDelete");
            contentNot.RightButton.SetContentKey("Common.DialogCancel");
            var img = new WeldalioIcon("DrawingGroup.About");
            contentNot.ImageLabel.Content = img;
            contentNot.ImageLabel.Visibility = Visibility.Visible;
            img.Width = 30;
            img.Height = 30;
            contentNot.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            contentNot.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;

            // Modal 310×140 window centred on the main window.
            var NewWindow = contentNot.MakeNotifyWindow(contentNot, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "确认");
            //移除图标 SCDS-3133 【主站产品】【盘头页面】自定义的副窗口，只有二次弹框才允许删除
            NewWindow.Loaded += (sender3, e3) =>
            {
                // The caption bar is only reachable once the window has loaded, so the logo is
                // hidden in the Loaded handler.
                NewWindow.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            };
            NewWindow.ShowInTaskbar = false;
            var result = NewWindow.ShowDialog();
            // Both false and null (window closed) cancel the delete.
            if (result != true)
            {
                return;
            }
            //删除前弹出确认框 SCDS-3133 【主站产品】【盘头页面】自定义的副窗口，只有二次弹框才允许删除
            if (content != null)
            {
                // The shared list is changed in place and then passed back to be saved. The cached
                // module stays in ModuleDictionary, but reset_tab_page only walks the definition
                // list, so the page is not shown again.
                List<Weldalio.Sdk.Misc.moduleinfo> new_list_tab = tape_custom_manager.current.tab_page_definition;

                //先移除保存的List
                var fieldrow = new_list_tab.Find(item => item.ModuleKey == info.ModuleKey);
                if (fieldrow != null)
                    new_list_tab.Remove(fieldrow);
                tape_custom_manager.current.update_tab_page_definition(new_list_tab);//保存副窗口
                update_tab();

            }
        }

        /// <summary>
        /// Opens the editor seeded with the page's definition. On confirm it copies the new name
        /// and fields into the entry with the same ModuleKey, saves and rebuilds; with no matching
        /// entry nothing is saved.
        /// </summary>
        private void DiyTabEdit(object sender, RoutedEventArgs e)
        {
            DiyPageModule content = sender as DiyPageModule;
            if (content == null)
            {
                return;
            }
            var newmodule = new DiyNewModule(content.PageInfo);
            var result = ShowNewDialog(newmodule);
            if (result == true)
            {
                moduleinfo info = newmodule.GetMoudleinfo();
                List<moduleinfo> new_list_tab = tape_custom_manager.current.tab_page_definition;//副窗口
                var fieldrow = new_list_tab.Find(item => item.ModuleKey == info.ModuleKey);
                if (fieldrow != null)
                {
                    fieldrow.ModuleName = info.ModuleName;
                    fieldrow.fields = info.fields;
                    tape_custom_manager.current.update_tab_page_definition(new_list_tab);

                    update_tab();
                }


            }
        }
        /// <summary>
        /// Runs when the tab container loads and puts the more and add buttons into the header's
        /// right panel. It unsubscribes itself only after the buttons are added, so a load that
        /// finds no panel is retried on the next Loaded.
        /// </summary>
        private void load_control_modules(object o, RoutedEventArgs e)
        {
            // "盘头新版Tab页";
            DockPanel rightPanel = transaction_and_captal_tab.InnerTab.GetRightPanelFromHeader();
            // The IndexOf check keeps the buttons and their Click handler from being added twice.
            if (rightPanel != null && rightPanel.Children.IndexOf(this.btn_new) < 0)
            {
                if (!security.market.IsOneOfStockB)
                {
                    // The more button is not placed for B-share markets.
                    rightPanel.AddChild(this.btn_more, Dock.Left);
                }
                btn_more.Visibility = Visibility.Collapsed;
                rightPanel.Height = btn_new.Height;
                //加号按钮
                rightPanel.Children.Add(this.btn_new);
                rightPanel.LastChildFill = false;
                DockPanel.SetDock(this.btn_new, Dock.Left);

                this.btn_new.Click += (sender2, e2) =>
                {
                    List<moduleinfo> alltabpage = tape_custom_manager.current.tab_page_definition;
                    // At most two custom pages are allowed: with two entries whose key contains
                    // "page", a tip is shown and nothing is created.
                    if (alltabpage.Where(item => item.ModuleKey.Contains("page")).ToList().Count >= 2)
                    {
                        new TippBox("Common.TipBox.NoMore2", btn_new).Show();
                        return;
                    }
                    // The editor starts from a blank key and a default name; the key of the saved
                    // page comes from GetMoudleinfo.
                    DiyNewModule newmodule = new DiyNewModule(new moduleinfo { ModuleKey = "", ModuleName = "我的方案", isCustom = false, isVisible = true, is_can_drag = true });
                    var result = ShowNewDialog(newmodule);
                    if (result == true)
                    {
                        moduleinfo info = newmodule.GetMoudleinfo();
                        var newpage = new DiyPageModule(info, security, new RoutedEventHandler(DiyTabEdit), new RoutedEventHandler(DiyTabDelete)) { CastGroup = WidgetGroups.InLayout };
                        newpage.IsVisibleChanged += DiyTabControl_IsVisibleChanged;
                        TextBlock textBlock = new TextBlock();
                        textBlock.Text = info.ModuleName;
                        textBlock.ToolTip = info.ModuleName;
                        textBlock.MaxWidth = 40;
                        // The new tab is appended and selected as the last item, then its entry is
                        // added to the shared list and saved. It is cached under its key so the
                        // next reset_tab_page reuses it, and SelfAdaption refits the headers.
                        transaction_and_captal_tab.AddObject_Animation(newpage, info.ModuleName, info);
                        transaction_and_captal_tab.SelectedIndex = transaction_and_captal_tab.Items.Count - 1;
                        alltabpage.Add(info);

                        tape_custom_manager.current.update_tab_page_definition(alltabpage);
                        ModuleDictionary[info.ModuleKey] = newpage;
                        SelfAdaption();
                    }
                };


                this.transaction_and_captal_tab.Loaded -= load_control_modules;
            }
        }

        private void DiyTabControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DiyPageModule content = (DiyPageModule)sender;
            if ((bool)e.NewValue)
            {
            }
        }
        /// <summary>
        /// Gives the new security to cached modules whose definition entry has isVisible false;
        /// modules already holding an equal security are skipped. The prepended trade-details entry
        /// is not in this list, so it is never reached here.
        /// </summary>
        private void set_module_security(Security _value)
        {
            foreach (moduleinfo info in tape_custom_manager.current.tab_page_definition)//全部Tabpage page
            {
                if (ModuleDictionary.ContainsKey(info.ModuleKey))
                {
                    if (info.isVisible==false)
                    {
                        if (ModuleDictionary[info.ModuleKey] is ISecuritySettable widget)
                        {

                            if (widget.security.Equals(_value))
                            {
                                continue;
                            }
                            widget.security = _value;
                        }
                    }
                }
            }
        }
        #endregion
        #region field
        #region interface

        public Security _security;

        public Security security
        {
            get => _security;
            set
            {
                // effc keeps the previous security so the market branches below can compare old
                // and new.
                Security effc = _security;
                if (_security == value)
                {
                    return;
                }
                // Cached modules get the new value before _security is replaced.
                set_module_security(value);
                // The add button first shows only for Shanghai/Shenzhen A shares and ShanghaiRisk;
                // the branches below can hide it again.
                if (value.market.IsOneOf(
                    Markets.ShanghaiStockA,
                    Markets.ShenzhenStockA,
                    Markets.ShanghaiRisk))
                {
                    btn_new.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_new.Visibility = Visibility.Collapsed;
                }
                _security = value;
                Security effc2 = _security;
                // GetTemplateChild is protected, so it is reached through reflection on InnerTab
                // to get the "headerPanel" template part; the result is null before the template
                // exists.
                MethodInfo GetTemplateChild = typeof(WidgetContainer).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic);
                TabPanel = GetTemplateChild.Invoke(transaction_and_captal_tab.InnerTab, new object[] { "headerPanel" }) as FrameworkElement;
                // A and B shares, ShanghaiRisk and QuitArrange show the full configurable tab set
                // with visible headers.
                if (effc2.market.IsOneOf(
                     Markets.ShanghaiStockA, Markets.ShanghaiStockB,
                    Markets.ShenzhenStockA, Markets.ShenzhenStockB,
                    Markets.ShanghaiRisk,
                    Markets.QuitArrange))
                {
                    this.Visibility = Visibility.Visible;
                    if (TabPanel != null)
                        (TabPanel as FrameworkElement).Visibility = Visibility.Visible;
                    //这边更新可见模块，为了修复bug ，切换市场后 明细与资金流向不在最左端
                    if (effc.market.IsNotOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff))
                    {
                        if (btn_new != null)
                            btn_new.Visibility = Visibility.Visible;
                        if (effc2.market.IsOneOfStockB)
                        {
                            btn_new.Visibility = Visibility.Collapsed;
                        }
                        reset_tab_page();
                        this.transaction_and_captal_tab.SelectedIndex = 0;
                    }
                    // Rebuilds unless old and new are both A shares or both B shares. Example: A
                    // to B rebuilds, A to A does not. A switch from another market can rebuild
                    // here a second time.
                    if ((effc2.market.IsOneOfShanghaiShenzhenStockA && effc.market.IsOneOfShanghaiShenzhenStockA) == false)
                    {
                        if ((effc2.market.IsOneOfStockB && effc.market.IsOneOfStockB) == false)
                        {
                            update_tab();
                            this.transaction_and_captal_tab.SelectedIndex = 0;
                        }
                    }
                }
                else if (effc2.market.IsOneOf(
                    Markets.HongkongStock,
                    Markets.HongkongStockG,
                    Markets.HongkongFund,
                    Markets.HongkongB,
                    Markets.HongkongD,
                    Markets.HongkongW,

                    Markets.ShanghaiFund,
                    Markets.ShenzhenFund,
                    Markets.ShanghaiBond,
                    Markets.ShenzhenBond,

                    Markets.UsaNyse,
                    Markets.UsaAmes,
                    Markets.UsaNasdaqS,
                    Markets.UsaNasdaqQ,

                    Markets.IndexFuture,
                    Markets.ShangHaiFutures,
                    Markets.DaLianFutures,
                    Markets.ZhengZhouFutures,
                    Markets.ForeignFutures,

                    Markets.BasicForeignExchange,
                    Markets.CrossForeignExchange,
                    Markets.ReverseForeignExchange))
                {
                    //只显示明细
                    if (btn_new != null)
                        btn_new.Visibility = Visibility.Collapsed;
                    // These markets get the fixed four tabs with the first selected and the header
                    // strip hidden.
                    reset_default_tab_page();
                    this.transaction_and_captal_tab.SelectedIndex = 0;
                    this.Visibility = Visibility.Visible;
                    if (TabPanel != null)
                        (TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
                    else
                        (transaction_and_captal_tab as FrameworkElement).Tag = "IsNeedCosllesp";//用于标记TabPanel加载失败和该控件加载在一起，需要收缩高度
                }
                else
                {
                    // Index markets reset to the fixed tabs and collapse the widget. They are not
                    // JalsavanIndex, so they also pass through the final else below.
                    if (effc2.market.IsOneOf(Markets.HongkongIndex, Markets.UsaIndex, Markets.ShenzhenIndex, Markets.ShanghaiIndex))
                    {
                        //指数龙虎榜与全貌都不显示
                        if (btn_new != null) btn_new.Visibility = Visibility.Collapsed;
                        reset_default_tab_page();
                        this.Visibility = Visibility.Collapsed;
                    }
                    // JalsavanIndex shows the fixed tabs with the second (capital) tab selected
                    // and no header strip.
                    if (effc2.market.IsOneOf(Markets.JalsavanIndex))
                    {
                        if (btn_new != null) btn_new.Visibility = Visibility.Collapsed;
                        reset_default_tab_page();
                        this.transaction_and_captal_tab.SelectedIndex = 1;
                        this.Visibility = Visibility.Visible;
                        if (TabPanel != null)
                            (TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
                        else
                            (transaction_and_captal_tab as FrameworkElement).Tag = "IsNeedCosllesp";//用于标记TabPanel加载失败和该控件加载在一起，需要收缩高度
                    }
                    else
                    {
                        // Every other market resets to the fixed tabs and hides the widget.
                        if (btn_new != null) btn_new.Visibility = Visibility.Collapsed;
                        reset_default_tab_page();
                        this.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        public WeldalioWindow NewWindow = null;

        /// <summary>
        /// Shows the page editor as a modal, non-resizable 552×500 window owned by the main window.
        /// It returns ShowDialog's result, and callers act only on true.
        /// </summary>
        private bool? ShowNewDialog(DiyNewModule content)
        {
            WeldalioWindow NewWindow = new WeldalioWindow(false, false)
            {
                Height = 500,
                Width = 552,
                Title = "副窗口编辑",

                Owner = Application.Current.MainWindow,//转移父窗口
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false
            };
            NewWindow.EnableEscapeQuit();
            NewWindow.Content = content;
            NewWindow.Loaded += (sender1, e1) =>
            {
                NewWindow.SetTitleContent("副窗口编辑");
                NewWindow.MinimizeButton.Visibility = Visibility.Collapsed;
                NewWindow.MaximizeButton.Visibility = Visibility.Collapsed;
                // Marking caption-bar double-clicks as handled keeps them from reaching the
                // caption bar.
                NewWindow.CaptionBar.PreviewMouseDoubleClick += (sender, e) =>
                {
                    e.Handled = true;
                };
                NewWindow.PreviewMouseDown += (sender, e) =>
                {
                };
            };
            NewWindow.Closing += (sender, e) =>
              {

              };
            return NewWindow.ShowDialog();
        }

        protected WidgetGroup _cast_group = null;

        public WidgetGroup CastGroup { get => _cast_group; set => _cast_group = value; }
        #endregion
        #endregion


        /// <summary>
        /// Refits the headers once the container loads, then finishes a header hide that the
        /// security setter could not do earlier because the template part was missing.
        /// </summary>
        private void tab_container_loaded(object sender, RoutedEventArgs e)
        {
            SelfAdaption();
            if ((string)(transaction_and_captal_tab as FrameworkElement).Tag == "IsNeedCosllesp")
            {
                MethodInfo GetTemplateChild = typeof(WidgetContainer).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic);
                TabPanel = GetTemplateChild.Invoke(transaction_and_captal_tab.InnerTab, new object[] { "headerPanel" }) as FrameworkElement;
                if (TabPanel != null)
                {
                    (TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Opens the overflow menu above the more button.
        /// </summary>
        private void btn_more_mouse_down(object sender, MouseButtonEventArgs e)
        {
            menu.IsOpen = true;
            menu.PlacementTarget = btn_more;
            menu.Placement = PlacementMode.Top;
        }

        /// <summary>
        /// Sends the two tracking actions only when the selected tab is under the mouse, so
        /// selections made in code are not reported. The header text comes from a ShowTipTextBlock
        /// or from the header's ToString.
        /// </summary>
        private void tab_selection_changed(object sender, SelectionChangedEventArgs e)
        {
            if (transaction_and_captal_tab.SelectedItem != null && transaction_and_captal_tab.SelectedItem is TabItem)
            {
                TabItem selectTabItem = transaction_and_captal_tab.SelectedItem as TabItem;
                if (selectTabItem.IsMouseOver)
                {
                    string currMsg = "";
                    if (selectTabItem.Header is ShowTipTextBlock)
                    {
                        currMsg = (selectTabItem.Header as ShowTipTextBlock).Text;
                    }
                    else
                    {
                        currMsg = selectTabItem.Header.ToString();
                    }

                    //不同的逐笔Tab选中，埋点
                    Bratenor.Current.SendAction(_security.market.ToString(),
                                            _security.code.ToString(),
                                            $"成交明细条.content",
                                            Bratenor.input_mode_type.select,
                                            currMsg);
                    if (selectTabItem.Tag is moduleinfo)
                    {
                        moduleinfo currModule = selectTabItem.Tag as moduleinfo;
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.pc,
                                                         BratenorUserInput.mouse_left_button,
                                                         BratenorBurying.Page,
                                                         new string[] { currModule.ModuleName });
                    }
                }
                // Any selection change clears all overflow checks, so SelfAdaption falls back to
                // the selected tab's key until a menu item is clicked again.
                foreach (MenuItem item in menu.Items)
                {
                    item.IsChecked = false;
                }
            }

        }
    }
}

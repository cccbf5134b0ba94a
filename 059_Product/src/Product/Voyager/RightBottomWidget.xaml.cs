/*
 * Hosts the bottom-right tabbed panel. Tab contents come from ModuleDictionary, and their order
 * and visibility come from tape_custom_manager.current.tab_page_definition. The security setter
 * chooses between the user-defined tab set (reset_tab_page) and a fixed four-tab set
 * (reset_default_tab_page). update_tab rebuilds the tabs and then calls SelfAdaption, which fits
 * tabs into the available width and moves the rest into the menu opened by btn_more.
 * load_control_modules runs on the container's Loaded event and installs btn_more and btn_new in
 * the tab header. The btn_new handler, DiyTabEdit and DiyTabDelete create, edit or remove custom
 * "page" tabs, save the definition list and then rebuild; the chips tab visibility is saved before
 * each rebuild and restored after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Documents;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using static Weldalio.Sdk.Markets;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
	/// <summary>
	/// Implements ISecuritySettable through the security property, whose setter drives the whole
	/// tab layout, and IGroupable through CastGroup.
	/// </summary>
	internal class RightBottomWidget : UserControl, ISecuritySettable, IGroupable
	{

        /// <summary>
        /// 内部tab子页
        /// </summary>
        public Widget transaction_history_nav;
        /// <summary>
        /// Together with transaction_history_nav, these are the fixed widgets that
        /// reset_default_tab_page loads as the detail, capital, finance and gene tabs for markets
        /// that do not use user-defined tabs.
        /// </summary>
        public Widget capital_nav;
        public Widget finance_nav;
        public Widget gene_nav;

        /// <summary>
        /// 当前显示筹码
        /// </summary>
        public TabItem chips_tag;

        /// <summary>
        /// 筹码头部容器
        /// </summary>
        public DockPanel chips_label;

        /// <summary>
        /// 筹码等头部容器
        /// </summary>
        public WidgetContainer transaction_and_captal_tab;

        /// <summary>
        /// 第三板块页签栏高度
        /// </summary>
        public double ChipBottomHeight = 0;

        /// <summary>
        /// 内头部
        /// </summary>
        private object TabPanel = null;

        /// <summary>
        /// 右上角按钮
        /// </summary>
        private WeldalioIcon image_btn_normal_add;
        /// <summary>
        /// Added to the tab header by load_code_modules; its click handler creates a custom page
        /// tab. SelfAdaption subtracts its Width from the usable area whether or not it is shown.
        /// </summary>
        private TransparentButton btn_new;

		/// <summary>
		/// Maps ModuleKey to tab content so that the same element is reused across rebuilds.
		/// reset_tab_page creates entries for new visible "page" keys, and the btn_new handler
		/// registers the pages it creates.
		/// </summary>
		private Dictionary<string, FrameworkElement> ModuleDictionary = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// 可视区域宽度
        /// </summary>
		private double tagMaxwidth = 0;

		/// <summary>
		/// 更多item按钮相关控件
		/// </summary>
		private TransparentButton btn_more;
		/// <summary>
		/// Overflow menu. SelfAdaption fills it with one entry per tab that does not fit, and a
		/// checked entry marks the overflowed tab that is currently chosen.
		/// </summary>
		private ContextMenu menu;


        /// <summary>
        /// 是否需要显示筹码页签(当报价，精简或标准条时设置为false)
        /// </summary>
        public bool is_need_show_chip = false; 

        /// <summary>
        /// Backing field for security. The setter compares it with the incoming value and keeps it
        /// as the previous security.
        /// </summary>
        public Security _security;

		/// <summary>
		/// Raised after a custom page tab is created, edited or deleted and the definition list has
		/// been saved.
		/// </summary>
		public event EventHandler TapeDiy_section2_panel_changed;

		/// <summary>
		/// Raised by load_control_modules after the header height and ChipBottomHeight are set.
		/// </summary>
		public event EventHandler HeaderHeightChanged;

		/// <summary>
		/// Raised with a null sender and null args after a new custom page has been added.
		/// </summary>
		public event EventHandler ResetDot3;

        /// <summary>
        /// Raised when the chips entry in the overflow menu is clicked, after the inner tab's
        /// selection is cleared.
        /// </summary>
        public event EventHandler ChipsShow;

        public WeldalioWindow NewWindow;

        /// <summary>
        /// Lays out tabs from left to right within the header width and collapses the rest into the
        /// menu. Returns without changing anything when the container is not loaded or not visible.
        /// </summary>
        public void SelfAdaption()
        {
            if (!transaction_and_captal_tab.IsLoaded || !transaction_and_captal_tab.IsVisible)
            {
                return;
            }
            // Width kept free for btn_more. The last remaining tab may also use this space when
            // btn_more would not be needed.
            int btn_more_width = 25;

            ItemCollection itemscollc = transaction_and_captal_tab.Items;
            // Example: an ActualWidth of 400 and a btn_new.Width of 30 give areaWidth = 400 - 30 -
            // 25 = 345.
            double areaWidth = this.ActualWidth - btn_new.Width - btn_more_width;
            int index = 0;
            Dictionary<int, TabItemAnimation> ChipsDict = new Dictionary<int, TabItemAnimation>();
            foreach (var item in itemscollc)
            {
                // If any tab's Tag is not a moduleinfo, the whole layout pass is abandoned.
                if ((item as TabItemAnimation).Tag is moduleinfo == false)
                {
                    return;
                }
                // While is_need_show_chip is false, a hidden chips tab is left out of the layout,
                // the menu and the btn_more count. Its index is recorded so that the second loop
                // skips it.
                if ((((item as TabItemAnimation).Tag as moduleinfo).ModuleKey == "chips_label")
                    && (((item as TabItemAnimation).Visibility != Visibility.Visible) && !this.is_need_show_chip))
                {
                    ChipsDict.Add(index, (item as TabItemAnimation));
                }
                index = index + 1;
            }

            // Chooses the key to keep selected: first the checked overflow menu entry, then the
            // container's selected tab.
            string selectedKey = string.Empty;
            foreach (MenuItem mu in menu.Items)
            {
                if (mu.IsChecked)
                {
                    selectedKey = (mu.Tag as moduleinfo).ModuleKey;
                    break;
                }
            }
            if (string.IsNullOrEmpty(selectedKey))
            {
                selectedKey = ((transaction_and_captal_tab.SelectedItem as TabItemAnimation)?.Tag as moduleinfo)?.ModuleKey;
            }
            // A hidden chips tab cannot stay selected, so its key is dropped and the first tab's
            // key is used instead.
            if (ChipsDict.Values.Any(it => it.Tag is moduleinfo module && module.ModuleKey.Equals(selectedKey)))
            {
                selectedKey = string.Empty;
            }
            if (string.IsNullOrEmpty(selectedKey) && transaction_and_captal_tab.Items.Count >= 1)
            {
                selectedKey = ((transaction_and_captal_tab.Items[0] as TabItemAnimation)?.Tag as moduleinfo)?.ModuleKey;
            }
            List<MenuItem> menuItems = new List<MenuItem>();

            int k = 0;
            double absolute_width = 0;
            // absolute_width is the x offset of the next shown tab, and k counts the tabs kept
            // visible.
            for (int i = 0; i < itemscollc.Count; i++)
            {
                TabItemAnimation tabitem = itemscollc[i] as TabItemAnimation;
                if (ChipsDict.Any(it => it.Key == i))
                {
                    continue;
                }
                Size size = get_tabitem_width(tabitem, absolute_width);
                double w = size.Width;
                // A tab is shown when it ends before areaWidth and has a non-zero width.
                // absolute_width only grows for shown tabs, so a narrower tab after an overflowed
                // one can still be shown.
                if (absolute_width + w < areaWidth && w != 0)
                {
                    tabitem.Arrange(new Rect(absolute_width, 0, size.Width, size.Height));
                    tabitem.Visibility = Visibility.Visible;
                    if ((tabitem.Tag as moduleinfo).ModuleKey.Equals(selectedKey))
                    {
                        tabitem.IsSelected = true;
                    }
                    absolute_width += w;
                    k++;
                }
                else if (absolute_width + w < areaWidth + btn_more_width && k == itemscollc.Count - ChipsDict.Count - 1)
                {
                    // This branch is reached only when the tab is the last non-chips tab and every
                    // earlier one was shown, so it may use the 25 pixels kept for btn_more.
                    // Example: with areaWidth 345 and three tabs of width 120, the third tab ends
                    // at 360. That fails against 345 but passes against 370 with k == 3 - 0 - 1 =
                    // 2, so all three tabs show and btn_more stays collapsed.
                    tabitem.Visibility = Visibility.Visible;
                    if ((tabitem.Tag as moduleinfo).ModuleKey.Equals(selectedKey))
                    {
                        tabitem.IsSelected = true;
                    }
                    absolute_width += w;
                    k++;
                }
                else
                {
                    // The overflowed tab is collapsed and gets a menu entry that carries the same
                    // moduleinfo Tag.
                    tabitem.Visibility = Visibility.Collapsed;
                    string header = string.Empty;
                    header = get_tabitem_text(tabitem);
                    MenuItem menuItem = new MenuItem() { Header = header, Tag = tabitem.Tag };
                    // The chips tab is not selected directly; instead the inner selection is
                    // cleared and ChipsShow is raised. Any other tab is selected while still
                    // collapsed. The clicked entry becomes the only checked one, and the next
                    // SelfAdaption reads it as the key to keep.
                    menuItem.Click += delegate (object sender, RoutedEventArgs e)
                    {
                        moduleinfo mInfo = tabitem.Tag as moduleinfo;
                        if (mInfo != null && mInfo.ModuleKey.Equals("chips_label"))
                        {
                            transaction_and_captal_tab.InnerTab.SelectedIndex = -1;
                            ChipsShow?.Invoke(null, null);
                        }
                        else
                        {
                            tabitem.IsSelected = true;
                        }
                        MenuItem mItem = sender as MenuItem;
                        foreach (MenuItem item in menu.Items)
                        {
                            item.IsChecked = false;
                        }
                        mItem.IsChecked = true;
                        transaction_and_captal_tab.InnerTab.Focus();
                    };
                    menuItems.Add(menuItem);
                    // The menu is rebuilt from all overflow entries collected so far, and the
                    // entry that matches selectedKey is checked.
                    menu.Items.Clear();
                    foreach (MenuItem mi in menuItems)
                    {
                        this.menu.Items.Add(mi);
                        if ((mi.Tag as moduleinfo).ModuleKey.Equals(selectedKey))
                        {
                            mi.IsChecked = true;
                        }
                    }
                }
            }
            // btn_more is shown whenever at least one non-chips tab was not kept visible.
            if ((itemscollc.Count - ChipsDict.Count) > k)
            {
                this.btn_more.Visibility = Visibility.Visible;
            }
            else
            {
                this.btn_more.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Measures with unbounded space so that DesiredSize is the tab's natural size. The
        /// relative argument is not used.
        /// </summary>
        public Size get_tabitem_width(TabItemAnimation item, double relative)
		{
			item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			Size size = item.DesiredSize;
			return size;
		}

		/// <summary>
		/// The menu header text is the module name taken from the tab's moduleinfo Tag.
		/// </summary>
		public string get_tabitem_text(TabItemAnimation item)
		{
			return (item.Tag as moduleinfo).ModuleName;
		}

		/// <summary>
		/// 重置tab页面
		/// </summary>
		public void reset_tab_page()
		{
			// Captured before the rebuild because chips_tag is recreated below. It is Collapsed
			// when no chips tab exists yet.
			Visibility chip_state = this.chips_tag == null ? Visibility.Collapsed : this.chips_tag.Visibility;
			List<FrameworkElement> gridList = new List<FrameworkElement>();
			foreach (var item in transaction_and_captal_tab.Items)
			{
                gridList.Add((item as TabItem).Content as FrameworkElement);
            }
			// The selected tab's content is remembered by reference so that the rebuilt tab
			// holding the same element can be selected again.
			FrameworkElement cur_element = transaction_and_captal_tab.SelectedItem != null ? (transaction_and_captal_tab.SelectedItem  as TabItem).Content as FrameworkElement : null;
			transaction_and_captal_tab.ClearItem();
			// Tabs are re-added in definition order. A definition without a ModuleDictionary entry
			// is skipped unless it is a visible "page" key.
			foreach (moduleinfo info in tape_custom_manager.current.tab_page_definition)
			{
				if (ModuleDictionary.ContainsKey(info.ModuleKey))
				{
					if (info.isVisible)
					{
						TabItemAnimation new_item = null;
						FrameworkElement item = ModuleDictionary[info.ModuleKey];
						ShowTipTextBlock block = new ShowTipTextBlock();
						block.Text = info.ModuleName;
						block.MaxWidth = tagMaxwidth;
						// The new chips tab is stored in chips_tag and given back its earlier
						// visibility.
						if (info.ModuleKey == "chips_label")
						{
							new_item = transaction_and_captal_tab.AddObject_Animation(item, info.ModuleName, info);
							chips_tag = new_item;
							chips_tag.Visibility = chip_state;
						}
						else
						if (info.ModuleKey.Contains("page"))
						{
                            // For a "page" key, the stored DiyPageModule is reinitialised from its
                            // current definition before the tab is added. Stock B markets skip
                            // custom pages entirely.
                            if(security.market.IsOneOfStockB == true)
                            {
                                continue;
                            }
                            (item as DiyPageModule).init_from_local(info, true);
                            new_item = transaction_and_captal_tab.AddObject_Animation(item, info.ModuleName, info);
						}
						else
						{
							// Limit-up gene and capital flow tabs are also left out for Stock B
							// markets.
							if (info.ModuleKey.Contains("LimitupGene"))
							{
                                if(security.market.IsOneOfStockB == true)
                                {
                                    continue;
                                }
                            }
                            if (info.ModuleKey.Contains("CapitalFlow"))
                            {
                                if(security.market.IsOneOfStockB == true)
                                {
                                    continue;
                                }
                            }
                            new_item = transaction_and_captal_tab.AddObject_Animation(item, info.ModuleName, info);
						}
						if (cur_element == item)
						{
							// A tab whose header is the chips name is selected again only while it
							// is visible, so a hidden chips tab never becomes the selection.
							if (string.Format("{0}", new_item.GetHeaderName()) == "筹码")
							{
								if (new_item.Visibility == Visibility.Visible)
								{
									transaction_and_captal_tab.SelectedItem = new_item;
								}
							}
							else
							{
								transaction_and_captal_tab.SelectedItem = new_item;
							}
						}
					}
				}
				else
				if (info.ModuleKey.Contains("page") && info.isVisible)
				{
                    if(security.market.IsOneOfStockB == true)
                    {
                        continue;
                    }
                    // A visible "page" definition that has no content yet gets a new DiyPageModule
                    // wired to DiyTabEdit and DiyTabDelete. It is registered so that later
                    // rebuilds reuse it.
                    DiyPageModule diy_page = new DiyPageModule(info, security, DiyTabEdit, DiyTabDelete) { CastGroup = WidgetGroups.InLayout };
					ModuleDictionary[info.ModuleKey] = diy_page;
					ShowTipTextBlock block = new ShowTipTextBlock();
					block.Text = info.ModuleName;
					block.MaxWidth = 30;
                    if (security.market.IsOneOfStockB == false)
                    {
                        transaction_and_captal_tab.AddObject_Animation(diy_page, info.ModuleName, info);
                    }
                }
			}
			// Reapplied after the loop so that the chips tab ends with the visibility it had
			// before the rebuild.
			if (this.chips_tag != null)
			{
				this.chips_tag.Visibility = chip_state;
			}
			// Falls back to the first tab when the previous selection was not re-added.
			if (!(transaction_and_captal_tab.SelectedItem is TabItem))
			{
				transaction_and_captal_tab.SelectedIndex = 0;
			}
		}


		/// <summary>
		/// Replaces all tabs with the four fixed widgets. Each one is paired with a header resource
		/// key, header text and the moduleinfo found by its InternalKeys name, which is null when
		/// that key is missing from the definitions.
		/// </summary>
		public void reset_default_tab_page()
		{
			List<moduleinfo> tab_pages = tape_custom_manager.current.tab_page_definition;
			transaction_and_captal_tab.ClearItem();
			// isStop is set while the four tabs are added and cleared before SelectedIndex is set
			// to -1. This leaves no tab selected until a caller picks one.
			transaction_and_captal_tab.isStop = true;
			transaction_and_captal_tab.AddWidget_Animation(transaction_history_nav, "Product.Buttom.Detail", "明细", tab_pages.FirstOrDefault((moduleinfo it) => it.ModuleKey == InternalKeys.TradingHistory.ToString()));
			transaction_and_captal_tab.AddWidget_Animation(capital_nav, "Product.Buttom.Money", "资金", tab_pages.FirstOrDefault((moduleinfo it) => it.ModuleKey == InternalKeys.CapitalFlow.ToString()));
			transaction_and_captal_tab.AddWidget_Animation(finance_nav, "Product.Buttom.Finance", "财务", tab_pages.FirstOrDefault((moduleinfo it) => it.ModuleKey == InternalKeys.SecurityBriefBoard.ToString()));
			transaction_and_captal_tab.AddWidget_Animation(gene_nav, "Product.Buttom.Gene", "股性", tab_pages.FirstOrDefault((moduleinfo it) => it.ModuleKey == InternalKeys.LimitupGene.ToString()));
			transaction_and_captal_tab.isStop = false;
			transaction_and_captal_tab.SelectedIndex = -1;

		}

		/// <summary>
		/// Removes a custom page after the user confirms in a modal dialog. Only a true result
		/// continues; cancelling or closing the dialog returns with nothing changed.
		/// </summary>
		private void DiyTabDelete(object sender, RoutedEventArgs e)
		{
			DiyPageModule module_sender = sender as DiyPageModule;
			if (module_sender == null)
			{
				return;
			}
			moduleinfo info = module_sender.PageInfo;
			NotifyBox box = new NotifyBox();
			box.Mode = NotifyType.OkayCancel;
			box.MessageContent.Text = "是否删除\"" + info.ModuleName + "\"页卡";
			box.MessageContent.TextWrapping = TextWrapping.Wrap;
			box.MessageTitle.Visibility = Visibility.Collapsed;
			ContentControlExtension.SetContentKey(box.LeftButton, "Common.DialogDelete");
			ContentControlExtension.SetContentKey(box.RightButton, "Common.DialogCancel");
			WeldalioIcon icon = new WeldalioIcon("DrawingGroup.About");
			box.ImageLabel.Content = icon;
			box.ImageLabel.Visibility = Visibility.Visible;
			icon.Width = 30;
			icon.Height = 30;
			box.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
			box.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
			WeldalioWindow module_window1 = box.MakeNotifyWindow(box, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "确认");
			module_window1.Loaded += delegate (object sender3, RoutedEventArgs e3)
			{
				module_window1.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
			};
			module_window1.ShowInTaskbar = false;
			bool? result = module_window1.ShowDialog();
			if (result != true)
			{
				return;
			}
			if (module_sender != null)
			{
				Visibility visible = this.chips_tag == null ? Visibility.Collapsed : this.chips_tag.Visibility;
				// The definition with the same ModuleKey is removed and the list is saved. The
				// tabs are then rebuilt and refitted before the change event is raised.
				List<moduleinfo> tab_defs = tape_custom_manager.current.tab_page_definition;
				moduleinfo result_info = tab_defs.Find((moduleinfo item) => item.ModuleKey == info.ModuleKey);
				if (result_info != null)
				{
					tab_defs.Remove(result_info);
				}
				tape_custom_manager.current.update_tab_page_definition(tab_defs);
				if (this.chips_tag != null)
				{
					this.chips_tag.Visibility = visible;
				}
				update_tab();
				TapeDiy_section2_panel_changed?.Invoke(sender, e);
			}
		}

		/// <summary>
		/// Opens the editor on the page's moduleinfo. On OK, copies the new name and fields into
		/// the stored definition with the same key, saves the list, raises the change event and
		/// then rebuilds. Nothing changes when no definition has that key.
		/// </summary>
		private void DiyTabEdit(object sender, RoutedEventArgs e)
		{
			DiyPageModule module_sender = sender as DiyPageModule;
			if (module_sender == null)
			{
				return;
			}
			DiyNewModule new_p = new DiyNewModule(module_sender.PageInfo);
			bool? result = ShowNewDialog(new_p);
			if (result == true)
			{
				moduleinfo info = new_p.GetMoudleinfo();
				List<moduleinfo> tab_defs = tape_custom_manager.current.tab_page_definition;
				moduleinfo result_info = tab_defs.Find((moduleinfo item) => item.ModuleKey == info.ModuleKey);
				if (result_info != null)
				{
					result_info.ModuleName = info.ModuleName;
					result_info.fields = info.fields;
					tape_custom_manager.current.update_tab_page_definition(tab_defs);
					if (TapeDiy_section2_panel_changed != null)
					{
						TapeDiy_section2_panel_changed(sender, e);
					}
					update_tab();
				}
			}
		}

		/// <summary>
		/// Installs btn_more and btn_new in the header's right DockPanel. It unsubscribes itself
		/// only after installing, so if the panel is missing it runs again on the next Loaded.
		/// </summary>
		private void load_control_modules(object o, RoutedEventArgs e)
		{
			DockPanel header_panel = transaction_and_captal_tab.InnerTab.GetRightPanelFromHeader();
			if (
				header_panel != null
				&& header_panel.Children.IndexOf(btn_new) < 0)
			{
                // btn_more is not added to the header for Stock B markets.
                if(security.market.IsOneOfStockB == false)
                {
                    header_panel.AddChild(btn_more, Dock.Left);
                }
				btn_more.Visibility = Visibility.Collapsed;
                // The header height follows btn_new, and ChipBottomHeight is derived from it.
                header_panel.Height = btn_new.Height;
                if (!double.IsNaN(header_panel.ActualHeight))
                {
                    ChipBottomHeight = header_panel.Height + 1; //加1px分割线
                }
				header_panel.Children.Add(btn_new);
				header_panel.LastChildFill = false;
				DockPanel.SetDock(btn_new, Dock.Left);
				if (HeaderHeightChanged != null)
				{
					HeaderHeightChanged(this, e);
				}
                btn_new.Click += delegate (object sender2, RoutedEventArgs e2)
				{
					List<moduleinfo> definition = tape_custom_manager.current.tab_page_definition;
					// At most two custom pages are allowed; a third attempt shows a tip and stops.
					if (definition.Where((moduleinfo item) => item.ModuleKey.Contains("page")).ToList().Count >= 2)
					{
						new TippBox("Common.TipBox.NoMore2", btn_new).Show();
						return;
					}
					// The editor starts from a visible, draggable definition with a default name
					// and an empty key.
					var new_p = new DiyNewModule(
						new moduleinfo()
						{
							ModuleKey = "",
							ModuleName = "我的方案",
							isCustom = false,
							isVisible = true,
                            is_can_drag = true
                        });
					bool? result = ShowNewDialog(new_p);
					if (result == true)
					{
						Visibility visible = this.chips_tag == null ? Visibility.Collapsed : this.chips_tag.Visibility;
						moduleinfo info = new_p.GetMoudleinfo();
						DiyPageModule item = new DiyPageModule(info, security, DiyTabEdit, DiyTabDelete) { CastGroup = WidgetGroups.InLayout };
						TextBlock block = new TextBlock();
						block.Text = info.ModuleName;
						block.ToolTip = info.ModuleName;
						block.MaxWidth = 40;
						// The new tab is added last and selected. Its definition is appended and
						// saved, and its content is registered under the key returned by the
						// editor.
						transaction_and_captal_tab.AddObject_Animation(item, info.ModuleName, info);
						transaction_and_captal_tab.SelectedIndex = transaction_and_captal_tab.Items.Count - 1;
						definition.Add(info);
						tape_custom_manager.current.update_tab_page_definition(definition);
						ModuleDictionary[info.ModuleKey] = item;
						if (this.chips_tag != null)
						{
							this.chips_tag.Visibility = visible;
						}
						if (TapeDiy_section2_panel_changed != null)
						{
							TapeDiy_section2_panel_changed(item, e);
						}
						if (ResetDot3 != null)
						{
							ResetDot3(null, null);
						}
                        // Refits the tabs so the new tab either shows or moves into the overflow
                        // menu.
                        SelfAdaption();
					}
				};
				transaction_and_captal_tab.Loaded -= load_control_modules;
			}
		}
		/// <summary>
		///更新tab模块
		/// </summary>
		public void update_tab()
		{
			reset_tab_page();
			SelfAdaption();

		}
		/// <summary>
		/// Passes the security to modules whose definitions are hidden (isVisible false) and that
		/// implement ISecuritySettable. The value is set only when it is not Equals to the module's
		/// current one.
		/// </summary>
		private void set_module_security(Security _value)
		{
			foreach (moduleinfo info in tape_custom_manager.current.tab_page_definition)
			{
				if (ModuleDictionary.ContainsKey(info.ModuleKey) && !info.isVisible)
				{
					ISecuritySettable item = ModuleDictionary[info.ModuleKey] as ISecuritySettable;
					if (item != null)
					{
						if (!item.security.Equals(_value))
						{
							item.security = _value;
						}
					}
				}
			}

		}
		/// <summary>
		/// Switching security chooses the tab set by market. The A share, Stock B, risk and quit
		/// groups use the user definitions. The listed Hong Kong, fund, US, futures and forex
		/// markets use the default tabs with the header hidden. Indexes hide the panel, except
		/// JalsavanIndex, which shows the second default tab.
		/// </summary>
		public Security security
		{
			get { return _security; }
			set
			{
				// t keeps the previous security so that the branches below can compare the market
				// groups before and after the change.
				Security t = this._security;
				if (_security == value)
				{
					return;
				}
				// Hidden modules receive the new security before _security is replaced.
				set_module_security(value);
				// The market branches below set btn_new again for several markets, overriding this
				// choice.
				if (value.market.IsOneOf(ShanghaiStockA, ShenzhenStockA, ShanghaiRisk))
				{
                    btn_new.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_new.Visibility = Visibility.Collapsed;
                }
                _security = value;
				Security value2 = this._security;
				// GetTemplateChild is protected, so reflection is used to fetch the inner tab's
				// "headerPanel" template part. TabPanel is null when that part is not found.
				var method = typeof(WidgetContainer).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				TabPanel = method.Invoke(transaction_and_captal_tab.InnerTab, new object[] { "headerPanel" }) as FrameworkElement;
				if (value2.market.IsOneOf(ShanghaiStockA, ShanghaiStockB, ShenzhenStockA, ShenzhenStockB, ShanghaiRisk, QuitArrange))
				{
					this.Visibility = Visibility.Visible;
					if (TabPanel != null)
					{
						(TabPanel as FrameworkElement).Visibility = Visibility.Visible;
					}
					// Entering this group from a market outside it, or from StockOff, rebuilds the
					// user tabs and selects the first one. btn_new is shown unless the new market
					// is Stock B.
					if (t.market.IsNotOneOf(ShanghaiStockA, ShanghaiStockB, ShenzhenStockA, ShenzhenStockB, ShanghaiRisk, QuitArrange, StockOff))
					{

						if (btn_new != null)
						{
                            btn_new.Visibility = Visibility.Visible;
                        }
                        if (value2.market.IsOneOfStockB)
                        {
                            btn_new.Visibility = Visibility.Collapsed;
                        }
                        reset_tab_page();
                        transaction_and_captal_tab.SelectedIndex = 0;

                    }
                    // Unless the old and new securities are both A share, or both Stock B, the
                    // tabs are rebuilt and refitted. For example, moving from one A share to
                    // another keeps the current tabs and selection, while moving from an A share
                    // to Stock B rebuilds the tabs so the Stock B exclusions apply.
                    if (!value2.market.IsOneOfShanghaiShenzhenStockA || !t.market.IsOneOfShanghaiShenzhenStockA)
					{
                        if (!value2.market.IsOneOfStockB || !t.market.IsOneOfStockB)
                        {  
						    update_tab();
						    transaction_and_captal_tab.SelectedIndex = 0;
                        }
					}
				}
				else if (value2.market.IsOneOf(HongkongStock, HongkongStockG, HongkongFund, HongkongB, HongkongD, HongkongW, ShanghaiFund, ShenzhenFund, UsaNyse, UsaAmes, UsaNasdaqS, UsaNasdaqQ, IndexFuture, ShangHaiFutures, DaLianFutures, ZhengZhouFutures, ForeignFutures, BasicForeignExchange, CrossForeignExchange, ReverseForeignExchange))
				{

					if (btn_new != null)
					{
						btn_new.Visibility = Visibility.Collapsed;
					}
					// The first default tab is selected and the widget is shown, but the tab
					// header strip is hidden.
					reset_default_tab_page();
					transaction_and_captal_tab.SelectedIndex = 0;
					this.Visibility = Visibility.Visible;
					if (TabPanel != null)
					{
						(TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
					}
				}
				else
				{
					if (value2.market.IsOneOf(HongkongIndex, UsaIndex, ShenzhenIndex, ShanghaiIndex))
					{
						if (btn_new != null)
						{
							btn_new.Visibility = Visibility.Collapsed;
						}
						reset_default_tab_page();
						this.Visibility = Visibility.Collapsed;
					}
					// This check is separate from the index check above, so the listed indexes
					// also reach the final else and end collapsed with the default tabs.
					if (value2.market.IsOneOf(JalsavanIndex))
					{
						if (btn_new != null)
						{
							btn_new.Visibility = Visibility.Collapsed;
						}
						reset_default_tab_page();
						transaction_and_captal_tab.SelectedIndex = 1;
						this.Visibility = Visibility.Visible;
						if (TabPanel != null)
						{
							(TabPanel as FrameworkElement).Visibility = Visibility.Collapsed;
						}
					}
					else
					{
						if (btn_new != null)
						{
							btn_new.Visibility = Visibility.Collapsed;
						}
						reset_default_tab_page();
						this.Visibility = Visibility.Collapsed;
					}
				}
			}
		}
		/// <summary>
		/// Shows the editor in a fixed-size modal window owned by the main window and returns the
		/// result of ShowDialog. Esc closes the window, the minimize and maximize buttons are
		/// hidden on load, and caption-bar double-clicks are marked handled.
		/// </summary>
		private bool? ShowNewDialog(DiyNewModule content)
		{
			WeldalioWindow NewWindow = new WeldalioWindow(false, false)
			{
				Height = 500,
				Width = 552,
				Title = "副窗口编辑",
				Owner = Application.Current.MainWindow,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				ResizeMode = ResizeMode.NoResize,
				ShowInTaskbar = false
			};
			System.Windows.Extensions.EnableEscapeQuit(NewWindow);
			NewWindow.Content = content;
			NewWindow.Loaded += delegate (object sender1, RoutedEventArgs e1)
			{
				NewWindow.SetTitleContent("副窗口编辑");
				NewWindow.MinimizeButton.Visibility = Visibility.Collapsed;
				NewWindow.MaximizeButton.Visibility = Visibility.Collapsed;
				NewWindow.CaptionBar.PreviewMouseDoubleClick += delegate (object sender, MouseButtonEventArgs e)
				{
					e.Handled = true;
				};
				NewWindow.PreviewMouseDown += delegate (object sender, MouseButtonEventArgs e)
				{

				};
			};
			NewWindow.Closing += delegate (object sender, System.ComponentModel.CancelEventArgs e)
			{

			};
			return NewWindow.ShowDialog();
		}


		protected WidgetGroup _cast_group;

		public WidgetGroup CastGroup
		{
			get { return _cast_group; }
			set { _cast_group = value; }
		}


		/// <summary>
		/// Refits the tabs whenever the tab panel size changes.
		/// </summary>
		private void OnTabPanelSizeChanged(object sender, RoutedEventArgs e)
		{
			SelfAdaption();
		}

		/// <summary>
		/// Opens the overflow menu above btn_more.
		/// </summary>
		private void OnMoreButtonMouseDown(object sender, MouseButtonEventArgs e)
		{
			menu.IsOpen = true;
			menu.PlacementTarget = btn_more;
			menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
		}

		/// <summary>
		/// A tab switch is logged only when the pointer is over the newly selected tab. The header
		/// text is sent only when the header is a ShowTipTextBlock; otherwise an empty module name
		/// is sent.
		/// </summary>
		private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            if (transaction_and_captal_tab.SelectedItem != null && transaction_and_captal_tab.SelectedItem is TabItem)
            {
                TabItem item = transaction_and_captal_tab.SelectedItem as TabItem;
                if (item != null)
                {
                    if (item.IsMouseOver)
                    {
                        string mdule = "";
                        if (item.Header is ShowTipTextBlock)
                        {
                            mdule = (item.Header as ShowTipTextBlock).Text;
                        }
                        Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "成交明细条.content", Weldalio.Sdk.Bratenor.input_mode_type.TAB_UP, mdule);
                        if (item.Tag is moduleinfo)
                        {
                            moduleinfo ModuleInfo = item.Tag as moduleinfo;
                            WeldalioBratenor.Current.SendActionInPage(Weldalio.Sdk.BratenorInputDevice.Mouse, Weldalio.Sdk.BratenorUserInput.Click,
                                Weldalio.Sdk.BratenorBurying.TabItemAnimation, ModuleInfo.ModuleName);
                        }
                    }
                }
                // Every selection of a tab clears the menu checks, so the next SelfAdaption keeps
                // the container's selected tab instead of a menu entry.
                foreach (MenuItem menuItem in menu.Items)
                {
                    menuItem.IsChecked = false;
                }
            }
        }
    }
}

/*
 * Builds and maintains the right-click menu of a chart group widget. The menu is created once, and
 * which items it holds depends on the chart family, the chart style type and whether this is a
 * quotation chart group. Click handlers report each action through Bratenor and WeldalioBratenor.
 * They read and write display options through personal_center as string values, and they open
 * windows for overlays, notes, block membership and warnings. One or two ContextMenuOpening
 * handlers run before each opening and re-read the favourites list, login state and settings. They
 * use these to set each item's visibility, header and check mark.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using ICSharpCode.AvalonEdit.Utils;
using Weldalio.UI.Controls;
using Weldalio.Core;
namespace Module.Charting
{
	public partial class chart_group_Widget 
	{
		/// <summary>
		/// Returns early, leaving the menu untouched, when a ContextMenu already exists or
		/// y_axis_style is "small_helper". Otherwise it adds items in a fixed order, and the order
		/// in the code is the order on screen. For GroupChart the method returns partway through,
		/// after attaching a reduced opening handler, so the items and the opening handler after
		/// that point exist only for other chart styles.
		/// </summary>
		private void init_context_menu()
		{
			// The existing menu, with all its handlers, is kept as it is, so calling this again
			// adds nothing.
			if (ContextMenu != null)
			{
				return;
			}
			// Charts with the "small_helper" axis style get no context menu at all.
			if (y_axis_style == "small_helper")
			{
				return;
			}
			ContextMenu = new ContextMenu();

			// Both the add and the remove favourite items are always added. The opening handler
			// shows exactly one of them, depending on whether selfstock contains the security.
			var add_favour_menu_item = new MenuItem();
			AddMenuItemToContextMenu(add_favour_menu_item, true, true);
			add_favour_menu_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.AddToFavourite");
			add_favour_menu_item.Click += (sender, e) =>
				{
					// The action is reported before the IsBad check, so a click is reported even
					// when the favourites list is left unchanged.
					if (family == chart_family.Candle)
					{
						Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.添加自选股", Bratenor.input_mode_type.mouse_right_button, "");
					}
					else
					{
						Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "分时图.添加自选股", Bratenor.input_mode_type.mouse_right_button, "");
					}
                    if (chart_style_type == ChartGroupType.GroupChart)
                    {
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MouseRightButton, BratenorUserInput.AddSelfStock, BratenorBurying.Yes, "加自选", "多股同列");
                    }
                    else
                    {
                        WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.MouseRightButton, BratenorUserInput.AddSelfStock, BratenorBurying.Yes, "添加自选股", "右键");
                    }
					if (this.security.IsBad)
					{
						return;
					}
					// When the "up" option is exactly "true", the security is inserted at index 0,
					// the top of the favourites list. Any other value, including unset, appends
					// it.
					if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
					{
						DataService.Current.Provider.selfstock.insert_at(0, security);
					}
					else
					{
						DataService.Current.Provider.selfstock.add(security);
					}
				};
			// Mirrors the add item: it reports first, stops for an IsBad security and only then
			// removes it from selfstock.
			var remove_favour_menu_item = new MenuItem();
			AddMenuItemToContextMenu(remove_favour_menu_item, true, true);
			remove_favour_menu_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.RemoveFromFavourite");
			remove_favour_menu_item.Click += (sender, e) =>
				{
					if (family == chart_family.Candle)
					{
						Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.删除自选股", Bratenor.input_mode_type.mouse_right_button, "");
					}
					else
					{
						Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "分时图.删除自选股", Bratenor.input_mode_type.mouse_right_button, "");
					}
                    if (chart_style_type == ChartGroupType.GroupChart)
                    {
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MouseRightButton, BratenorUserInput.AddSelfStock, BratenorBurying.Yes, "删自选", "多股同列");
                    }
                    else
                    {
                        WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.MouseRightButton, BratenorUserInput.AddSelfStock, BratenorBurying.Yes, "删除自选股", "右键");
                    }
					if (this.security.IsBad)
					{
						return;
					}
					DataService.Current.Provider.selfstock.remove(security);
				};

			// This separator appears only on non-group candle charts.
			if (chart_style_type != ChartGroupType.GroupChart) 
			{
				if (family == chart_family.Candle)
					ContextMenu.Items.Add(new Separator());
			}

			// Before a new MenuItem replaces the old block submenu, the old one is emptied and its
			// SubmenuOpened handler is detached, so the old instance stops refreshing its items.
			if (StockBlockMenu != null)
			{
				StockBlockMenu.Items.Clear();
				StockBlockMenu.SubmenuOpened -= ResetStockBlockItems;
			}
			StockBlockMenu = new MenuItem();
			AddMenuItemToContextMenu(StockBlockMenu, true, true);
			StockBlockMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.AddToBlock");
			// The block items are filled once here, and ResetStockBlockItems refills them each
			// time the submenu opens.
			InitSockBlockItems();
			StockBlockMenu.SubmenuOpened += ResetStockBlockItems;

			if (family == chart_family.Candle)
			{
				// averige_item and hide_averige_item are fields, not locals. Each Click handler is
				// detached before it is attached here, so a rebuilt menu keeps exactly one, and their
				// headers are set again on every menu open, in the second ContextMenuOpening handler.
				AddMenuItemToContextMenu(averige_item, false, false);
				averige_item.Click -= OnAverigeItemClick;
				averige_item.Click += OnAverigeItemClick;
				AddMenuItemToContextMenu(hide_averige_item, false, false);
				hide_averige_item.Click -= OnHideAverigeItemClick;
				hide_averige_item.Click += OnHideAverigeItemClick;
			}

			// Always constructed, because the opening handler sets its IsEnabled. It is added to
			// the menu only for candle charts in a quotation chart group.
			var item_average_setting = new MenuItem();
			item_average_setting.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.MaLineSettings");
			if (family == chart_family.Candle && is_quotation_chart_group)
			{
				ContextMenu.Items.Add(item_average_setting);
				item_average_setting.Click += (sender, e) =>
				{
					// Opens the settings dialog of the first chart whose CandlePack is currently
					// showing a CandleMaPack. The break ensures only one dialog opens, and if no
					// chart matches, the click does nothing.
					foreach (ChartWidget chart in chart_grid.Children)
					{
                        if (chart.series_pack is CandlePack && (chart.series_pack as CandlePack).cur_show_pack is CandleMaPack)
						{
                            WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.MouseRightButton, BratenorUserInput.MaLineSittings, BratenorBurying.Yes, "均线设置", "右键");
							(chart).series_pack.show_setting_dialog();
							break;
						}
					}
				};
			}
			
			// The header starts as the not-logged-in variant, and the opening handler switches it
			// to match the current login state.
			var item_position = new MenuItem();
			item_position.SetResourceReference(MenuItem.HeaderProperty, "Charting.PositionLineNotLogined");
			AddMenuItemToContextMenu(item_position, true, true);
			item_position.Click += (sender, e) =>
			{
				// state records whether this click turned the line on. For example, on a candle
				// chart the value "true" becomes "false" with state false, while any other value,
				// including unset, becomes "true" with state true. Candle and trend charts keep
				// separate keys.
				var state = false;
                WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.MouseRightButton, BratenorUserInput.CostPriceLine, BratenorBurying.Yes, "持仓成本线", "右键");
				if (family == chart_family.Candle)
				{
					Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.持仓成本线", Bratenor.input_mode_type.mouse_right_button, "");
					if (personal_center.instance.GetValue("function_set/information/show_position_line_candle") == "true")
					{
						personal_center.instance.SetValue("function_set/information/show_position_line_candle", "false", true);
					}
					else
					{
						personal_center.instance.SetValue("function_set/information/show_position_line_candle", "true", true);
						state = true;
					}
				}
				else
				{
					Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "分时图.持仓成本线", Bratenor.input_mode_type.mouse_right_button, "");
					if (personal_center.instance.GetValue("function_set/information/show_position_line_trend") == "true")
					{
						personal_center.instance.SetValue("function_set/information/show_position_line_trend", "false", true);
					}
					else
					{
						personal_center.instance.SetValue("function_set/information/show_position_line_trend", "true", true);
						state = true;
					}
				}

				OnPositionLineClick(state);
			};

			if (family != chart_family.IndexTrend)
			{
				// Added for every family except IndexTrend.
				var item_ShowIndexMenu = new Separator() { Background = QuickBrushes.ModuleBorder, Margin = new Thickness(2) };
				AddMenuItemToContextMenu(item_ShowIndexMenu, false, false);
			}

			if (family == chart_family.Candle)
				AddChangeAxisToMenu();
			// Stays null except on non-group Trend charts, so the opening handler checks it for
			// null before use.
			MenuItem limit_up_item = null;
			if (chart_style_type != ChartGroupType.GroupChart && family == chart_family.Trend)
			{
				limit_up_item = new MenuItem();
				limit_up_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.LimitUpAxis");
				ContextMenu.Items.Add(limit_up_item);
				limit_up_item.Click += (sender, e) =>
				{
					// After the axis type toggles, the app-wide reload-drawline command runs
					// against the main window.
					ChangeLimitUpAxisType();
                    ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
				};
			}

			// Always constructed, so the opening handler's null check always passes. It is placed
			// in the menu only for Trend charts in a quotation chart group.
			var acution_item = new MenuItem();

			if (is_quotation_chart_group)
			{
				if (family == chart_family.Trend)
				{
					ContextMenu.Items.Add(acution_item);
					acution_item.Header = "集合竞价";
					// The three choices store "auto", "true" or "false" under the show_action key.
					// Each click stops the shared acution_timer, and only the auto choice calls
					// update_acution_state(false) and then restarts it.
					var acution_auto_hide = new MenuItem { Header = "开盘前显示，开盘后隐藏" };
					var acution_show = new MenuItem { Header = "始终显示" };
					var acution_hide = new MenuItem { Header = "始终隐藏" };
					acution_item.set_header_text("Charting.Acution");
					acution_auto_hide.set_header_text("Charting.AcutionAutoHide");
					acution_show.set_header_text("Charting.AcutionShow");
					acution_hide.set_header_text("Charting.AcutionHide");

					acution_item.Items.Add(acution_auto_hide);
					acution_item.Items.Add(acution_show);
					acution_item.Items.Add(acution_hide);

					acution_show.Click += (sender, e) =>
					{
						DrawLineTools_instance.instance.acution_timer.Stop();
						menu_is_show_jihe = true;
						personal_center.instance.SetValue("function_set/information/show_action", "true", true);
						Bratenor.Current.SendAction("", "", "集合竞价.open", Bratenor.input_mode_type.key_board, "分时图");
					};
					acution_hide.Click += (sender, e) =>
					{
						DrawLineTools_instance.instance.acution_timer.Stop();
						menu_is_show_jihe = false;
						personal_center.instance.SetValue("function_set/information/show_action", "false", true);
						Bratenor.Current.SendAction("", "", "集合竞价.close", Bratenor.input_mode_type.key_board, "分时图");
					};
					acution_auto_hide.Click += (sender, e) =>
					{
						DrawLineTools_instance.instance.acution_timer.Stop();
						update_acution_state(false);
						DrawLineTools_instance.instance.acution_timer.Start();
						personal_center.instance.SetValue("function_set/information/show_action", "auto", true);
						Bratenor.Current.SendAction("", "", "集合竞价.auto", Bratenor.input_mode_type.key_board, "分时图");
					};
					// Check marks are refreshed from the stored value whenever an item's
					// visibility changes, as happens when the submenu opens. The hide item is
					// checked for any value other than "true" or "auto", unset included, so
					// exactly one of the three is checked.
					acution_show.IsVisibleChanged += (sender, e) =>
					{
						if (personal_center.instance.GetValue("function_set/information/show_action") == "true")
						{
							acution_show.IsChecked = true;
						}
						else
						{
							acution_show.IsChecked = false;
						}
					};
					acution_hide.IsVisibleChanged += (sender, e) =>
					{
						var value = personal_center.instance.GetValue("function_set/information/show_action");
						if (value != "true" && value != "auto")
						{
							acution_hide.IsChecked = true;
						}
						else
						{
							acution_hide.IsChecked = false;
						}
					};
					acution_auto_hide.IsVisibleChanged += (sender, e) =>
					{
						if (personal_center.instance.GetValue("function_set/information/show_action") == "auto")
						{
							acution_auto_hide.IsChecked = true;
						}
						else
						{
							acution_auto_hide.IsChecked = false;
						}
					};
				}

				var overlap_item = new MenuItem();
				ContextMenu.Items.Add(overlap_item);
				overlap_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.OverlaySecurity");
				overlap_item.Click += (sender, e) =>
				{
					// Any previous overlay window is hidden, and its Content is replaced with a
					// Label. This detaches the shared m_overlap_control, since a WPF element can
					// have only one parent, before the new window takes it as content.
					if (DrawLineTools_instance.instance.m_overlap_window != null && DrawLineTools_instance.instance.m_overlap_window.IsVisible)
					{
						DrawLineTools_instance.instance.m_overlap_window.Hide();
					}
					if (DrawLineTools_instance.instance.m_overlap_window != null)
					{
						DrawLineTools_instance.instance.m_overlap_window.Content = new Label();
					}
					// The new window is stored in DrawLineTools_instance, so the next click finds
					// and hides it.
					DrawLineTools_instance.instance.m_overlap_window = new WeldalioWindow(false, false);
					var over_lap_window = DrawLineTools_instance.instance.m_overlap_window;
					over_lap_window.SetResourceReference(Window.TitleProperty, "Charting.OverlaySecurity");
					over_lap_window.Width = 465;
					over_lap_window.Height = 296;
					over_lap_window.ShowInTaskbar = true;
					over_lap_window.ResizeMode = ResizeMode.NoResize;
					over_lap_window.Title = "叠加品种";
					over_lap_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					over_lap_window.EnableDragging();
                    WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.MouseRightButton, BratenorUserInput.OverlaySecurity, BratenorBurying.Yes, "叠加品种", "右键");
					if (family == chart_family.Candle)
					{
						// Candle overlays require a period where IsOverDay is true. Otherwise a
						// tip is shown and the handler returns before the window is shown.
						if (module_period.IsOverDay)
						{
							DrawLineTools_instance.instance.m_overlap_control._is_trend = false;
							DrawLineTools_instance.instance.m_overlap_control.cur_security = _security;
							over_lap_window.Content = DrawLineTools_instance.instance.m_overlap_control;
						}
						else
						{
							show_tip("不支持日线级别以下的叠加品种！");
							over_lap_window = null;
							return;
						}
						Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.叠加品种", Bratenor.input_mode_type.mouse_right_button, "");
					}
					else if (family == chart_family.Trend)
					{
						DrawLineTools_instance.instance.m_overlap_control._is_trend = true;
						DrawLineTools_instance.instance.m_overlap_control.cur_security = _security;
						over_lap_window.Content = DrawLineTools_instance.instance.m_overlap_control;
						Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "分时图.叠加品种", Bratenor.input_mode_type.mouse_right_button, "");
					}
					// Once loaded, the window hides its minimize and maximize buttons and marks
					// caption-bar double-clicks as handled.
					over_lap_window.Loaded += (sender1, o) =>
					{
						over_lap_window.SetTitleContent("叠加品种");
						over_lap_window.MinimizeButton.Visibility = Visibility.Collapsed;
						over_lap_window.MaximizeButton.Visibility = Visibility.Collapsed;
						over_lap_window.CaptionBar.PreviewMouseDoubleClick += (sender2, e2) =>
						{
							e2.Handled = true;
						};
					};
					// The window is owned by ParentWindow and shown with ShowDialogWithLayer.
					over_lap_window.Owner = ParentWindow;
					over_lap_window.ShowDialogWithLayer();
				};
			}

			var go_hk_menu_item = new MenuItem();
            // go_hk_menu_item is passed to CreateShowCapMenu only for non-group charts.
            if (chart_style_type != ChartGroupType.GroupChart) 
			{
				CreateShowCapMenu(go_hk_menu_item);
			}

			ContextMenu.Items.Add(new Separator() { Background = QuickBrushes.ModuleBorder, Margin = new Thickness(2) });
			if (family == chart_family.Trend)
			{
				// SuperTrade is a field created only for Trend charts. Its visibility is set by
				// whichever opening handler is attached.
				SuperTrade = new MenuItem();
				SuperTrade.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Common.SuperHandicap");
				ContextMenu.Items.Add(SuperTrade);
				SuperTrade.Click += (sender, e) =>
				{
                    // The page navigation carries the chart's current security as new_security.
                    var parameters = new KeyboardElfResultCastArgs { new_security = _security };
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MouseRightButton, BratenorUserInput.GotoSuperTradePage, BratenorBurying.No, "超级盘口");
                    ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.SuperTradePage, parameters);
				};
			}

			var notes_menu_item = new MenuItem();
			AddMenuItemToContextMenu(notes_menu_item, true, true);
			notes_menu_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.MyNotes");
            notes_menu_item.Click += (sender, e) =>
            {
                if (this.security.IsBad) { return; }
                // The note window is owned by the main window, closes on Escape and is shown
                // modeless with Show.
                var note_window = new WeldalioWindow(true, false);
                note_window.SetResourceReference(Window.TitleProperty, "Charting.MyNotes");
                note_window.Width = 500;
                note_window.Owner = Application.Current.MainWindow;
                note_window.Height = 360;
                note_window.EnableEscapeQuit();
                note_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                var stickyNote = ModuleHost
                    .GetViewableModule(InternalKeys.StickyNotes)
                    .CreateWidget();
                // The sticky-note widget is created before this check. If any registered widget's
                // Tag equals this security, the handler returns without opening a second window.
                var reuse_sticky_note = Helpers.ShowedWeldalioWindows.Any(q => ((Security)q.Tag) == security);
                if (reuse_sticky_note)
                {
                    return;
                }
                // Tagging the widget with the security is what the duplicate check above compares
                // against.
                stickyNote.Tag = this.security;
                // The widget is registered in ShowedWeldalioWindows so the duplicate check above finds
                // it, and it is removed when the window closes.
                Helpers.ShowedWeldalioWindows.Add(stickyNote);
                note_window.Closing += (ss, ee) =>
                {
                    Helpers.ShowedWeldalioWindows.Remove(stickyNote);
                };
                note_window.Content = stickyNote;
                note_window.Loaded += (ss, ee) =>
                {
                    note_window.ShowInTaskbar = true;
                };
                note_window.Show();
                if (family == chart_family.Candle)
                {
                    Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.股市便签", Bratenor.input_mode_type.mouse_right_button, "");
                }
                else
                {
                    Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "分时图.股市便签", Bratenor.input_mode_type.mouse_right_button, "");
                }
                WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.MouseRightButton, BratenorUserInput.GotoNotesPage, BratenorBurying.No, "股市便签", "右键");
            };

            // 所属板块
            var belongs_item = new MenuItem();
            AddMenuItemToContextMenu(belongs_item, true, true);
            belongs_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.OwningBlock");
            belongs_item.Click += (sender, e) =>
            {
                var win = Weldalio.Sdk.Controls.belongs_window_factory.b_window.getWindow();
                win.Show();
                // The header is set right away and again when the window loads. The Loaded handler
                // is detached first, so repeated clicks do not stack handlers on the window that
                // getWindow returns.
                set_belongs_header(true);
                win.Loaded -= set_belongs_header;
                win.Loaded += set_belongs_header;
                WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.MouseRightButton, BratenorUserInput.BelongsTo, BratenorBurying.No, "所属板块", "右键");
            };

            // 股市预警
            var warning_item = new MenuItem();
            AddMenuItemToContextMenu(warning_item, true, true);
            warning_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.StockWarning");
            warning_item.Click += (sender, e) =>
            {
                // Requests realtime values of Warn.list_fields for this one security. The reply
                // handler registers the request with the GC timer and opens a warning dialog with
                // the returned data.
                var query_item = new RealtimeRequestArgs(
                    new List<Security> { security },
                    Warn.list_fields);
                DataService.Current.Provider.SendRequest(query_item)
                    .DoneUI((a, data) =>
                    {
                        var func_data = data as RealtimeReplyData;
                        GC_Timer_Instance.GetInstance().AddNewRequest(a);
                        StockWarn.GetInstance.AddWarnDialog(security, func_data, true);
                    });
                WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.MouseRightButton, BratenorUserInput.EquityPromising, BratenorBurying.No, "股市预警", "右键");
            };
			// GroupChart charts stop here. Their opening handler only swaps the favourite items
			// and collapses SuperTrade, and the items below it are not added.
			if (chart_style_type == ChartGroupType.GroupChart)
			{
				ContextMenuOpening += (sender, e) =>
				{
					if (ContextMenu != null)
					{
						if (DataService.Current.Provider.selfstock.contains(security))
						{
							add_favour_menu_item.Visibility = Visibility.Collapsed;
							remove_favour_menu_item.Visibility = Visibility.Visible;
						}
						else
						{
							add_favour_menu_item.Visibility = Visibility.Visible;
							remove_favour_menu_item.Visibility = Visibility.Collapsed;
						}
						if (SuperTrade != null)
						{
							SuperTrade.Visibility = Visibility.Collapsed;
						}
					}
				};
				return;
			}
			// Always constructed, so the opening handler can set its visibility. It is added only
			// outside the Zixuan style and for non-fund markets.
			var chu_quan_item = new MenuItem { Header = "除复权" };

			if (chart_style_type != ChartGroupType.Zixuan)
			{
				if (!security.market.IsOneOfFund)
				{
					add_chu_quan_item(chu_quan_item);
				}
			}


			// The add-index item is added only for candle charts when IsCompanyUsers returns true,
			// and a click opens ShowFuncEditor.
			if (family == chart_family.Candle && RuntimeMonitor.Current.IsCompanyUsers())
			{
				var add_index_menu_item = new MenuItem { Header = "添加指标" };
				ContextMenu.Items.Add(add_index_menu_item);
				add_index_menu_item.Click += (sender, e) =>
				{
					ShowFuncEditor(sender, null);
				};
			}
			// Runs before every opening, so visibility, headers and check marks reflect the
			// current favourites, market, login state and stored options.
			ContextMenuOpening += (sender, e) =>
			{
				if (ContextMenu != null)
				{
					if (DataService.Current.Provider.selfstock.contains(security))
					{
						add_favour_menu_item.Visibility = Visibility.Collapsed;
						remove_favour_menu_item.Visibility = Visibility.Visible;
					}
					else
					{
						add_favour_menu_item.Visibility = Visibility.Visible;
						remove_favour_menu_item.Visibility = Visibility.Collapsed;
					}

					if (limit_up_item != null)
					{
						// Shown only for the listed A-share, B-share and related markets. It is
						// checked when ChangeAxisType.limit_up holds the string "true".
						limit_up_item.Visibility = security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.QuitArrange) ? Visibility.Visible : Visibility.Collapsed;
						var limit_up_item_type = ChangeAxisType.limit_up;
						limit_up_item.IsChecked = limit_up_item_type == "true";
					}

					if (acution_item != null)
					{
						acution_item.Visibility = security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.QuitArrange) ? Visibility.Visible : Visibility.Collapsed;
					}
					if (SuperTrade != null)
					{
						var support = Visibility.Collapsed;
						// StockOff is accepted here as well, unlike in the limit-up and auction
						// checks above.
						if (security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShenzhenStockB, Markets.StockOff, Markets.QuitArrange))
						{
							support = Visibility.Visible;
						}
						SuperTrade.Visibility = support;
					}
					// Shanghai and Shenzhen index markets use the lead-line headers, and every
					// other market uses the MA-line headers.
					if (security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
					{
						averige_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.ShowLeadLine");
					}
					else
					{
						averige_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.ShowMaLine");
					}

					if (security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
					{
						hide_averige_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.HideLeadLine");
					}
					else
					{
						hide_averige_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.HideMaLine");
					}

					// Both items are hidden on non-candle charts for the Jalsavan or USA index
					// markets and for foreign markets. Otherwise exactly one is shown: hide when
					// menu_is_show_ma_line is true, show when it is false.
					if (_family != chart_family.Candle &&
						 (_security.market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex)
						  || (_family != chart_family.Candle && _security.market.IsOneOfForeign)))
					{
						averige_item.Visibility = hide_averige_item.Visibility = Visibility.Collapsed;
					}
					else
					{
						hide_averige_item.Visibility = menu_is_show_ma_line ? Visibility.Visible : Visibility.Collapsed;
						averige_item.Visibility = menu_is_show_ma_line ? Visibility.Collapsed : Visibility.Visible;
					}

					// MA settings can be clicked only while menu_is_show_ma_line is true.
					item_average_setting.IsEnabled = menu_is_show_ma_line;
					// True unless the market is one of the listed index, futures, gold or
					// foreign-exchange markets. For example, ShanghaiIndex gives false, which
					// collapses the item.
					var chu_quan_item_state = _security.market.IsNotOneOf(Markets.IndexFuture, Markets.ShangHaiGold, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.HongkongIndex, Markets.UsaIndex, Markets.JalsavanIndex, Markets.BasicForeignExchange, Markets.CrossForeignExchange, Markets.ReverseForeignExchange, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.NewThreeBoardIndex);
					chu_quan_item.Visibility = chu_quan_item_state ? Visibility.Visible : Visibility.Collapsed;
					// In both branches the item is hidden for Shenzhen and Shanghai B shares.
					// Login state only chooses which header resource is used.
					if (trader_instance.instance.is_loging)
					{
						if (security.market == Markets.ShenzhenStockB
							 || security.market == Markets.ShanghaiStockB
							)
						{
							item_position.Visibility = Visibility.Collapsed;
						}
						else
						{
							item_position.Visibility = Visibility.Visible;
							item_position.SetResourceReference(MenuItem.HeaderProperty, "Charting.PositionLine");
						}
						
					}
					else
					{
						if (security.market == Markets.ShenzhenStockB
							|| security.market == Markets.ShanghaiStockB
							)
						{
							item_position.Visibility = Visibility.Collapsed;
						}
						else
						{
							item_position.Visibility = Visibility.Visible;
							item_position.SetResourceReference(MenuItem.HeaderProperty, "Charting.PositionLineNotLogined");
						}
					}

					// The check mark reads the same per-family key that the click toggles, and
					// only the exact value "true" checks it.
					var state = "";
					if (family == chart_family.Candle)
                    {
                        state = personal_center.instance.GetValue("function_set/information/show_position_line_candle");
					}
					else
					{
						state = personal_center.instance.GetValue("function_set/information/show_position_line_trend");
					}

					if (state == "true")
					{
						item_position.IsChecked = true;
					}
					else
					{
						item_position.IsChecked = false;
					}
				}
			};
		}

		/// <summary>
		/// Sets the flag read by the opening handler. On the next opening, the hide item is shown
		/// instead of this one and MA settings becomes enabled.
		/// </summary>
		private void OnAverigeItemClick(object sender, RoutedEventArgs e)
		{
			menu_is_show_ma_line = true;
			Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.显示均线", Bratenor.input_mode_type.mouse_right_button, "");
		}

		/// <summary>
		/// Clears the flag. On the next opening, the show item returns, MA settings is disabled,
		/// and a second report goes to WeldalioBratenor.
		/// </summary>
		private void OnHideAverigeItemClick(object sender, RoutedEventArgs e)
		{
			menu_is_show_ma_line = false;
			Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.隐藏均线", Bratenor.input_mode_type.mouse_right_button, "");
			WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.MouseRightButton, BratenorUserInput.HodeMaLine, BratenorBurying.Yes, "隐藏均线", "右键");
		}
	}
}

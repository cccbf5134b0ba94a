/*
 * Runs the right-hand and bottom panels of a stock quotation sub page. The right panel is column 2
 * of middle_right_layouter's grid, and it is opened or collapsed using a stored width and a
 * per-page collapsed-button layout setting. The bottom tab container creates most tab content on
 * first press and keeps each tab's content visible only while that tab is selected. When a
 * keyboard result picks a new security, handled_keyboard_event pushes it to the tape control, the
 * chip widget and this page, then re-lays the tape modules and fixes up tab labels, visibility and
 * selection. reset_tape_layout reads a per-market module list and assigns grid rows to the
 * elements in ModuleDictionary, so that dictionary must hold every key the list names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using System.Windows.Controls;
using Weldalio.Sdk.Quotes;
using System.Windows.Input;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
	/// <summary>
	/// A股行情
	/// </summary>
	public class ChinaMarketStockSubPage : QuotationSubPage, ISubPageHandlers, IWeekEventListenerNode
	{
		/// <summary>
		/// Last non-zero width of the right column, captured by RightColsplse and used by
		/// RightVisible when no width string has been stored; stays 0 until the first collapse.
		/// </summary>
		public double _actialWith = 0;
		private double DefaultNormalFontSize;

		Weldalio.Sdk.Controls.TapeDiyControl tape_diy_control;
		private RecursiveLayouter middle_right_layouter;

		/// <summary>
		/// Acts only the first time the page becomes visible. If the saved "collapsed_button" value
		/// for page_name contains "quotation_page_right_button", column 2 is pinned shut with
		/// MinWidth and MaxWidth of 0; otherwise the 252..800 range is restored. Clearing
		/// IsFirstVisible afterwards keeps later show/hide cycles from overriding the user's
		/// resizing.
		/// </summary>
		private void ChinaMarketStockSubPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue && IsFirstVisible)
			{
				if (Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_right_button"))
				{
					middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
					middle_right_layouter.ActualGrid.ColumnDefinitions[2].MaxWidth = 0;
				}
				else
				{
					middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 252;
					middle_right_layouter.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
				}
				IsFirstVisible = false;
			}
		}
		bool IsFirstVisible = true;

		/// <summary>
		/// MinWidth and MaxWidth are reset first so that a pinned 0..0 range left by the visibility
		/// handler does not clamp the width assigned below.
		/// </summary>
		void RightVisible()
		{
			string width = Weldalio.Sdk.WeldalioFunctionManager.instance.GetValue("rightActualWidth");

			middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 252;
			middle_right_layouter.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;

			// A stored width string wins. For example, "320" gives a 320-pixel column. If the text
			// does not parse, TryParse leaves number at 0 and the column is given width 0.
			if (!string.IsNullOrEmpty(width))
			{
				double number;
				double.TryParse(width, out number);
				middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(number, GridUnitType.Pixel);
			}
			else
			{
                tape_grid.Visibility = System.Windows.Visibility.Visible;
				// With no stored width, _actialWith is used. Because MinWidth is set to 252 first,
				// an _actialWith of 0 still renders the column at least 252 pixels wide.
				if (!Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_right_button"))//隐藏按钮
				{
					right_grid.Visibility = System.Windows.Visibility.Visible;
					middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 252;
					middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(_actialWith, GridUnitType.Pixel);
				}
				else//显示按钮
				{
					middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
					middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
				}
			}


		}

		/// <summary>
		/// Saves the column's current width, then sets its Width to 0.
		/// </summary>
		void RightColsplse()
		{
			// The zero test stops a column that is already collapsed from overwriting the saved
			// width with 0, so RightVisible can still restore the last open width. "F0" stores a
			// whole number, for example 318.6 becomes "319".
			if (middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth != double.NaN && (middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth != 0))
			{
				Weldalio.Sdk.WeldalioFunctionManager.instance.SetValue("rightActualWidth", middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
				_actialWith = middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth;
			}
			middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
		}
		/// <summary>
		/// Keyed by the ModuleKey values of the tape custom info. reset_tape_layout indexes it
		/// directly, so an unknown key throws KeyNotFoundException.
		/// </summary>
		Dictionary<string, FrameworkElement> ModuleDictionary = new Dictionary<string, FrameworkElement>();

		#region 五档报价，资讯榜，财报简览

		public ModuleModel.ISecurityCastable default_castor { get; set; }

		/// <summary>
		/// 标签体对象，构建底部的下拉区域中的标签实体
		/// </summary>
		/// <returns></returns>
		private ModuleModel.WidgetContainer MakeBottomContainer()
		{
			// Tabs are added in this order: 资讯, 研报, 行业资讯, 关联报价, 相似个股 (indexes 0 to 4).
			// handled_keyboard_event finds the 行业资讯 tab by matching its header text.
			var appendix_tab = new ModuleModel.WidgetContainer(true);

            // The news widget is the only tab content built up front. The 研报 and 相似个股 contents are
            // created on the first press of their tabs.
            info_box = ModuleModel.ModuleHost.GetViewableModule(ModuleModel.InternalKeys.NewsBox).CreateWidget();
			info_box.CastGroup = ModuleModel.WidgetGroups.InLayout;
			info_tag = new TabItemAnimation(
                "Product.Info", null, appendix_tab)
			{
				Content = info_box,
				Name = "资讯",
			};
			appendix_tab.Items.Add(info_tag);

			info_YanBao = new TabItemAnimation("Product.YanBao", null, appendix_tab)
			{
				Name = "研报"
			};
			appendix_tab.Items.Add(info_YanBao);

			info_industry_tag = new TabItemAnimation("Product.InfoIndustry", null, appendix_tab)
			{
				Name = "行业资讯"
			};
			appendix_tab.Items.Add(info_industry_tag);

			relative_quotation_tag = new TabItemAnimation("Product.RelativeQuotation", null, appendix_tab)
			{
				Name = "关联报价",
				IsTabStop = false,
			};
			appendix_tab.Items.Add(relative_quotation_tag);

			AI_similarity_tag = new TabItemAnimation("Product.AISimilarity", null, appendix_tab)
			{
				Name = "相似个股",
			};
			appendix_tab.Items.Add(AI_similarity_tag);

			// Every tab's PreviewMouseDown calls set_tag_height, which runs before the container's
			// selection changes.
			info_tag.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
			{
				this.set_tag_height(appendix_tab);
			};

			AI_similarity_tag.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
			{
				// The page is built once, using the security current at the moment of the first
				// press, and then reused.
				if (aiSillarity == null)
				{
					aiSillarity = new AiSimilarityPage();
					aiSillarity.Set_Security(this.security);
					AI_similarity_tag.Content = aiSillarity;
				}
				this.set_tag_height(appendix_tab);
			};
			info_YanBao.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
			{
				// The null Content check means the research widget is created once; it receives
				// this page's security through ISecuritySettable.
				if (info_YanBao.Content == null)
				{
					var mod = ModuleModel.ModuleHost.GetViewableModule(ModuleModel.InternalKeys.ResearchReport);
					var yanbao_control = mod.CreateWidget();
					yanbao_control.CastGroup = ModuleModel.WidgetGroups.InLayout;
					yanbao_control.IsChildWidget = true;
					((yanbao_control as ISecuritySettable)).security = this.security;
					info_YanBao.Content = yanbao_control;

				}
				this.set_tag_height(appendix_tab);
			};
			info_industry_tag.PreviewMouseDown += (s, e) =>
			{
				this.set_tag_height(appendix_tab);
			};
			relative_quotation_tag.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
			{
				this.set_tag_height(appendix_tab);
			};
			info_YanBao.MouseDown += (s, e) => {
				this.set_tag_height(appendix_tab);
			};



			appendix_tab.SelectionChanged += new SelectionChangedEventHandler(OnAppendixTtabSSelectionChanged);

			appendix_tab.MouseLeftButtonDown += (s, e) =>
				{
					// When 研报, 行业资讯 and 关联报价 are all collapsed (the B-share case), a click on the
					// container forces the 资讯 tab and its widget visible and focused, so some
					// content can always be shown.
					if (info_YanBao.Visibility == Visibility.Collapsed && info_industry_tag.Visibility == Visibility.Collapsed && relative_quotation_tag.Visibility == Visibility.Collapsed)
					{
						info_tag.Focus();
						info_tag.Visibility = Visibility.Visible;
						((info_tag.Content as Weldalio.Sdk.ModuleModel.Widget)).Visibility = Visibility.Visible;
					}
				};

			appendix_tab.SizeChanged += (object sender2, SizeChangedEventArgs e2) =>
			{
				// This tests BottomContainer's own Height, not the sender's. When the panel is
				// dragged below 30, the heavy contents are collapsed.
				if (this.BottomContainer.Height < 30)
				{
					if (e2.HeightChanged)
					{
						info_box.Visibility = System.Windows.Visibility.Collapsed;
						if (stub_relative_label != null)
						{
							stub_relative_label.block_list.Visibility = System.Windows.Visibility.Collapsed;
							stub_relative_label.stock_list.Visibility = System.Windows.Visibility.Collapsed;
						}
					}
				}

			};
			info_tag.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
			{

				// Hiding the 资讯 tab resets tab_index to 0. Any visibility change also re-applies
				// the B-share rule to the three other tabs.
				if ((bool)e.NewValue)
				{
					info_box.Visibility = System.Windows.Visibility.Visible;
				}

				else
				{
					tab_index = 0;
				}
				// ShanghaiStockB and ShenzhenStockB hide 研报, 行业资讯 and 关联报价. handled_keyboard_event
				// applies the same rule and also hides the 相似个股 tab.
				if (security.market == Weldalio.Sdk.Markets.ShanghaiStockB || security.market == Weldalio.Sdk.Markets.ShenzhenStockB)
				{
					info_YanBao.Visibility = Visibility.Collapsed;
					info_industry_tag.Visibility = Visibility.Collapsed;
					relative_quotation_tag.Visibility = Visibility.Collapsed;
				}
				else
				{
					info_YanBao.Visibility = System.Windows.Visibility.Visible;
					info_industry_tag.Visibility = System.Windows.Visibility.Visible;
					relative_quotation_tag.Visibility = System.Windows.Visibility.Visible;
				}
			};

			relative_quotation_tag.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
				{
					if ((bool)e.NewValue)
					{
						if (stub_relative_label != null)
						{
							stub_relative_label.Visibility = System.Windows.Visibility.Visible;
						}

					}
					else
					{
						tab_index = 0;
					}
				};

			return appendix_tab;
		}


		/// <summary>
		/// Every use of this field is null-checked.
		/// </summary>
		private releted_page stub_relative_label;
		private AiSimilarityPage aiSillarity;
		TabItemAnimation info_industry_tag;
		TabItemAnimation info_YanBao;
		TabItemAnimation AI_similarity_tag;
		TabItemAnimation relative_quotation_tag;
		TabItemAnimation info_tag;
		Widget info_box = null;
		/// <summary>
		/// Reset to 0 whenever the 资讯 or 关联报价 tab is hidden.
		/// </summary>
		public int tab_index = 0;
		/// <summary>
		/// 选项卡选择发生变化蒜瓣
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAppendixTtabSSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Each of the three heavy panels is shown only while its own tab is selected and
			// collapsed otherwise. This keeps hidden tabs from rendering their lists.
			if ((info_box != null) && (info_tag != null) && info_tag.IsSelected)
			{
				info_box.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				info_box.Visibility = System.Windows.Visibility.Collapsed;
			}

			if ((relative_quotation_tag != null) && (relative_quotation_tag.IsSelected))
			{
				if (stub_relative_label != null)
				{
					stub_relative_label.block_list.Visibility = System.Windows.Visibility.Visible;
					stub_relative_label.stock_list.Visibility = System.Windows.Visibility.Visible;
				}

			}
			else
			{
				if (stub_relative_label != null)
				{
					stub_relative_label.block_list.Visibility = System.Windows.Visibility.Collapsed;
					stub_relative_label.stock_list.Visibility = System.Windows.Visibility.Collapsed;
				}
			}

			if ((AI_similarity_tag != null) && (AI_similarity_tag.IsSelected))
			{
				if (aiSillarity != null)
				{
					aiSillarity.Visibility = System.Windows.Visibility.Visible;
					aiSillarity.stock_list.Visibility = System.Windows.Visibility.Visible;
					aiSillarity.block_list.Visibility = System.Windows.Visibility.Visible;
				}

			}
			else
			{
				if (aiSillarity != null)
				{
					aiSillarity.Visibility = System.Windows.Visibility.Collapsed;
					aiSillarity.stock_list.Visibility = System.Windows.Visibility.Collapsed;
					aiSillarity.block_list.Visibility = System.Windows.Visibility.Collapsed;
				}
			}

			//发送使用行为
			try
			{
				// SelectionChanged is a routed event, so it also bubbles up from nested selectors.
				// The e.Source and IsMouseOver checks limit usage reporting to real mouse clicks
				// on this container's tabs. If any step throws, the catch also skips setting
				// foucs_return_to_chart_group.
				var item = (sender as TabControl).SelectedItem as TabItem;
				if (item?.Header != null && item.IsMouseOver && item.Header is Border && e.Source is TabControl)
				{
					var textblock = (item.Header as Border).find_visual_children<TextBlock>().FirstOrDefault();
					if (textblock != null)
					{
						Weldalio.Sdk.Bratenor.Current.SendAction("", "", "资讯标签.content", Weldalio.Sdk.Bratenor.input_mode_type.mouse_click, textblock.Text);
						WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.mouse_click, BratenorBurying.button, textblock.Text);
					}
				}
				(ChartGridModule as IQuotationChartSet).foucs_return_to_chart_group = true;
			}
			catch (Exception)
			{
				//对未预知的行为不进行处理
			}
		}

		#endregion

		#region 盘口信息
		/// <summary>
		/// 五档
		/// </summary>
		ModuleModel.WidgetContainer bid_ask_container = null;

		#endregion

		#region 简要信息，财务指标
		/// <summary>
		/// Both widgets are held here so that handled_keyboard_event and the chip handlers can
		/// reach them directly.
		/// </summary>
		ModuleModel.Widget brief_board,ChipsDistribution_Widget;

		#endregion

		#region 处理联动
		/// <summary>
		/// Holds the last accepted arguments. It is updated only after the IsBad check, so a
		/// rejected security leaves the previous value in place.
		/// </summary>
		Weldalio.Sdk.KeyboardElfResultCastArgs pre_args = null;
		/// <summary>
		/// The tape control receives the new security before reset_tape_layout runs, because that
		/// method reads tape_diy_control.security; the page's own security is set afterwards.
		/// </summary>
		public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
		{
			// If the parameter is not a KeyboardElfResultCastArgs, args is null and the next line
			// throws.
			KeyboardElfResultCastArgs args = e.Parameter as KeyboardElfResultCastArgs;
			Security new_security = args.new_security;
			if (new_security.IsBad)
			{
				return;
			}
			pre_args = e.Parameter as KeyboardElfResultCastArgs;

			(tape_diy_control as ISecuritySettable).security = new_security;
			this.reset_tape_layout();
			this.security = new_security;
			Weldalio.Sdk.StockWarn.GetInstance.security = new_security;
            (ChipsDistribution_Widget as ISecuritySettable).security = new_security;
			foreach (var obj in BottomContainer.Items)
			{
				// Border headers take their text from the tab's tb TextBlock; any other header
				// uses ToString.
				var tab = obj as System.Windows.Controls.TabItem;
				string name = "";
				if (tab.Header is System.Windows.Controls.Border)
				{
					name = (tab as TabItemAnimation).tb.Text;

				}
				else
				{
					name = tab.Header.ToString();
				}

				if (name.Contains("行业资讯"))
				{
					// 行业资讯 applies only to ShanghaiStockA, ShenzhenStockA and ShanghaiRisk; for
					// any other market the tab is deselected.
					bool visible = new_security.market.IsOneOf(new Weldalio.Sdk.Market[] { Weldalio.Sdk.Markets.ShanghaiStockA, Weldalio.Sdk.Markets.ShenzhenStockA, Weldalio.Sdk.Markets.ShanghaiRisk }); ;
					if (!visible)
					{
						tab.IsSelected = false;
					}
					if (visible)
					{
						// Asks the block server for the security's industry block. The reply's
						// _data text is cut to 6 characters for the label, for example "1234567"
						// becomes "行业资讯[123456]". An empty reply restores the plain label.
						var request = new Weldalio.Sdk.Quotes.BlockServerRequestReleatedBlockIdArgs(new List<Security>() { new_security }, Weldalio.Sdk.Quotes.BlockServerFuncType.Industry);
						Weldalio.Sdk.DataService.Current.Provider.SendRequest(request).DoneUI((Weldalio.Sdk.Requestor sender1, ReplyData e1) =>
						{
							dynamic _data = e1;
							Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(sender1);
							string num = _data._data;
							if (!string.IsNullOrEmpty(num))
							{
								if (num.Length > 6)
								{
									num = num.Substring(0, 6);
								}
								(tab as TabItemAnimation).tb.Text = "行业资讯" + "[" + num + "]";
							}
							else
							{
								(tab as TabItemAnimation).tb.Text = "行业资讯";
							}
						});
					}
				}

				// This block runs once per tab in the loop, and every pass gives the same result
				// for the same market.
				if (new_security.market == Weldalio.Sdk.Markets.ShanghaiStockB || new_security.market == Weldalio.Sdk.Markets.ShenzhenStockB)
				{
					info_YanBao.Visibility = Visibility.Collapsed;
					info_industry_tag.Visibility = Visibility.Collapsed;
					relative_quotation_tag.Visibility = Visibility.Collapsed;
					AI_similarity_tag.Visibility = Visibility.Collapsed;
					info_tag.Focus();
				}
				else
				{
					info_YanBao.Visibility = System.Windows.Visibility.Visible;
					info_industry_tag.Visibility = System.Windows.Visibility.Visible;
					relative_quotation_tag.Visibility = System.Windows.Visibility.Visible;
					AI_similarity_tag.Visibility = System.Windows.Visibility.Visible;
				}
			}
			// If hiding tabs left nothing selected, the first visible tab is selected. If no tab
			// is visible, index 0 is used.
			if (BottomContainer.SelectedIndex < 0)
			{
				foreach (TabItem i in from TabItem nextitem in BottomContainer.Items where (nextitem as TabItem).IsVisible select nextitem)
				{
					i.IsSelected = true;
					break;
				}

				if (BottomContainer.SelectedIndex < 0)
				{
					BottomContainer.SelectedIndex = 0;
				}
			}

			// A container that is collapsed to exactly 26 with no tab content showing is left with
			// no selection, so it stays collapsed.
			if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
			{
				BottomContainer.SelectedIndex = -1;
			}
			// For these sources, the chart is switched to "TREND" only while the page is not
			// visible.
			if (pre_args.from_type == Weldalio.Sdk.where_from_type.options || pre_args.from_type == where_from_type.red_i || pre_args.from_type == where_from_type.user_blcok || pre_args.from_type == where_from_type.stock_warn)
			{
				if (!IsVisible)
				{
					(ChartGridModule as IQuotationChartSet).change_page("TREND");
				}
			}
		}
        #endregion

		#region DIY
		/// <summary>
		/// Needs btn_Diy and tape_diy_control to be assigned first. The button toggles the tape
		/// panel, and every Section1PosChanged re-lays the tape modules.
		/// </summary>
		public void add_diy()
		{
            Weldalio.Sdk.Controls.WeldalioIcon btnDiy_ic = new WeldalioIcon("DrawingGroup.DiyWin")
			{
				Width = 15,
				Height = 23
			};
			btn_Diy.Content = btnDiy_ic;
			btn_Diy.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
			{
				tape_diy_control.Visibility = tape_diy_control.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
			};
			tape_diy_control.Section1PosChanged += (object sender, EventArgs e) =>
			{
				reset_tape_layout();
			};
			DockPanel.SetDock(btn_Diy, Dock.Right);
			header_doc.Children.Add(btn_Diy);
		}

		/// <summary>
		/// Returns early for a bad security. For markets other than the three A-share ones, the
		/// tape panel and its button are hidden; for those markets only the button is shown, and
		/// the panel keeps whatever state the user toggled.
		/// </summary>
		private void reset_tape_layout()
		{
			if (this.tape_diy_control.security.IsBad)
				return;
			if (!(tape_diy_control.security.market.IsOneOf(new Weldalio.Sdk.Market[] { Weldalio.Sdk.Markets.ShanghaiStockA, Weldalio.Sdk.Markets.ShenzhenStockA, Weldalio.Sdk.Markets.ShanghaiRisk })))
			{
				tape_diy_control.Visibility = Visibility.Collapsed;
				btn_Diy.Visibility = Visibility.Collapsed;
			}
			else
			{
				btn_Diy.Visibility = Visibility.Visible;
			}
			type_custom_info customInfo = Misc.tape_custom_manager.current.inquery(tape_diy_control.security.market);
			if (customInfo != null)
			{
				// Rows start at 1, so row 0 is left for other content. With three modules, they
				// take rows 1, 2 and 3 in list order, and hidden modules still occupy their row
				// index.
				int count = 1;
				foreach (moduleinfo info in customInfo.data)
				{
					FrameworkElement ele = ModuleDictionary[info.ModuleKey];
					ele.Visibility = info.isVisible ? Visibility.Visible : Visibility.Collapsed;
					Grid.SetRow(ele, count++);
				}
			}
		}
		/// <summary>
		/// The DIY toggle button; add_diy gives it an icon and docks it at the right of header_doc.
		/// </summary>
		System.Windows.Controls.Label btn_Diy;

		#endregion



		/// <summary>
		/// Re-lays the tape modules whenever the section 2 panel is resized.
		/// </summary>
		void OnSection2PanelSizeChanged(object sender, EventArgs e)
		{
			this.reset_tape_layout();
		}
		

		/// <summary>
		/// Toggles the tape panel in the same way as a press of btn_Diy.
		/// </summary>
		void OnStockSubscribe()
		{
			tape_diy_control.Visibility = tape_diy_control.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
		}

		/// <summary>
		/// Re-lays the tape modules when the tape panel's visibility changes.
		/// </summary>
		void OnTapeDiyVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			this.reset_tape_layout();
		}

		/// <summary>
		/// Matches the chip widget to tape_grid's rendered width; before the first layout pass
		/// ActualWidth is 0.
		/// </summary>
		void OnChipShowRequested(object sender, EventArgs e)
		{
			ChipsDistribution_Widget.Visibility = Visibility.Visible;
			ChipsDistribution_Widget.Width = tape_grid.ActualWidth;
		}

		/// <summary>
		/// Lets the tape control recompute its section 2 panel after a size change.
		/// </summary>
		void OnTapSizeChanged(object sender, EventArgs e)
		{
			tape_diy_control.reset_section2_panel();
		}

		/// <summary>
		/// Reacts only to a change to not-visible, which collapses the chip widget; becoming
		/// visible is handled in OnChipShowRequested.
		/// </summary>
		void OnChipVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(bool)e.NewValue)
			{
				ChipsDistribution_Widget.Visibility = Visibility.Collapsed;
			}
		}
	}
}

/*
 * Sets up the chart group's toggle panel and title bars to suit the current security's market and
 * period. The visibility methods walk the ChartWidget children of chart_grid and use
 * get_togglebutton to find each chart's IconToggleButton in toggle_panel by name, then show, hide,
 * check or uncheck it. SetSecondLabel swaps the widget's content for a notice panel and records
 * this in isNofityLbShow, and RecoverSetSecondLabel uses that flag to put root_grid back, so the
 * two calls work as a pair. FillTitleBarContent finds the chart whose series pack type matches the
 * caller's type and writes its title. That goes either to the group's candle labels
 * (FillCandleBarContent) or to that chart's titleConfig.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;

namespace Weldalio.Widgets
{
	public partial class ChartGroupWidget : Widget, IChartGroup
	{
		#region P/E,PriceBookRatio,Roe

		/// <summary>
		/// Makes every matched button visible first, then lets the market rules that follow
		/// collapse some of them. A rule that hides a button also unchecks it, so no indicator
		/// stays on behind a hidden button. Any exception, including a grid child that fails the
		/// ChartWidget cast, ends the pass and is logged, not rethrown.
		/// </summary>
		void set_index_display_state()
		{
			try
			{
				foreach (ChartWidget chart_navi in chart_grid.Children)
				{
					if (chart_navi != null && chart_navi.series_pack != null)
					{
						// Returns null when no panel button's name matches the pack, which is why
						// every rule below checks togglebutton again.
						var togglebutton = get_togglebutton(chart_navi);
						if (togglebutton != null)
						{
							togglebutton.Visibility = Visibility.Visible;
						}

						//持仓量有期货,期权才显示
						if (togglebutton != null && (chart_navi.series_pack is PositionPack || chart_navi.series_pack is CandlePositionPack))
						{
							// The position button stays only for futures/spot and option markets.
							bool bshow = _security.Market.IsFutureOrSpot() || _security.Market.IsOption();
							if (!bshow)
							{
								togglebutton.IsChecked = false;
							}

							togglebutton.Visibility = bshow ? Visibility.Visible : Visibility.Collapsed;
						}

						// For this pack, on markets that support a lead index, only the two
						// securities named below keep the button. Elsewhere it is collapsed, and
						// IsAutoHideRZRQ records whether it was checked, so that returning to one
						// of those two securities checks it again. On other markets the button is
						// simply visible.
						if (togglebutton != null && chart_navi.series_pack.pack_name == "融资融券")
						{
							if (this._security.Market.CanSupportLeadIndex())
							{
								if (_security == new Security("USHI1A0001") || _security == new Security("USZI399001"))
								{
									togglebutton.Visibility = Visibility.Visible;
									if (IsAutoHideRZRQ)
									{
										IsAutoHideRZRQ = false;
										togglebutton.IsChecked = true;
									}
								}
								else
								{
									// IsChecked is a nullable bool, so only an explicit true sets
									// the auto-hide flag. False or null just unchecks.
									var tempchecked = togglebutton.IsChecked;
									if (tempchecked == true)
									{
										togglebutton.IsChecked = false;
										IsAutoHideRZRQ = true;
									}
									else
									{
										togglebutton.IsChecked = false;
									}

									togglebutton.Visibility = Visibility.Collapsed;

								}
							}
							else
							{
								togglebutton.Visibility = Visibility.Visible;
							}
						}

						//只有stock才可显示dde，block&union &option不显示
						if (togglebutton != null && chart_navi.series_pack is YestodayVolumePack)
						{
							// The DDE-related YestodayVolumePack button is kept only for the
							// stock, index, bond, fund and board markets listed here.
							bool bShow = _security.Market.IsOneOf(
								 Markets.ShanghaiStockA,
								 Markets.ShenzhenStockA,
								 Markets.ShanghaiStockB,
								 Markets.ShenzhenStockB,
								 Markets.ShanghaiIndex,
								 Markets.ShenzhenIndex,
								 Markets.JalsavanIndex,
								 Markets.JalsavanTreeIndustry,
								 Markets.ShanghaiRisk,
								 Markets.ShanghaiCDR,
								 Markets.ShenzhenBond,
								 Markets.ShanghaiBond,
								 Markets.USTD,
								 Markets.ShanghaiFund,
								 Markets.ShenzhenFund,
								 Markets.StockOff,
								 Markets.QuitArrange,
								 Markets.NewThreeBoardA,
								 Markets.NewThreeBoardB,
								 Markets.NewThreeBoardIndex,
								 Markets.NewThreeBoardT
								);
							if (!bShow)
							{
								togglebutton.IsChecked = false;
							}

							togglebutton.Visibility = bShow ? Visibility.Visible : Visibility.Collapsed;
						}

						// The else-if below runs only for a CandlePack that is not a
						// CandleMainPack. Such charts always lose the unusual-action button.
						if (togglebutton != null && chart_navi.series_pack is CandleMainPack)
						{
							bool bshow = _security.Market.IsOneOf(
								 Markets.ShanghaiStockA,
								 Markets.ShanghaiIndex,
								 Markets.ShenzhenStockA,
								 Markets.ShenzhenIndex,
								 Markets.ShenzhenStockB,
								 Markets.ShanghaiStockB,
								 Markets.ShanghaiRisk,
								 Markets.ShanghaiCDR
								 );
							if (!bshow)
							{
								togglebutton.IsChecked = false;
							}

							togglebutton.Visibility = bshow ? Visibility.Visible : Visibility.Collapsed;
						}
						else if (togglebutton != null && chart_navi.series_pack is CandlePack)
						{
							chart_navi.core_chart.unusual_action_button.Visibility = Visibility.Collapsed;
						}
					}
				}

				// A second pass reads the panel directly, so the position buttons named "持仓量" or
				// "position" follow the market even when no chart in the grid uses them. Only
				// visibility changes here, not the checked state.
				foreach (var item in toggle_panel.Children)
				{
					if (item is Weldalio.CompositeControl.IconToggleButton)
					{
						if ((item as Weldalio.CompositeControl.IconToggleButton).Name == "持仓量" || (item as Weldalio.CompositeControl.IconToggleButton).Name == "position")
						{
							var toggle_button = (Weldalio.CompositeControl.IconToggleButton)item;
							bool bshow = _security.Market.IsFutureOrSpot() || _security.Market.IsOption();

							toggle_button.Visibility = bshow ? Visibility.Visible : Visibility.Collapsed;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Weldalio.Core.Protocols.Logger.Error(ex.ToString());
			}
		}

		#endregion

		/// <summary>
		/// The checks run in order. The first two hide the button and return early. After the stock
		/// rule sets a base state, each later rule can only turn the button on, so a super user
		/// always sees it outside the early-return cases.
		/// </summary>
		void set_index_manager_state()
		{
			if (IsFuturesSmallWindow)
			{
				toggle_panel.IndexManagerBtn.Visibility = Visibility.Collapsed;
				return;
			}
			//弹出式的 undock或者dock式的 品种折线
			if (ParentWindow == null || family == chart_family.trend)
			{
				toggle_panel.IndexManagerBtn.Visibility = Visibility.Collapsed;
				return;
			}

			bool isSHSZStockAB = _security.Market.IsOneOfShanghaiShenzhenStockA() || _security.Market.IsOneOfStockB();

			if (isSHSZStockAB && is_quotation_chart_group)
			{
				toggle_panel.IndexManagerBtn.Visibility = Visibility.Visible;
			}
			else
			{
				toggle_panel.IndexManagerBtn.Visibility = Visibility.Collapsed;
			}

			if (_security.Market.IsChinaFutures() && Helpers.GetSpecialConfig(Functions.FutureIndicatorConfig, false) && is_quotation_chart_group)
			{
				toggle_panel.IndexManagerBtn.Visibility = Visibility.Visible;
			}

			if (RuntimeMonitor.Current.IsSuperUsers())
			{
				toggle_panel.IndexManagerBtn.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// For forex and precious metals, the volume toggles are unchecked and collapsed, both per
		/// chart and by the panel name "成交量". For other markets the volume toggles are only
		/// re-checked here; their visibility comes back through set_index_display_state, which
		/// first makes every matched button visible.
		/// </summary>
		void set_index_hide_state()
		{
			//外汇,贵金属不显示成交量
			if (_security.Market.IsOneOf(
					Markets.BasicForeignExchange,
					Markets.ReverseForeignExchange,
					Markets.CrossForeignExchange,
					Markets.PreciousMetal
					))
			{
				foreach (ChartWidget chart_navi in chart_grid.Children)
				{
					if (chart_navi != null)
					{
						if (chart_navi.series_pack is VolumePack || chart_navi.series_pack is candle_volume_pack)
						{
							var togglebtn = get_togglebutton(chart_navi);
							if (togglebtn != null)
							{
								togglebtn.IsChecked = false;
								togglebtn.Visibility = Visibility.Collapsed;
							}
						}
					}
				}

				foreach (var item in toggle_panel.Children)
				{
					if (item is Weldalio.CompositeControl.IconToggleButton)
					{
						if ((item as Weldalio.CompositeControl.IconToggleButton).Name == "成交量")
						{
							(item as Weldalio.CompositeControl.IconToggleButton).Visibility = Visibility.Collapsed;
						}
					}
				}
			}
			else
			{
				// Re-checking runs for non-quotation groups, unless their style is multi-period,
				// and for quotation groups whose style is Quotation. Every other case leaves the
				// volume toggles as they are.
				if (_is_quotation_chart_group && _chart_style_type != ChartGroupType.Quotation)
				{
					return;
				}

				if (_chart_style_type == ChartGroupType.Quotation_MultiPeriod)
				{
					return;
				}


				foreach (ChartWidget chart_navi in chart_grid.Children)
				{
					if (chart_navi != null)
					{
						if (chart_navi.series_pack is VolumePack || chart_navi.series_pack is candle_volume_pack)
						{
							var togglebtn = get_togglebutton(chart_navi);
							if (togglebtn != null)
							{
								togglebtn.IsChecked = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces the widget's content with a notice only when a second period is selected for a
		/// security without second-period support, the style is Quotation and the notice is not
		/// already up. The notice panel is built once and reused on later calls.
		/// </summary>
		private void SetSecondLabel()
		{
			if (Security.IsNullOrBad(Security)) return;
			if (Security.Market.IsHasSecondPeriodChinaFutures()) return;
			if (!module_period.IsSecond) return;
			if (isNofityLbShow) return;
			if (chart_style_type != ChartGroupType.Quotation) return;
			if (secondContent == null)
			{
				secondContent = new DockPanel();
				Label content = new Label { Content = "该品种暂不支持秒周期", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
				secondContent.Children.Add(content);
			}
			// The flag is set even when Child is not a UserControl. After that,
			// RecoverSetSecondLabel still clears it, and later calls return at the isNofityLbShow
			// guard.
			isNofityLbShow = true;
			var userctrl = Child as UserControl;
			if (userctrl != null)
				userctrl.Content = secondContent;
		}

		/// <summary>
		/// Does nothing unless SetSecondLabel put up the notice. Otherwise it puts root_grid back
		/// as the content and clears the flag, so the notice can be shown again later.
		/// </summary>
		private void RecoverSetSecondLabel()
		{
			if (isNofityLbShow)
			{
				var userctrl = Child as UserControl;
				if (userctrl != null)
				{
					userctrl.Content = null;
					userctrl.Content = root_grid;
				}
				isNofityLbShow = false;
			}
		}

		/// <summary>
		/// In the multi-period style, if the candle chart's period menu holds a second period for a
		/// security without second-period support, the selection falls back to the menu's first
		/// item.
		/// </summary>
		private void SetMultiPeriodCombobox()
		{
			if (Security.IsNullOrBad(Security)) return;
			if (Security.Market.IsHasSecondPeriodChinaFutures()) return;
			if (chart_style_type != ChartGroupType.Quotation_MultiPeriod) return;

			if (_candle_navi == null || _candle_navi.core_chart == null || _candle_navi.core_chart.cb_period_menu == null) return;

			if (_candle_navi.core_chart.cb_period_menu.SelectedItem != null && ((Period)(_candle_navi.core_chart.cb_period_menu.SelectedItem as ComboBoxItem).Tag).IsSecond) 
				_candle_navi.core_chart.cb_period_menu.SelectedItem = _candle_navi.core_chart.cb_period_menu.Items[0];
		}

		/// <summary>
		/// Returns the first IconToggleButton, in panel order, whose Name equals the pack's
		/// display_name or pack_name. The one alias handled is the button named "WR" for the
		/// display name "W&amp;R".
		/// </summary>
		private Weldalio.CompositeControl.IconToggleButton get_togglebutton(ChartWidget chart_navi)
		{
			foreach (var item in toggle_panel.Children)
			{
				if (item is Weldalio.CompositeControl.IconToggleButton)
				{
					if ((item as Weldalio.CompositeControl.IconToggleButton).Name == chart_navi.series_pack.display_name || (item as Weldalio.CompositeControl.IconToggleButton).Name == chart_navi.series_pack.pack_name)
					{
						return (Weldalio.CompositeControl.IconToggleButton)item;
					}
					else if ((item as Weldalio.CompositeControl.IconToggleButton).Name == "WR" && chart_navi.series_pack.display_name == "W&R")
					{
						return (Weldalio.CompositeControl.IconToggleButton)item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Writes a two-entry title: a name label, set only for "主力" and "SCQX" and empty
		/// otherwise, followed by a fixed notice that the indicator works only on the daily period.
		/// Each entry is added under an empty key.
		/// </summary>
		private void set_main_title_bar_content(ChartWidget chart_navi, string pack_name)
		{
			string li_data = "";
			if (pack_name == "主力")
			{
				li_data = "主力  ";
			}
			else if (pack_name == "SCQX")
			{
				li_data = "市场情绪  ";
			}

			List<Weldalio.Sdk.summary_value> summary_value_list = new List<Weldalio.Sdk.summary_value>();
			summary_value_list.Add(new Weldalio.Sdk.summary_value(li_data, BrushKeys.SecurityName));
			summary_value_list.Add(new Weldalio.Sdk.summary_value("统计 : 该指标只在日线周期下有效。", BrushKeys.DataFieldValue));

			TitleBarDataNotifyEventArgs aa = new TitleBarDataNotifyEventArgs();
			foreach (var sv in summary_value_list)
			{
				aa.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(sv)));
			}

			if (chart_navi.core_chart.titleConfig != null)
			{
				chart_navi.core_chart.titleConfig.ApplyData(null, aa);
			}
		}

		/// <summary>
		/// The label depends on is_position. The notice is the daily-only text when is_day is
		/// false, the not-a-target text when is_day and show_title are both true, and empty
		/// otherwise.
		/// </summary>
		private void set_lgt_title_bar_content(ChartWidget chart_navi, bool is_position, bool is_day, bool show_title)
		{
			string li_data = "陆股通持股量";
			if (!is_position)
			{
				li_data = "陆股通资金流";
			}

			string szMsg = "";
			if (!is_day)
			{
				szMsg = "该指标只在日线周期下有效。";
			}
			else if (show_title)
			{
				szMsg = "该个股非陆股通标的";
			}

			List<Weldalio.Sdk.summary_value> summary_value_list = new List<Weldalio.Sdk.summary_value>();
			summary_value_list.Add(new Weldalio.Sdk.summary_value(li_data, BrushKeys.SecurityName));
			summary_value_list.Add(new Weldalio.Sdk.summary_value(szMsg, BrushKeys.DataFieldValue));

			TitleBarDataNotifyEventArgs aa = new TitleBarDataNotifyEventArgs();
			foreach (var sv in summary_value_list)
			{
				aa.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(sv)));
			}

			if (chart_navi.core_chart.titleConfig != null)
			{
				chart_navi.core_chart.titleConfig.ApplyData(null, aa);
			}
		}

		/// <summary>
		/// Shows the pack name with the security-name brush and the title text with the C1 brush.
		/// </summary>
		private void set_Formula_title_bar_content(ChartWidget chart_navi, string packname, string title)
		{
			List<Weldalio.Sdk.summary_value> summary_value_list = new List<Weldalio.Sdk.summary_value>();

			summary_value_list.Add(new Weldalio.Sdk.summary_value(packname, BrushKeys.SecurityName));
			summary_value_list.Add(new Weldalio.Sdk.summary_value(title, BrushKeys.C1));

			TitleBarDataNotifyEventArgs aa = new TitleBarDataNotifyEventArgs();
			foreach (var sv in summary_value_list)
			{
				aa.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(sv)));
			}

			if (chart_navi.core_chart.titleConfig != null)
			{
				chart_navi.core_chart.titleConfig.ApplyData(null, aa);
			}
		}

		/// <summary>
		/// Writes the period and the security name into the group's candle labels, then one
		/// TextBlock per summary value in title_ma_panel. The panel grows as needed but never
		/// shrinks. For example, with 5 existing blocks and 3 values, blocks 0–2 are filled and
		/// blocks 3 and 4 are blanked with zero margin.
		/// </summary>
		private void FillCandleBarContent(List<Weldalio.Sdk.summary_value> summary_value_list)
		{

			string period = this.module_period.ToString();
			r_k_name_lab.Content = Languages.GetCurrentLanguageText(period, false);

			string securityKey = Helpers.GetSelfStockBrushColorKey(Security);

			security_name_lab.Content = Languages.GetCurrentLanguageText(security_name.Trim(), false);
			security_name_lab.SetForegroundKey(securityKey);
			foreach (Weldalio.Sdk.summary_value sv in summary_value_list)
			{
				// Each pass adds at most one block while the count is below the list size. For
				// example, 1 existing block and 3 values add 2, leaving max(existing, values)
				// blocks. The 12-unit right margin separates blocks only when there is more than
				// one value.
				if (title_ma_panel.Children.Count < summary_value_list.Count)
				{
					var title_value = new TextBlock();
					title_value.SetFontSizeKey(FontKeys.Smaller);
					title_ma_panel.Children.Add(title_value);
					if (summary_value_list.Count > 1)
					{
						title_value.Margin = new Thickness(0, 0, 12, 0);
					}
				}
			}

			int i = 0;
			foreach (Weldalio.Sdk.summary_value sv in summary_value_list)
			{
				var tb = title_ma_panel.Children[i] as TextBlock;
				if (summary_value_list.Count > 1)
				{
					(title_ma_panel.Children[i] as TextBlock).Margin = new Thickness(0, 0, 12, 0);
				}

				// Clearing Text also clears the inlines left from the previous fill, so the Runs
				// below don't pile up.
				tb.Text = "";
				if (sv.diy_color_str.Length == 0)
				{
					var ri = new Run(Languages.GetCurrentLanguageText(sv.string_value, false));
					ri.SetForegroundKey(sv.foreground_resource_key);
					tb.Inlines.Add(ri);
				}
				else
				{
					// A custom color makes a new brush only when it differs from the block's
					// current Foreground string. Otherwise the Run inherits the block's
					// foreground.
					if (!tb.Foreground.ToString().Equals(sv.diy_color_str))
					{
						Brush br = (Brush)(con.ConvertFromString(sv.diy_color_str));
						tb.Inlines.Add(new Run(Languages.GetCurrentLanguageText(sv.string_value, false)) { Foreground = br });
					}
					else
					{
						tb.Inlines.Add(new Run(Languages.GetCurrentLanguageText(sv.string_value, false)));
					}
				}

				// An arrow mark adds a 6×10 path after the text, and trimming is turned off for
				// that block.
				if (sv.show_mark == SeriesMark.upArrow)
				{
					var path = Pathes.MakePath("DrawingGroup.TitleBarUpArrowRise", BrushKeys.DataRise);
					path.Height = 10;
					path.Width = 6;
					path.Margin = new Thickness(2, 0, 0, 0);
					tb.Inlines.Add(path);
					tb.TextTrimming = TextTrimming.None;
				}
				else if (sv.show_mark == SeriesMark.downArrow)
				{
					var path = Pathes.MakePath("DrawingGroup.TitleBarDownArrowGreen", BrushKeys.DataFall);
					path.Height = 10;
					path.Width = 6;
					path.Margin = new Thickness(2, 0, 0, 0);
					tb.Inlines.Add(path);
					tb.TextTrimming = TextTrimming.None;
				}

				i++;
			}

			for (int indexs = i; indexs < title_ma_panel.Children.Count; indexs++)
			{
				(title_ma_panel.Children[indexs] as TextBlock).Text = string.Empty;
				(title_ma_panel.Children[indexs] as TextBlock).Margin = ThickNessHelper.zero;
			}
		}

		/// <summary>
		/// Handles only the first chart in grid order whose pack type, or a candle pack's
		/// cur_show_pack type, equals series_type, and returns once its title is written. Trend,
		/// trade-trend and tick packs pass notify_args straight to titleConfig, even when it is
		/// null.
		/// </summary>
		public void FillTitleBarContent(List<Weldalio.Sdk.summary_value> summary_value_list, Type series_type, TitleBarDataNotifyEventArgs notify_args = null)
		{
			foreach (ChartWidget chart_navi in chart_grid.Children)
			{
				if (chart_navi != null)
				{
					var seriesPack = chart_navi.series_pack;

					if (seriesPack is CandlePack)
					{
						if (seriesPack.GetType() == series_type || (seriesPack as CandlePack).cur_show_pack != null && (seriesPack as CandlePack).cur_show_pack.GetType() == series_type)
						{
							if (summary_value_list != null)
							{
								FillCandleBarContent(summary_value_list);
							}
							else
							{
								// A null list for a candle chart blanks every title block instead
								// of filling it.
								foreach (var item in title_ma_panel.Children)
								{
									(item as TextBlock).Text = string.Empty;
									(item as TextBlock).Margin = ThickNessHelper.zero;
								}
							}
							return;

						}


					}
					else if (seriesPack is TrendAndMaPack || seriesPack is USABeforeAndAfterTrendPack)
					{
						if (seriesPack.GetType() == series_type)
						{
							if (chart_navi.core_chart.titleConfig != null)
							{
								chart_navi.core_chart.titleConfig.ApplyData(null, notify_args);
							}

							return;
						}
					}
					else if (seriesPack is TradeTrendAndMaPack)
					{
						if (seriesPack.GetType() == series_type)
						{
							if (chart_navi.core_chart.titleConfig != null)
							{
								chart_navi.core_chart.titleConfig.ApplyData(null, notify_args);
							}

							return;
						}
					}

					else if (seriesPack is TickPack)
					{
						if (seriesPack.GetType() == series_type)
						{
							if (chart_navi.core_chart.titleConfig != null)
							{
								chart_navi.core_chart.titleConfig.ApplyData(null, notify_args);
							}

							return;
						}
					}

					else if (seriesPack is CandleMainPack || seriesPack.pack_name == "SCQX")
					{
						if (seriesPack.GetType() == series_type)
						{
							// On the daily period this branch writes nothing and falls through to
							// the generic path below.
							if (seriesPack.candle_period == Periods.day)
							{
								//之前页面上在日线显示这些内容
							}
							else
							{
								set_main_title_bar_content(chart_navi, seriesPack.pack_name);
								return;
							}
						}
					}
					else if (seriesPack is CandleLgtPositionPack || seriesPack is CandleLgtMoneyPack)
					{
						//处理陆股通持股量和资金流
						if (seriesPack.GetType() == series_type)
						{
							bool is_Lgt_Position = (seriesPack is CandleLgtPositionPack);
							// On the daily period, notify_args.index 1 shows the not-a-target
							// notice. Any other daily case falls through to the generic path, and
							// every non-daily case shows the daily-only notice.
							if (seriesPack.candle_period == Periods.day)
							{
								if (notify_args != null && notify_args.index == 1)
								{
									set_lgt_title_bar_content(chart_navi, is_Lgt_Position, true, true);
									return;
								}
								//之前页面上有日线显示的内容
							}
							else
							{
								set_lgt_title_bar_content(chart_navi, is_Lgt_Position, false, false);
								return;
							}
						}


					}

					// Handles packs not matched above, plus the daily cases that fell through. If
					// the list is null, nothing is written and the loop goes on to later charts.
					if ((seriesPack.GetType() == series_type) && (summary_value_list != null))
					{
						TitleBarDataNotifyEventArgs aa = new TitleBarDataNotifyEventArgs();
						foreach (var sv in summary_value_list)
						{
							aa.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(sv)));
						}

						if (chart_navi.core_chart.titleConfig != null)
						{
							chart_navi.core_chart.titleConfig.ApplyData(null, aa);
						}

						return;
					}
				}
			}
		}



		/// <summary>
		/// Each call creates a new icon from the named drawing-group resource. No instance is
		/// shared between callers.
		/// </summary>
		private WeldalioIcon icon_right_main()
		{
			return new WeldalioIcon("DrawingGroup.RightDoubleArrow");
		}

		private WeldalioIcon icon_left_main()
		{
			return new WeldalioIcon("DrawingGroup.LeftDoubleArrow");
		}
	}

}

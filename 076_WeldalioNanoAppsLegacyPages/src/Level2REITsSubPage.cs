/*
 * Builds a level-2 quotation sub-page and switches it between securities on keyboard events. The
 * constructor splits the page into a chart area, a tabbed bottom container and two right-hand
 * columns, each 260 wide. The first column holds a header, tags, a bid/ask board and trading
 * history. The second holds a security brief board and a trading-details plugin, linked to the
 * trading history as its friend widget. `handled_keyboard_event` ignores bad or repeated
 * securities and updates the page, the warn controller and the bottom tab selection. It also
 * queues `UpdateHeaderText`, which fetches an industry name asynchronously and drops answers that
 * arrive after the security has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.StockWarn;
using Weldalio.Plugin.Interface;
using Weldalio.DataVisualization.Interface;
using Markets = Weldalio.DataModel.Business.Markets;
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Table;
using Weldalio.DataModel.Business;
using Weldalio.Core.Auth.V1;

namespace Weldalio.NanoApps.LegacyPages
{
	public class Level2REITsSubPage :QuotationSubPage, ISubPageHandlers
	{
		/// <summary>
		/// Last security accepted by the keyboard handler. It starts as `BadSecurity`, so the first
		/// valid security always passes the repeat check. It is also compared after the
		/// industry-name await to discard stale responses.
		/// </summary>
		private Weldalio.Core.Security oldSecurity = Weldalio.Core.Security.BadSecurity;
		private FuturesLayout middle_right_layouter;
		/// <summary>
		/// `Key` becomes `page_name`, which selects the indicator configuration and is passed to
		/// the header.
		/// </summary>
		public Level2REITsSubPage(string Key)
		{
			page_name = Key;

			middle_right_layouter = MakeRootLayouter();
			// The left cell is star-sized and takes all remaining width. The right cell is
			// auto-sized, so it shrinks to the two 260-wide columns set below.
			middle_right_layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
			var left_middle_right_splitter = middle_right_layouter.ChildCell_0;
			right_layouter = middle_right_layouter.ChildCell_1;

			// The chart sits above and fills the height; the bottom container below is auto-sized
			// to its own 237 height.
			left_middle_right_splitter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
			var middle_layouter = left_middle_right_splitter.ChildCell_0;
			bottom_layouter = left_middle_right_splitter.ChildCell_1;

			middle_layouter.SetContent(MakeChargroup());

			BottomContainer = MakeBottomContainer();
			bottom_layouter.SetContent(BottomContainer);
			BottomContainer.AddRightControl(btn_lgt);
			// Two star halves, each then fixed to 260 wide, so the right area is 520 wide in
			// total.
			right_layouter.DivideToChilds(Dock.Left, new(50, GridUnitType.Star), new(50, GridUnitType.Star));

			RightLayouterChild0 = right_layouter.ChildCell_0;
			RightLayouterChild0.Width = 260;
			
			RightLayouterChild1 = right_layouter.ChildCell_1;
			RightLayouterChild1.Width = 260;
			
			// The header row is auto-sized and the widget row below it takes the rest of the
			// height.
			RightLayouterChild0.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
			var right_header_container = RightLayouterChild0.ChildCell_0;
			var right_bottom_container = RightLayouterChild0.ChildCell_1;

			right_header_container.SetContent(MakeHeader(Key));
			// `MakeRightBottomWidget` must run before `MakeGrid2RightBottomWidget`, because it
			// assigns `transaction_history_nav`, which the second method links as a friend.
			right_bottom_container.SetContent(MakeRightBottomWidget());

			RightLayouterChild1.SetContent(MakeGrid2RightBottomWidget());
			Child = middle_right_layouter;
		}
		private Widget MakeChargroup()
		{
			// Both indicator sets are read for this page key before `MakeChartContainer` is
			// called.
			TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
			CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
			return MakeChartContainer();
		}

		private Weldalio.Sdk.ModuleModel.WidgetContainer MakeBottomContainer()
		{
			// The -1 top margin pulls the container up one pixel so it overlaps the edge of the
			// cell above.
			var appendix_tab = new Weldalio.Sdk.ModuleModel.WidgetContainer
			{
				Height = 237,
				TabItemMinWidth = 50,
				HeaderDefualtVisibility = Visibility.Visible,
				Margin = new(0, -1, 0, 0),
			};

			AddCollapseBottomBehavor(appendix_tab);

			var grid = new Grid();

			// Left board: set to the "sell" fields, with a right border line separating it from
			// the second board, which keeps its default fields.
			var bidbr = ModuleHost.CreateWidget(WidgetKeys.BidAskRankBoard);
			bidbr.CastGroup = WidgetGroups.InLayout;
			((ISetFields)bidbr).SetFields("sell");
			bidbr.BorderThickness = new(0, 0, 1, 0);
			Weldalio.UI.Controls.BorderExtension.SetBorderBrushKey(bidbr, BrushKeys.L2);
			// One star row and two 50-star columns, so the two rank boards split the width evenly;
			// the second board is placed in column 1.
			Helpers.LoopAction(1, () => { grid.RowDefinitions.Add(new RowDefinition() { Height = new(100, GridUnitType.Star) }); });
			Helpers.LoopAction(2, () => { grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new(50, GridUnitType.Star) }); });
			grid.Children.Add(bidbr);
			var asbr = ModuleHost.CreateWidget(WidgetKeys.BidAskRankBoard);
			asbr.CastGroup = WidgetGroups.InLayout;
			grid.Children.Add(asbr);
			Grid.SetColumn(asbr, 1);
			bid_ask_rank_tag = TabItemHelp.MakeTemp("Product.Queue", grid, appendix_tab);

			appendix_tab.AddItem(bid_ask_rank_tag);

			var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
			info_box.CastGroup = WidgetGroups.InLayout;
			// Created with null content; the news box is assigned afterwards and the tab's `Name`
			// is set.
			info_tag = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);

			info_tag.Content = info_box;
			info_tag.Name = "资讯";

			appendix_tab.AddItem(info_tag);

			// Both tabs recompute the container height on preview mouse-down, before the tab
			// selection changes.
			info_tag.PreviewMouseDown += (sender, e) =>
			{
				set_tag_height(appendix_tab);
			};

			bid_ask_rank_tag.PreviewMouseDown += (s, e) =>
			{
				set_tag_height(appendix_tab);
			};
			// The news box is visible only while the info tab is selected. The action is sent only
			// for an item that has a header.
			appendix_tab.SelectionChanged += (sender, e) =>
			{
				info_box.Visibility = info_tag.IsSelected ? Visibility.Visible : Visibility.Collapsed;
				var selectedItem = (appendix_tab.SelectedItem as TabItem);
				if (selectedItem?.Header != null)
				{
					SendActionNew(selectedItem, e.Source);
				}
			};
			// When the info tab is hidden, `tab_index` is reset to 0.
			info_tag.IsVisibleChanged += (sender, e) =>
			{
				if ((bool)e.NewValue)
				{
					info_box.Visibility = Visibility.Visible;
				}
				else
				{
					tab_index = 0;
				}
			};

			return appendix_tab;
		}

		#region 目前F1界面的左右结构
		private DockPanel MakeRightBottomWidget()
		{
			DockPanel d = new DockPanel();
			DockPanelExtension.SetBackgroundKey(d, BrushKeys.F1);

			var bidAskBoard = MakeBidAskBoard();

			// Kept in a field so `MakeGrid2RightBottomWidget` can attach the trading-details
			// widget to it.
			transaction_history_nav = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
			transaction_history_nav.CastGroup = WidgetGroups.InLayout;
			transaction_history_nav.BorderThickness = new Thickness(0, 1, 0, 0);
			// All three children dock to the top in order: tags, bid/ask board, then trading
			// history.
			d.AddChild(Makeothertags(page_name), Dock.Top);
			d.AddChild(bidAskBoard, Dock.Top);
			d.AddChild(transaction_history_nav, Dock.Top);
			return d;
		}

		/// <summary>
		/// The getter always returns this fixed flag set; values passed to the setter go to the
		/// base but are never read back here.
		/// </summary>
		public override TrendComponentTypes TrendComponentTypes
		{
			get { return TrendComponentTypes.CandleTrend | TrendComponentTypes.TimeTrend | TrendComponentTypes.MinuteVolumeTrend | TrendComponentTypes.DepthTrend; }
			set { base.TrendComponentTypes = value; }
		}

		public override CandleComponentTypes CandleComponentTypes
		{
			get { return CandleComponentTypes.Candle; }
			set { base.CandleComponentTypes = value; }
		}

		public override TrendMenuToolTypes TrendMenuToolTypes
		{
			get { return TrendMenuToolTypes.AddCandleIndicator | TrendMenuToolTypes.AddTrendIndicator; }
			set { base.TrendMenuToolTypes = value; }
		}

		private DockPanel MakeGrid2RightBottomWidget()
		{
			DockPanel d = new DockPanel();

			// The plugin is created by its string key and becomes the friend of the trading
			// history widget.
			var tradingDetails = PluginInfoFactory.CreatePlugin("TradingDetailsMT").AsWidget();
			tradingDetails.CastGroup = WidgetGroups.InLayout;
			tradingDetails.BorderThickness = new Thickness(0, 1, 0, 0);

			(transaction_history_nav as IFriendWidget).FriendWidget = tradingDetails;

			d.AddChild(MakeStatusBoard(), Dock.Top);
			d.AddChild(tradingDetails, Dock.Top);
			return d;
		}
		private Widget MakeStatusBoard()
		{
			var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
			widget.CastGroup = WidgetGroups.InLayout;
			return widget;
		}

		private Widget MakeBidAskBoard()
		{
			var widget = ModuleHost.CreateWidget(WidgetKeys.BidAskBoard);
			(widget as ISetFields).SetFields("level2");
			widget.CastGroup = WidgetGroups.InLayout;
			return widget;

		}
		#endregion



		private FuturesLayout RightLayouterChild0;
		private FuturesLayout RightLayouterChild1;
		private Widget transaction_history_nav = null;
		TabItem bid_ask_rank_tag;
		TabItem info_tag;

		/// <summary>
		/// Holds the most recently queued header update so a newer call can abort it while it is
		/// still pending.
		/// </summary>
		private DispatcherOperation UpdateOperation;

		private void UpdateHeaderText(Weldalio.Core.Security value)
		{
			// Only a pending operation can be aborted. One already running keeps going, and its
			// result is filtered by the `oldSecurity` check after the await.
			if (UpdateOperation != null && UpdateOperation.Status == DispatcherOperationStatus.Pending)
			{
				UpdateOperation.Abort();
			}

			// 异步加载，解决打开页面卡顿
			UpdateOperation = Dispatcher.BeginInvoke(new Action(async () =>
			{
				foreach (object item in BottomContainer.Items)
				{
					TabItem tab = item as TabItem;
					if (tab.Header.ToString().Contains("行业资讯"))
					{
						// For non-stock markets the tab is deselected and its header is left
						// unchanged.
						bool isStock = value.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.QuitArrange);
						if (!isStock)
						{
							tab.IsSelected = false;
						}

						if (isStock)
						{
							var response = await NewProtocol.DataCenter.RequestIndustryNameV2(new[] { value });
							// If another security was accepted during the await, return without
							// touching the header.
							if (oldSecurity != value)
							{
								return;
							}
							string industryName = response.AsString();
							// With three or more comma-separated parts, the second is used:
							// "a,b,c" gives "b". With fewer parts the whole response is kept.
							string[] splittedIndustry = industryName.Split(',');
							if (splittedIndustry.Length >= 3)
							{
								industryName = splittedIndustry[1];
							}

							if (!string.IsNullOrEmpty(industryName))
							{
								// Long names are cut to their first 6 characters; an 8-character
								// name keeps characters 0 to 5.
								if (industryName.Length > 6)
								{
									industryName = industryName.Substring(0, 6);
								}

								tab.Header = "行业资讯[" + industryName + "]";
							}
							else
							{
								// An empty name resets the header to the plain text with no
								// bracket.
								tab.Header = "行业资讯";
							}
						}
					}
				}

			}), DispatcherPriority.Background);
		}
		public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
		{
			// The parameter must be a `KeyboardElfResultCastArgs`.
			var security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
			//解决重复进相同页面还会插入空数据的问题
			if (Weldalio.Core.Security.IsNullOrBad(security))
			{
				return;
			}

			var _target = e.Parameter as KeyboardElfResultCastArgs;
			// Choosing the same security again returns before any update.
			if (oldSecurity == security)
			{
				return;
			}

			// `oldSecurity` is set before `UpdateHeaderText`, so the async stale check compares
			// against the newest security.
			oldSecurity = security;
			this.security = security;
			ChangePage(_target);
			WarnController.Instance.Security = security;
			UpdateHeaderText(security);
			bid_ask_rank_tag.Visibility = Visibility.Visible;
			// When nothing is selected, each visible tab is selected in turn, so the last visible
			// one ends up selected. If none is visible, index 0 is used.
			if (BottomContainer.SelectedIndex < 0)
			{
				foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible == true))
				{
					nextitem.IsSelected = true;
				}
				if (BottomContainer.SelectedIndex < 0)
				BottomContainer.SelectedIndex = 0;
			}
			// Content hidden and height 26 mean the container is collapsed, so the selection is
			// cleared.
			if (BottomContainer.IsTagContentVisible() == false && BottomContainer.Height == 26)
			{
				BottomContainer.SelectedIndex = -1;
			}
		}
	}
}

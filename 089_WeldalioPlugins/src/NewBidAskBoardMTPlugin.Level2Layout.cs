/*
 * Builds the Level-2 order book view: a title bar with a depth selector and an order-detail
 * button, an ask section, a commission line and a bid section stacked top to bottom, with a
 * bidding widget in the same grid cell and two summary boards below. Each side pairs a list box
 * and a full-speed control with a limit-up or limit-down analysis panel that slides in when its
 * arrow is clicked and slides back out through a second arrow. Layout finishes first; then the
 * saved depth and show mode are applied, and the cache update events are wired last so pushes only
 * reach controls that already exist.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Context.Interface;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Microsoft.Xaml.Behaviors;
using System.Linq.Expressions;
using Weldalio.DataVisualization.Component;
using Weldalio.Plugin.Interface;
using Newtonsoft.Json;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Visibility = System.Windows.Visibility;
using Weldalio.Core.Extension;

using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ImageType = Module.BidAskBoard.ImageType;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
namespace Weldalio.Plugins
{
	public partial class NewBidAskBoardMTPlugin
	{
		/// <summary>
		/// Run once per board instance: each call adds another set of UI and cache handlers, and
		/// the fields it fills are read elsewhere in the class.
		/// </summary>
		private void InitLevel2layout()
		{
#pragma warning disable WPF0002 // Open the source WPF project for solution 'BB_Solution' to resolve link-time or runtime assemblies
			// LastChildFill is off so both children keep their natural width on the right. Added
			// as count label then button, the count label ends up rightmost.
			var dockpanel = new DockPanel		//买卖十档中包裹标题行的dockpanel controll	买卖档位和委托明细的快捷面板
			{
				LastChildFill = false
			};
			// Opens the order detail window, then sends a page action with a fixed id and a page
			// path.
			WTMXBtn.Click += (_, _) =>
			{
				InitWeiTuoWindow();
				WeldalioBratenor.Current.SendActionInPage(24883, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new[] { "个股页面", "委托明细" });
			}; //点击委托明细

			// Check states are re-read from the current settings on every open, so changes made
			// elsewhere show up. The queue item's header key depends on login state, and the item
			// is shown only when the security is valid and in a Shanghai/Shenzhen A-share market.
			MTPluginContextMenu.Opened += (_, _) => //固化表后，展开前菜单处理
			{
				show_money_item.IsChecked = ShowMoney; //显示金额
				DetailMenuItem.IsChecked = ShowQueueDetailsKey; //显示队列明细
				ShowDelegateQueueItem.SetResourceReference(HeaderedItemsControl.HeaderProperty, trader_instance.instance.is_loging ? "BidAskBoard.ShowLimitUpDelegateQueue" : "BidAskBoard.ShowLimitUpDelegateQueueNotLogined"); //显示涨跌停排队
				var visible = !Security.IsNullOrBad(_security) && _security.Market.IsOneOfShanghaiShenzhenStockA();
				ShowDelegateQueueItem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;  //非A股时，不显示
				ShowDelegateQueueItem.IsChecked = ShowDelegateQueue;
			};

			// The menu is built on the first click and then reused; the lambdas capture this
			// local, which keeps it between clicks.
			ContextMenu contextMenu2 = null;
			Level2CountLab.PreviewMouseLeftButtonDown += (_, _) => //点击买卖档位笔数下拉选择档位
			{
				if (contextMenu2 == null)
				{
					contextMenu2 = CreateLevel2CountContextMenu();
					contextMenu2.PlacementTarget = Level2CountLab;
					contextMenu2.Placement = PlacementMode.Bottom;
				}
				contextMenu2.IsOpen = true;
				WeldalioBratenor.Current.SendShow(25175, "个股", "盘口", "买卖档位", "档位金额");
				// The check marks are set after the menu opens. If ShowCount is Five, Ten or Full,
				// exactly one item is checked.
				five_count_item.IsChecked = ShowCount == ShowCountMode.Five;
				ten_count_item.IsChecked = ShowCount == ShowCountMode.Ten;
				n_count_item.IsChecked = ShowCount == ShowCountMode.Full;
			};
#pragma warning restore WPF0002 // Open the source WPF project for solution 'BB_Solution' to resolve link-time or runtime assemblies
			dockpanel.AddChild(Level2CountLab, Dock.Right);
			dockpanel.AddChild(WTMXBtn, Dock.Right);
			Level2CountLab.Margin = new Thickness(4, 0, 4, 1);
			var label = new Label
			{
				Content = dockpanel,
				VerticalContentAlignment = VerticalAlignment.Center
			};

			MTPluginTitleBar.TitleLabel.SetContentKey("买卖十档");

			// The config flag defaults to false. When it is on, InitInnerTradeEntry runs first so
			// InnerTradeSwitch is ready before it is wrapped. Both labels are then passed to the
			// title bar in one call.
			if (Helpers.GetSpecialConfig(Functions.InnerTradeEntryVisible, false))
			{
				InitInnerTradeEntry();
				var right_label = new Label
				{
					Content = InnerTradeSwitch,
					VerticalContentAlignment = VerticalAlignment.Center
				};
				MTPluginTitleBar.AddTailElements(right_label, label); //标题栏头部插入label和内盘区域
			}
			else
			{
				MTPluginTitleBar.AddTailElements(label);    //标题栏头部插入label
			}

			label.VerticalAlignment = VerticalAlignment.Center;
			MTPluginTitleBar.Visibility = HeaderVisibility;    //看是否配置了不显示

			var ask_title = new Label    //卖十盘区域
			{
				Content = "卖\n" + "盘",
				Width = 20,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				VerticalContentAlignment = VerticalAlignment.Center,
				BorderThickness = new Thickness(0, 0, 0, 0)
			};
			ask_title.SetBorderBrushKey(BrushKeys.L2);
			ask_title.SetContentKey("BidAskBoard.AskOrder");

			ask_panel.LastChildFill = true;

			//卖十明细区域
			_mainStackPanel = new StackPanel
			{
				Name = "AskMainStack",
				Orientation = Orientation.Vertical,
				VerticalAlignment = VerticalAlignment.Center,
			};
			var ask = new Border()
			{
				Child = _mainStackPanel,
				BorderThickness = new Thickness(0, 0, 0, 0),
			};
			ask.SetBorderBrushKey(BrushKeys.L2);



			// Every limit-up analysis entry adds its Panel in enumeration order. These panels fill
			// the slide-in ask area, not the list.
			foreach (var item in LimitUpAnalysis.Values)
			{
				_mainStackPanel.Children.Add(item.Panel);
			}

			var L2AskImage = InitRightImage(ImageType.Ask);

			ask_LeftImage.Content = L2AskImage;
			ask_LeftImage.Width = 20;
			ask_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
			ask_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
			ask_LeftImage.ToolTip = "涨停分析";
			ask_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
			ask_LeftImage.SetBorderBrushKey(BrushKeys.L2);

			// This transform is shared with the click handler below, which animates its X offset.
			var transform = new TranslateTransform();
			_mainStackPanel.RenderTransform = transform;

			// Example: with ask_panel 300 wide and the arrow 20 wide, X runs from 280 to 0. The
			// flag is set before the animation starts.
			ask_LeftImage.MouseLeftButtonDown += (_, _) =>  //点击伸缩箭头
			{
				// Starts the content one panel width to the right (minus the arrow's width) and
				// slides it in to 0.
				var animation = AnimationCacheHelper.GetDoubleAnimation(ask_panel.ActualWidth - ask_LeftImage.ActualWidth, 0);
				IsAskShinkPanelVisible = true;
				transform.BeginAnimation(TranslateTransform.XProperty, animation);

			};

			// This runs every time the panel becomes visible, not only once, and copies the ask
			// title's height so the panel fills the same row.
			ShirinkPanel.IsVisibleChanged += (_, e) =>  //AskShirink的
			{
				if ((bool)e.NewValue)  //第一次时，需要更新下一高度
				{
					ShirinkPanel.Height = ask_title.ActualHeight;
				}
			};

			ask_LeftImage.MouseEnter += (_, _) => MouseEnter(L2AskImage);
			ask_LeftImage.MouseLeave += (_, _) => MouseLeaves(L2AskImage);

			// The ask list sorts descending and the bid list ascending, so both sides sit next to
			// the commission line, with ten rows each.
			ask_list_box = create_single_bid_ask_list_box(Index_sorting.discending, 10);

			AskContextMenu = ask_list_box.ContextMenu;
			ask_list_box.Name = "testListBox";
			ask_list_box.MouseDoubleClick += Ask_list_box_MouseDoubleClick;

			ask_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
			ask_list_box.SetBorderBrushKey(BrushKeys.L2);
			// Calls the non-public GetTemplateChild with part name "Bd" to reach the template's
			// Border. If that border's child is a ScrollViewer, horizontal scrolling is turned
			// off. Tag = 1 marks the viewer as done, so later Loaded events skip it. If the method
			// lookup fails, border is null and nothing happens. Exceptions are logged and reported
			// to APM rather than rethrown.
			ask_list_box.Loaded += (_, _) =>    //设置滚动条为不可见
			{
				try
				{
					var border = typeof(ListBox).GetMethod("GetTemplateChild",
						BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(ask_list_box, new object[] { "Bd" }) as
						Border;
					if (border?.Child != null)
					{
						if (border.Child is ScrollViewer scrollViewer && scrollViewer.Tag == null)
						{
							scrollViewer.Tag = 1;
							scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Error("ask_list_box_Loaded:" + ex.Message);
					StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
					{
						WidgetName = nameof(NewBidAskBoardMTPlugin),
						Business = $"{nameof(ask_list_box)}.{nameof(ask_list_box.Loaded)}"
					}, ex);
				}
			};

			// The title docks left and the arrow right. The stack t is added last and, with
			// LastChildFill on, takes the remaining width.
			ask_panel.AddChild(ask_title, Dock.Left);
			ask_panel.AddChild(ask_LeftImage, Dock.Right);

			// The full-speed ask control gets a back reference to this board plus the same
			// queue-detail and money settings as the context menu, so both start out matching.
			var t = new StackPanel();// t, 是承载卖10列表的

			t.Orientation = Orientation.Vertical;
			fullSpeedAsk.BidAskBoard = this;
			fullSpeedAsk.is_ellipse_show = ShowQueueDetailsKey;
			fullSpeedAsk.SetBidCountShowType(ShowMoney);     // 设置数量显示类型
			t.Children.Add(ask_list_box);
			t.Children.Add(fullSpeedAsk);
			DockPanel.SetDock(t, Dock.Right);

			ask_panel.Children.Add(t);

			// The order of these top-docked children sets the vertical order: ask panel, its
			// slide-in panel, commission line, bid panel, bid slide-in panel.
			Level2Dock.AddChild(ask_panel, Dock.Top);

			ShirinkPanel.LastChildFill = true;

			var L2ASKShrinkImage = InitRightImage(ImageType.AskShirink);
			Shrink_LeftImage.Content = L2ASKShrinkImage;
			Shrink_LeftImage.Width = 20;
			Shrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
			Shrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
			Shrink_LeftImage.ToolTip = "涨停分析";
			Shrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
			Shrink_LeftImage.SetBorderBrushKey(BrushKeys.L2);


			// This one animation (0.5 s) is kept for the life of the board. Its From and To are
			// set on every click, unlike the other handlers, which take one from
			// AnimationCacheHelper.
			var TransShirkDoubleAnimation = new DoubleAnimation
			{ Duration = new Duration(TimeSpan.FromSeconds(0.5)) };
			var transformShrink = new TranslateTransform();
			t.RenderTransform = transformShrink;

			// Slides the ask list back in from the left by the title's width. Example: a 20-wide
			// title gives X from -20 to 0. The flag is cleared first.
			Shrink_LeftImage.MouseDown += (_, _) => //点击挤压过来的箭头
			{
				IsAskShinkPanelVisible = false;
				TransShirkDoubleAnimation.From = -ask_title.ActualWidth;
				TransShirkDoubleAnimation.To = 0;
				transformShrink.BeginAnimation(TranslateTransform.XProperty, TransShirkDoubleAnimation);
			};


			Shrink_LeftImage.MouseEnter += (_, _) => MouseEnter(L2ASKShrinkImage);
			Shrink_LeftImage.MouseLeave += (_, _) => MouseLeaves(L2ASKShrinkImage);

			// The arrow is added before the Border, so with LastChildFill on, the analysis content
			// fills what the arrow leaves.
			DockPanel.SetDock(Shrink_LeftImage, Dock.Right);

			ShirinkPanel.Children.Add(Shrink_LeftImage);
			DockPanel.SetDock(ask, Dock.Left);

			ShirinkPanel.Children.Add(ask);
			Level2Dock.AddChild(ShirinkPanel, Dock.Top);

			// The commission line separates the ask and bid blocks.
			Level2Dock.AddChild(commission_line, Dock.Top);


			var bid_title = new Label   //买十盘区域
			{
				Content = "买盘",
				Width = 20,
				VerticalContentAlignment = VerticalAlignment.Center,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				BorderThickness = new Thickness(0, 0, 0, 0)
			};

			bid_title.SetBorderBrushKey(BrushKeys.L2);
			bid_title.set_ui_text("BidAskBoard.BidOrder");

			bid_panel.LastChildFill = true;
			//买十明细
			var bidMainStackPanel = new StackPanel
			{
				Name = "BidMainStackPanel",
				Orientation = Orientation.Vertical,
				VerticalAlignment = VerticalAlignment.Center,
			};
			var bid = new Border()
			{
				Child = bidMainStackPanel,
				BorderThickness = new Thickness(0, 0, 0, 0),
			};
			bid.SetBorderBrushKey(BrushKeys.L2);
			// This mirrors the ask side: each limit-down analysis Panel stacks in enumeration
			// order inside the bid slide-in area.
			foreach (var tradingAnalysis in LimitDownAnalysis.Values)
			{
				bidMainStackPanel.Children.Add(tradingAnalysis.Panel);
			}
			var L2bidImage = InitRightImage(ImageType.Bid);
			bid_LeftImage.Content = L2bidImage;
			bid_LeftImage.Width = 20;
			bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
			bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
			bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
			bid_LeftImage.ToolTip = "跌停分析";
			bid_LeftImage.SetBorderBrushKey(BrushKeys.L2);

			var transformBidImage = new TranslateTransform();
			bidMainStackPanel.RenderTransform = transformBidImage;

			// Same slide as the ask side. Here the slide-in panel's height is first set to the bid
			// title's height minus 2. Example: a 200-high title gives 198.
			bid_LeftImage.MouseLeftButtonDown += (_, _) =>  //点击挤出来的图片
			{
				var animation = AnimationCacheHelper.GetDoubleAnimation(bid_panel.ActualWidth - bid_LeftImage.ActualWidth, 0);
				BidShirinkPanel.Height = bid_title.ActualHeight - 2;  //异常高度修正，, 可能出现 3 0

				IsBidShinkPanelVisible = true;
				transformBidImage.BeginAnimation(TranslateTransform.XProperty, animation);

			};

			BidShirinkPanel.IsVisibleChanged += (_, e) => //BidShirink的
			{
				if ((bool)e.NewValue)  //第一次时，需要更新下一高度
				{
					BidShirinkPanel.Height = bid_title.ActualHeight;
				}
			};

			bid_LeftImage.MouseEnter += (_, _) => MouseEnter(L2bidImage);
			bid_LeftImage.MouseLeave += (_, _) => MouseLeaves(L2bidImage);

			// The bid list starts collapsed. Code elsewhere must make it visible before it shows.
			bid_list_box = create_single_bid_ask_list_box(Index_sorting.ascending, 10);
			bid_list_box.Visibility = Visibility.Collapsed; 	//报错5后，需要默认先隐藏用于显示涨停板明细数据表格,
			BidContextMenu = bid_list_box.ContextMenu;
			bid_list_box.Name = "Bid_List_Box";
			bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
			bid_list_box.MouseDoubleClick += Bid_list_box_MouseDoubleClick;

			// Same one-time scroll setup as the ask list. The Tag marker keeps repeat Loaded
			// events from redoing it.
			bid_list_box.Loaded += (_, _) =>    //设置买十明细滚动条为不可见
			{
				try
				{
					var border = typeof(ListBox).GetMethod("GetTemplateChild",
						BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(bid_list_box, new object[] { "Bd" }) as
						Border;
					if (border?.Child != null)
					{
						if (border.Child is ScrollViewer scrollViewer && scrollViewer.Tag == null)
						{
							scrollViewer.Tag = 1;
							scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Error("Tab_Loaded:" + ex.Message);
					StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
					{
						WidgetName = nameof(NewBidAskBoardMTPlugin),
						Business = $"{nameof(bid_list_box)}.{nameof(bid_list_box.Loaded)}"
					}, ex);
				}

			};

			// These two handlers cross-sync heights. When only the bid title is visible, the ask
			// slide-in panel follows the bid title's height, and the reverse, so whichever side is
			// shown gets a real height.
			bid_title.SizeChanged += (_, e) =>
			{
				if (bid_title.IsVisible && e.HeightChanged && !ask_title.IsVisible)
				{
					ShirinkPanel.Height = e.NewSize.Height;
				}
			};
			ask_title.SizeChanged += (_, e) =>
			{
				if (!bid_title.IsVisible && ask_title.IsVisible && e.HeightChanged)
				{
					BidShirinkPanel.Height = e.NewSize.Height;
				}
			};

			bid_list_box.SetBorderBrushKey(BrushKeys.L2);

			DockPanel.SetDock(bid_title, Dock.Left);
			bid_panel.Children.Add(bid_title);

			DockPanel.SetDock(bid_LeftImage, Dock.Right);
			bid_panel.Children.Add(bid_LeftImage);

			var t2 = new StackPanel();// t2, 是承载买10列表的
			t2.Orientation = Orientation.Vertical;
			fullSpeedBid.BidAskBoard = this;
			fullSpeedBid.is_ellipse_show = ShowQueueDetailsKey;
			fullSpeedBid.SetBidCountShowType(ShowMoney);
			t2.Children.Add(bid_list_box);
			t2.Children.Add(fullSpeedBid);
			DockPanel.SetDock(t2, Dock.Right);

			bid_panel.Children.Add(t2);

			Level2Dock.AddChild(bid_panel, Dock.Top);

			BidShirinkPanel.LastChildFill = true;
			var L2BidShrinkImage = InitRightImage(ImageType.BidShirink);
			BidShrink_LeftImage.Content = L2BidShrinkImage;

			BidShrink_LeftImage.Width = 20;
			BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
			BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
			BidShrink_LeftImage.ToolTip = "跌停分析";
			BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
			BidShrink_LeftImage.SetBorderBrushKey(BrushKeys.L2);

			var transformBidImageShriink = new TranslateTransform();
			t2.RenderTransform = transformBidImageShriink;

			// Reverse slide for the bid side: X goes from minus the bid title's width to 0, and
			// the flag is cleared before the animation.
			BidShrink_LeftImage.MouseDown += (_, _) =>
			{
				var animation = AnimationCacheHelper.GetDoubleAnimation(-bid_title.ActualWidth, 0);
				IsBidShinkPanelVisible = false;
				transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, animation);
			};


			BidShrink_LeftImage.MouseEnter += (_, _) => MouseEnter(L2BidShrinkImage);
			BidShrink_LeftImage.MouseLeave += (_, _) => MouseLeaves(L2BidShrinkImage);

			// As on the ask side, the arrow docks right first and the analysis Border fills the
			// rest.
			DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);

			BidShirinkPanel.Children.Add(BidShrink_LeftImage);
			DockPanel.SetDock(bid, Dock.Left);

			BidShirinkPanel.Children.Add(bid);
			Level2Dock.AddChild(BidShirinkPanel, Dock.Top);


			// The bidding widget starts collapsed. It shares the Grid's only cell with Level2Dock
			// and is added after it, so when visible it draws over the order book.
			BiddingWidget = ModuleHost.CreateWidget(WidgetKeys.Level2Bidding);
			BiddingWidget.Visibility = Visibility.Collapsed;    //需要默认先隐藏竞价表格
			BiddingWidget.CastGroup = WidgetGroups.InLayout;
			var panel = new Grid();
			panel.Children.Add(Level2Dock);
			panel.Children.Add(BiddingWidget);

			main_panel.Children.Add(panel);

			// Each summary board gets two fields, average price and total count for its side, and
			// receives the current Security through ISecuritySettable. The bid board is added
			// above the ask board.
			bid_Widget = create_board_Widget(new List<Field> { QuoteFields.avg_buy_price, QuoteFields.all_buy_count });
			bid_security = bid_Widget as ISecuritySettable;
			bid_security.Security = Security;
			bid_Widget.BorderThickness = new Thickness(0, 1, 0, 0);
			main_panel.Children.Add(bid_Widget);

			ask_Widget = create_board_Widget(new List<Field> { QuoteFields.avg_sell_price, QuoteFields.all_sell_count });
			ask_security = ask_Widget as ISecuritySettable;
			ask_security.Security = Security;
			main_panel.Children.Add(ask_Widget);
			ask_Widget.BorderThickness = new Thickness(0, 1, 0, 1);
			ask_Widget.SetBorderBrushKey(BrushKeys.L2);

			// If ShowCount has no icon, both the icon and the stored mode fall back to Ten, so the
			// label and the menu check marks stay in step.
			if (WeldalioIcons.TryGetValue(ShowCount, out var weldalio_path))
			{
				Level2CountLab.Content = weldalio_path;
			}
			else
			{
				Level2CountLab.Content = WeldalioIcons[ShowCountMode.Ten];
				ShowCount = ShowCountMode.Ten;
			}

			// ShowMode is a string. A non-numeric or null value becomes 0. Example: "2" gives 2
			// and "" gives 0.
			if (!int.TryParse(ShowMode, out var value))
			{
				value = 0;
			}

			ResetItemsShow(value);

			// Subscribed last, after every control above exists. Both cache events go to CacheSend
			// and to each full-speed control's matching handler, so every side refreshes on both
			// full updates and pushes.
			cache.UpdateUIChanged += CacheSend;
			cache.UpdateUIPushChanged += CacheSend;
			cache.UpdateUIChanged += fullSpeedBid.Cache_UpdateUIChanged;
			cache.UpdateUIPushChanged += fullSpeedBid.Cache_UpdateUIPushChanged;
			cache.UpdateUIChanged += fullSpeedAsk.Cache_UpdateUIChanged;
			cache.UpdateUIPushChanged += fullSpeedAsk.Cache_UpdateUIPushChanged;
		}
	}
}

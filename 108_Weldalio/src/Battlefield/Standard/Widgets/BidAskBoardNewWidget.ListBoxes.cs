/*
 * Builds the WPF list boxes that show one side of a bid/ask board, one row per price level, and
 * links each row's labels to quote field ids so later updates can find them.
 * create_single_bid_ask_list_box serves the general board and
 * create_single_bid_ask_list_box_for_small_heper a compact variant. Both pass every label through
 * update_label_layout, which stores the label's LabelConfig in its Tag. Rows are recorded in the
 * shared tables map_id_to_label_struct, _bidAskProgressBar, map_id_to_rectanges and list_lab,
 * keyed by the bid_/ask_ field-id arrays, which need at least as many entries as the requested
 * level count. CreateDefaultLayout wraps main_panel in a UserControl.
 */
#region Using directives

using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using label_with_layout = Module.BidAskBoard.label_with_layout;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Weldalio.DataModel.Business;
using QuickBrushes = Weldalio.UI.QuickBrushes;

#endregion


namespace Battlefield.Standard.Widgets {
	public partial class BidAskBoardNewWidget : NewWidget, INewSecuritySettable,ISetFields,IItemsCountSettable,ITradeInterface,IResizeWidth,IWeekEventListenerNode,IProductTypeSettable  {

		//根据指定的买卖档数生成买卖盘listbox

		public ListBox create_single_bid_ask_list_box(index_sorting sorting, int bid_ask_prices_and_counts) {

			//创建与买卖盘相关的ListBox
			ListBox list_box = new ListBox();
			// Ascending sorting builds the bid side with ranks 1..n from top to bottom, and any
			// other value builds the ask side with ranks n..1. These two resources make a selected
			// row keep no highlight once the list loses focus.
			list_box.Resources["ListBoxItem.SelectedInactive.Background"] = Brushes.Transparent;
			list_box.Resources["ListBoxItem.SelectedInactive.Border"] = Brushes.Transparent;
			// The row count is fixed by the level count, so vertical scrolling is turned off.
			list_box.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
			// The Opened handler closes the menu at once for the Shanghai Gold market or the
			// index-futures layout; otherwise it records this list box in CurrentListBox.
			var ctx = CreateBidAskContextMenu();
			list_box.ContextMenu = ctx;
			ctx.Opened += (sender, e) => {
				var market = security.Market;
				if (market.Equals(Markets.ShangHaiGold) || _key.Equals(QuotationLayoutKeys.IndexFuture, StringComparison.OrdinalIgnoreCase)) {
					(sender as ContextMenu).IsOpen = false;
				}
				else
				{
					CurrentListBox = list_box;
				}
			};

			
			//预置几种常见的label layout
			LabelConfig left_label_cofig = new LabelConfig(Double.NaN, false, FieldValueColor.FlashBackground, FieldValueFormat.Final, FieldValueColor.Default,false);
			// Each of these three config objects is shared by all rows built below, so a later
			// change to one affects every label that holds it. The NaN width leaves label widths
			// to layout in update_label_layout.
			left_label_cofig.TextAlignment = TextAlignment.Right;
			LabelConfig mid_label_cofig = new LabelConfig(Double.NaN, false, FieldValueColor.Foreground, FieldValueFormat.FinalBold, FieldValueColor.Default,false);
			LabelConfig right_label_cofig = new LabelConfig(Double.NaN, false, FieldValueColor.Bid, FieldValueFormat.FinalBold, FieldValueColor.Default,false);
			
			
			right_label_cofig.fontsize = Theme.GetFontSize(FontKeys.Smaller);
			right_label_cofig.FontSizeKey = FontKeys.Smaller;
			mid_label_cofig.TextAlignment = TextAlignment.Right;
			right_label_cofig.TextAlignment = TextAlignment.Right;
			//bid_ask_prices_and_counts 买卖数量档数

			int bid_ask_price_id =  sorting == index_sorting.ascending ? 1 : bid_ask_prices_and_counts;
			// Both counters start at 1 for ascending and at n otherwise. The price counter drives
			// the rank text, and the count counter minus one indexes the field-id arrays. Each
			// moves one step per row in the same direction. With n of zero the list comes back
			// empty.
			int bid_ask_count_id = sorting == index_sorting.ascending ? 1 : bid_ask_prices_and_counts;
			bool is_index_futures = _key.Equals(QuotationLayoutKeys.IndexFuture, StringComparison.OrdinalIgnoreCase);
			
			for (int i = 0;i < bid_ask_prices_and_counts;i++) {

				// Index futures use five columns: a fixed 20px rank, then price, count, progress
				// bar and diff panel in a 95:95:70:80 star ratio. Other keys use four columns: a
				// 30px rank, then price, count and diff panel in a 75:105:100 ratio.
				Grid container = new Grid();
				if (is_index_futures) {
					container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20, GridUnitType.Pixel) });
					container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(95, GridUnitType.Star) });
					container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(95, GridUnitType.Star) });
					container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(70, GridUnitType.Star) });
					container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(80, GridUnitType.Star) });
				}
				else {
					container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30, GridUnitType.Pixel) });
					container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(75, GridUnitType.Star) });
					container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(105, GridUnitType.Star) });
					container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
				}
				// The single row sizes to its content.
				container.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100.0, GridUnitType.Auto) });
				container.HorizontalAlignment = HorizontalAlignment.Stretch; //不加这个属性，买卖盘自适应宽度时会受影响

				///买卖盘的序号 
				//获得序号 并自加一
				Label rank = new Label() { Content = (sorting == index_sorting.ascending ? bid_ask_price_id++ : bid_ask_price_id--), Padding = IndexPadding, MinWidth = 20};
				Grid.SetColumn( rank, 0);
				Grid.SetRow(rank, 0);
				container.Children.Add(rank);

				//下边是买卖盘的数量和价格
				Label price_label = new Label() { Padding = new Thickness(1, 0, 1, 0), HorizontalContentAlignment = HorizontalAlignment.Right};
				Label Count_Label = new Label() { Padding = new Thickness(1,0,1,0),HorizontalContentAlignment = HorizontalAlignment.Right};
				Label diffLabel = new Label() { Padding = new Thickness(1,0,0,0), HorizontalContentAlignment = HorizontalAlignment.Right};

				// In index-futures mode the diff label gets a 5px left gap.
				if (is_index_futures) {
					diffLabel.Padding = new Thickness(5, 0, 0, 0);
					
					right_label_cofig.fontsize = Theme.GetFontSize(FontKeys.Smaller);
					right_label_cofig.FontSizeKey = FontKeys.Smaller;
				}

				//配置买卖盘对齐方式
				Grid.SetColumn(price_label, 1);
				Grid.SetRow(price_label, 0);
				container.Children.Add(price_label);
				Grid.SetColumn(Count_Label, 2);
				Grid.SetRow(Count_Label, 0);
				container.Children.Add(Count_Label);

				//价格和数量对应的label的self-layout要先定死；其他参数需要动态绑定
				ListBoxItem item = new ListBoxItem() { HorizontalContentAlignment = HorizontalAlignment.Stretch };
				// Each wrapper pairs a label with its config for the lookup tables, and
				// update_label_layout then applies that config to the label itself.
				label_with_layout price_lyt    = new label_with_layout(price_label, left_label_cofig);
				label_with_layout count_lyt    = new label_with_layout(Count_Label, mid_label_cofig);
				label_with_layout diff_lyt     = new label_with_layout(diffLabel, right_label_cofig);
				update_label_layout(price_label, left_label_cofig);
				update_label_layout(Count_Label, mid_label_cofig);
				update_label_layout(diffLabel, right_label_cofig);

				//add data line
				Rectangle dataLine = new Rectangle() { Height = 5, Width = 0, HorizontalAlignment = HorizontalAlignment.Right, MaxWidth = 35 };
				// The 5px bar starts at zero width and is capped at 35. It is placed in the grid
				// only for index futures, using the rise brush for bids and the fall brush for
				// asks, but it is registered in _bidAskProgressBar in both layouts.
				if (is_index_futures) {
					dataLine.Fill = sorting.Equals(index_sorting.ascending) ? QuickBrushes.DataRise : QuickBrushes.DataFall;
					Grid.SetColumn(dataLine, 3);
					Grid.SetRow(dataLine, 0);
					container.Children.Add(dataLine);
				}
				
				//买卖盘label和label中内容对齐方式
				DockPanel label_panel = new DockPanel();
				label_panel.Margin = new Thickness(0, 0, 4, 0);
				if (sorting == index_sorting.ascending)
				{
					// Lists deeper than five levels get a hidden 6px marker in front of the diff
					// label. It is registered in map_id_to_rectanges under the level's count field
					// id, so other code can reveal it.
					if (bid_ask_prices_and_counts > 5)
					{
						Label circle_bound = new Label()
						{
							Padding = new Thickness(3, 0, 2, 0),
							VerticalContentAlignment = VerticalAlignment.Center
						};
						Ellipse circle = new Ellipse()
						{
							Visibility = Visibility.Hidden,
							Width = 6,
							Height = 6,
							VerticalAlignment = VerticalAlignment.Center
						};
						circle.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
						circle.SetResourceReference(Shape.StrokeProperty, BrushKeys.DataRise);
						//compute the pos of the ellipse
						circle_bound.Content = circle;
						// A double click is swallowed and a hidden marker is ignored. Otherwise
						// the screen point just right of the circle goes to OffestPoint, and the
						// circle's Tag is unboxed as the price, so it must hold a boxed double by
						// then. DetialControl is then filled with the bid caption and rise brush.
						// The window opens only when the control has no parent or no web window
						// exists.
						circle_bound.PreviewMouseLeftButtonDown += (sender, e) => {
							if (e.ClickCount >= 2) {
								e.Handled = true;
								return;
							}
							if (circle.Visibility != Visibility.Visible) {
								return;
							}
							var origin = circle.TranslatePoint(new Point(0, 0), this);
							origin = PointToScreen(origin);
							origin.X += circle.Width;
							OffestPoint = origin;
							double price = (double)circle.Tag;
							DetialControl.SetInfo(_security, "委买", price, GetBrushKey(price), BrushKeys.FlashRise);
							if (DetialControl.Parent==null || ShowDetial.web_window == null)
							{
								ShowDetial.ShowDetialWindow(this, DetialControl, 264, 500, true);
							}
						
						};
						map_id_to_rectanges[bid_count_filed_id[bid_ask_count_id - 1]] = circle_bound;
						label_panel.AddChild(circle_bound, Dock.Left);
					}
					
					//记录label和quotefield之前的对应关系
					map_id_to_label_struct[this.bid_price_filed_id[bid_ask_count_id - 1]] = price_lyt;
					map_id_to_label_struct[this.bid_count_filed_id[bid_ask_count_id - 1]] = count_lyt;
					map_id_to_label_struct[this.bid_diff_filed_id[bid_ask_count_id - 1]] = diff_lyt;

					_bidAskProgressBar[bid_count_filed_id[bid_ask_count_id - 1]] = dataLine;

					// The item's Tag carries the price field id of its level.
					item.Tag = this.bid_price_filed_id[bid_ask_count_id - 1];
					bid_ask_count_id++;
				}
				else
				{
					//记录label和quotefield之前的对应关系
					map_id_to_label_struct[this.ask_price_filed_id[bid_ask_count_id - 1]] = price_lyt;
					map_id_to_label_struct[this.ask_count_filed_id[bid_ask_count_id - 1]] = count_lyt;
					map_id_to_label_struct[this.ask_diff_filed_id[bid_ask_count_id - 1]] = diff_lyt;

					_bidAskProgressBar[ask_count_filed_id[bid_ask_count_id - 1]] = dataLine;

					if (bid_ask_prices_and_counts > 5)
					{
						Label circle_bound = new Label()
						{
							Padding = new Thickness(3, 0, 2, 0),
							VerticalContentAlignment = VerticalAlignment.Center
						};
						Ellipse circle = new Ellipse()
						{
							Visibility = Visibility.Hidden,
							Width = 6,
							Height = 6,
							VerticalAlignment = VerticalAlignment.Center
						};
						circle_bound.Content = circle;
						// Mirrors the bid handler but uses the ask caption and fall brush.
						circle_bound.PreviewMouseLeftButtonDown += (sender, e) => {
							if (e.ClickCount >= 2) {
								e.Handled = true;
								return;
							}
							if (circle.Visibility != Visibility.Visible) {
								return;
							}
							var origin = circle.TranslatePoint(new Point(0, 0), this);
							origin = PointToScreen(origin);
							origin.X += circle.Width;
							OffestPoint = origin;
							double price = (double)circle.Tag;
							DetialControl.SetInfo(_security, "委卖", price, GetBrushKey(price), BrushKeys.FlashFall);
							if (DetialControl.Parent == null || ShowDetial.web_window == null)
							{
								ShowDetial.ShowDetialWindow(this, DetialControl, 264, 500, true);
							}
						};
						circle.SetResourceReference(Shape.FillProperty, Weldalio.UI.BrushKeys.DataFall);
						circle.SetResourceReference(Shape.StrokeProperty, Weldalio.UI.BrushKeys.DataFall);
						map_id_to_rectanges[ask_count_filed_id[bid_ask_count_id - 1]] = circle_bound;
						label_panel.AddChild(circle_bound, Dock.Left);
					}

					item.Tag = this.ask_price_filed_id[bid_ask_count_id - 1];
					bid_ask_count_id--;
				}
				// The diff label docks right, so any marker added earlier sits to its left.
				label_panel.AddChild(diffLabel, Dock.Right);
				// Index futures left-align the diff text and move the panel to the fifth column.
				if (is_index_futures) {
					diffLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
					Grid.SetColumn(label_panel, 4);
				}
				else {
					Grid.SetColumn(label_panel, 3);
				}
				Grid.SetRow(label_panel, 0);
				container.Children.Add(label_panel);

				item.Content =container;

				item.Padding = ThickNessHelper.zero;

				list_box.Items.Add(item);
                //修改买卖盘Listbox底部横线的绘制方法
                list_box.BorderThickness = new Thickness(0, 0, 0, 1);
#pragma warning disable CS0618 // 类型或成员已过时
                // In layout-display mode the whole list takes the smaller font, and
                // update_label_layout skips per-label font keys in that mode, so the labels
                // inherit this size. These settings run once per row but assign the same values
                // each time.
                if (ModuleType == WidgetMode.LayOutDisplay)
#pragma warning restore CS0618 // 类型或成员已过时
                {
                    list_box.SetFontSizeKey("FontSize.Smaller");
                }
                

			}

			return list_box;
		}

		//专门应对mini_bt_helper版本牌版的买卖盘生成，功能同上方create_single_bid_ask_list_box
		public ListBox create_single_bid_ask_list_box_for_small_heper(int bid_ask_type,index_sorting sorting,int bid_ask_prices_and_counts = 5) {
			// Ranks always ascend from 1 here, and sorting is not read. bid_ask_type 1 selects bid
			// field ids and any other value selects ask ids. Widths come from priceWidth and
			// countWidth, and there is no diff column, marker or progress bar.
			ListBox list_box = new ListBox();
			list_box.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
			var ctx = CreateBidAskContextMenu();
			list_box.ContextMenu = ctx;
			// Only Shanghai Gold suppresses the menu in this variant.
			ctx.Opened += (sender, e) => {
				Market market = this.security.Market;
				if (market.Equals(Markets.ShangHaiGold))
				{
					(sender as ContextMenu).IsOpen = false; 
				}
				else {
					CurrentListBox = list_box;
				}
				
			};

			LabelConfig left_label_cofig = new LabelConfig(priceWidth, false, FieldValueColor.FlashBackground, FieldValueFormat.Final, FieldValueColor.Default,false);
			LabelConfig right_label_cofig = new LabelConfig(countWidth, false, FieldValueColor.Foreground, FieldValueFormat.FinalBold, FieldValueColor.Default,false);
			
			int bid_ask_price_id = 1;
			int bid_ask_count_id = 1;
			for (int i = 0; i < bid_ask_prices_and_counts; i++)
			{
				// Rank, price and count dock left in that order, so they read left to right.
				DockPanel container = new DockPanel();
				Label index = new Label() { Content = bid_ask_price_id++, Padding = IndexPadding, Width = RankWidth};
				container.AddChild(index, Dock.Left);
				Label price_label = new Label() { Padding = new Thickness(1) };
				Label Count_Label = new Label() { Padding = new Thickness(1,1,2,1) };
				
				container.AddChild(price_label, Dock.Left);
				container.AddChild(Count_Label, Dock.Left);
				ListBoxItem item = new ListBoxItem();
				
				label_with_layout price_lyt = new label_with_layout(price_label, left_label_cofig);
				label_with_layout count_lyt = new label_with_layout(Count_Label, right_label_cofig);
				update_label_layout(price_label, left_label_cofig);
				update_label_layout(Count_Label, right_label_cofig);

				//记录label和quotefield之前的对应关系
				this.map_id_to_label_struct[ (bid_ask_type == 1) ? bid_price_filed_id[bid_ask_count_id - 1]: ask_price_filed_id[bid_ask_count_id - 1]] = price_lyt;
				this.map_id_to_label_struct[(bid_ask_type == 1) ? bid_count_filed_id[bid_ask_count_id - 1] : ask_count_filed_id[bid_ask_count_id - 1]] = count_lyt;

				item.Tag = (bid_ask_type == 1) ? this.bid_price_filed_id[bid_ask_count_id - 1] : this.ask_price_filed_id[bid_ask_count_id - 1];
				bid_ask_count_id++;
				item.Content = container;
				item.Padding = ThickNessHelper.zero;
				list_box.Items.Add(item);
				list_box.BorderThickness = new Thickness(0, 0, 0, 1);
				// Every label built by this variant is also collected in list_lab.
				list_lab.Add(index);
				list_lab.Add(price_label);
				list_lab.Add(Count_Label);
			}
			return list_box;
		}

		//设置label 的 tag 为 label_layout_config 对象
		//同时更新label_config.width 如果该label的width不是nan
		public void update_label_layout(Label new_label, LabelConfig label_config)
		{
			// A NaN width leaves the label's width to layout. The main builder passes NaN, while
			// the compact one passes priceWidth and countWidth.
			if (!Double.IsNaN(label_config.Width))
			{
				new_label.Width = label_config.Width;
			}
#pragma warning disable CS0618 // 类型或成员已过时
            // In layout-display mode the font comes from the list box instead.
            if (ModuleType != WidgetMode.LayOutDisplay)
#pragma warning restore CS0618 // 类型或成员已过时
            {
                new_label.SetFontSizeKey( label_config.FontSizeKey);
            }
			// Storing the config in Tag lets code that holds only the label read its formatting
			// rules.
			new_label.Tag = label_config ;

			// A tooltip is attached only when it is enabled and present.
			if (label_config.is_show_tip && label_config.tooltip != null)
			{
				new_label.ToolTip = label_config.tooltip;
			}

		}

		public UserControl CreateDefaultLayout()
		{
			// main_panel must not already be hosted elsewhere, because a WPF element can have only
			// one logical parent.
			UserControl user_control = new UserControl();
			user_control.Content = main_panel;
			return user_control;
		}
	}	
}
